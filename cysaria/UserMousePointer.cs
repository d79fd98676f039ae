/*
 * Draws a remote user's cursor as an arrow shape with a name label beside it, both stacked in one
 * Grid that becomes the control's content. The arrow's fill follows the control's own Foreground,
 * so setting Foreground recolours it. UserName reads and writes the label text directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Cursor of a remote user in the live room: a coloured arrow with the user's name.
    /// </summary>
    public class UserMousePointer : UserControl
    {
        /// <summary>
        /// Created in the constructor. UserName has no storage of its own and reads and writes this
        /// block's Text.
        /// </summary>
        private readonly TextBlock NameText;

        public string UserId { get; set; }

        public string UserName
        {
            get { return NameText.Text; }
            set { NameText.Text = value; }
        }

        public UserMousePointer()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            // Hit testing skips the pointer, so clicks reach whatever lies under it on the board.
            IsHitTestVisible = false;

            Path arrow = new Path
            {
                Data = Geometry.Parse("M0,0 L0,18 L5,13 L9,21 L12,20 L8,12 L14,12 Z"),
                Stroke = Brushes.White,
                StrokeThickness = 1
            };
            // Source = this makes the fill track this control's Foreground, including any value it
            // inherits.
            arrow.SetBinding(Shape.FillProperty, new Binding("Foreground") { Source = this });

            // The arrow spans 0 to 14 in x and 0 to 21 in y, so a margin of 14,18 places the
            // label's corner near the arrow's lower right.
            NameText = new TextBlock { Margin = new Thickness(14, 18, 0, 0), FontSize = 12 };

            Grid grid = new Grid();
            grid.Children.Add(arrow);
            grid.Children.Add(NameText);
            Content = grid;
        }
    }
}
