/*
 * A text field paired with a confirm button: InputString reads and writes the field's text
 * directly, and clicking the button raises Confirmed with empty arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls
{
    /// <summary>
    /// Text entry with a confirm button
    /// </summary>
    public partial class ExtendedInkField : UserControl
    {
        public event EventHandler Confirmed;

        public string InputString
        {
            get
            {
                return WritingField.Text;
            }
            set
            {
                WritingField.Text = value;
            }
        }

        /// <summary>
        /// Write-only; hiding collapses the button, so it also gives up its layout space.
        /// </summary>
        public bool ConfirmButtonVisible
        {
            set
            {
                ConfirmBtn.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ExtendedInkField()
        {
            InitializeComponent();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the null check makes a click do nothing.
            Confirmed?.Invoke(this, EventArgs.Empty);
        }
    }
}
