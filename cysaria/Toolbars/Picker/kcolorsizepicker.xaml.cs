/*
 * Lets the user choose a pen colour from a row of swatches and a pen thickness from a five-stop
 * slider, and reports each choice through BrushSelected and ThicknessSelected. A swatch counts as
 * clicked only when the mouse is pressed and released on the same element; HandleColor then moves
 * the highlight border to that swatch and takes its fill as SelectedBrush. On load the picker
 * adopts its Foreground as the starting colour and highlights a preset border chosen by its Tag.
 * The slider does nothing until TriggerPicker sets IsKPickerSelected; after that, each stop picks
 * one entry of DefaultValues.
 */
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using log4net;
using System.Reflection;
using System.Windows.Ink;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KColorSizePicker.xaml
    /// </summary>
    public partial class KColorSizePicker : AnimationPickerVertical
    {
        #region Global Variables
        /// <summary>
        /// Element pressed in ColorStack_MouseDown; it is compared by reference on mouse up and
        /// cleared after a completed click.
        /// </summary>
        private object MouseDownOnColor;
        private object MouseDownOnSize;

        protected static readonly ILog log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Events

        public event BrushSelectedEventHandler BrushSelected;
        public event LineStyleSelectedEventHandler ThicknessSelected;

        #endregion
        #region Dependency properties

        /// <summary>
        /// A plain CLR property rather than a dependency property, so changing it raises no
        /// property notification; listeners learn of new colours only through BrushSelected.
        /// </summary>
        public Brush SelectedBrush { get; set; }

        public double SelectedThickness
        {
            get { return (double)GetValue(SelectedThicknessProperty); }
            set { SetValue(SelectedThicknessProperty, value); }
        }

        public static readonly DependencyProperty SelectedThicknessProperty =
            DependencyProperty.Register("SelectedThickness", typeof(double),
            typeof(KColorSizePicker), new PropertyMetadata((double)0));

        public double[] DefaultValues
        {
            get { return (double[])GetValue(DefaultValuesProperty); }
            set { SetValue(DefaultValuesProperty, value); }
        }

        /// <summary>
        /// Read by Slider_ValueChanged at indexes 0 to 4, one thickness per slider stop; the
        /// default metadata supplies five zeros.
        /// </summary>
        public static readonly DependencyProperty DefaultValuesProperty =
            DependencyProperty.Register("DefaultValues", typeof(double[]),
            typeof(KColorSizePicker), new PropertyMetadata(new double[5]) { });

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double),
            typeof(KColorSizePicker), new PropertyMetadata((double)0) { });

        #endregion

        #region Fields
        public StylusTip TipStyle { get; set; }
        public bool IsKPickerSelected { get; set; }
        #endregion

        public KColorSizePicker(): base()
        {
            this.InitializeComponent();
            SelectedBrush = Brushes.Black;
            TipStyle = StylusTip.Ellipse;
            this.Loaded += new RoutedEventHandler(KColorSizePicker_Loaded);
        }

        private void KColorSizePicker_Loaded(object sender, RoutedEventArgs e)
        {
            SelectedBrush = this.Foreground;
            kPickerSize.Text = SelectedThickness.ToString();
            kPickerSlider.Value = CurrentValue;
            Border curBorder = null;
            // Tag values DC1, DC2 and DC3 choose which preset border is highlighted; any other Tag
            // leaves curBorder null, so no border is highlighted.
            switch (this.Tag as string)
            {
                case "DC1":
                    curBorder = circleborder;
                    break;
                case "DC2":
                    curBorder = defaultborder2;
                    break;
                case "DC3":
                    curBorder = defaultborder3;
                    break;
            }
            // Passing the brush itself takes the Brush branch of HandleColor, which clears every
            // swatch highlight, keeps this brush as SelectedBrush and marks curBorder.
            HandleColor(SelectedBrush, new Color { }, false, curBorder);
            BrushSelected(this, new BrushSelectedEventArgs(SelectedBrush));
        }

        private void HandleRightButtonDown(object origSource)
        {
            // Seeds the dialog with the current colour when it is a SolidColorBrush and with
            // opaque black otherwise, since other brush types have no single colour to copy.
            System.Windows.Forms.ColorDialog colorPicker = new System.Windows.Forms.ColorDialog();
            if (SelectedBrush is SolidColorBrush)
            {
                SolidColorBrush scb = SelectedBrush as SolidColorBrush;
                colorPicker.Color = System.Drawing.Color.FromArgb(scb.Color.A, scb.Color.R, scb.Color.G, scb.Color.B);
            }
            else
            {
                colorPicker.Color = System.Drawing.Color.FromArgb(255, 0, 0, 0);
            }

            if (colorPicker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectedBrush = new SolidColorBrush(Color.FromArgb(colorPicker.Color.A, colorPicker.Color.R,
                    colorPicker.Color.G, colorPicker.Color.B));
                // With customcolor set to true, the clicked swatch's ellipse is repainted with the
                // chosen colour, so that swatch keeps the custom colour for later clicks.
                HandleColor(origSource, (SelectedBrush as SolidColorBrush).Color, true);
                BrushSelected(this, new BrushSelectedEventArgs(SelectedBrush));
            }
        }

        /// <summary>
        /// ele may be a swatch Ellipse, its parent Border or a Brush; any other object only clears
        /// the highlights and leaves SelectedBrush as it was.
        /// </summary>
        private void HandleColor(object ele, Color color, bool customcolor, Border parentborder = null)
        {
            foreach (var border in ColorStack.Children)
            {
                (border as Border).BorderBrush = Brushes.Transparent;
            }

            //find border and color get isntance of element clicked
            Ellipse targetele = null;
            Border brdr = null;
            // Resolves the Ellipse/Border pair from whichever of the two was hit, so a click on
            // the swatch rim and a click on its centre behave alike.
            if (ele is Ellipse)
            {
                targetele = ele as Ellipse;
                brdr = targetele.Parent as Border;
            }
            else if (ele is Border)
            {
                brdr = ele as Border;
                targetele = brdr.Child as Ellipse;
            }

            if (ele is Brush)
            {
                SelectedBrush = ele as Brush;
                if (parentborder != null)
                {
                    parentborder.BorderBrush = (Application.Current.Resources["ColorPickerBGBrush"] as SolidColorBrush);
                }

            }

            if (targetele != null && brdr != null)
            {
                brdr.BorderBrush = (Application.Current.Resources["ColorPickerBGBrush"] as SolidColorBrush);
                if (customcolor)
                {
                    targetele.Fill = new SolidColorBrush(color);
                }

                // Read back from the fill after any repaint; a fill that is not a SolidColorBrush
                // makes SelectedBrush null here.
                SelectedBrush = targetele.Fill as SolidColorBrush;
            }
        }

        private void ColorStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release over a different element from the one pressed is ignored, so dragging off
            // a swatch cancels the selection.
            if (MouseDownOnColor != null && MouseDownOnColor == e.OriginalSource)
            {
                HandleColor(e.OriginalSource, new Color { }, false);
                BrushSelected(this, new BrushSelectedEventArgs(SelectedBrush));
                MouseDownOnColor = null;
            }
        }

        private void ColorStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDownOnColor = e.OriginalSource;
            PlaySoundHelper.PlaySound();
            // Marking the press as handled stops it from bubbling to ancestor elements.
            e.Handled = true;
        }

        internal void TriggerPicker()
        {
            IsKPickerSelected = true;
        }

        /// <summary>
        /// Matches the new value exactly against the five stops; for example, 0.75 sets
        /// SelectedThickness to DefaultValues[3]. Any other value keeps the previous thickness, but
        /// ThicknessSelected still fires and the text box is refreshed with that thickness.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsKPickerSelected)
            {
                PlaySoundHelper.PlaySound();

                switch (e.NewValue)
                {
                    case double i when (i == 0): 
                        SelectedThickness = DefaultValues[0];
                        break;
                    case double i when (i == .25):
                        SelectedThickness = DefaultValues[1];
                        break;
                    case double i when (i == .50):
                        SelectedThickness = DefaultValues[2];
                        break;
                    case double i when (i == .75):
                        SelectedThickness = DefaultValues[3];
                        break;
                    case double i when (i == 1):
                        SelectedThickness = DefaultValues[4];
                        break;
                    default:
                        break;
                }

                ThicknessSelected(this, new LineStyleSelectedEventArgs(SelectedThickness));
              
                kPickerSize.Text = SelectedThickness.ToString();
            }
        }
    }
}
