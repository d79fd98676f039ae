using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Name entry (rename, export to the library) shown inside an EmptyDialog
    /// </summary>
    public partial class InputNameDialog : UserControl
    {
        private IEmptyDialog ParentDialog;

        public event EventHandler InputFinished;

        public object Argument { get; set; }

        public bool StopClosing { get; set; }

        public Vector Translation { get; set; }

        public string Text
        {
            get
            {
                return NameTextBox.Text;
            }
            set
            {
                NameTextBox.Text = value;
            }
        }

        public InputNameDialog(IEmptyDialog parent)
        {
            InitializeComponent();

            ParentDialog = parent;
        }

        /// <summary>
        /// Raises InputFinished, then closes the parent unless a handler set StopClosing to true.
        /// The flag is reset first, so a veto from an earlier Enter or OK does not carry over to
        /// this attempt.
        /// </summary>
        private void Finish()
        {
            StopClosing = false;

            InputFinished?.Invoke(this, EventArgs.Empty);

            if (!StopClosing && ParentDialog != null)
            {
                ParentDialog.Close();
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Finish();
        }

        private void NameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Finish();
            }
        }
    }
}
