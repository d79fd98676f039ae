/*
 * Covers the primary screen with a borderless topmost window whose background is a still capture
 * of the screen. The capture is taken when the window's source is initialized, unless Freeze was
 * called first. A left-button press starts a red rectangle, ellipse or lasso path on the canvas,
 * mouse moves stretch or extend it, and the release turns the shape into a geometry. Selections
 * under 5 units wide or high raise BadArea and leave the window open. Otherwise Crop cuts the
 * geometry out of the capture at pixel resolution, and ScreenShotMade receives it wrapped in an
 * NRectImage before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TELVAREN.Utils.ScreenShot;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Full-screen window showing a frozen capture of the screen; the user drags a rectangle,
    /// an ellipse or a free-form outline and the selected part becomes an image.
    /// </summary>
    public class SnapshotBackground : Window
    {
        /// <summary>
        /// Measured in canvas units, and checked against both the width and the height of the
        /// selection bounds.
        /// </summary>
        private const double MinSelectionSize = 5;

        private readonly SelectionModes Mode;
        private readonly Canvas SelectionCanvas;
        private BitmapSource Capture;
        private Shape SelectionShape;
        private PathFigure LassoFigure;
        private Point StartPoint;
        /// <summary>
        /// True from press until release; mouse moves and releases outside that span are ignored.
        /// </summary>
        private bool IsSelecting;

        public event ScreenShotMadeEventHandler ScreenShotMade;
        public event EventHandler BeginToChose;
        public event EventHandler BadArea;
        public event EventHandler CloseSubMenuEvent;

        public SnapshotBackground(SelectionModes mode)
        {
            Mode = mode;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            Cursor = Cursors.Cross;

            SelectionCanvas = new Canvas { Background = Brushes.Transparent };
            Content = SelectionCanvas;

            SourceInitialized += (s, e) =>
            {
                // Skipped when a caller froze the screen before showing the window, so that
                // earlier capture is kept.
                if (Capture == null)
                    Freeze();
            };
            MouseLeftButtonDown += SnapshotBackground_MouseLeftButtonDown;
            MouseMove += SnapshotBackground_MouseMove;
            MouseLeftButtonUp += SnapshotBackground_MouseLeftButtonUp;
        }

        /// <summary>
        /// Captures the screen now and shows it as the background of the selection.
        /// </summary>
        public void Freeze()
        {
            Capture = ScreenshotHelper.GetWPFScreenShot();
            Background = new ImageBrush(Capture) { Stretch = Stretch.Fill };
        }

        private void SnapshotBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartPoint = e.GetPosition(SelectionCanvas);
            IsSelecting = true;
            // Capturing the mouse keeps move and release events arriving even if the pointer
            // leaves the window.
            CaptureMouse();

            Brush stroke = Brushes.Red;
            if (Mode == SelectionModes.Lasso)
            {
                // IsClosed joins the last point back to the start, so the lasso always encloses an
                // area.
                LassoFigure = new PathFigure { StartPoint = StartPoint, IsClosed = true };
                SelectionShape = new Path { Data = new PathGeometry(new[] { LassoFigure }) };
            }
            else if (Mode == SelectionModes.Ellipse)
                SelectionShape = new Ellipse();
            else
                SelectionShape = new Rectangle();
            SelectionShape.Stroke = stroke;
            SelectionShape.StrokeThickness = 2;
            SelectionCanvas.Children.Add(SelectionShape);

            BeginToChose?.Invoke(this, EventArgs.Empty);
            CloseSubMenuEvent?.Invoke(this, EventArgs.Empty);
        }

        private void SnapshotBackground_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsSelecting)
                return;
            Point p = e.GetPosition(SelectionCanvas);
            if (Mode == SelectionModes.Lasso)
            {
                // Each move adds one straight segment to the current pointer position.
                LassoFigure.Segments.Add(new LineSegment(p, true));
                return;
            }
            // Left and top take the smaller coordinate and the size takes the absolute difference,
            // so a drag in any direction works. For example, dragging from (100,80) to (40,120)
            // gives left 40, top 80, width 60 and height 40.
            Canvas.SetLeft(SelectionShape, Math.Min(p.X, StartPoint.X));
            Canvas.SetTop(SelectionShape, Math.Min(p.Y, StartPoint.Y));
            SelectionShape.Width = Math.Abs(p.X - StartPoint.X);
            SelectionShape.Height = Math.Abs(p.Y - StartPoint.Y);
        }

        private void SnapshotBackground_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsSelecting)
                return;
            IsSelecting = false;
            ReleaseMouseCapture();

            Geometry area = SelectionGeometry();
            Rect bounds = area.Bounds;
            // A click without a drag leaves an empty or tiny area, and a 3×200 drag also fails
            // because one side is under 5.
            if (bounds.IsEmpty || bounds.Width < MinSelectionSize || bounds.Height < MinSelectionSize)
            {
                BadArea?.Invoke(this, EventArgs.Empty);
                return;
            }

            NRectImage image = new NRectImage(Crop(area, bounds));
            ScreenShotMade?.Invoke(this, new ScreenShotMadeEventArgs(image));
            Close();
        }

        private Geometry SelectionGeometry()
        {
            if (Mode == SelectionModes.Lasso)
                return ((Path)SelectionShape).Data;
            Rect r = new Rect(Canvas.GetLeft(SelectionShape), Canvas.GetTop(SelectionShape), SelectionShape.Width, SelectionShape.Height);
            // A press and release with no move leaves Left and Width unset as NaN, which yields an
            // empty geometry and so a bad area.
            if (double.IsNaN(r.X) || double.IsNaN(r.Width))
                return Geometry.Empty;
            if (Mode == SelectionModes.Ellipse)
                return new EllipseGeometry(r);
            return new RectangleGeometry(r);
        }

        private BitmapSource Crop(Geometry area, Rect bounds)
        {
            // The scale converts canvas units to capture pixels. A 2560-pixel capture shown on a
            // 1280-unit canvas gives 2, so a 100×50 selection becomes a 200×100 bitmap.
            double scaleX = Capture.PixelWidth / SelectionCanvas.ActualWidth;
            double scaleY = Capture.PixelHeight / SelectionCanvas.ActualHeight;
            int width = (int)Math.Ceiling(bounds.Width * scaleX);
            int height = (int)Math.Ceiling(bounds.Height * scaleY);

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // The last pushed transform applies first. The image is drawn over the whole
                // canvas and clipped to the selection in canvas coordinates, then shifted so the
                // bounds start at the origin, then scaled into pixels.
                dc.PushTransform(new ScaleTransform(scaleX, scaleY));
                dc.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
                dc.PushClip(area);
                dc.DrawImage(Capture, new Rect(0, 0, SelectionCanvas.ActualWidth, SelectionCanvas.ActualHeight));
            }
            // At 96 DPI one unit equals one pixel, so the bitmap sized above holds the scaled
            // drawing exactly.
            RenderTargetBitmap result = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            result.Render(visual);
            // Freezing makes the bitmap read-only, so it can be handed to other threads.
            result.Freeze();
            return result;
        }
    }
}
