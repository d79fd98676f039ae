/*
 * Hosts a CefSharp WPF browser backed by a TestsViewModel. That view model becomes the data
 * context, and its loading notifications are re-raised as this control's ShowOrHideLoadingEvent
 * with this control as sender. Browser loading-state changes drive a progress indicator and the
 * browser grid's visibility, and the page's virtual-keyboard requests hide or start the on-screen
 * keyboard.
 */
using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Utils.Helpers;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KTestsInfo.xaml
    /// </summary>
    public partial class KTestsInfo : UserControl, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KTestsInfo));

        public TestsViewModel AssignmentsViewModel { get; set; }

      
        public KTestsInfo()
        {
            InitializeComponent();
            // The view model is created before it is assigned as DataContext and subscribed to, so
            // the relay below is in place from construction onward.
            AssignmentsViewModel = new  TestsViewModel();
            DataContext = AssignmentsViewModel;

            AssignmentsViewModel.ShowOrHideLoadingEvent += AssignmentsViewModel_ShowOrHideLoadingEvent;

            Loaded += KTestsInfo_Loaded;
        }


        /// <summary>
        /// Forwards the view model's LoadingModel as-is, replacing the sender with this control; a
        /// null event means no listener and nothing is raised.
        /// </summary>
        private void AssignmentsViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            ShowOrHideLoadingEvent?.Invoke(this, e);
        }

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

 #region ICanIgnoreTransform Members     

        public bool IsTransformAllowed { get; set; }       
#endregion 


        private void KTestsInfo_Loaded(object sender, RoutedEventArgs e)
        {
            
           
        }

        private void browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Console.WriteLine("KTestsInfo browser_LoadingStateChanged");

            // Updates are posted with BeginInvoke because CefSharp reports loading changes off the
            // UI thread. Once loading ends, the indicator is stopped and collapsed and the browser
            // grid is shown.
            if (!e.IsLoading)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Console.WriteLine("KTestsInfo browser_LoadingStateChanged Loaded address:" + browser.Address);                   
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
            if (e.TextInputMode == TextInputMode.None)
            {
                WinGadgetsHelper.HideOnScreenKeyboard();
                return;
            }
            else
            {
                // Dispatcher.Invoke blocks until the browser has taken focus, so the keyboard
                // starts with input already directed at it.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    browser.Focus();
                }));

                WinGadgetsHelper.StartOnScreenKeyboard();
            }
        }
    }
}
