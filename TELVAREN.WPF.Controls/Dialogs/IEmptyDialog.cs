using System;
using System.Windows;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public interface IEmptyDialog
    {
        /// <summary>
        /// In EmptyDialog2, Close removes the dialog from its Panel and then raises Closed.
        /// </summary>
        event EventHandler Closed;

        double DialogWidth { get; set; }

        double DialogHeight { get; set; }

        void SetMainAreaChild(UIElement u);

        void Close();
    }
}
