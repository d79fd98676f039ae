/*
 * Lets the user choose an arrow style. Each button click stores which ends get arrowheads in Ends
 * and whether the shape is a polyline in IsPolyline, then raises ArrowSelected carrying Ends. Both
 * handlers set these properties before they raise the event, so a subscriber can read IsPolyline
 * from the sender.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Arrow;
using TELVAREN.WPF.Controls.Buttons;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for ArrowPicker.xaml
    /// </summary>
    public partial class ArrowPicker : AnimationPicker
    {
        #region Custom Events

        /// <summary>
        /// Raised when any one of the function is selected
        /// </summary>
        public event ArrowSelectedEventHandler ArrowSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds the last chosen arrow ends; the value is kept between clicks and neither handler
        /// resets it.
        /// </summary>
        public ArrowEnds Ends { get; set; }

        public bool IsPolyline { get; set; }

        #endregion

        #region Constructor

        public ArrowPicker() : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers 

        /// <summary>
        /// Arrow button checked event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Data for this event</param>
        private void ArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a FrameworkElement inside a Panel, because the clicked button and
            // its parent panel are both passed to UncheckButtons.
            FrameworkElement ClickedBtn = sender as FrameworkElement;
            Panel BtnParent = ClickedBtn.Parent as Panel;//get parent

            IsPolyline = false;
            NToggleButton.UncheckButtons(BtnParent, ClickedBtn);

            // A sender that matches none of the three buttons leaves Ends at its previous value,
            // and the event below still carries that value.
            if (sender == NoArrowBtn)
            {
                Ends = ArrowEnds.None;
            }
            else if (sender == OneEndArrowBtn)
            {
                Ends = ArrowEnds.End;
            }
            else if (sender == TwoEndArrowBtn)
            {
                Ends = ArrowEnds.Both;
            }

            if (ArrowSelected != null)
            {
                // The event args hold only Ends; subscribers read IsPolyline from the picker.
                ArrowSelected(this, new ArrowSelectedEventArgs(Ends));
            }
        }

        private void PolyLineBtn_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement ClickedBtn = sender as FrameworkElement;
            Panel BtnParent = ClickedBtn.Parent as Panel;//get parent

            NToggleButton.UncheckButtons(BtnParent, ClickedBtn);

            IsPolyline = true;
            if (sender == PolyLineBtn)
            {
                Ends = ArrowEnds.None;
            }
            else if (sender == PolyLineOneEndBtn)
            {
                Ends = ArrowEnds.End;
            }
            else if (sender == PolyLineTwoEndsBtn)
            {
                Ends = ArrowEnds.Both;
            }
            else if (sender == PolyLineOneStartBtn)
            {
                // Only the polyline group offers the start-only arrowhead, ArrowEnds.Start.
                Ends = ArrowEnds.Start;
            }
            if (ArrowSelected != null)
            {
                ArrowSelected(this, new ArrowSelectedEventArgs(Ends));
            }
        }

        #endregion
    }

}
