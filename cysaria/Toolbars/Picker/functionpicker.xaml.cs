/*
 * Shows a picker with three buttons, each of which opens one tool instance (Ruler, Protractor or
 * Compass), slides it in from the left to the horizontal centre of the resized area, and announces
 * it through FunctionSelected. A button creates a new tool only when none exists or the previous
 * one reports IsClosed, and it moves its reference-dropped subscription from the old instance to
 * the new one. Line and circle drops from any live tool are re-raised as the single PathRefDropped
 * event, with the picker as sender. CalcOffset runs before each tool is constructed, because the
 * constructor reads the Offset field that CalcOffset leaves behind.
 */
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for FunctionPicker.xaml
    /// </summary>
    public partial class FunctionPicker : AnimationPicker
    {
        public event FunctionSelectedEventHandler FunctionSelected;
        public event DropLayerEventHandler PathRefDropped;

        private Ruler RulerFunc;
        private Protractor ProtractorFunc;
        private Compass CompassFunc;

        /// <summary>
        /// One animation shared by all three tools; Animate sets its To value before each start, so
        /// only the duration and the easing are fixed here.
        /// </summary>
        private DoubleAnimation MoveAni;
        /// <summary>
        /// Horizontal shift computed by CalcOffset and passed to each tool's constructor; it is a
        /// field so that the three click handlers share it.
        /// </summary>
        private int Offset;

        public FunctionPicker():base()
        {
            this.InitializeComponent();

            MoveAni = new DoubleAnimation();
            MoveAni.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            MoveAni.EasingFunction = new ExponentialEase();
        }

        /// <summary>
        /// Re-raises the drop with the picker as sender instead of the tool, so PathRefDropped
        /// subscribers handle drops from every tool in one place; the Ruler and Compass handlers
        /// below do the same.
        /// </summary>
        private void ProtractorFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
            {
                this.PathRefDropped(this, args);
            }
        }

        private void RulerFunc_LineRefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
            {
                this.PathRefDropped(this, args);
            }
        }

        private void CompassFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            if (this.PathRefDropped != null)
            {
                this.PathRefDropped(this, args);
            }
        }

        private void RulerBtn_Click(object sender, RoutedEventArgs e)
        {
            // A click while the current ruler is still open does nothing, so at most one open
            // ruler exists at a time.
            if (RulerFunc is null || RulerFunc.IsClosed)
            {
                CalcOffset();

                // Detaching from the closed instance stops it from forwarding drops after it has
                // been replaced.
                if (this.RulerFunc != null)
                {
                    this.RulerFunc.LineRefDropped -= new DropLayerEventHandler(RulerFunc_LineRefDropped);
                }

                RulerFunc = new Ruler(Offset);
                RulerFunc.LineRefDropped += new DropLayerEventHandler(RulerFunc_LineRefDropped);
                this.Animate(RulerFunc);

                if (this.FunctionSelected != null)
                {
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(this.RulerFunc));
                }
            }
        }

        private void ProtractorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProtractorFunc is null || ProtractorFunc.IsClosed)
            {
                CalcOffset();

                if (this.ProtractorFunc != null)
                {
                    this.ProtractorFunc.CircleRefDropped -= new DropLayerEventHandler(ProtractorFunc_CircleRefDropped);
                }

                ProtractorFunc = new Protractor(Offset);
                ProtractorFunc.CircleRefDropped += new DropLayerEventHandler(ProtractorFunc_CircleRefDropped);
                this.Animate(ProtractorFunc);

                if (this.FunctionSelected != null)
                {
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(this.ProtractorFunc));
                }
            }
        }

        private void CompassBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CompassFunc is null || CompassFunc.IsClosed)
            {
                CalcOffset();

                if (CompassFunc != null)
                {
                    CompassFunc.CircleRefDropped -= new DropLayerEventHandler(CompassFunc_CircleRefDropped);
                }

                CompassFunc = new Compass(Offset);
                CompassFunc.CircleRefDropped += new DropLayerEventHandler(CompassFunc_CircleRefDropped);

                Animate(CompassFunc);

                if (this.FunctionSelected != null)
                {
                    this.FunctionSelected(this, new FunctionSelectedEventArgs(this.CompassFunc));
                }
            }
        }

        /// <summary>
        /// Negative half of the amount by which ResizedWidth exceeds ScreenWidth; for example, 2000
        /// and 1600 give -(400 / 2) = -200. When the resized width is the smaller one, the offset
        /// is positive.
        /// </summary>
        private void CalcOffset()
        {
            Offset = -((StaticHelper.ResizedWidth - StaticHelper.ScreenWidth) / 2);
        }

        /// <summary>
        /// Places the tool one full width left of X = 0 and centres it vertically on the screen,
        /// then slides X to centre it in the resized width. For example, ScreenHeight 1080,
        /// ResizedWidth 2000 and a 400 by 200 tool start at (-400, 440) and end at X = 800 after
        /// 300 ms.
        /// </summary>
        private void Animate(FrameworkElement e)
        {
            var translateTransform = new TranslateTransform(-e.Width, (StaticHelper.ScreenHeight - e.Height) / 2);
            e.RenderTransform = translateTransform;

            MoveAni.To = (StaticHelper.ResizedWidth - e.Width) / 2;
            translateTransform.BeginAnimation(TranslateTransform.XProperty, MoveAni);
        }
    }
}
