/*
 * Vertical picker for drawing tools. Each button's click handler records a tracking event, marks
 * that button as the checked one in SelectPanel, and then raises one of three events. The ellipse,
 * triangle, rectangle and hexagon buttons raise ShapeSelected with the matching ShapeEnum value,
 * and the smart-draw button raises ShapeRecognitionClicked. The line and arrow buttons go through
 * ArrowBtn_Click, which sets Ends and IsPolyline before raising ArrowSelected. DeselectAll reuses
 * the same button helper with no sender.
 */
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using System;
using System.Windows;
using System.Windows.Controls;

using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Arrow;
using TELVAREN.WPF.Controls.Buttons;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KShapePicker.xaml
    /// </summary>
    public partial class KShapePicker : AnimationPickerVertical, IPicker
    {
        #region [Events]
        /// <summary>
        /// Occurs when shape recognition pick option is clicked
        /// </summary>
        public event EventHandler ShapeRecognitionClicked;
        /// <summary>
        /// Occurs when shape is selected
        /// </summary>
        public event ShapeSelectedEventHandler ShapeSelected;
        /// <summary>
        /// Arrows ends
        /// </summary>
        public ArrowEnds Ends { get; set; }
        /// <summary>
        /// If arrow polyline
        /// </summary>
        public bool IsPolyline { get; set; }
        /// <summary>
        /// Occurs when arrow is selected
        /// </summary>
        public event ArrowSelectedEventHandler ArrowSelected;
        #endregion

        #region [Ctor]
        /// <summary>
        /// Initializes a new instance of the <see cref="KShapePicker"/> class.
        /// </summary>
        public KShapePicker()
        {
            InitializeComponent();
        }
        #endregion

        #region [Event Handlers]
        /// <summary>
        /// Forces a toggle-button sender to checked, then gives SelectPanel and the sender to
        /// NToggleButton.UncheckButtons. IsChecked is a nullable bool, so only a false state is
        /// switched, and a null sender skips the first step entirely.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender != null && sender is NToggleButton) {
                if (((sender as NToggleButton).IsChecked) == false)
                    (sender as NToggleButton).IsChecked = true;
            }
            NToggleButton.UncheckButtons(SelectPanel, sender);
        }
        private void DrawingRecoInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Smart Draw Selected");
			HandleButtons(DrawingRecoInputBtn);
			if (ShapeRecognitionClicked != null)
                ShapeRecognitionClicked.Invoke(this, EventArgs.Empty);
        }
        private void CircleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Circle Selected");
			HandleButtons(CircleShapeInputBtn);
            OnShapeSelected(ShapeEnum.Ellipse);
        }
        private void TriangleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Triangle Selected");
			HandleButtons(TriangleShapeInputBtn);
            OnShapeSelected(ShapeEnum.Triangle);
        }
        private void RectShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Rectangle Selected");
			HandleButtons(RectShapeInputBtn);
            OnShapeSelected(ShapeEnum.Rectangle);
        }
        private void HexagonShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Hexagon Selected");
			HandleButtons(HexagonShapeInputBtn);
            OnShapeSelected(ShapeEnum.Hexagon);
        }
        /// <summary>
        /// Line and arrow share ArrowBtn_Click, which tells them apart by comparing the sender it
        /// receives, so the button field itself is passed rather than this handler's sender.
        /// </summary>
        private void LineShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Line Selected");
			HandleButtons(LineShapeInputBtn);
			ArrowBtn_Click(LineShapeInputBtn, e);
        }
        private void ArrowShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Arrow Selected");
			HandleButtons(ArrowShapeInputBtn);
			ArrowBtn_Click(ArrowShapeInputBtn, e);
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// Call Shape selected
        /// </summary>
        /// <param name="shape"></param>
        protected void OnShapeSelected(ShapeEnum shape)
        {
            // Raised with this picker as sender; nothing happens when no handler is attached.
            if (ShapeSelected != null)
                ShapeSelected.Invoke(this, new ShapeSelectedEventArgs(shape));
        }

        /// <summary>
        /// The public Ends and IsPolyline hold the last arrow choice. Every call resets IsPolyline
        /// to false. The line button gives ArrowEnds.None and the arrow button gives ArrowEnds.End,
        /// while any other sender leaves Ends at its previous value before ArrowSelected carries it
        /// out.
        /// </summary>
        private void ArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            IsPolyline = false;
            if (sender == LineShapeInputBtn)
                Ends = ArrowEnds.None;
            else if (sender == ArrowShapeInputBtn)
                Ends = ArrowEnds.End;

            if (ArrowSelected != null)
                ArrowSelected.Invoke(this, new ArrowSelectedEventArgs(Ends));
        }

        /// <summary>
        /// Deselect all buttons
        /// </summary>
        public void DeselectAll()
        {
            // Passing null skips the force-checked step and only runs UncheckButtons on
            // SelectPanel.
            HandleButtons(null);
        }
        #endregion
    }
}
