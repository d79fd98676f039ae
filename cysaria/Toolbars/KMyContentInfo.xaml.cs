/*
 * Acts as the view for a KMyFilesViewModel, which it creates and uses as its data context. Each of
 * the view model's six notifications (drop, new, open, delete, publish and loading) is raised
 * again from this control with the control as sender, so a host subscribes only here.
 * ShowMyContentFiles passes a class name to the view model and selects the file list. The sort
 * combo box maps its index to a sort type, a predicate filters files by the search text, and two
 * handlers stop double-click and touch-boundary events from spreading further.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELVAREN.WPF.Controls.DropLayer;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Utils.Helpers;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KMyContentInfo : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Created in the constructor and used as the DataContext; the constructor subscribes its
        /// events to this control's relay handlers.
        /// </summary>
        public KMyFilesViewModel ContentViewModel { get; set; }
        protected static readonly ILog log = LogManager.GetLogger(typeof(KMyContentInfo));
        public KMyContentInfo()
        {
            InitializeComponent();
            ContentViewModel = new KMyFilesViewModel();
            // All handlers are attached before the DataContext is set, so no notification raised
            // from the first binding pass is missed.
            ContentViewModel.Dropped += ContentViewModel_Dropped;
            ContentViewModel.NewContentFileEvent += ContentViewModel_NewContentFileEvent;
            ContentViewModel.OpenContentFileEvent += ContentViewModel_OpenContentFileEvent;
            ContentViewModel.DeleteContentFileEvent += ContentViewModel_DeleteContentFileEvent;
            ContentViewModel.PublishContentFileEvent += ContentViewModel_PublishContentFileEvent;
            ContentViewModel.ShowOrHideLoadingEvent += ContentViewModel_ShowOrHideLoadingEvent;
            this.DataContext = ContentViewModel;
            this.Loaded += KMyContentInfo_Loaded;
        }

        public event DropLayerEventHandler Dropped;
        public event EventHandler<bool> NewContentFileEvent;
        public event EventHandler<bool> PublishContentFileEvent;
        /// <summary>
        /// The bool and string pair is forwarded exactly as the view model sent it.
        /// </summary>
        public event EventHandler<Tuple<bool, string>> OpenContentFileEvent;
        public event EventHandler<bool> DeleteContentFileEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        /// <summary>
        /// Always false; assignments are ignored.
        /// </summary>
        public bool IsTransformAllowed { get { return false; } set { } }
        private void ContentViewModel_PublishContentFileEvent(object sender, bool e)
        {
            PublishContentFileEvent?.Invoke(this, e);
        }

        private void ContentViewModel_DeleteContentFileEvent(object sender, bool e)
        {
            DeleteContentFileEvent?.Invoke(this, e);
        }

        private void ContentViewModel_OpenContentFileEvent(object sender, Tuple<bool, string> e)
        {
            OpenContentFileEvent?.Invoke(this, e);
        }

        private void ContentViewModel_NewContentFileEvent(object sender, bool e)
        {
            NewContentFileEvent?.Invoke(this, e);
        }

        private void ContentViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            ShowOrHideLoadingEvent?.Invoke(this, e);
        }

        private void KMyContentInfo_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ContentViewModel_Dropped(object sender, DropLayerEventArgs args)
        {
            // Drops are re-raised with this control as sender instead of the view model.
            Dropped?.Invoke(this, args);
        }

        #region EventHandling

        private void searchTxtBx_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Empty search text matches every item; otherwise the match is a case-insensitive
        /// substring test, so "rep" matches "Q3 Report". Each item is expected to be a
        /// MyFileDetails.
        /// </summary>
        private bool UserFilter(object item)
        {
            if (string.IsNullOrEmpty(searchTxtBx.Text))
                return true;
            else
                return ((item as MyFileDetails).Name.IndexOf(searchTxtBx.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The class name is assigned first, so it is already in place when MyFilesSelected is set.
        /// Nothing happens if the view model is null.
        /// </summary>
        internal void ShowMyContentFiles(string currentClass)
        {
            if (this.ContentViewModel != null)
            {
                ContentViewModel.WelvitorClassName = currentClass;
                ContentViewModel.MyFilesSelected = true;
            }
        }

        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click handled keeps it from bubbling to parent elements.
            e.Handled = true;
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling boundary feedback keeps the window from being dragged or bounced when a
            // touch scroll reaches the end of the list.
            e.Handled = true;
        }

        #region Handle Sorting
        private void SortingComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Index 0 sorts by name, 1 by created date and 2 by modified date; any other index,
            // including -1 when nothing is selected, falls back to sorting by name.
            switch (SortingComboBox.SelectedIndex)
            {
                case 0:
                    if (ContentViewModel != null)
                        ContentViewModel.OnSortTypeChanged = eSortType.BY_NAME;
                    break;
                case 1:
                    if (ContentViewModel != null)
                        ContentViewModel.OnSortTypeChanged = eSortType.BY_CREATED_DATE;
                    break;
                case 2:
                    if (ContentViewModel != null)
                        ContentViewModel.OnSortTypeChanged = eSortType.BY_MODIFIED_DATE;
                    break;
                default:
                    if (ContentViewModel != null)
                        ContentViewModel.OnSortTypeChanged = eSortType.BY_NAME;
                    break;
            }
        }


        #endregion
        #endregion
    }
}
