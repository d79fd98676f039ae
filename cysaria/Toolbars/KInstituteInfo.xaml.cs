/*
 * Shows an embedded CefSharp browser with an InstituteViewModel as data context, and re-raises the
 * view model's loading notifications as this control's ShowOrHideLoadingEvent. Browser loading
 * changes drive a progress indicator and reveal the browser grid, and the page's virtual-keyboard
 * requests hide or start the on-screen keyboard.
 */
using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Web.Flow.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KInstituteInfo.xaml
    /// </summary>
    public partial class KInstituteInfo : UserControl, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KInstituteInfo));

        public KInstituteInfo()
        {
            InitializeComponent();         
            InstiViewModel = new InstituteViewModel();
            // Setting the new view model as DataContext lets bindings on this control and its
            // children resolve against it.
            DataContext = InstiViewModel;

            InstiViewModel.ShowOrHideLoadingEvent += AssignmentsViewModel_ShowOrHideLoadingEvent;
        }

        public InstituteViewModel InstiViewModel { get; set; }

        /// <summary>
        /// Passes the LoadingModel on unchanged but with this control as sender; with no
        /// subscribers nothing is raised.
        /// </summary>
        private void AssignmentsViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            ShowOrHideLoadingEvent?.Invoke(this, e);
        }

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

         public bool IsTransformAllowed { get; set; }      

        private void browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Console.WriteLine("KInstituteInfo browser_LoadingStateChanged");

            // CefSharp raises this event off the UI thread, so each branch posts its control
            // changes through the Dispatcher. A finished load stops and hides the indicator and
            // shows the grid; a new load restarts the indicator but leaves the grid visible as it
            // was.
            if (!e.IsLoading)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Console.WriteLine("KInstituteInfo browser_LoadingStateChanged Loaded address:" + browser.Address);                   
                    progressIndicator.IsIndeterminate = false;
                    progressIndicator.Visibility = Visibility.Collapsed;
                    browserGrid.Visibility = Visibility.Visible;
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Console.WriteLine("KInstituteInfo browser_LoadingStateChanged IsLoading address:" + browser.Address);                    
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
                // Invoke runs synchronously, so the browser already has focus when the on-screen
                // keyboard is started.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    browser.Focus();
                }));

                WinGadgetsHelper.StartOnScreenKeyboard();
            }
        }
    }
}
