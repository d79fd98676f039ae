/*
 * Provides a movable, resizable overlay whose position and size are set only through its Margin
 * inside the parent. Each edge thumb moves one side and refuses to shrink that dimension to 130 px
 * or less; the move thumb shifts opposing margins equally. Closing raises UnCheckEvent, fades the
 * control out, then removes it from its Panel parent and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for ScreenCurtain.xaml
    /// </summary>
    public partial class ScreenCurtain : UserControl
    {
        /// <summary>
        /// Used only to log failures while closing, at debug level.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ScreenCurtain));
        public event EventHandler Closed;
        /// <summary>
        /// Raised with null arguments at the start of every close, even when the parent isn't a
        /// Panel.
        /// </summary>
        public event EventHandler UnCheckEvent;
        
        public ScreenCurtain()
        {
            InitializeComponent();
        }

        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moving the left margin right shrinks the width; for example, ActualWidth 200 with a
            // +80 drag would leave 120, so it is ignored.
            if (ActualWidth - e.HorizontalChange > 130)
            {
                Margin = new Thickness(Margin.Left + e.HorizontalChange, Margin.Top, Margin.Right, Margin.Bottom);
            }
        }

        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ActualWidth + e.HorizontalChange > 130)
            {
                // Dragging right must reduce the right margin to widen the control, hence the
                // subtraction.
                Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right - e.HorizontalChange, Margin.Bottom);
            }
        }

        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Same rule for height: a bigger top margin means a shorter control.
            if (ActualHeight - e.VerticalChange > 130)
            {
                Margin = new Thickness(Margin.Left, Margin.Top + e.VerticalChange, Margin.Right, Margin.Bottom);
            }
        }

        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ActualHeight + e.VerticalChange > 130)
            {
                Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right, Margin.Bottom - e.VerticalChange);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
			UnCheckEvent?.Invoke(this, null);
			try
            {
                if (Parent != null && Parent is Panel)
                {
                    // Removal waits for the fade to finish; Parent is checked again because it may
                    // have changed meanwhile.
                    AnimationHelper.DisappearSmoothly(this, (c, d) =>
                    {
                        try
                        {
                            if (this.Parent != null)
                            {
                                (Parent as Panel).Children.Remove(this);

                                if (Closed != null)
                                    Closed(this, EventArgs.Empty);
                            }
                        }
                        catch (Exception err)
                        {
                            log.Debug(err.Message);
                            log.Debug(err.StackTrace);
                        }
                    });
                }
            }
            catch (Exception err)
            {
                log.Debug(err.Message);
                log.Debug(err.StackTrace);
            }
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Shifting opposing margins by the same amount moves the control without resizing it.
            Margin = new Thickness(Margin.Left + e.HorizontalChange, Margin.Top + e.VerticalChange, Margin.Right - e.HorizontalChange, Margin.Bottom - e.VerticalChange);
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            CloseBtn_Click(null, null);
            // Marks the touch handled after closing so it doesn't route further.
            e.Handled = true;
        }
    }
}
