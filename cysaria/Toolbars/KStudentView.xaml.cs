/*
 * Hosts a CefSharp WPF browser with a progress indicator. Loading-state changes from the browser
 * switch the indicator between spinning and hidden and reveal the browser grid once a load
 * finishes. Virtual-keyboard requests from the page either hide or start the on-screen keyboard.
 */
using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KStudentView.xaml
    /// </summary>
    public partial class KStudentView : UserControl, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KStudentView));


        public KStudentView()
        {
            InitializeComponent();         
        }     
 #region ICanIgnoreTransform Members     

        /// <summary>
        /// Settable flag for the ICanIgnoreTransform contract; it is only stored here and defaults
        /// to false.
        /// </summary>
        public bool IsTransformAllowed { get; set; }       
#endregion 


        private void browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Console.WriteLine("KtvInfo browser_LoadingStateChanged");


            // Both branches marshal through Dispatcher.BeginInvoke because CefSharp raises this
            // event on a non-UI thread; within this control the grid is made visible here and is
            // not hidden again.
            if (!e.IsLoading)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    Console.WriteLine("KtvInfo browser_LoadingStateChanged Loaded address:" + browser.Address);

                   
                    progressIndicator.IsIndeterminate = false;
                    progressIndicator.Visibility = Visibility.Collapsed;
                    browserGrid.Visibility = Visibility.Visible;


                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Console.WriteLine("KTestsInfo browser_LoadingStateChanged IsLoading address:" + browser.Address);
                    progressIndicator.IsIndeterminate = true;
                    progressIndicator.Visibility = Visibility.Visible;
                }));
            }
        }


        private void browser_VirtualKeyboardRequested(object sender, VirtualKeyboardRequestedEventArgs e)
        {
            // TextInputMode.None means the page no longer needs text input, so the keyboard is
            // hidden; otherwise the browser is focused synchronously first so typed keys reach it.
            if (e.TextInputMode == TextInputMode.None)
            {
                WinGadgetsHelper.HideOnScreenKeyboard();
                return;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    browser.Focus();
                }));

                WinGadgetsHelper.StartOnScreenKeyboard();
            }
        }
    }
}
