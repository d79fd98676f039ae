using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using log4net;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KFunctionPicker.xaml
    /// </summary>
    public partial class KFunctionPicker : AnimationPickerVertical
    {
        /// <summary>
        /// Shared by all instances.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(KFunctionPicker));

        public Ruler RulerFunc;
        public Protractor ProtractorFunc;
        public Compass CompassFunc;

        /// <summary>
        /// This is separate from the base class's private slide animation. It only drives tools
        /// sliding in, over 300 ms.
        /// </summary>
        private DoubleAnimation MoveAni;
        /// <summary>
        /// Horizontal offset handed to each new tool. It is recomputed before every creation.
        /// </summary>
        private int Offset;

        #region Custom Events

        /// <summary>
        /// Raised when any one of the function is selected
        /// </summary>
        public event FunctionSelectedEventHandler FunctionSelected;

        /// <summary>
        /// Raised when a function dropped on the Canvas to Undock
        /// </summary>
        public event DropLayerEventHandler PathRefDropped;

        /// <summary>
        /// Raised when a function loaded and needed to be attached onto the Canvas
        /// </summary>
        public event EventHandler<FrameworkElement> PathRefRendered;

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor has already set up the picker's own slide animation.
        /// </summary>
        public KFunctionPicker()
        {
            InitializeComponent();

            //Initialize subscreen toggler animation settings
            this.MoveAni = new DoubleAnimation();
            this.MoveAni.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            this.MoveAni.EasingFunction = new ExponentialEase();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Subscribe dock event from the Protrator control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ProtractorFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            // Re-raised with the picker as sender and the tool's args unchanged.
            if (this.PathRefDropped != null)
                this.PathRefDropped(this, args);
        }

        /// <summary>
        /// Subscribe dock event from the Ruler control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RulerFunc_LineRefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
                this.PathRefDropped(this, args);
        }

        /// <summary>
        /// Subscribe dock event from the Compass control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CompassFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
                this.PathRefDropped(this, args);
        }

        /// <summary>
        /// Callback function for ruler button checked event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Data for this event</param>
        private void RulerBtn_Checked(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Ruler Selected");
            // A new ruler is built only when there is none or the previous one is closed. Checking
            // it again while open raises nothing.
            if (RulerFunc == null || RulerFunc.IsClosed)
            {
                // This must run before construction because the Ruler constructor takes Offset.
                this.CalcOffset();

                // Register bottom events
                if (RulerFunc != null)
                {
                    // Detaches the closed ruler. A new delegate with the same target and method
                    // removes the earlier subscription.
                    this.RulerFunc.LineRefDropped -= new DropLayerEventHandler(this.RulerFunc_LineRefDropped);
                }
                RulerFunc = new Ruler(Offset);
                this.RulerFunc.LineRefDropped += new DropLayerEventHandler(this.RulerFunc_LineRefDropped);//register line dock event
                this.RulerFunc.RulerRefRendered += new EventHandler<FrameworkElement>(RulerFunc_RulerRefRendered);
                // Animate replaces the ruler's RenderTransform.
                this.Animate(RulerFunc);

                if (FunctionSelected != null)
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(RulerFunc));
            }
        }

        /// <summary>
        /// Subscribe Rendered event from the Ruler control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RulerFunc_RulerRefRendered(object sender, FrameworkElement e)
        {

            if (this.PathRefRendered != null)
                this.PathRefRendered(this, e);
        }

        /// <summary>
        /// Callback function for protractor button checked event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Data for this event</param>
        private void ProtractorBtn_Checked(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Protractor Selected");
            // Same rule as the ruler: a tool is only created when none exists or the last one is
            // closed.
            if (ProtractorFunc == null || ProtractorFunc.IsClosed)
            {
                // This must run before construction because the Protractor constructor takes
                // Offset.
                this.CalcOffset();
                // Register bottom events
                if (ProtractorFunc != null)
                {
                    this.ProtractorFunc.CircleRefDropped -= new DropLayerEventHandler(this.ProtractorFunc_CircleRefDropped);
                }
                ProtractorFunc = new Protractor(Offset);
                this.ProtractorFunc.CircleRefDropped += new DropLayerEventHandler(this.ProtractorFunc_CircleRefDropped);//register circle dock event
                this.ProtractorFunc.CircleRefRendered += new EventHandler<FrameworkElement>(this.ProtractorFunc_CircleRefRendered);
                this.Animate(ProtractorFunc);

                if (FunctionSelected != null)
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(ProtractorFunc));
            }
        }

        /// <summary>
        /// Subscribe Rendered event from the Protractor control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ProtractorFunc_CircleRefRendered(object sender, FrameworkElement e)
        {
            if (this.PathRefRendered != null)
                this.PathRefRendered(this, e);
        }

        /// <summary>
        /// Callback function for compass button checked event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Data for this event</param>
        private void CompassBtn_Checked(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Compass Selected");
            // Same rule as the ruler: a tool is only created when none exists or the last one is
            // closed.
            if (CompassFunc == null || CompassFunc.IsClosed)
            {
                // This must run before construction because the Compass constructor takes Offset.
                this.CalcOffset();
                // Register bottom events
                if (CompassFunc != null)
                {
                    this.CompassFunc.CircleRefDropped -= new DropLayerEventHandler(this.CompassFunc_CircleRefDropped);
                }
                CompassFunc = new Compass(Offset);
                this.CompassFunc.CircleRefDropped += new DropLayerEventHandler(this.CompassFunc_CircleRefDropped);//register circle dock event
                this.CompassFunc.CircleRefRendered += new EventHandler<FrameworkElement>(CompassFunc_CircleRefRendered);
                this.Animate(CompassFunc);
                if (FunctionSelected != null)
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(CompassFunc));
            }
        }

        /// <summary>
        /// Subscribe Rendered event from the Compass control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CompassFunc_CircleRefRendered(object sender, FrameworkElement e)
        {
            if (this.PathRefRendered != null)
                this.PathRefRendered(this, e);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Calculate location/offset to keep things fit into barding parent
        /// </summary>
        private void CalcOffset()
        {
            // Integer division truncates. For ResizedWidth 1601 and ScreenWidth 1280: 321 / 2 =
            // 160, so Offset is -160.
            Offset = -((StaticHelper.ResizedWidth - StaticHelper.ScreenWidth) / 2);
        }

        /// <summary>
        /// Animates details
        /// </summary>
        private void Animate(FrameworkElement e)
        {
            // The tool starts one width to the left of the origin and centered vertically. For
            // ScreenHeight 800 and Height 300, Y is 250. Width and Height must be set explicitly,
            // because an unset size is NaN.
            TranslateTransform translate = new TranslateTransform(-e.Width, (StaticHelper.ScreenHeight - e.Height) / 2);
            e.RenderTransform = translate;
            // The tool ends horizontally centered in the resized width. For ResizedWidth 1600 and
            // Width 400 the target is 600.
            MoveAni.To = (StaticHelper.ResizedWidth - e.Width) / 2;
            translate.BeginAnimation(TranslateTransform.XProperty, MoveAni);
        }

        /// <summary>
        /// The sender must be a FrameworkElement whose parent is a Panel. A toggle button is forced
        /// checked before the parent panel is passed on.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender is NToggleButton)
            {
                if ((sender as NToggleButton).IsChecked == false)
                {
                    (sender as NToggleButton).IsChecked = true;
                }
            }
            NToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender);
        }

        #endregion
    }
}
