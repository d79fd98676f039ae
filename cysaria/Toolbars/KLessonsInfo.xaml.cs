/*
 * Wraps a KContentViewModel, makes it the data context and re-raises each of its events as this
 * control's own events with the control as sender, so a host subscribes to the control rather than
 * the view model. Once loaded, it attaches a name filter to the default collection view behind the
 * board list, and each edit of the search box refreshes that view so the filter runs again.
 * ShowWhiteBoards reads a toggle button to choose which file source the view model marks as
 * selected.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Utils;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Net.Http;
using System.Drawing.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KLessonsInfo : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Default collection view of the board list, set once on Loaded; the search box later
        /// refreshes this same default view instead of setting a new filter.
        /// </summary>
        private System.Windows.Data.CollectionView view;
        protected static readonly ILog log = LogManager.GetLogger(typeof(KLessonsInfo));
        public KContentViewModel ContentViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Reads false whatever is assigned, since the setter discards the value.
        /// </summary>
        public Boolean IsTransformAllowed
        {
            get { return false; }
            set { }
        }

        public event WPF.Controls.DropLayer.DropLayerEventHandler Dropped;

        public event EventHandler<List<String>> AddPageEvent;
        public event EventHandler<BackgroundCollection> AddPageBgEvent;
        public event EventHandler<String> SelectedPageEvent;
        public event EventHandler<FlowBoardRespWrapper> FlowBoardRespEvent;
        public event EventHandler<BoardDetails> LocalBoardEvent;
        public event EventHandler<Boolean> CreateLessonPlanEvent;
        public event EventHandler<BoardDetails> DeleteLessonPlanEvent;
        public event EventHandler PerformLoginEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        /// <summary>
        /// Every view model event is hooked before the data context is set; each handler relays the
        /// same payload with this control as sender.
        /// </summary>
        public KLessonsInfo()
        {
            InitializeComponent();
            ContentViewModel = new KContentViewModel();
            ContentViewModel.Dropped += ContentViewModel_Dropped;
            ContentViewModel.AddPageEvent += ContentViewModel_AddPageEvt;
            ContentViewModel.AddPageBgEvent += ContentViewModel_AddPageBgEvent;
            ContentViewModel.SelectedPageEvt += ContentViewModel_SelectedPageEvt;
            ContentViewModel.FlowBoardRespEvent += ContentViewModel_FlowBoardRespEvent;
            ContentViewModel.LocalBoardEvent += ContentViewModel_LocalBoardEvent;
            ContentViewModel.LessonPlanEvent += ContentViewModel_LessonPlanEvent;
            ContentViewModel.LessonPlanDeleteEvent += ContentViewModel_LessonPlanDeleteEvent;
            ContentViewModel.LogginEvent += ContentViewModel_LogginEvent;
            ContentViewModel.ShowOrHideLoadingEvent += ContentViewModel_ShowOrHideLoadingEvent;
            this.DataContext = this.ContentViewModel;
            this.Loaded += KLessonsInfo_Loaded;
        }

        private void ContentViewModel_AddPageBgEvent(object sender, BackgroundCollection e)
        {
            AddPageBgEvent?.Invoke(this, e);
        }

        private void ContentViewModel_LocalBoardEvent(object sender, BoardDetails e)
        {
            LocalBoardEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Sets IsPublic to the string "false" on the caller's object before the view model loads
        /// it, so the board is loaded as a private one; board must not be null.
        /// </summary>
        public void OpenBoard(BoardDetails board)
        {
            board.IsPublic = "false";
            this.ContentViewModel.GetClassContents(board);
        }

        private void ContentViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            this.ShowOrHideLoadingEvent(this, e);
        }

        private void ContentViewModel_LogginEvent(object sender, EventArgs e)
        {
            this.PerformLoginEvent(this, null);
        }

        private void ContentViewModel_LessonPlanEvent(object sender, Boolean e)
        {
            this.CreateLessonPlanEvent(this, e);
        }

        private void ContentViewModel_LessonPlanDeleteEvent(object sender, BoardDetails content)
        {
            this.DeleteLessonPlanEvent(this, content);
        }

        private void ContentViewModel_SelectedPageEvt(object sender, String e)
        {
            this.SelectedPageEvent?.Invoke(this, e);
        }

        void ContentViewModel_FlowBoardRespEvent(object sender, FlowBoardRespWrapper e)
        {
            this.FlowBoardRespEvent?.Invoke(this, e);
        }
        void ContentViewModel_AddPageEvt(object sender, List<string> e)
        {
            this.AddPageEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Runs once the XAML items source is in place; the cast expects the default view to be a
        /// CollectionView, and the filter assigned here then stays attached for later refreshes.
        /// </summary>
        void KLessonsInfo_Loaded(object sender, RoutedEventArgs e)
        {
            this.view =
                (System.Windows.Data.CollectionView)
                System.Windows.Data.CollectionViewSource.GetDefaultView(WhiteBoardCollection.ItemsSource);
            this.view.Filter = UserFilter;
        }
        void ContentViewModel_Dropped(object sender, WPF.Controls.DropLayer.DropLayerEventArgs args)
        {
            this.Dropped(this, args);
        }
        /// <summary>
        /// Refresh runs UserFilter again for every item against the current search text.
        /// </summary>
        private void searchTxtBx_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(WhiteBoardCollection.ItemsSource).Refresh();
        }
        /// <summary>
        /// Null or empty text keeps every board; otherwise a case-insensitive substring test on
        /// BoardName, so "math" keeps "Maths 101" and drops "Physics". Items are expected to be
        /// BoardDetails.
        /// </summary>
        private bool UserFilter(object item)
        {
            if (String.IsNullOrEmpty(searchTxtBx.Text))
                return true;
            else
                return ((item as BoardDetails).BoardName.IndexOf(searchTxtBx.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// IsChecked is a nullable bool, so comparing with true sends null to the else branch,
        /// which selects MyFilesSelected. Only one flag is set to true here and the other is left
        /// unchanged.
        /// </summary>
        internal void ShowWhiteBoards()
        {
            if (onDeviceFilesBtn.IsChecked == true)
            {
                if (ContentViewModel != null)
                {
                    ContentViewModel.OnDeviceFilesSelected = true;
                }
            }else
            {
                if (ContentViewModel != null)
                {
                    ContentViewModel.MyFilesSelected = true;
                }
            }
        }
        /// <summary>
        /// Marking the double-click handled stops it from routing on to parent elements.
        /// </summary>
        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handling the feedback keeps WPF from shifting the window when a touch scroll reaches the
        /// end of the content.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
