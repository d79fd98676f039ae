/*
 * Extends TextBox with an EnterPressed event and a flag telling whether the text is non-empty
 * after the user's own editing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls
{
    /// <summary>
    /// Text box of the ExtendedInkField: reports Enter and whether the user has typed
    /// </summary>
    public class WritingTextBox : TextBox
    {
        public event EventHandler EnterPressed;

        public bool IsTextChanged { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handling runs first, so the Enter key has already been processed by the
            // TextBox when EnterPressed fires.
            base.OnKeyDown(e);

            if (e.Key == Key.Enter)
            {
                EnterPressed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // The flag changes only while the box has keyboard focus. Text set from code while the
            // box is unfocused leaves it as it was. Emptying the box while focused clears it.
            if (IsKeyboardFocusWithin)
            {
                IsTextChanged = !string.IsNullOrEmpty(Text);
            }
        }
    }
}
