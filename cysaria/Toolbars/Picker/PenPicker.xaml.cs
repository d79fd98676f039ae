/*
 * Turns clicks on the pen-type toggles, the stamp button and the smoothing and recognition buttons
 * into events for the owner. Each pen, marker and magic click records whether the magic pen is
 * active. It hands its own button and that button's parent panel to NToggleButton.UncheckButtons.
 * It then raises a LineStyleSelectedEventArgs with thickness -1 and an ellipse tip, and the three
 * differ only in the two flags. Pre- and post-smoothing are kept mutually exclusive by setting
 * both buttons' IsChecked directly.
 */
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for PenPicker.xaml
    /// </summary>
    public partial class PenPicker : AnimationPicker       
    {
        public event LineStyleSelectedEventHandler LineStyleSelected;
        public event LineStyleSelectedEventHandler MarkerSelected;
        public event LineStyleSelectedEventHandler MagicSelected;
        public event LineStyleSelectedEventHandler SolidPenSelected;
        public event System.EventHandler StampSelected;
        public event System.EventHandler IntelliPenSelected;
        public event System.EventHandler PreSmoothingSelected;
        public event System.EventHandler PostSmoothingSelected;
        /// <summary>
        /// True only after the magic toggle was clicked; pen and marker clicks reset it, while a
        /// stamp click leaves it unchanged.
        /// </summary>
        public bool IsMagicPenEnabled { get; set; }
        public PenPicker()
        {
            InitializeComponent();
            this.StampBtn.Click += new RoutedEventHandler(StampBtn_Click);
            this.IsMagicPenEnabled = false;
        }

        private void StampBtn_Click(object sender, RoutedEventArgs e)
        {
            NToggleButton.UncheckButtons((this.PenStroke.Parent as Panel), this.StampBtn);

            if (this.StampSelected != null)
            {
                // Raised with null event args, unlike the other plain events which pass
                // EventArgs.Empty, so handlers must not read e.
                this.StampSelected(this, null);
            }
        }

        private void PenStroke_Click(object sender, RoutedEventArgs e)
        {
            this.IsMagicPenEnabled = false;
            NToggleButton.UncheckButtons((this.PenStroke.Parent as Panel), this.PenStroke);
            if (this.SolidPenSelected != null)
            {
                this.SolidPenSelected(this, new LineStyleSelectedEventArgs(-1, StylusTip.Ellipse, false, false));
            }
        }
        private void MarkerStroke_Click(object sender, RoutedEventArgs e)
        {
            this.IsMagicPenEnabled = false;
            NToggleButton.UncheckButtons((this.MarkerStroke.Parent as Panel), this.MarkerStroke);
            if (this.MarkerSelected != null)
            {
                // The marker is the only choice that sets the third flag, and the only one that
                // sets an explicit HighlighterThickness of 32 on the args.
                this.MarkerSelected(this, new LineStyleSelectedEventArgs(-1, StylusTip.Ellipse, true, false) { HighlighterThickness = 32 });
            }
        }

        private void MagicStroke_Click(object sender, RoutedEventArgs e)
        {
            this.IsMagicPenEnabled = true;
            NToggleButton.UncheckButtons((this.MagicStroke.Parent as Panel), this.MagicStroke);
            if (this.MagicSelected != null)
            {
                // The magic pen sets the fourth flag instead.
                this.MagicSelected(this, new LineStyleSelectedEventArgs(-1, StylusTip.Ellipse, false, true));
            }
        }

        private void PostSmoothingBtn_Click(object sender, RoutedEventArgs e)
        {
            // Whatever state the click left the buttons in, the clicked one ends checked and the
            // other unchecked.
            this.PreSmoothingBtn.IsChecked = false;
            this.PostSmoothingBtn.IsChecked = true;
            if(this.PostSmoothingSelected != null)
            {
                this.PostSmoothingSelected(this, System.EventArgs.Empty);
            }
        }

        private void PreSmoothingBtn_Click(object sender, RoutedEventArgs e)
        {
            this.PostSmoothingBtn.IsChecked = false;
            this.PreSmoothingBtn.IsChecked = true;
            if (this.PreSmoothingSelected!= null)
            {
                this.PreSmoothingSelected(this, System.EventArgs.Empty);
            }
        }

        private void IntelliPenBtn_Click(object sender, RoutedEventArgs e)
        {          
            // No button state changes here; only the event is raised.
            if (this.IntelliPenSelected != null)
            {
                this.IntelliPenSelected(this, System.EventArgs.Empty);
            }
        }
    }
}
