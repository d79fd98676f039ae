/*
 * Settings window for a ClickReveal. The constructor copies the control's shape type, text, border
 * visibility and colours into plain properties, and the control is left untouched until OK writes
 * them back. Clicking either colour box opens a ColorDialog and refreshes that swatch only when
 * the choice is accepted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace TELVAREN.Widgets
{
    /// <summary>
    /// Interaction logic for ClickRevealDialog.xaml
    /// </summary>
    public partial class ClickRevealDialog : Window
    {
        private ClickReveal theControl;

        /// <summary>
        /// The values are copied before InitializeComponent, so they are already set when the
        /// window's content loads. The casts require a ClickReveal whose stroke and fill are
        /// SolidColorBrushes. Fill alpha is forced to 255, so a control currently revealing, at
        /// alpha 0, still shows its real colour in the swatch.
        /// </summary>
        public ClickRevealDialog(TELVARENControl theControl)
        {
            this.theControl = theControl as ClickReveal;
            ShapeType = this.theControl.ShapeType;
            MessageText = this.theControl.TheText.Text;          
            HideBorder = (this.theControl.TheShape.StrokeThickness == 0);
            BorderColor = (this.theControl.TheShape.Stroke as SolidColorBrush).Color;
            var theColor = (this.theControl.TheShape.Fill as SolidColorBrush).Color;
            theColor.A = 255;
            FillColor = theColor;

            InitializeComponent();
            
            FillColorbox.Background = new SolidColorBrush(FillColor);
            BorderColorbox.Background = new SolidColorBrush(BorderColor);
        }

        public ClickReveal.EShapeType ShapeType { get; set; }
        public string MessageText { get; set; }
        public bool HideBorder { get; set; }
        public Color FillColor { get; set; }
        public Color BorderColor { get; set; }

        public static Array GetShapeTypes()
        {
            return Enum.GetValues(typeof(ClickReveal.EShapeType));
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Color theFillColor = FillColor;
            // The alpha is put back to match the current reveal state, so confirming the dialog
            // neither uncovers nor covers the text.
            if (theControl.IsRevealing == true)
                theFillColor.A = 0;
            else
                theFillColor.A = 255;
            // Runs on the control's dispatcher. Setting ShapeType rebuilds the geometry through
            // the control's property callback.
            theControl.Dispatcher.Invoke(new Action(() =>
                {
                    theControl.ShapeType = ShapeType;
                    theControl.TheText.Text = MessageText;
                    theControl.TheShape.StrokeThickness = (HideBorder == false) ? ClickReveal.BorderThick : 0;
                    theControl.ShapeFill = new SolidColorBrush(theFillColor);
                    theControl.ShapeBorder = new SolidColorBrush(BorderColor);
                }), null);
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FillColorbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ColorDialog theColorDialog = new ColorDialog(FillColor);
            // ShowDialog returns a nullable bool; Equals(true) treats both false and null as
            // cancel, which keeps the previous colour.
            if (theColorDialog.ShowDialog().Equals(true))
            {
                FillColor = theColorDialog.SelectedColor;
                FillColorbox.Background = new SolidColorBrush(FillColor);
            }
        }

        private void BorderColorbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ColorDialog theColorDialog = new ColorDialog(BorderColor);
            if (theColorDialog.ShowDialog().Equals(true))
            {
                BorderColor = theColorDialog.SelectedColor;
                BorderColorbox.Background = new SolidColorBrush(BorderColor);
            }
        }
    }
}
