/*
 * Keeps a row of color swatches and reports the chosen one as a Brush. A press records the element
 * under the mouse, and a release on that same element highlights the swatch and raises
 * BrushSelected. A double press instead opens a color dialog, and the dialog's result repaints the
 * pressed swatch. HandleColor is the shared step that moves the gray highlight and updates
 * SelectedBrush from the swatch's fill.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : AnimationPicker
    {
        public event BrushSelectedEventHandler BrushSelected;

        public Brush SelectedBrush { get; set; }

        public ColorPicker() : base()
        {
            InitializeComponent();
            // Black is the starting selection; opaque black is also what the dialog is seeded with
            // when the selection isn't a solid color.
            SelectedBrush = Brushes.Black;
        }

        /// <summary>
        /// Element that received the last press. A release counts as a pick only on that same
        /// element, and the field is cleared after a pick.
        /// </summary>
        private object MouseDownOn;

        private void HandleRightButtonDown(object origSource)
        {
            System.Windows.Forms.ColorDialog cp = new System.Windows.Forms.ColorDialog();

            // The dialog is seeded with the current solid color, copied channel by channel from
            // the WPF color into a System.Drawing color.
            if (SelectedBrush is SolidColorBrush)
            {
                SolidColorBrush sc = SelectedBrush as SolidColorBrush;
                cp.Color = System.Drawing.Color.FromArgb(sc.Color.A, sc.Color.R, sc.Color.G, sc.Color.B);
            }
            else
            {
                cp.Color = System.Drawing.Color.FromArgb(255, 0, 0, 0);
            }

            // Cancelling leaves the swatches, the selection and the event untouched.
            if (cp.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectedBrush = new SolidColorBrush(Color.FromArgb(cp.Color.A, cp.Color.R, cp.Color.G, cp.Color.B));
                HandleColor(origSource, (SelectedBrush as SolidColorBrush).Color, true);
                if (BrushSelected != null)
                {
                    BrushSelected.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
                }
            }

        }

        /// <summary>
        /// Each child of ColorStack is treated as a Border holding an Ellipse. A hit on either the
        /// border or the ellipse resolves to the same pair.
        /// </summary>
        private void HandleColor(object ele, Color color, bool customcolor)
        {
            foreach (UIElement ui in ColorStack.Children)
            {
                (ui as Border).BorderBrush = Brushes.Transparent;
            }

            System.Windows.Shapes.Ellipse except = null;
            Border transback = null;

            if (ele is System.Windows.Shapes.Ellipse)
            {
                except = ele as System.Windows.Shapes.Ellipse;
                transback = except.Parent as Border;
            }
            else if (ele is Border)
            {
                transback = ele as Border;
                except = transback.Child as System.Windows.Shapes.Ellipse;
            }

            // If the hit was on neither part, every highlight is still cleared but SelectedBrush
            // keeps its old value.
            if (except != null && transback != null)
            {
                transback.BorderBrush = Brushes.Gray;
                if (customcolor)
                {
                    except.Fill = new SolidColorBrush(color);
                }
                // A fill that isn't a SolidColorBrush makes SelectedBrush null.
                SelectedBrush = except.Fill as SolidColorBrush;
            }
        }

        private void ColorStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MouseDownOn != null && MouseDownOn == e.OriginalSource)
            {
                // The color argument is ignored when customcolor is false; the swatch's own fill
                // becomes the selection.
                HandleColor(e.OriginalSource, new Color(), false);
                if (BrushSelected != null)
                {
                    BrushSelected.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
                }
                MouseDownOn = null;
            }
        }

        private void ColorStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDownOn = e.OriginalSource;
            // A press with ClickCount above 1 opens the color dialog for the pressed element.
            // Marking the event handled stops it from routing further.
            if (e.ClickCount > 1)
            {
                HandleRightButtonDown(e.OriginalSource);
            }

            e.Handled = true;
        }
    }
}
