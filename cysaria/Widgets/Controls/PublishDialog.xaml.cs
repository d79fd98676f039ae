/*
 * Content for an EmptyDialog host that asks the user to confirm a publish: Cancel closes the host,
 * while Publish only raises ConfirmPublishEvt with true and leaves closing to its subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    public partial  class PublishDialog : UserControl 
    {
        public event EventHandler<Boolean> ConfirmPublishEvt;

        EmptyDialog ParentDialogHolder;

        public PublishDialog(IEmptyDialog parent, Window root)
        {
            this.InitializeComponent();
            // The cast throws if the host is any other IEmptyDialog implementation; the host is
            // fixed at 668 by 315 with no close control.
            this.ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 315;
            ParentDialogHolder.ShowCloseControl = false;

            
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ParentDialogHolder.Close();

        }

        private void PublishBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmPublishEvt != null)
            {
                ConfirmPublishEvt(this, true);
            }
        }
    }
}
