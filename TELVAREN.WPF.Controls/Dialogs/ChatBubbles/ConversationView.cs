using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Dialogs.ChatBubbles
{
    /// <summary>
    /// Shows the messages of the data context as bubbles: user on the right, Eins on the left
    /// </summary>
    public class ConversationView : ItemsControl
    {
        public ConversationView()
        {
            // A binding with no path binds ItemsSource to the DataContext itself, so the data
            // context must be an enumerable of messages.
            SetBinding(ItemsSourceProperty, new Binding());
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            Message msg = item as Message;
            ContentPresenter presenter = element as ContentPresenter;
            // Items that are not a Message, or containers that are not a ContentPresenter, keep
            // the default presentation.
            if (msg == null || presenter == null)
            {
                return;
            }

            bool isUser = msg.Side == MessageSide.User;
            // For example, a user message gets a 60 left and 5 right margin. The top gap is 2
            // after a message from the same side and 10 otherwise, and width is capped at 400.
            Border bubble = new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(8, 5, 8, 5),
                Margin = new Thickness(isUser ? 60 : 5, msg.PrevSide == msg.Side ? 2 : 10, isUser ? 5 : 60, 0),
                MaxWidth = 400,
                Background = isUser ? new SolidColorBrush(Color.FromRgb(0xDC, 0xF1, 0xFF)) : new SolidColorBrush(Color.FromRgb(0xEE, 0xEE, 0xEE)),
                HorizontalAlignment = isUser ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                Child = new TextBlock { Text = msg.Text, TextWrapping = TextWrapping.Wrap }
            };
            presenter.Content = bubble;
        }
    }
}
