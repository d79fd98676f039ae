/*
 * Lets the user pick a stroke thickness by clicking a preset row in LineStack or by moving
 * ThicknessBar, and reports each choice through LineStyleSelected with an ellipse tip. A LineStack
 * press is stored in MouseDownOn, and a release on the same element passes that element to
 * HandleLine. HandleLine highlights the row and takes the width of an Ellipse in it as the
 * thickness. MouseDownOn also gates ThicknessBar_ValueChanged: the slider change made inside
 * HandleLine is ignored, so one row click raises the event once, while other slider changes
 * highlight a matching preset and raise the event there.
 */
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for LinePicker.xaml
    /// </summary>
    public partial class LinePicker : AnimationPicker
    {
        /// <summary>
        /// Original source of the pending LineStack press, or null when none is pending; every
        /// LineStack release clears it.
        /// </summary>
        private object MouseDownOn = null;
        private SolidColorBrush UnselectedBrush;
        public event LineStyleSelectedEventHandler LineStyleSelected;

        #region Dependency Properties

        /// <summary>
        /// Reads and writes the slider directly, so setting it moves ThicknessBar and can raise its
        /// ValueChanged.
        /// </summary>
        public double Thickness
        {
            get { return this.ThicknessBar.Value; }
            set { this.ThicknessBar.Value = value; }
        }

        public StylusTip TipStyle { get; set; }

        #endregion Dependency Properties 

        #region Constructor

        public LinePicker()
        {
            this.UnselectedBrush = new SolidColorBrush(Color.FromArgb(240, 230, 230, 230));
            InitializeComponent();

            Thickness = 3;
            TipStyle = StylusTip.Ellipse;

            this.ThicknessBar.MouseDown += new MouseButtonEventHandler(ThicknessBar_MouseDown);
        }

        #endregion Constructor

        #region Methods

        private void ThicknessBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void LineStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MouseDownOn = e.OriginalSource;
            e.Handled = true;
        }

        private void LineStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseDownOn != null)
            {
                // Press and release must hit the same element; a drag that ends elsewhere selects
                // nothing but still clears MouseDownOn.
                if (this.MouseDownOn == e.OriginalSource)
                {
                    HandleLine(e.OriginalSource);
                }
            }
            this.MouseDownOn = null;
        }

        private void HandleLine(object ele)
        {
            // Every LineStack child is cast to Grid, so a child of another type would throw here.
            foreach (Grid item in this.LineStack.Children)
            {
                item.Background = this.UnselectedBrush;
            }
            FrameworkElement fe;
            Grid grd;
            // The hit element must be either a row Grid, whose first child holds the stroke
            // sample, or a direct child of such a Grid.
            if (ele is Grid)
            {
                grd = ele as Grid;
                fe = grd.Children[0] as FrameworkElement;
            }
            else
            {
                fe = ele as FrameworkElement;
                grd = (FrameworkElement)fe.Parent as Grid;
            }
            grd.Background = Brushes.White;

            this.TipStyle = StylusTip.Ellipse;
            if (fe is Ellipse)
            {
                // Only an Ellipse sample changes the thickness, taken from its Width; any other
                // sample keeps the current value.
                this.Thickness = ((Ellipse)fe).Width;
            }
            this.ThicknessBar.Value = this.Thickness;
            if (this.LineStyleSelected != null)
            {
                this.LineStyleSelected(this, new LineStyleSelectedEventArgs(Thickness, TipStyle, false, false));
            }
        }

        private void ThicknessBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.MouseDownOn == null)//Handle only for individual Thin, Middle, Thick
            {
                foreach (Grid item in this.LineStack.Children)
                {
                    item.Background = this.UnselectedBrush;
                }
                // Highlighting needs exact equality with a preset width; a value between presets
                // leaves every row unselected.
                if (e.NewValue == this.ThinStroke.Width)
                {
                    this.ThinGrid.Background = Brushes.White;
                }
                else if (e.NewValue == this.MiddleStroke.Width)
                {
                    this.MiddleGrid.Background = Brushes.White;
                }
                else if (e.NewValue == this.ThickStroke.Width)
                {
                    this.ThickGrid.Background = Brushes.White;
                }

                this.Thickness = e.NewValue;
                if (this.LineStyleSelected != null)
                {
                    this.LineStyleSelected(this, new LineStyleSelectedEventArgs(Thickness, TipStyle, false, false));
                }
            }
        }

        #endregion Methods 
    }
}
