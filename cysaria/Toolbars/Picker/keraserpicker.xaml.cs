/*
 * Offers two eraser modes, point and stroke, plus an erase-all button and a five-stop size slider,
 * and reports each choice through its events. The two mode buttons act as one group: checking one
 * clears its siblings in the same panel and raises the matching event, and only the point event
 * carries SelectedThickness. TriggerEraser enables the slider by setting IsEraserSelected and
 * re-announces whichever mode is checked. Any slider change switches the picker to point erasing
 * at the new size.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.QUATELOR.ScratchPad.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KEraserPicker.xaml
    /// </summary>
    public partial class KEraserPicker : AnimationPickerVertical
    {
        #region Properties
        public double SelectedThickness { get; set; }
        
        #endregion

        #region Fields
        public bool IsEraserSelected { get; set; }
        #endregion

        #region Events

        public event EventHandler EraseAllClicked;
        public event EventHandler EraserSizeChanged;

        public event LineStyleSelectedEventHandler PointEraserSelected;
        public event EventHandler StrokeEraserSelected;
        public event EventHandler CloseSubMenuEvent;
        #endregion

        /// <summary>
        /// Starts in point mode at the middle stop: slider value 0.5 matches the 60 that
        /// Slider_ValueChanged maps to that stop. IsEraserSelected is still false here, so setting
        /// the slider raises no events.
        /// </summary>
        public KEraserPicker():base()
        {
            InitializeComponent();
            NToggleButton.UncheckButtons(PointEraserBtn.Parent as System.Windows.Controls.Panel, PointEraserBtn);
            eraserSize.Text = "60";
            eraserSlider.Value = .5;
            SelectedThickness = 60;
        }

        private void AllEraser_Click(object sender, RoutedEventArgs e)
        {
            // The sub-menu is asked to close before EraseAllClicked is raised; CloseSubMenuEvent
            // is sent with null event args.
            this.CloseSubMenuEvent?.Invoke(this, null);
            EraseAllClicked?.Invoke(this, EventArgs.Empty);
        }

        private void PointEraserBtn_Checked(object sender, RoutedEventArgs e)
        {
            NToggleButton.UncheckButtons(PointEraserBtn.Parent as System.Windows.Controls.Panel, PointEraserBtn);
            PointEraserSelected(this, new LineStyleSelectedEventArgs(SelectedThickness));
        }

        private void StrokeEraserBtn_Checked(object sender, RoutedEventArgs e)
        {
            NToggleButton.UncheckButtons(StrokeEraserBtn.Parent as System.Windows.Controls.Panel, StrokeEraserBtn);
            StrokeEraserSelected(this, null);
        }

        internal void TriggerEraser()
        {
            IsEraserSelected = true;
            // If neither mode button is checked, only the flag is set and no mode event is raised.
            if (PointEraserBtn.IsChecked == true)
            {
                PointEraserSelected(this, new LineStyleSelectedEventArgs(SelectedThickness));
            }
            else if (StrokeEraserBtn.IsChecked == true)
            {
                StrokeEraserSelected(this, null);
            }
        }

        /// <summary>
        /// Stops 0, 0.25, 0.5, 0.75 and 1 map to sizes 20 to 100 in steps of 20; for example, 0.25
        /// gives 40. Any other value keeps the previous size but still raises the events below.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsEraserSelected)
            {
                PlaySoundHelper.PlaySound();

                switch (e.NewValue)
                {
                    case double i when (i == 0):
                        SelectedThickness = 20;
                        break;
                    case double i when (i == .25):
                        SelectedThickness = 40;
                        break;
                    case double i when (i == .50):
                        SelectedThickness = 60;
                        break;
                    case double i when (i == .75):
                        SelectedThickness = 80;
                        break;
                    case double i when (i == 1):
                        SelectedThickness = 100;
                        break;
                    default:
                        break;
                }

                // Resizing always leaves the point eraser checked and the stroke eraser unchecked,
                // since only PointEraserSelected carries a thickness.
                if (StrokeEraserBtn != null)
                {
                    StrokeEraserBtn.IsChecked = false;
                }

                if (PointEraserBtn != null)
                {
                    PointEraserBtn.IsChecked = true;
                }

                PointEraserSelected(this, new LineStyleSelectedEventArgs(SelectedThickness));
                EraserSizeChanged(this, null);

                eraserSize.Text = SelectedThickness.ToString();
            }
        }
    }
}
