/*
 * Collects ink on an inner ink canvas and, after each stroke, either turns the stroke's points
 * into a Path raised through OnDropped or, when dropping is off, rewrites the stroke in place
 * without consecutive duplicate points. When a handled canvas is supplied, a translucent ellipse
 * on that canvas's BaseGrid follows mouse and touch moves as a pen cursor. Activate adds the
 * cursor and DeActivate removes it. A dispatcher timer started by stroke collection fades out and
 * removes elements held in MagicStrokes once they are at least ten seconds old, and it stops
 * itself when the list is empty.
 */
using System.Linq;
using TELVAREN.WPF.Controls.DropLayer;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Threading;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class InkLayer : AbstractDropLayer
    {
        /// <summary>
        /// Ink surface wrapped by the layer; most public properties read or write its settings or
        /// DefaultDrawingAttributes directly.
        /// </summary>
        protected NInkCanvas InnerInkCanvas;
        public Color Color { get { return InnerInkCanvas.DefaultDrawingAttributes.Color; } set { InnerInkCanvas.DefaultDrawingAttributes.Color = value; } }
        private bool _IsHighlighter;

        public double Thickness {
            get {
                return InnerInkCanvas.DefaultDrawingAttributes.Width;
            }
            set
            {
                // Zero or negative values are ignored. Width and height are set together so the
                // tip stays round, and the pen cursor is resized to match.
                if (value > 0)
                {
                    InnerInkCanvas.DefaultDrawingAttributes.Width = value;
                    InnerInkCanvas.DefaultDrawingAttributes.Height = value;
                    if (PenShape != null) {
                        PenShape.Width = value;
                        PenShape.Height = value;
                        // LastPos is reset to the cursor centre through its render transform; for
                        // example, a translation of (97,47) with value 6 gives LastPos (100,50).
                        LastPos = PenShape.RenderTransform.Transform(new Point(value / 2, value /2 ));
                    }
               }
            }
        }

        private INCanvas HandledPanel;
        private Ellipse PenShape = null;
        private Point LastPos;

        public InkCanvasEditingMode EditingMode { get { return InnerInkCanvas.EditingMode; } set { InnerInkCanvas.EditingMode = value; } }

        public StylusTip TipStyle { get { return InnerInkCanvas.DefaultDrawingAttributes.StylusTip; } set { InnerInkCanvas.DefaultDrawingAttributes.StylusTip = value; } }
        public bool IsHighlighter
        {
            get { return _IsHighlighter; }
            set {
                _IsHighlighter = value;
                // Highlighter mode keeps the RGB channels and sets alpha to 100 out of 255;
                // switching it off restores alpha 255. Setting true twice still leaves alpha at
                // 100.
                if (value) { Color = Color.FromArgb((byte)100, Color.R, Color.G, Color.B); }
                else { Color = Color.FromArgb((byte)255, Color.R, Color.G, Color.B); }
            }
        }


        public StrokeCollection Strokes { get { return InnerInkCanvas.Strokes; } }

        /// <summary>
        /// When true, each collected stroke becomes a Path raised through OnDropped; when false,
        /// ProcessAndDrop only rewrites the stroke's points.
        /// </summary>
        public bool DropEnabled { get; set; }

        public bool IsPostSmoothingEnabled { get; set; }

        public bool IsPreSmoothingEnabled { get { return InnerInkCanvas.IsPreSmoothingEnabled; } set { InnerInkCanvas.IsPreSmoothingEnabled = value; } }

        public bool IsSmoothingEnabled { get { return InnerInkCanvas.IsSmoothingEnabled; } set { InnerInkCanvas.IsSmoothingEnabled = value; } }

        public bool  DeleteStrokeOnRelease { get { return InnerInkCanvas.DeleteStrokeOnRelease; } set{ InnerInkCanvas.DeleteStrokeOnRelease = value; } }

        public NInkCanvas getInkCanvas() { return InnerInkCanvas; }
        public event EventHandler CloseSubMenuEvent;

        /// <summary>
        /// Builds a layer with no root window and no handled canvas, so no cursor-tracking or
        /// enter/leave handlers are attached.
        /// </summary>
        public InkLayer() :  this(null,null)
        {
           
        }


        public InkLayer(Window root, INCanvas handledCanvas) {          
            DropEnabled = true;
            IsPostSmoothingEnabled = true;
           if (root != null)
            {
                InnerInkCanvas = new NInkCanvas(root);
            }
            else
            {
                InnerInkCanvas = new NInkCanvas();
            }            
            Children.Add(InnerInkCanvas);
            InnerInkCanvas.Background = Brushes.Transparent;
            // New layers draw with a 3-pixel round tip until Thickness is changed.
            InnerInkCanvas.DefaultDrawingAttributes.Width = 3;
            InnerInkCanvas.DefaultDrawingAttributes.Height = 3;
            InnerInkCanvas.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(NInkCanvas_StrokeCollected);
            // Cursor-tracking handlers are wired only when a handled canvas exists, because
            // positions are measured against its BaseGrid.
            if (handledCanvas != null)
            {
                HandledPanel = handledCanvas;
                InnerInkCanvas.PreviewMouseMove += new MouseEventHandler(BaseGrid_PreviewMouseMove);
                InnerInkCanvas.PreviewTouchMove += new EventHandler<TouchEventArgs>(BaseGrid_PreviewTouchMove);
                InnerInkCanvas.MouseEnter += new MouseEventHandler(InnerInkCanvas_MouseEnter);
                InnerInkCanvas.MouseLeave += new MouseEventHandler(InnerInkCanvas_MouseLeave);
                InnerInkCanvas.TouchEnter += new EventHandler<TouchEventArgs>(InnerInkCanvas_TouchEnter);
                InnerInkCanvas.TouchLeave += new EventHandler<TouchEventArgs>(InnerInkCanvas_TouchLeave);
            }
             
            InnerInkCanvas.PreviewMouseDown += new MouseButtonEventHandler(InnerInkCanvas_PreviewMouseDown);
            InnerInkCanvas.PreviewTouchDown += new EventHandler<TouchEventArgs>(InnerInkCanvas_PreviewTouchDown);
            // The timer's Interval starts at zero, so the += below makes it tick every 10 seconds.
            MagicStrokes = new SortedList<DateTime, FrameworkElement>();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval += new TimeSpan(0, 0, 10);
            dispatcherTimer.Tick += new EventHandler(magicStrokeTimer_Tick);
        }

        /// <summary>
        /// The preview touch-down and mouse-down handlers both raise CloseSubMenuEvent with null
        /// args before the ink canvas handles the input.
        /// </summary>
        private void InnerInkCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (CloseSubMenuEvent != null)
            {
                CloseSubMenuEvent(this, null);
            }
        }

        private void InnerInkCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CloseSubMenuEvent != null)
            {
                CloseSubMenuEvent(this, null);
            }
        }

        private void InnerInkCanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            PenShape.Visibility = Visibility.Hidden;
        }

        private void InnerInkCanvas_TouchEnter(object sender, TouchEventArgs e)
        {
            PenShape.Visibility = Visibility.Visible;
        }

        private void InnerInkCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            PenShape.Visibility = Visibility.Hidden;
        }

        private void InnerInkCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            PenShape.Visibility = Visibility.Visible;
        }

       

        /// <summary>
        /// Moves the cursor by the difference between the new point and LastPos, so LastPos must
        /// always hold the cursor centre; for example, LastPos (100,50) and a touch at (110,45)
        /// translate the cursor by (10,-5).
        /// </summary>
        private void BaseGrid_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (PenShape != null)
            {
                Point p = e.GetTouchPoint(HandledPanel.BaseGrid).Position;
                TransformHelper.Transform(PenShape, p.X - LastPos.X, p.Y - LastPos.Y);
                LastPos = p;
            }
        }

        private void BaseGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (PenShape != null)
            {
                Point p = e.GetPosition(HandledPanel.BaseGrid);
                TransformHelper.Transform(PenShape, p.X - LastPos.X, p.Y - LastPos.Y);
                LastPos = p;
            }
        }
        /// <summary>
        /// Processing is queued at Background priority, so it runs after pending higher-priority
        /// dispatcher work. The expiry timer is started here if it is idle.
        /// </summary>
        protected virtual void NInkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => ProcessAndDrop(e.Stroke)), System.Windows.Threading.DispatcherPriority.Background);
            if (!dispatcherTimer.IsEnabled) { dispatcherTimer.Start(); }
        }



        #region Magic Hand

        /// <summary>
        /// Elements keyed by the time they were added. Their age is measured against
        /// DateTime.UtcNow, so keys are expected in UTC, and SortedList rejects a duplicate key.
        /// </summary>
        public SortedList<DateTime, FrameworkElement> MagicStrokes;
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Expired keys are copied into a list first, so MagicStrokes is not changed while it is
        /// being enumerated. Each element leaves the handled canvas and the list only when its
        /// fade-out finishes. An empty list stops the timer until the next stroke restarts it.
        /// </summary>
        void magicStrokeTimer_Tick(object sender, EventArgs e)
        {
            if (MagicStrokes.Any())
            {
                // The age test is at least 10 seconds; an entry added at time t is still kept by a
                // tick at t+9.9 s, so it can remain until the following tick, about 20 s.
                var currentStrokeList = MagicStrokes.Where(pair => (DateTime.UtcNow - pair.Key).TotalSeconds >= 10)
                .Select(k => k.Key)
                .ToList();
                foreach (var stroke in currentStrokeList)
                {

                    AnimationHelper.DisappearSmoothly(MagicStrokes[stroke], (c, d) =>
                    {
                        HandledPanel.Remove(MagicStrokes[stroke], true);
                        MagicStrokes.Remove(stroke);
                    });

                }

            }
            else
            {
                if (dispatcherTimer.IsEnabled) { dispatcherTimer.Stop(); }
            }

        }

        #endregion

        /// <summary>
        /// Builds path points relative to the stroke's bounding-box corner and skips consecutive
        /// repeated positions.
        /// </summary>
        private void ProcessAndDrop(Stroke s)
        {
            IList<Point> pathPoints = new List<Point>();
            if (s.StylusPoints.Count > 0)
            {
                // The (-1,-1) start value makes the first point count as new unless it lies
                // exactly at (-1,-1).
                StylusPoint previousPoint = new StylusPoint(-1, -1);
                var bounds = s.GetBounds();
                double offsetX = bounds.X;
                double offsetY = bounds.Y;
                // With dropping off, the offsets are zero, so the points keep their ink-canvas
                // positions.
                if (!DropEnabled)
                {
                    offsetX = 0.0d;
                    offsetY = 0.0d;
                }
                foreach (StylusPoint currentPoint in s.StylusPoints)
                {
                    if (currentPoint.X != previousPoint.X || currentPoint.Y != previousPoint.Y)
                    {
                        // For example, bounds at (40,20) and a stylus point at (45,30) give the
                        // path point (5,10).
                        Point p = new Point(currentPoint.X - offsetX, currentPoint.Y - offsetY);
                        pathPoints.Add(p);
                        previousPoint = currentPoint;
                    }
                }

                // The stroke stays on the ink canvas with its repeated points removed; the new
                // StylusPoints are built from X and Y only, so they use the default pressure.
                if (!DropEnabled)
                {
                    StylusPointCollection collection = new StylusPointCollection();
                    foreach (Point p in pathPoints)
                    {
                        collection.Add(new StylusPoint(p.X, p.Y));
                    }
                    s.StylusPoints = collection;
                    return;
                }

                Path path = GeometryHelper.CreatePath(true, GeometryHelper.CreateGeometry(pathPoints, false));


                path.StrokeThickness = Thickness;
                path.Stroke = new SolidColorBrush(Color);
                // Forces alpha 100 for highlighter paths, even if Color was reassigned after
                // IsHighlighter was set.
                if (IsHighlighter)
                {
                    path.Stroke = new SolidColorBrush(Color.FromArgb((byte)100, Color.R, Color.G, Color.B));
                }
                path.CacheMode = new BitmapCache();
                // Translating by the bounds corner puts the path where the stroke was drawn,
                // because its points are relative to that corner.
                TransformHelper.Transform(path, bounds.X, bounds.Y);
                DropLayerEventArgs args = new DropLayerEventArgs(path);
                // Listeners receive both the Path and its local point list.
                args.PathPoints = pathPoints;
                    OnDropped(this, args);
                
            }
        }

        /// <summary>
        /// The cursor is hidden and detached from BaseGrid before the base layer deactivates.
        /// </summary>
        public override void DeActivate()
        {
            DisablePenShape();
            base.DeActivate();
        }

        /// <summary>
        /// Forces Ink mode, for example after erasing, and shows the cursor before the base layer
        /// activates.
        /// </summary>
        public override void Activate()
        {
            InnerInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            EnablePenShape();            
            base.Activate();
        }
        public void Clear()
        {
            InnerInkCanvas.Strokes.Clear();

        }

        /// <summary>
        /// The first call creates a non-hit-testable ellipse in black at alpha 80, sized to
        /// Thickness and shifted by half its size so its centre sits at the origin. LastPos keeps
        /// its default (0,0), which matches that centre: the shift of (-1.5,-1.5) applied to
        /// (1.5,1.5) gives (0,0). Later calls show a hidden cursor again and recompute LastPos.
        /// Every call adds the cursor to BaseGrid, so Activate and DeActivate must alternate,
        /// because WPF throws when an element that already has a parent is added again.
        /// </summary>
        private void EnablePenShape()
        {
            if (PenShape == null)
            {
                PenShape = new Ellipse();
                PenShape.IsHitTestVisible = false;
                PenShape.Width = Thickness;
                PenShape.Height = Thickness;
                PenShape.StrokeThickness = 0;
                PenShape.Fill = new SolidColorBrush(Color.FromArgb((byte)80, (byte)0, (byte)0, (byte)0));
                PenShape.VerticalAlignment = VerticalAlignment.Top;
                PenShape.HorizontalAlignment = HorizontalAlignment.Left;
                TransformHelper.Transform(PenShape, -Thickness / 2, -Thickness / 2);
                
            }
            else if (PenShape.Visibility == Visibility.Hidden) {
                PenShape.Visibility = Visibility.Visible;
                LastPos = PenShape.RenderTransform.Transform(new Point(Thickness / 2, Thickness / 2));
            }

            if (HandledPanel != null)
            {
                HandledPanel.BaseGrid.Children.Add(PenShape);
            }
        }

        /// <summary>
        /// Hides the cursor and detaches it from BaseGrid; the ellipse and its transform are kept
        /// for the next EnablePenShape.
        /// </summary>
        private void DisablePenShape()
        {
            if (PenShape != null)
            {
                PenShape.Visibility = Visibility.Hidden;
                if (HandledPanel != null)
                {
                    HandledPanel.BaseGrid.Children.Remove(PenShape);
                }
            }
        }
    }
}
