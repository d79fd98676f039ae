/*
 * Presents supplied content in a full-width strip, 152 units high and docked to the bottom, with
 * previous, next and close controls. Prev and Next are reported only through events, so the host
 * decides what paging means. Show and Close each play a named storyboard resource. When the close
 * animation finishes, the control removes itself from its parent Panel and then raises Closed.
 */
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for HorizontalPageDialog.xaml
    /// </summary>
    public partial class HorizontalPageDialog : UserControl, IAnimateable, ICanIgnoreTransform
    {
        Orientation _orientation;

        public event EventHandler PrevClicked;
        public event EventHandler NextClicked;

        /// <summary>
        /// Only Horizontal is handled; any other value is ignored and the stored orientation stays
        /// unchanged.
        /// </summary>
        new public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (value == Orientation.Horizontal)
                {
                    this.HorizontalAlignment = HorizontalAlignment.Stretch;
                    this.VerticalAlignment = VerticalAlignment.Bottom;
                    this.Width = Double.NaN;
                    this.Height = 152;
                    _orientation = Orientation.Horizontal;
                }
            }
        }

        /// <summary>
        /// The getter always returns false; assigning to the setter has no effect on it.
        /// </summary>
        public bool IsTransformAllowed { get => false; set => value = false; }

        public HorizontalPageDialog()
        {
            InitializeComponent();
            this.Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Replaces the content, so the panel never holds more than the one element added last.
        /// </summary>
        public void SetContent(FrameworkElement e)
        {
            this.MainContent.Children.Clear();
            this.MainContent.Children.Add(e);
        }

        public event EventHandler Closed;

        public new void Close()
        {
            // Detaching before attaching keeps exactly one Completed handler, so repeated Close
            // calls don't remove the control or raise Closed more than once per animation.
            var board = (System.Windows.Media.Animation.Storyboard)FindResource("CloseBoard");
            board.Completed -= CloseBoard_Completed;
            board.Completed += CloseBoard_Completed;
            board.Begin();
        }

        /// <summary>
        /// The control is removed only if its parent is a Panel; inside any other container it
        /// stays in the tree, but Closed is still raised.
        /// </summary>
        private void CloseBoard_Completed(object sender, EventArgs e)
        {
            if (this.Parent != null && this.Parent is Panel)
                (this.Parent as Panel).Children.Remove(this);

            if (Closed != null) Closed(this, EventArgs.Empty);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only plays the entry animation; the control must already be in the visual tree for it to
        /// be seen.
        /// </summary>
        public new void Show()
        {
            var board = (System.Windows.Media.Animation.Storyboard)FindResource("PopupBoard");
            board.Begin();
        }

        /// <summary>
        /// Mouse and touch handlers raise the same event, so subscribers don't need to tell the
        /// input kinds apart.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PrevClicked != null) PrevClicked(this, EventArgs.Empty);
        }

        private void PrevBtn_TouchUp(object sender, TouchEventArgs e)
        {
            if (PrevClicked != null) PrevClicked(this, EventArgs.Empty);
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (NextClicked != null) NextClicked(this, EventArgs.Empty);
        }

        private void NextBtn_TouchUp(object sender, TouchEventArgs e)
        {
            if (NextClicked != null) NextClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marking the feedback handled stops the window from being shifted when a touch
        /// manipulation hits its limits.
        /// </summary>
        private void UserControl_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
