/*
 * Keeps one shape toggle in SelectPanel checked at a time and tells the owner which shape, or the
 * recognition mode, was chosen. Each click handler passes its named button to HandleButtons and
 * then raises ShapeSelected with the matching ShapeEnum, or ShapeRecognitionClicked for the
 * recognition button.
 */
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.WPF.Controls.Buttons;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for ShapePicker.xaml
    /// </summary>
    public partial class ShapePicker : AnimationPicker, IPicker
    {
        public event EventHandler ShapeRecognitionClicked = null;
        public event EventArguments.ShapeSelectedEventHandler ShapeSelected = null;

        public ShapePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forces the given toggle back to checked, so a click on an already-checked button cannot
        /// clear it, then passes it to UncheckButtons for SelectPanel; null skips the first step.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender != null && sender is NToggleButton)
            {
                //Allow current button's IsChecked status to remain as is
                if ((sender as NToggleButton).IsChecked == false)
                {
                    (sender as NToggleButton).IsChecked = true;
                }
            }
            NToggleButton.UncheckButtons(this.SelectPanel, sender);
        }

        private void DrawingRecoInputBtn_Click(object sender, RoutedEventArgs e)
        {
            // Recognition shares the same toggle group as the shapes but raises its own event
            // instead of ShapeSelected.
            HandleButtons(this.DrawingRecoInputBtn);
            
            if (this.ShapeRecognitionClicked != null)
            {
                this.ShapeRecognitionClicked(this, EventArgs.Empty);
            }
        }

        private void CircleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(this.CircleShapeInputBtn);
            OnShapeSelected(ShapeEnum.Ellipse);
        }

        private void TriangleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(this.TriangleShapeInputBtn);
            OnShapeSelected(ShapeEnum.Triangle);
        }

        private void RectShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(this.RectShapeInputBtn);
            OnShapeSelected(ShapeEnum.Rectangle);
        }

        private void HexagonShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(this.HexagonShapeInputBtn);
            OnShapeSelected(ShapeEnum.Hexagon);
        }

        protected void OnShapeSelected(ShapeEnum shape)
        {
            if (this.ShapeSelected != null)
            {
                this.ShapeSelected(this, new QUATELOR.ScratchPad.Toolbars.Picker.EventArguments.ShapeSelectedEventArgs(shape));
            }
        }

        #region IPicker 

        public void DeselectAll()
        {
            // Null means no button is forced checked and none is handed over as the one to keep.
            HandleButtons(null);
        }
 
        #endregion IPicker
    }
}
