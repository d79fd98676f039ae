/*
 * Shows a notification list bound to a view model that the control creates for itself, switching
 * between the list and an empty-state grid when the model raises HideNotificationsEvt. Both the
 * close button and a notification click raise CloseNotificationsEvent, with a null item for a
 * plain close and the clicked item otherwise.
 */
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KNotifications.xaml
    /// </summary>
    public partial class KNotifications : UserControl, ICanIgnoreTransform
    {


        protected static readonly ILog log =
  LogManager.GetLogger(typeof(KNotifications));
        public KNotificationItemViewModel KNotificationViewModel { get; set; }

        public KNotifications()
        {
            this.InitializeComponent();
            this.KNotificationViewModel = new KNotificationItemViewModel();
            this.DataContext = KNotificationViewModel;
            KNotificationViewModel.ShowOrHideLoadingEvent += KNotificationViewModel_ShowOrHideLoadingEvent;
            KNotificationViewModel.HideNotificationsEvt += KNotificationViewModel_HideNotificationsEvt;
        }

        /// <summary>
        /// True shows the empty-state grid and collapses the list; false does the opposite.
        /// </summary>
        private void KNotificationViewModel_HideNotificationsEvt(object sender, bool e)
        {
            if (e == true)
            {
                NotificationScrollView.Visibility = Visibility.Collapsed;
                NoNotificationsGrid.Visibility = Visibility.Visible;
            }
            else
            {
                NotificationScrollView.Visibility = Visibility.Visible;
                NoNotificationsGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void KNotificationViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
        }

        public event EventHandler<KNotificationItem> CloseNotificationsEvent;

        private void CloseNotificationBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CloseNotificationsEvent.Invoke(this, null);
        }

        private void ClearAllNotificationBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("ClearAll clicked");
            this.KNotificationViewModel.ClearAll();
        }

        private void NotificationItem_Click(object sender, RoutedEventArgs e)
        {
            // The item comes from the DataContext of the Button the routed event started on, so
            // the item template's button must carry a KNotificationItem.
            KNotificationItem item = (e.OriginalSource as Button).DataContext as KNotificationItem;
            this.CloseNotificationsEvent.Invoke(this, item);
        }

        private void ClearAllNotificationBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Marking the event handled stops WPF from moving the window when a touch scroll reaches
        /// the end of the list.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

        /// <summary>
        /// Always reports false and discards assignments.
        /// </summary>
        public bool IsTransformAllowed
        {
            get { return false; }
            set { }
        }
    }
}
