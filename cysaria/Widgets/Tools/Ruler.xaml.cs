/*
 * Provides a rotatable, resizable on-screen ruler that shows centimetre and millimetre ticks or
 * inch ticks in sixteenths, and lets the user draw straight lines along its edge. A mouse press on
 * the background grid creates a Path with a LineGeometry, places it using the ruler's
 * RenderTransform plus Offset, and raises LineRefDropped. Mouse moves and the mouse up are taken
 * from the parent window: moves update the end point, and the mouse up shifts the geometry to a
 * local origin, freezes it and raises RulerRefRendered. The cm, mm and inch counters mirror each
 * grid's child count, so width changes only add or remove the difference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for Ruler.xaml
    /// </summary>
    public partial class Ruler : ClosableControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Geometry of the line being drawn. It stays unfrozen while drawing and is frozen on mouse
        /// up, which is how the move and up handlers know a line is still open.
        /// </summary>
        private LineGeometry LineGeo;
        private Path LinePath;
        /// <summary>
        /// Number of tick elements currently in CMGrid; the same value gives the next tick's
        /// position and label.
        /// </summary>
        private int cm;
        private int mm;
        private int inch;
        /// <summary>
        /// Origin of the current line in transformed space, 20 px above the pressed edge point; the
        /// geometry's points are relative to it.
        /// </summary>
        private Point DrawingStart;
        /// <summary>
        /// Press point in ruler coordinates, with X clamped to at least 20 and Y pinned to 40.
        /// </summary>
        private Point RawDrawingStart;
        /// <summary>
        /// Press position inside the rotate thumb when the drag starts, used by HandleRotate to
        /// locate the grab point.
        /// </summary>
        private Point StartOffset;

        private Window _ParentWindow;
        /// <summary>
        /// Mouse move and up come from the window so a line keeps following the pointer after it
        /// leaves the ruler; the setter detaches the handlers from the previous window so they
        /// don't fire twice.
        /// </summary>
        public Window ParentWindow
        {
            get
            {
                return _ParentWindow;
            }
            set
            {
                if (_ParentWindow != null)
                {
                    _ParentWindow.PreviewMouseDown -= Ruler_MouseDown;
                    _ParentWindow.MouseMove -= Ruler_MouseMove;
                    _ParentWindow.MouseUp -= Ruler_MouseUp;
                }

                _ParentWindow = value;
                _ParentWindow.MouseMove += Ruler_MouseMove;
                _ParentWindow.MouseUp += Ruler_MouseUp;
            }
        }
        /// <summary>
        /// Added to the X of both the start and the end point after the render transform.
        /// </summary>
        public int Offset;
        public event DropLayerEventHandler LineRefDropped;
        public event EventHandler<FrameworkElement> RulerRefRendered;

        /// <summary>
        /// Cleared when a line starts on the background and set again on every mouse up.
        /// </summary>
        public bool IsTransformAllowed { get; set; } = true;

        public Ruler(int offset)
        {
            Offset = offset;
            InitializeComponent();

            ScaleThumbRight.Icon = ThumbIcon.Scale;
            RotateThumb.Icon = ThumbIcon.Rotate;
            // Builds the initial ticks from the current Width for the selected scale; the grids
            // exist only after InitializeComponent.
            RefreshScale();


            // Line drawing starts only from the background grid, not from the thumbs or the menu.
            BackGrid.MouseDown += Ruler_MouseDown;
            ScaleThumbRight.DragDelta += ScaleThumbRight_DragDelta;
            RotateThumb.DragDelta += RotateThumb_DragDelta;
            RotateThumb.DragStarted += RotateThumb_DragStarted;
        }

        private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);
        }

        private void Ruler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == BackGrid)
            {
                IsTransformAllowed = false;

                DrawingStart = e.GetPosition(this);
                // The zero tick sits at X = 20 (the base margin in the Create methods), so a line
                // can't start left of it; Y 40 puts the line on the ruler's edge.
                if (DrawingStart.X < 20)
                    DrawingStart.X = 20;
                RawDrawingStart = new Point(DrawingStart.X, 40);
                // Maps the ruler-space point through the current rotation and placement.
                DrawingStart = RenderTransform.Transform(RawDrawingStart);
                DrawingStart = new Point(DrawingStart.X + Offset, DrawingStart.Y);

                LinePath = new Path();
                LineGeo = new LineGeometry();
                LinePath.Data = LineGeo;

                Point loc = DrawingStart;
                // Example: loc (100,200) gives DrawingStart (100,180) and StartPoint (0,20); the
                // 20 px top margin matches the +20 and -20 used on mouse up.
                DrawingStart = new Point(loc.X, loc.Y - 20);
                LineGeo.StartPoint = new Point(loc.X - DrawingStart.X, loc.Y - DrawingStart.Y);
                LineGeo.EndPoint = LineGeo.StartPoint;

                TransformHelper.Transform(LinePath, DrawingStart.X, DrawingStart.Y);



                LinePath.Stroke = Brushes.Black;
                // Marked as not yet rendered until the mouse up completes it.
                UIElementProperties.SetIsElementRendered(LinePath, false);

                if (LineRefDropped != null)
                {
                    // Handlers get the path and the raw ruler-space start point.
                    DropLayerEventArgs args = new DropLayerEventArgs(LinePath);

                    args.PathPoints = new List<Point>();
                    args.PathPoints.Add(RawDrawingStart);

                    LineRefDropped(this, args);
                }
            }
        }

        private void Ruler_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only an open line is finished; later mouse ups only restore IsTransformAllowed.
            if (LineGeo != null && !LineGeo.IsFrozen)
            {
                SetLineEndPoint(e.GetPosition(this));

                double startOffsetX = 0, startOffsetY = 0;


                // Shifts the geometry so its smallest X becomes 0 and keeps that shift in
                // startOffsetX. Example: Start (0,20) and End (-50,60) become Start (50,20) and
                // End (0,60), with startOffsetX -50.
                if (LineGeo.EndPoint.X < LineGeo.StartPoint.X)
                {
                    startOffsetX = LineGeo.EndPoint.X;
                    LineGeo.StartPoint = new Point(LineGeo.StartPoint.X - LineGeo.EndPoint.X, LineGeo.StartPoint.Y);
                    LineGeo.EndPoint = new Point(0, LineGeo.EndPoint.Y);
                }
                else
                {
                    startOffsetX = LineGeo.StartPoint.X;
                    LineGeo.EndPoint = new Point(LineGeo.EndPoint.X - LineGeo.StartPoint.X, LineGeo.EndPoint.Y);
                    LineGeo.StartPoint = new Point(0, LineGeo.StartPoint.Y);
                }

                // Same for Y, but the top point lands on 20 rather than 0; the -20 passed to
                // TransformHelper.Transform below offsets that margin. For the example above,
                // startOffsetY is 20 and the points stay (50,20) and (0,60).
                if (LineGeo.EndPoint.Y < LineGeo.StartPoint.Y)
                {
                    startOffsetY = LineGeo.EndPoint.Y;
                    LineGeo.StartPoint = new Point(LineGeo.StartPoint.X, LineGeo.StartPoint.Y - LineGeo.EndPoint.Y + 20);
                    LineGeo.EndPoint = new Point(LineGeo.EndPoint.X, 20);
                }
                else
                {
                    startOffsetY = LineGeo.StartPoint.Y;
                    LineGeo.EndPoint = new Point(LineGeo.EndPoint.X, LineGeo.EndPoint.Y - LineGeo.StartPoint.Y + 20);
                    LineGeo.StartPoint = LineGeo.StartPoint = new Point(LineGeo.StartPoint.X, 20);
                }

                // The base size is taken from the normalized geometry bounds, which for a line are
                // |dx| by |dy|.
                UIElementProperties.SetBaseWidth(LinePath, LinePath.Data.Bounds.Width);
                UIElementProperties.SetBaseHeight(LinePath, LinePath.Data.Bounds.Height);
                TransformHelper.Transform(LinePath, startOffsetX, startOffsetY - 20);

                LinePath.CacheMode = new BitmapCache();
                // Freezing also ends drawing, so later moves no longer change this line.
                LineGeo.Freeze();

                UIElementProperties.SetIsElementRendered(LinePath, true);

                if (RulerRefRendered != null)
                    RulerRefRendered(this, LinePath);
            }

            // Reset on every mouse up, whether or not a line was finished.
            IsTransformAllowed = true;
        }

        private void Ruler_MouseMove(object sender, MouseEventArgs e)
        {
            if (LineGeo != null && !LineGeo.IsFrozen)
            {
                SetLineEndPoint(e.GetPosition(this));
            }
        }

        /// <summary>
        /// Y is pinned to 40 so the line runs along the edge; X outside [20, Width) is ignored, and
        /// the last end point is kept. With no transform and Offset 0, a start at X 100 gives
        /// DrawingStart (100,20), and p.X 180 gives EndPoint (80,20).
        /// </summary>
        private void SetLineEndPoint(Point p)
        {
            if (p.X >= 20 && p.X < Width)
            {
                Point loc = new Point(p.X, 40);
                loc = RenderTransform.Transform(loc);
                loc = new Point(loc.X + Offset, loc.Y);

                LineGeo.EndPoint = new Point(loc.X - DrawingStart.X, loc.Y - DrawingStart.Y);
            }
        }

        private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            HandleRotate(new Vector(e.HorizontalChange, e.VerticalChange));
        }

        private void HandleRotate(Vector dragV)
        {
            // Pivot in ruler coordinates; it is passed through RenderTransform so it follows the
            // ruler's current placement.
            Point centre = new Point(19, 41);

            // Grab point in ruler coordinates, from the rotate thumb's right and top margins, its
            // width, and the offset recorded at drag start.
            Point initp = new Point(
            (Width - RotateThumb.Margin.Right - RotateThumb.Width) + StartOffset.X,
                RotateThumb.Margin.Top + 40 + StartOffset.Y
                );

            double rotAngle = GeometryHelper.GetRotateAngle(centre, initp, dragV);

            TransformHelper.Transform(this, 0, 0, rotAngle, 1, 1, RenderTransform.Transform(centre));

            // Folds the displayed angle into 0 to 180, so 270 shows as 90.
            double angle = GeometryHelper.GetAngleFrom(this);
            if (angle > 180)
            {
                angle = 360 - angle;
            }
            AngleText.Text = Math.Round(angle, 0).ToString() + "°";
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ScaleThumbRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            HandleScale(new Vector(e.HorizontalChange, e.VerticalChange));
        }

        /// <summary>
        /// Width never goes below 200. While Width is at or under MaxWidth it follows the drag;
        /// once above MaxWidth only shrinking is applied.
        /// </summary>
        private void HandleScale(Vector dragV)
        {
            if (this.Width + dragV.X < 200)
            {
                this.Width = 200;
                return;
            }
            else
            {
                if (this.MaxWidth >= this.Width)
                {
                    this.Width = this.Width + dragV.X;
                }
                else
                {
                    if (dragV.X < 0)
                    {
                        this.Width = this.Width + dragV.X;
                    }
                }

            }

            RefreshScale();
        }

        /// <summary>
        /// Index 0 labels ticks 0, 1, 2 with mm ticks between; index 1 multiplies the same labels
        /// by 10; index 2 shows inches; any other index draws nothing.
        /// </summary>
        private void RefreshScale()
        {
            if (ScaleDD.SelectedIndex == 0)
            {
                RefreshCM(1);
                RefreshMM();
            }
            else if (ScaleDD.SelectedIndex == 1)
            {
                RefreshMM();
                RefreshCM(10);
            }
            else if (ScaleDD.SelectedIndex == 2)
            {
                RefreshInch();
            }
        }

        private void RefreshCM(double factor)
        {
            // One labelled tick per 40 px, so a Width of 300 gives floor(7.5) = 7 ticks. Missing
            // ticks are appended and extra ones removed from the end; the guard stops at one, so
            // the zero tick stays.
            int num = Convert.ToInt32(Math.Floor(Width / 40d));
            if (cm < num)
            {
                for (double i = cm; i < num; i++)
                    CreateCMComponent(factor);
            }
            else
            {
                for (double i = num, n = cm; i < n; i++)
                {
                    if (cm - 1 > 0)
                    {
                        CMGrid.Children.RemoveAt(cm - 1);
                        cm--;
                    }
                }
            }
        }

        private void RefreshMM()
        {
            // One tick per 4 px after the 40 px margins, so a Width of 300 gives floor(260 / 4) =
            // 65 ticks.
            int num = Convert.ToInt32(Math.Floor((Width - 40d) / 4d));
            if (mm < num)
            {
                for (double i = mm; i < num; i++)
                    CreateMMComponent();
            }
            else
            {
                for (double i = num, n = mm; i < n; i++)
                {
                    if (mm - 1 > 0)
                    {
                        MMGrid.Children.RemoveAt(mm - 1);
                        mm--;
                    }
                }
            }
        }

        private void RefreshInch()
        {
            // One tick per sixteenth at 6.8 px, so a Width of 300 gives floor(272.8 / 6.8) = 40
            // ticks.
            int num = Convert.ToInt32(Math.Floor((Width - 27.2) / 6.8));
            if (inch < num)
            {
                for (double i = inch; i < num; i++)
                    CreateInchComponent();
            }
            else
            {
                for (double i = num, n = inch; i < n; i++)
                {
                    if (inch - 1 > 0)
                    {
                        InchGrid.Children.RemoveAt(inch - 1);
                        inch--;
                    }
                }
            }
        }

        private void CreateCMComponent(double factor)
        {
            Grid g = new Grid();
            g.HorizontalAlignment = HorizontalAlignment.Left;
            double margin = 0;
            // Both branches equal 20 + 40 * cm, so tick n sits at 20 + 40n px.
            if (cm == 0)
                margin = 20;
            else
                margin = 20 + 40 * cm;
            g.Margin = new Thickness(margin, 0, 0, 0);

            g.Children.Add(CreateLine(14.5, 0));

            var tb = new TextBlock();
            tb.HorizontalAlignment = HorizontalAlignment.Left;
            tb.FontSize = 11;
            tb.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
            tb.Text = (cm * factor).ToString();
            // Shifts the label left by 2 px per character to centre it roughly on the tick; "10"
            // moves by -4.
            tb.Margin = new Thickness(-(cm * factor).ToString().Length * 2, 15, 0, 0);
            g.Children.Add(tb);

            CMGrid.Children.Add(g);

            cm++;
        }

        private void CreateMMComponent()
        {
            double margin = 0;
            if (mm == 0)
                margin = 20;
            else
                margin = 20 + 4 * mm;

            int len = 6;
            // Every fifth millimetre tick is longer (9 instead of 6); ten 4 px ticks span one 40
            // px centimetre.
            if (mm % 5 == 0)
                len = 9;

            MMGrid.Children.Add(CreateLine(len, margin));
            mm++;
        }

        private void CreateInchComponent()
        {
            double margin = 0;
            if (inch == 0)
                margin = 20;
            else
                margin = 20 + 6.8 * inch;

            // The counter counts sixteenths: each 16th gets a long labelled tick with the whole
            // inch, even ones 11 px and odd ones 8 px. For inch = 32 the label is "2" at 20 + 6.8
            // * 32 = 237.6 px.
            if (inch % 16 == 0)
            {
                Grid g = new Grid();
                g.Margin = new Thickness(margin, 0, 0, 0);
                g.HorizontalAlignment = HorizontalAlignment.Left;

                g.Children.Add(CreateLine(16.5, 0));

                TextBlock tb = new TextBlock();
                tb.HorizontalAlignment = HorizontalAlignment.Left;
                tb.FontSize = 11;
                tb.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
                tb.Text = (inch / 16).ToString();
                tb.Margin = new Thickness(-(inch / 16).ToString().Length * 2, 17, 0, 0);
                g.Children.Add(tb);

                InchGrid.Children.Add(g);
            }
            else if (inch % 2 == 0)
            {
                InchGrid.Children.Add(CreateLine(11, margin));
            }
            else
            {
                InchGrid.Children.Add(CreateLine(8, margin));
            }

            inch++;
        }

        /// <summary>
        /// Builds a vertical tick of the given length hanging from the top, placed by its left
        /// margin.
        /// </summary>
        private Line CreateLine(double length, double margin)
        {
            Line l = new Line();
            l.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            l.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            l.X1 = 0;
            l.Y1 = 0;
            l.X2 = 0;
            l.Y2 = length;
            l.StrokeThickness = 1;
            l.Stroke = Brushes.Black;
            l.Margin = new Thickness(margin, 0, 0, 0);

            return l;
        }

        private void ScaleDD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the reset if any grid is still null. Clearing the grids together with the
            // counters keeps them in step before RefreshScale rebuilds them.
            if (CMGrid != null && MMGrid != null && InchGrid != null)
            {
                cm = 0;
                mm = 0;
                inch = 0;

                CMGrid.Children.Clear();
                MMGrid.Children.Clear();
                InchGrid.Children.Clear();

                RefreshScale();
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            Close();
        }
    }
}
