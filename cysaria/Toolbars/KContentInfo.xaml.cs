/*
 * Code-behind for a content panel that owns a KContentViewModel. The constructor creates the view
 * model, subscribes to its events and sets it as the DataContext. Each handler re-raises its event
 * with this control as the sender, so outer code listens to the control instead of the view model.
 * On Loaded, a board-name filter is attached to the default collection view of
 * WhiteBoardCollection's items. Every edit of the search box refreshes that view so the filter
 * runs again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows.Data;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using System.Collections.Generic;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KContentInfo.xaml
    /// </summary>
    public partial class KContentInfo : UserControl, TELVAREN.WPF.Controls.Interfaces.ICanIgnoreTransform
    {
        /// <summary>
        /// Created and wired in the constructor. Assigning a new instance later would not move the
        /// event subscriptions or the DataContext to it.
        /// </summary>
        public KContentViewModel ContentViewModel { get; set; }

        public event DropLayerEventHandler Dropped;
        public event EventHandler<List<string>> AddPageEvent;
        public event EventHandler<BackgroundCollection> AddPageBgEvent;
        public event EventHandler<string> SelectedPageEvent;
        public event EventHandler<FlowBoardRespWrapper> FlowBoardRespEvent;
        public event EventHandler<BoardDetails> LocalBoardEvent;
        public event EventHandler<bool> CreateLessonPlanEvent;
        public event EventHandler<BoardDetails> DeleteLessonPlanEvent;
        public event EventHandler PerformLoginEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

        /// <summary>
        /// Set on Loaded to the default view of WhiteBoardCollection's ItemsSource. UserFilter is
        /// attached to this view.
        /// </summary>
        CollectionView view;

        /// <summary>
        /// Always reports false, and the setter discards any value assigned to it.
        /// </summary>
        public bool IsTransformAllowed
        {
            get
            {
                return false;
            }
            set { }
        }

        public KContentInfo()
        {
            InitializeComponent();

            // Each view-model event is routed to a forwarding handler below before the model
            // becomes the DataContext.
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

            DataContext = ContentViewModel;

            Loaded += KContentInfo_Loaded;
        }

        private void ContentViewModel_AddPageBgEvent(object sender, BackgroundCollection e)
        {
            AddPageBgEvent?.Invoke(this, e);
        }

        private void ContentViewModel_LocalBoardEvent(object sender, BoardDetails e)
        {
            if (LocalBoardEvent != null)
            {
                LocalBoardEvent.Invoke(this, e);
            }
        }

        public void OpenBoard(BoardDetails board)
        {
            // The board is marked non-public before its contents are requested; IsPublic is a
            // string here, not a bool.
            board.IsPublic = "false";
            ContentViewModel.GetClassContents(board);
        }

        private void ContentViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            // This handler invokes without a null check, so an outer subscriber must be attached
            // before the view model raises it. The same holds for the login, lesson-plan and drop
            // forwarders.
            ShowOrHideLoadingEvent.Invoke(this, e);
        }

        private void ContentViewModel_LogginEvent(object sender, EventArgs e)
        {
            // The login request is forwarded with null event args.
            PerformLoginEvent.Invoke(this, null);
        }

        private void ContentViewModel_LessonPlanEvent(object sender, bool e)
        {
            CreateLessonPlanEvent.Invoke(this, e);
        }

        private void ContentViewModel_LessonPlanDeleteEvent(object sender, BoardDetails content)
        {
            DeleteLessonPlanEvent.Invoke(this, content);
        }

        private void ContentViewModel_SelectedPageEvt(object sender, string e)
        {
            if (SelectedPageEvent != null)
            {
                SelectedPageEvent.Invoke(this, e);
            }
        }

        private void ContentViewModel_FlowBoardRespEvent(object sender, FlowBoardRespWrapper e)
        {
            if (FlowBoardRespEvent != null)
            {
                FlowBoardRespEvent.Invoke(this, e);
            }
        }

        private void ContentViewModel_AddPageEvt(object sender, List<string> e)
        {
            if (AddPageEvent != null)
            {
                AddPageEvent.Invoke(this, e);
            }
        }

        private void KContentInfo_Loaded(object sender, RoutedEventArgs e)
        {           
            // The default view is shared by every binding to this ItemsSource, so the filter
            // applies wherever that view is used.
            view = (CollectionView)CollectionViewSource.GetDefaultView(WhiteBoardCollection.ItemsSource);
            view.Filter = UserFilter;
        }

        private void ContentViewModel_Dropped(object sender, DropLayerEventArgs args)
        {
            Dropped(this, args);
        }

        private void searchTxtBx_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refresh re-runs UserFilter for each item, so the list narrows as the user types.
            CollectionViewSource.GetDefaultView(WhiteBoardCollection.ItemsSource).Refresh();
        }

        private bool UserFilter(object item)
        {
            // An empty search shows every item. Otherwise, the board name must contain the search
            // text, ignoring case: "mat" matches "Maths Week". Every item must be a BoardDetails.
            if (String.IsNullOrEmpty(searchTxtBx.Text))
                return true;
            else
                return ((item as BoardDetails).BoardName.IndexOf(searchTxtBx.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        internal void ShowWhiteBoards()
        {
            // Only one of the two view-model flags is set to true, chosen by the device-files
            // toggle; neither flag is cleared here.
            if (onDeviceFilesBtn.IsChecked == true)
            {
                if (ContentViewModel != null)
                {
                    ContentViewModel.OnDeviceFilesSelected = true;
                }
            }
            else
            {
                if (ContentViewModel != null)
                {
                    ContentViewModel.MyFilesSelected = true;
                }
            }
        }

        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click as handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling boundary feedback stops the window from shifting when a touch pan runs past
            // the scroll limits.
            e.Handled = true;
        }

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KContentInfo));
    }
}
