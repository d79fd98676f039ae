/*
 * NotifyView wraps a user and message in NewMessageEventArgs and raises OnNewMessageEventHandler
 * with this object as sender. Nothing happens when no handler is attached.
 */
namespace ConferenceClient
{
    public class Notify
    {
        public delegate void NewMessageEventHandler(object sender, NewMessageEventArgs e);
        public event NewMessageEventHandler OnNewMessageEventHandler;
        public void OnNewMessage(NewMessageEventArgs e)
        {
            OnNewMessageEventHandler?.Invoke(this, e);
        }

        public void NotifyView(string user, string message)
        {
            NewMessageEventArgs args = new NewMessageEventArgs(user, message);
            OnNewMessage(args);
        }
    }
}
