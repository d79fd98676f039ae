/*
 * Asks whether to exit inside a host EmptyDialog, which the constructor sizes to 668 by 375.
 * Cancel raises LiveExitedEvent with false and confirm raises it with true, each only if there is
 * a subscriber, and both then close the host.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KExitApp.xaml
    /// </summary>
    public partial class KExitApp : System.Windows.Controls.UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KExitApp));
        private EmptyDialog ParentDialogHolder;

        public event EventHandler<bool> LiveExitedEvent;

        public KExitApp(IEmptyDialog parent)
        {
            InitializeComponent();
            // The parent must be an EmptyDialog; any other IEmptyDialog makes this cast throw.
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            DataContext = this;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if(LiveExitedEvent != null)
            {
                LiveExitedEvent(this, false);
            }
            ParentDialogHolder.Close();
        }

        private void Confirmbtn_Click(object sender, RoutedEventArgs e)
        {
            if(LiveExitedEvent != null)
            {
                LiveExitedEvent(this, true);
            }
            ParentDialogHolder.Close();
        }
    }
}
