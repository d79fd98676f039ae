using System;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public delegate void ItemActionDialogClosingEventHandler(object sender, ItemActionDialogClosingEventArgs args);

    /// <summary>
    /// Carries the action in force before the dialog and the one picked in it, so a closing handler
    /// can compare the two.
    /// </summary>
    public class ItemActionDialogClosingEventArgs : EventArgs
    {
        public ItemAction OldAction { get; set; }

        public ItemAction NewAction { get; set; }

        public ItemActionDialogClosingEventArgs(ItemAction oldAction, ItemAction newAction)
        {
            OldAction = oldAction;
            NewAction = newAction;
        }
    }
}
