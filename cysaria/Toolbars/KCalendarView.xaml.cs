/*
 * Creates a CalendarViewModel, makes it the control's data context and relays its loading
 * notifications through the control's own ShowOrHideLoadingEvent. It also reacts to the embedded
 * CefSharp browser: loading-state changes switch a progress indicator on or off and reveal the
 * browser grid, and virtual-keyboard requests show or hide the on-screen keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Buttons;
using System.Windows.Markup;
using CefSharp;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.Utils.Helpers;
using log4net;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Helpers;
using Refit;
using Newtonsoft.Json;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KCalendarView : UserControl, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KCalendarView));
        public CalendarViewModel CalendarVM { get; set; }
        public KCalendarView()
        {
            InitializeComponent();
            // The view model is created before it becomes the DataContext, so bindings resolve
            // against it from the first layout pass.
            this.CalendarVM = new CalendarViewModel();
            this.DataContext = CalendarVM;
            CalendarVM.ShowOrHideLoadingEvent += CalendarVM_ShowOrHideLoadingEvent;


            this.Loaded += KTestsInfo_Loaded;
        }

        private void CalendarVM_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            // The event is raised again with the control as sender, so subscribers see only this
            // control and never the view model.
            ShowOrHideLoadingEvent?.Invoke(this, e);
        }

        private void KTestsInfo_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public bool IsTransformAllowed { get; set; }
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;


        private void browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            System.Console.WriteLine("KTestsInfo browser_LoadingStateChanged");
            if (!e.IsLoading)
            {
                // CefSharp raises LoadingStateChanged off the UI thread, so BeginInvoke queues the
                // UI work on the dispatcher without waiting for it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Console.WriteLine("KTestsInfo browser_LoadingStateChanged Loaded address:" + browser.Address);
                    progressIndicator.IsIndeterminate = false;
                    progressIndicator.Visibility = Visibility.Hidden;
                    // The grid is revealed when loading finishes but is not hidden again when a
                    // later load starts, so after the first load it stays visible.
                    browserGrid.Visibility = Visibility.Visible;
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Console.WriteLine("KTestsInfo browser_LoadingStateChanged IsLoading address:" + browser.Address);
                    progressIndicator.IsIndeterminate = true;
                    progressIndicator.Visibility = Visibility.Visible;
                }));
            }
        }

        private void browser_VirtualKeyboardRequested(object sender, CefSharp.Wpf.VirtualKeyboardRequestedEventArgs e)
        {
            // TextInputMode None means the focused page element takes no text input, so the
            // on-screen keyboard is dismissed.
            if (e.TextInputMode == CefSharp.Enums.TextInputMode.None)
            {
                WinGadgetsHelper.HideOnScreenKeyboard();
            }
            else
            {
                // Invoke is synchronous, so the browser has focus before the on-screen keyboard
                // starts.
                browser.Dispatcher.Invoke(new Action(() =>
                {
                    browser.Focus();
                }));

                WinGadgetsHelper.StartOnScreenKeyboard();
            }
        }
    }
}
