/*
 * Shows a list of class items through a KClassItemViewModel that the constructor creates and sets
 * as DataContext, and reports choices to its owner through CloseClassInfoEvent. Clicking an item
 * stores its KClassId in the static WelvitorAcademyViewModel.ClassID[0], remembers its name and
 * raises the event with the item, while the back button and grid taps raise it with null. Both the
 * back button's visibility and whether grid taps close the panel depend on ClassID[0] being
 * non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars {
    /// <summary>
    /// Interaction logic for KClassesInfo.xaml
    /// </summary>
    public partial class KClassesInfo : UserControl, ICanIgnoreTransform {
        public KClassItemViewModel KClassViewModel { get; set; }
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KClassesInfo));

        #region public events ------------------------------------------------------------------------------------------
        public event EventHandler<KClassItem> CloseClassInfoEvent;
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

        #endregion ----------------------------------------------------------------------------------------------------
        #region public properties --------------------------------------------------------------------------------------
        public bool IsTransformAllowed {
            get { return false; }
            set { }
        }


        public String CurrentClass
        {
            get { return currentClass; }
            set { currentClass = value; }
        }

        /// <summary>
        /// Starts empty, so the first item click while a board is open compares the clicked name
        /// against an empty string.
        /// </summary>
        private String currentClass = string.Empty;

        #endregion ----------------------------------------------------------------------------------------------------

        #region constructor --------------------------------------------------------------------------------------------
        public KClassesInfo()
        {
            InitializeComponent();
            KClassViewModel = new KClassItemViewModel();
            this.DataContext = KClassViewModel;
            KClassViewModel.ShowOrHideLoadingEvent += KClassViewModel_ShowOrHideLoadingEvent;
        }
        #endregion ----------------------------------------------------------------------------------------------------

        private void KClassViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            // Re-raises the view model's loading notification with this control as sender, so
            // subscribers see the panel rather than the view model.
            ShowOrHideLoadingEvent(this,e);
        }

        public void ShowBackButton()
        {
            // Collapsed while ClassID[0] is null or empty, that is, until some class id has been
            // stored.
            CloseClassInfoBtn.Visibility = (!string.IsNullOrEmpty(WelvitorAcademyViewModel.ClassID[0]) ?  Visibility.Visible : Visibility.Collapsed);
        }

        #region event ---------------------
        private void ClassItem_Click(object sender, RoutedEventArgs e) {
             KClassItem item = (e.OriginalSource as Button).DataContext as KClassItem;
            if(item!=null)
            {
                TELVAREN.Web.Flow.ViewModels.WelvitorAcademyViewModel.ClassID[0] = item.KClassId;
            }
            if(TELVAREN.Web.Flow.ViewModels.WelvitorFlowViewModel.IsBoardOpened)
            {
                // Runs before CurrentClass is updated below, so it compares against the previous
                // selection: clicking the same class keeps the board open, and clicking a
                // different one sets IsBoardOpened to false.
                TELVAREN.Web.Flow.ViewModels.WelvitorFlowViewModel.IsBoardOpened = (currentClass.Equals(item.KClassName)) ? true : false;
            }
            this.CurrentClass = item.KClassName;
            CloseClassInfoEvent(this, item);
        }
        private void CloseClassInfoBtn_Click(object sender, RoutedEventArgs e) {
            // A null item tells the owner to close without a new selection.
            CloseClassInfoEvent(this, null);
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the grid close the panel only once a class id has been stored, which is
            // the same condition that makes ShowBackButton show the back button.
            if(!string.IsNullOrEmpty(WelvitorAcademyViewModel.ClassID[0]))
            {
                CloseClassInfoEvent(this, null);
            }
        }

        private void Grid_TouchDown(object sender, TouchEventArgs e) {
            if(!string.IsNullOrEmpty(WelvitorAcademyViewModel.ClassID[0])) {
                CloseClassInfoEvent(this, null);
            }
        }
        #endregion ----------------------------------------------------------------------------------------------------


        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e) {
            // Marking the feedback handled stops the window from being pulled along when a touch
            // scroll reaches the end of the list.
            e.Handled = true;
        }



    }
}
