/*
 * Draws arrow polylines on the toolbar's composition canvas by following mouse or touch drags
 * received from the root window. A press inside the item canvas creates an ArrowPolyline keyed by
 * pointer id and announces it through ArrowRefDropped. Moves then update its end point, or a
 * three-point elbow when the picker is in polyline mode. On release the points are shifted to a
 * local origin, the rendered size is recorded, the line is translated back into place,
 * ArrowRefRendered is raised and the entry is dropped. All of this is gated by IsEnabled, and
 * mouse input is ignored while a touch is active.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Arrow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler
{
    public class ArrowHandler
    {
        #region Private Members

        /// <summary>
        /// Dictionary containing all currently handled lines
        /// </summary>
        Dictionary<int, ArrowPolyline> Lines;

        /// <summary>
        /// The Line Picker ToolControl given to the Handler
        /// </summary>
        ArrowPicker ArrowPickerTool;

        /// <summary>
        /// The Line Picker ToolControl given to the Handler
        /// </summary>
        KShapePicker KArrowPickerTool;

        /// <summary>
        /// Flag specifying whether last interaction was made by touch or stylus
        /// </summary>
        bool IsTouch;

        #endregion

        public event DropLayerEventHandler ArrowRefDropped;
        public event EventHandler<FrameworkElement> ArrowRefRendered;

        #region Public Properties

        /// <summary>
        /// Flag specifying whether Handler is enabled or not
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Setting this property subscribes the handler to the window's mouse and touch events. It
        /// must be set to a non-null window before any drawing input can reach the handler.
        /// </summary>
        private Window _RootWindow;
        /// <summary>
        /// Root Window, which is the source element for mouse events
        /// </summary>
        public Window RootWindow
        {
            get { return _RootWindow; }
            set
            {
                _RootWindow = value;

                value.MouseDown += eventsource_MouseDown;
                value.MouseUp += eventsource_MouseUp;

                value.MouseMove += eventsource_MouseMove;

                value.TouchDown += eventsource_TouchDown;
                value.TouchMove += eventsource_TouchMove;
                value.TouchUp += eventsource_TouchUp;
            }
        }

        /// <summary>
        /// Thickness for the Lines to be drawn
        /// </summary>
        public double Thickness { get; set; }
        /// <summary>
        /// The Color to draw the Stroke in
        /// </summary>
        public Color StrokeColor { get; set; }

        /// <summary>
        /// Gets the Container, where the Strokes are drawn on.
        /// This is the Canvas of the QUATELOR.Composer
        /// </summary>
        public System.Windows.Controls.Panel ItemCanvas
        {
            get
            {
                // This requires Tools, which only the KToolbar constructor assigns.
                return Tools.QUATELORCanvas.ItemCanvas;
            }
        }

        #endregion

        KToolbar Tools;

        #region Ctor

        /// <summary>
        /// Creates a new ArrowHandler, which is initially not enabled
        /// </summary>
        /// <param name="toolbar">Toolbar holding the event source and Item Container</param>
        /// <param name="picker">The Line picker ToolControl</param>
        public ArrowHandler(Toolbar toolbar, ArrowPicker picker)
        {
        }

        /// <summary>
        /// A new handler starts disabled, drawing 5-unit black strokes. The picker supplies the
        /// arrow ends and the polyline mode for every line.
        /// </summary>
        public ArrowHandler(KToolbar toolbar, KShapePicker picker)
        {
            Tools = toolbar;

            Lines = new Dictionary<int, ArrowPolyline>();
            KArrowPickerTool = picker;
            Thickness = 5;
            StrokeColor = Colors.Black;
            IsEnabled = false;
        }

        #endregion

        #region Event Handling

        void eventsource_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            IsTouch = false;

            EndHandle(e.TouchDevice.Id, e.GetTouchPoint(ItemCanvas).Position);
        }

        void eventsource_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            Handle(e.TouchDevice.Id, e.GetTouchPoint(ItemCanvas).Position);
        }

        void eventsource_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Marks touch as active, so the mouse handlers below ignore all mouse events until
            // this touch is lifted.
            IsTouch = true;

            StartHandle(e.Source, e.TouchDevice.Id, e.GetTouchPoint(ItemCanvas).Position);
        }

        void eventsource_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse input is stored in Lines under the fixed key 6 rather than a device id.
            if (!IsTouch)
                Handle(6, e.GetPosition(ItemCanvas));
        }

        void eventsource_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsTouch)
                EndHandle(6, e.GetPosition(ItemCanvas));
        }

        void eventsource_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsTouch)
                StartHandle(e.Source, 6, e.GetPosition(ItemCanvas));
        }


        /// <summary>
        /// Ignores presses made outside the item canvas, and presses from a pointer that already
        /// has a line. A new line starts with every point at p: two points for a straight arrow,
        /// three in polyline mode. Handle and EndHandle later tell the two modes apart by this
        /// point count.
        /// </summary>
        public void StartHandle(object sender, int id, Point p)
        {
            if (!IsEnabled || (sender != ItemCanvas && !IsChildOfItemCanvas(sender as DependencyObject)))
                return;
            if (!Lines.ContainsKey(id))
            {
                ArrowPolyline line = new ArrowPolyline();
                line.ArrowEnds = KArrowPickerTool.Ends;
                line.Stroke = new SolidColorBrush(StrokeColor);
                line.StrokeThickness = Thickness;

                line.Points.Add(p);
                line.Points.Add(p);

                if (KArrowPickerTool.IsPolyline) line.Points.Add(p);

                Lines.Add(id, line);

                // Subscribers receive only the new line; this handler does not add it to any panel
                // itself.
                if (ArrowRefDropped != null)
                {
                    DropLayerEventArgs e = new DropLayerEventArgs(line);

                    ArrowRefDropped(this, e);
                }
            }
        }

        /// <summary>
        /// Re-reads the picker's arrow ends on every move, so a change made mid-drag shows at once.
        /// In three-point mode the elbow takes the end point's X and the start point's Y. For
        /// example, start (10,10) with the pointer at (50,80) gives the points (10,10), (50,10),
        /// (50,80).
        /// </summary>
        public void Handle(int id, Point p)
        {
            if (!IsEnabled) return;

            if (Lines.ContainsKey(id))
            {
                ArrowPolyline line = Lines[id];
                line.ArrowEnds = KArrowPickerTool.Ends;

                if (line.Points.Count > 2)
                {
                    line.Points[2] = p;
                    line.Points[1] = new Point(line.Points[2].X, line.Points[0].Y);
                }
                else if (line.Points.Count > 1)
                    line.Points[1] = p;
            }
        }

        public void EndHandle(int id, Point p)
        {
            if (!IsEnabled) return;
            if (Lines.ContainsKey(id))
            {
                ArrowPolyline line = Lines[id];
                line.ArrowEnds = KArrowPickerTool.Ends;

                // The position stays at (0,0) if the line has fewer than two points.
                Point HandlePosition = new Point();

                if (line.Points.Count > 2)
                {
                    Point P1 = line.Points[0];
                    Point P2 = line.Points[2];
                    HandlePosition = AlignPoints(ref P1, ref P2);
                    line.Points[0] = P1;
                    line.Points[1] = new Point(P2.X, P1.Y);
                    line.Points[2] = P2;
                }
                else if (line.Points.Count > 1)
                {
                    Point P1 = line.Points[0];
                    Point P2 = line.Points[1];
                    HandlePosition = AlignPoints(ref P1, ref P2);
                    line.Points[0] = P1;
                    line.Points[1] = P2;
                }

                line.IsArrowRendered = true;

                // The base size is measured after the points were moved to the local origin. It
                // therefore covers only the arrow, not its distance from the canvas corner.
                UIElementProperties.SetBaseWidth(line, line.RenderedGeometry.Bounds.Width);
                UIElementProperties.SetBaseHeight(line, line.RenderedGeometry.Bounds.Height);

                // Subtracting 20 cancels the 20-unit top margin that AlignPoints leaves, so the
                // line reappears exactly where it was drawn.
                TransformHelper.Transform(line, HandlePosition.X, HandlePosition.Y - 20);

                // Removing the entry lets the same pointer id start a new line on its next press.
                Lines.Remove(id);

                if (ArrowRefRendered != null)
                    ArrowRefRendered(this, line);
            }
        }

        /// <summary>
        /// Shifts both points so that the smaller X becomes 0 and the smaller Y becomes 20, and
        /// returns the original minimum X and Y. For example, P1 (100,50) and P2 (40,80) become P1
        /// (60,20) and P2 (0,50), and (40,50) is returned. EndHandle then translates the line by
        /// (40,30), which puts P1 back at (100,50).
        /// </summary>
        private Point AlignPoints(ref Point P1, ref Point P2)
        {
            Point HandlePosition = new Point();

            if (P2.X < P1.X)
            {
                HandlePosition.X = P2.X;
                P1.X -= P2.X;
                P2.X = 0;
            }
            else
            {
                HandlePosition.X = P1.X;
                P2.X -= P1.X;
                P1.X = 0;
            }

            if (P2.Y < P1.Y)
            {
                HandlePosition.Y = P2.Y;
                P1.Y -= P2.Y - 20;
                P2.Y = 20;
            }
            else
            {
                HandlePosition.Y = P1.Y;
                P2.Y -= P1.Y - 20;
                P1.Y = 20;
            }

            return HandlePosition;
        }
        #endregion

        /// <summary>
        /// Walks up the visual tree from o, looking for ItemCanvas. It returns true when ItemCanvas
        /// is null, or when o is not a Visual; that includes null, which StartHandle passes for any
        /// source that is not a DependencyObject. It returns false only when the walk reaches a
        /// root without meeting the canvas.
        /// </summary>
        private bool IsChildOfItemCanvas(DependencyObject o)
        {
            if (ItemCanvas != null)
            {
                if (!(o is System.Windows.Media.Visual))
                    return true;
                if (System.Windows.Media.VisualTreeHelper.GetParent(o) == ItemCanvas)
                    return true;
                else if (System.Windows.Media.VisualTreeHelper.GetParent(o) != null)              
                    return IsChildOfItemCanvas(System.Windows.Media.VisualTreeHelper.GetParent(o));
                else
                    return false;
            }
            return true;
        }
    }
}
