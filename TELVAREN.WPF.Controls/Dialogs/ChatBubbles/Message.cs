using System.Collections.ObjectModel;

namespace TELVAREN.WPF.Controls.Dialogs.ChatBubbles
{
    public enum MessageSide
    {
        User,
        Eins
    }

    public class Message
    {
        public MessageSide Side { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Side of the preceding message. It defaults to User, and the view uses it to choose the
        /// top gap.
        /// </summary>
        public MessageSide PrevSide { get; set; }
    }

    public class MessageCollection : ObservableCollection<Message>
    {
    }
}
