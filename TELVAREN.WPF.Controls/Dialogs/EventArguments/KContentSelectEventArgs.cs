using System;

namespace TELVAREN.WPF.Controls.Dialogs.EventArguments
{
    public delegate void KContentSelectEventHandler(object sender, KContentSelectEventArgs args);

    public class KContentSelectEventArgs : EventArgs
    {
        /// <summary>
        /// May be null. CALRAROToolbar ignores a selection whose Content is null.
        /// </summary>
        public KContentItem Content { get; set; }

        public KContentSelectEventArgs(KContentItem content)
        {
            Content = content;
        }
    }
}
