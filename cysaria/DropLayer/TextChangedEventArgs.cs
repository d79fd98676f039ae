/*
 * Carries a TextBlock's text before and after a change, together with the TextBlock itself, to
 * event handlers.
 */
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class TextChangedEventArgs
    {
        public string OldText { get; set; }
        public string NewText { get; set; }

        public TextBlock Target { get; set; }
        public TextChangedEventArgs(string oldtext, string newtext, TextBlock target)
        {
            this.OldText = oldtext;
            this.NewText = newtext;
            this.Target = target;
        }
    }
}
