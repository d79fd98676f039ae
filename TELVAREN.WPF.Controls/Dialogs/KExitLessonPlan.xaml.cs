/*
 * Confirmation dialog for leaving a live session. Both buttons raise LiveExitedEvent when a
 * handler is attached, with true for Confirm and false for Cancel, and then close the host
 * EmptyDialog, so a subscriber learns the choice before the dialog goes away.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using log4net;
    using System.Windows;
    using System.Windows.Controls;
    using System;

    /// <summary>
    /// Interaction logic for KExitLessonPlan.xaml
    /// </summary>
    public partial class KExitLessonPlan : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KExitLessonPlan));

        private EmptyDialog ParentDialogHolder;

        public event EventHandler<bool> LiveExitedEvent;

        public KExitLessonPlan(IEmptyDialog parent)
        {
            InitializeComponent();
            // The host must be the concrete EmptyDialog, whose size and Close are used here.
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;

            this.DataContext = this;
        }

        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (LiveExitedEvent != null)
            {
                LiveExitedEvent(this, false);
            }
            ParentDialogHolder.Close();
        }

        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (LiveExitedEvent != null)
            {
                LiveExitedEvent(this, true);
            }
            ParentDialogHolder.Close();
        }
    }
}
