/*
 * Offers two eraser modes and three clear actions, and reports each one to the host as a plain
 * event. The point and stroke buttons are toggles that share a parent panel. Trigger lets the host
 * re-raise the event for whichever mode is currently checked. The clear buttons only raise their
 * events and do not touch the toggles.
 */
using TELVAREN.WPF.Controls.Buttons;
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for EraserPicker.xaml
    /// </summary>
    public partial class EraserPicker : AnimationPicker
    {
        public event EventHandler PointEraserSelected;
        public event EventHandler StrokeEraserSelected;
        public event EventHandler EraseAllClicked;
        public event EventHandler EraseObjectsClicked;
        public event EventHandler EraseStrokesClicked;
        
        public EraserPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Point mode is the fallback: whenever StrokeEraser is not checked, PointEraserSelected is
        /// raised.
        /// </summary>
        public void Trigger()
        {
            if (StrokeEraser.IsChecked.Value)
            {
                if (StrokeEraserSelected != null)
                {
                    StrokeEraserSelected.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                if (PointEraserSelected != null)
                {
                    PointEraserSelected.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void PointEraser_Click(object sender, RoutedEventArgs e)
        {
            // The parent panel and this button go to NToggleButton.UncheckButtons before the event
            // is raised, so handlers see the toggle state that call leaves behind.
            NToggleButton.UncheckButtons(PointEraser.Parent as System.Windows.Controls.Panel, PointEraser);
            if (PointEraserSelected != null)
            {
                PointEraserSelected.Invoke(this, EventArgs.Empty);
            }
        }

        private void StrokeEraser_Click(object sender, RoutedEventArgs e)
        {
            NToggleButton.UncheckButtons(StrokeEraser.Parent as System.Windows.Controls.Panel, StrokeEraser);
            if (StrokeEraserSelected != null)
            {
                StrokeEraserSelected.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The three clear buttons raise EraseStrokesClicked, EraseObjectsClicked and
        /// EraseAllClicked respectively. Unlike the mode buttons, they leave the toggles alone.
        /// </summary>
        private void AllStrokeEraser_Click(object sender, RoutedEventArgs e)
        {
            if (EraseStrokesClicked != null)
            {
                EraseStrokesClicked.Invoke(this, EventArgs.Empty);
            }
        }

        private void AllObjEraser_Click(object sender, RoutedEventArgs e)
        {
            if (EraseObjectsClicked != null)
            {
                EraseObjectsClicked.Invoke(this, EventArgs.Empty);
            }
        }

        private void AllEraser_Click(object sender, RoutedEventArgs e)
        {
            if (EraseAllClicked != null)
            {
                EraseAllClicked.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
