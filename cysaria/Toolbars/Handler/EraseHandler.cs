/*
 * Erases drawn paths on a composition canvas with mouse or touch, in one of two modes chosen by
 * Type. In stroke mode, pressing or dragging over a Path reports that whole path through
 * StrokeErased. In pixel mode, every Path on the item canvas that the square eraser overlaps,
 * including paths nested in groups, is cut using the WPF ink erase logic; the surviving pieces
 * become new paths and are reported together with the original. Pointer events on the canvas base
 * grid drive both modes and move an ellipse cursor in pixel mode, and each release raises
 * StrokeEraseCompleted.
 */
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler
{
    public class EraseHandler : IHandler
    {
        #region Members

        private bool _IsHandling;
        /// <summary>
        /// Both the IsHandling setter and HandleErase read this field, so set it before enabling
        /// the handler. Changing it afterwards does not add or remove the cursor ellipse.
        /// </summary>
        public EraserType Type;
        #endregion

        #region Properties
        public TELVAREN.QUATELOR.ScratchPad.Composition.INCanvas HandledPanel { get; set; }

        private bool _IsDown;
        /// <summary>
        /// Erasing happens only while this is true. Setting it to false, which every mouse or touch
        /// up does, raises StrokeEraseCompleted even if nothing was erased.
        /// </summary>
        private bool IsDown
        {
            get
            {
                return _IsDown;
            }
            set
            {
                _IsDown = value;

                if (!_IsDown)
                    if (StrokeEraseCompleted != null)
                        StrokeEraseCompleted(this, EventArgs.Empty);
            }
        }

        private int _EraserSize;
        /// <summary>
        /// Gets or sets the size of the eraser to erase the path geometry
        /// </summary>
        public int EraserSize
        {
            get
            {
                return _EraserSize;
            }
            // Values of zero or less are ignored. When the cursor ellipse exists, it is resized
            // and LastPos becomes the point where its new centre maps through its transform.
            // Halving uses integer division, so a size of 25 uses 12 as the half.
            set
            {
                if (value > 0)
                {
                    _EraserSize = value;

                    if (EraserShape != null)
                    {
                        EraserShape.Width = value;
                        EraserShape.Height = value;
                        LastPos = EraserShape.RenderTransform.Transform(new Point(value / 2, value / 2));
                    }
                }
            }
        }

        public bool IsHandling
        {
            get
            {
                return _IsHandling;
            }

            set
            {
                _IsHandling = value;

                // Only pixel mode shows the cursor ellipse. Turning handling off, or using stroke
                // mode, hides the ellipse and removes it from the base grid.
                if (_IsHandling && Type == EraserType.Pixel)
                    EnableEraseShape();
                else
                    DisableEraserShape();
            }
        }


        /// <summary>
        /// LastPos is the point the ellipse was last moved to. Each pointer move shifts the ellipse
        /// by the difference between the new position and LastPos.
        /// </summary>
        Point LastPos;
        Ellipse EraserShape;

        #endregion

        #region Events
        public event StrokeErasedEventHandler StrokeErased;
        public event EventHandler StrokeEraseCompleted;
        public event EventHandler CloseSubMenuEvent;
        #endregion

        #region Ctor

        /// <summary>
        /// Hooks preview events on the base grid for erasing, plus enter and leave events to show
        /// and hide the cursor. EraserSize is set last, while no ellipse exists yet, so only the
        /// size is stored.
        /// </summary>
        public EraseHandler(TELVAREN.QUATELOR.ScratchPad.Composition.INCanvas toHandle)
        {
            HandledPanel = toHandle;

            HandledPanel.BaseGrid.PreviewMouseDown += new MouseButtonEventHandler(HandledPanel_PreviewMouseDown);
            HandledPanel.BaseGrid.PreviewMouseMove += new MouseEventHandler(HandledPanel_PreviewMouseMove);
            HandledPanel.BaseGrid.PreviewMouseUp += new MouseButtonEventHandler(HandledPanel_PreviewMouseUp);

            HandledPanel.BaseGrid.PreviewTouchDown += new EventHandler<System.Windows.Input.TouchEventArgs>(HandledPanel_PreviewTouchDown);
            HandledPanel.BaseGrid.PreviewTouchMove += new EventHandler<System.Windows.Input.TouchEventArgs>(HandledPanel_PreviewTouchMove);
            HandledPanel.BaseGrid.PreviewTouchUp += new EventHandler<System.Windows.Input.TouchEventArgs>(HandledPanel_PreviewTouchUp);

            HandledPanel.BaseGrid.MouseEnter += new MouseEventHandler(HandledPanel_MouseEnter);

            HandledPanel.BaseGrid.TouchEnter += new EventHandler<System.Windows.Input.TouchEventArgs>(HandledPanel_TouchEnter);
            HandledPanel.BaseGrid.MouseLeave += new MouseEventHandler(BaseGrid_MouseLeave);
            HandledPanel.BaseGrid.TouchLeave += new EventHandler<System.Windows.Input.TouchEventArgs>(BaseGrid_TouchLeave);

            EraserSize = 20;
        }

        #endregion

        #region Event Handling

        void BaseGrid_TouchLeave(object sender, TouchEventArgs e)
        {
            if (IsHandling)
                if (EraserShape != null)
                    EraserShape.Visibility = System.Windows.Visibility.Hidden;
        }

        void BaseGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsHandling)
                if (EraserShape != null)
                    EraserShape.Visibility = System.Windows.Visibility.Hidden;
        }

        void HandledPanel_TouchEnter(object sender, TouchEventArgs e)
        {
            if (IsHandling)
                if (EraserShape != null)
                    EraserShape.Visibility = System.Windows.Visibility.Visible;
        }


        void HandledPanel_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            IsDown = false;
        }

        void HandledPanel_PreviewTouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            HandleErase(e.Source, e.GetTouchPoint(HandledPanel.BaseGrid).Position);

            if (EraserShape != null)
            {
                Point NewPos = e.GetTouchPoint(HandledPanel.BaseGrid).Position;
                // Moves the cursor by the touch's offset since the last recorded position, then
                // records the new position.
                TransformHelper.Transform(EraserShape, NewPos.X - LastPos.X, NewPos.Y - LastPos.Y);
                LastPos = NewPos;
            }
        }

        void HandledPanel_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            IsDown = true;

            // This event is raised on every press, whether or not handling is on.
            CloseSubMenuEvent(this, null);

            HandleErase(e.Source, e.GetTouchPoint(HandledPanel.BaseGrid).Position);
        }

        void HandledPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsHandling)
                if (EraserShape != null)
                    EraserShape.Visibility = System.Windows.Visibility.Visible;
        }

        void HandledPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDown = false;
        }

        void HandledPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            HandleErase(e.Source, e.GetPosition(HandledPanel.BaseGrid));

            if (EraserShape != null)
            {
                Point NewPos = e.GetPosition(HandledPanel.BaseGrid);
                TransformHelper.Transform(EraserShape, NewPos.X - LastPos.X, NewPos.Y - LastPos.Y);
                LastPos = NewPos;
            }
        }

        void HandledPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDown = true;

            CloseSubMenuEvent(this, null);

            HandleErase(e.Source, e.GetPosition(HandledPanel.BaseGrid));
        }

        #endregion

        #region Eraser Shape Handling

        /// <summary>
        /// On first use the ellipse is created and shifted up and left by half its size, so its
        /// centre starts at the grid's top-left corner. Later calls reuse the same ellipse, making
        /// it visible again if hidden and resetting LastPos to its centre. In either case it is
        /// added to the base grid's children.
        /// </summary>
        private void EnableEraseShape()
        {
            if (EraserShape == null)
            {
                EraserShape = new Ellipse();
                EraserShape.Width = EraserSize;
                EraserShape.Height = EraserSize;
                EraserShape.StrokeThickness = 2;
                EraserShape.Stroke = new SolidColorBrush(Color.FromArgb(80, 0, 0, 0));
                EraserShape.VerticalAlignment = VerticalAlignment.Top;
                EraserShape.HorizontalAlignment = HorizontalAlignment.Left;
                TransformHelper.Transform(EraserShape, -EraserSize / 2, -EraserSize / 2);
            }
            else
                if (EraserShape.Visibility == System.Windows.Visibility.Hidden)
                {
                    EraserShape.Visibility = System.Windows.Visibility.Visible;
                    LastPos = EraserShape.RenderTransform.Transform(new Point(EraserSize / 2, EraserSize / 2));
                }

            HandledPanel.BaseGrid.Children.Add(EraserShape);
        }

        /// <summary>
        /// Hides the ellipse and detaches it from the grid; the ellipse object itself is kept for
        /// reuse.
        /// </summary>
        private void DisableEraserShape()
        {
            if (EraserShape != null)
            {
                EraserShape.Visibility = System.Windows.Visibility.Hidden;
                HandledPanel.BaseGrid.Children.Remove(EraserShape);
            }
        }

        #endregion

        #region Erase Functionality
        private void HandleErase(object target, Point p)
        {
            if (IsHandling && IsDown)
            {
                // The loop walks a copy of the children, so changes that StrokeErased subscribers
                // make to the item canvas do not alter what this pass visits.
                IList<FrameworkElement> ToHandle = new List<FrameworkElement>();

                foreach (FrameworkElement ele in HandledPanel.ItemCanvas.Children)
                    ToHandle.Add(ele);

                if (Type == EraserType.Pixel)
                {
                    foreach (FrameworkElement plugin in ToHandle)
                    {
                        if (plugin is System.Windows.Shapes.Path)
                        {
                            System.Windows.Shapes.Path path = plugin as System.Windows.Shapes.Path;
                            PerformErase(target, path, p);
                        }

                        if (plugin is GroupCanvas)
                        {
                            var Children = GroupCanvas.GetAllTreeChildren(plugin as GroupCanvas);
                            foreach (FrameworkElement child in Children)
                                if (child is System.Windows.Shapes.Path)
                                    PerformErase(target, child as System.Windows.Shapes.Path, p);
                        }
                    }
                }
                else if (Type == EraserType.Stroke)
                {
                    // Stroke mode affects only the element under the pointer, and only if it is a
                    // Path. That path is reported with an empty replacement list.
                    if (target is System.Windows.Shapes.Path && StrokeErased != null)
                        StrokeErased(this, new StrokeErasedEventArgs(target as System.Windows.Shapes.Path, new List<DropLayerEventArgs>()));
                }
            }
        }

        /// <summary>
        /// First rejects paths the eraser square cannot touch. For example, with EraserSize 20 and
        /// p at (100,100), the square spans 90 to 110 on both axes, so a path whose transformed
        /// bounds start at X 115 is skipped.
        /// </summary>
        private void PerformErase(Object target, System.Windows.Shapes.Path ele, Point p)
        {
            Size s = GeometryHelper.GetSizeOf(ele);
            Rect r = ele.RenderTransform.TransformBounds(new Rect(0, 0, s.Width, s.Height));

            if (p.X + EraserSize / 2 < r.X || p.Y + EraserSize / 2 < r.Y || p.X - EraserSize / 2 > r.X + r.Width || p.Y - EraserSize / 2 > r.Y + r.Height)
                return;

            Geometry g = null;

            // Path and stream geometries are flattened into line segments, and a LineGeometry is
            // used as it is. Any other geometry kind is reported as erased whole, with no
            // replacement pieces.
            if (ele.Data is PathGeometry)
                g = (ele.Data as PathGeometry).GetFlattenedPathGeometry();
            else if (ele.Data is StreamGeometry)
                g = (ele.Data as StreamGeometry).GetFlattenedPathGeometry();
            else if (ele.Data is LineGeometry)
                g = ele.Data as LineGeometry;

            if (g == null)
            {
                if (StrokeErased != null)
                    StrokeErased(this, new StrokeErasedEventArgs(ele, new List<DropLayerEventArgs>()));
                return;
            }

            Stroke toErase = GeometryHelper.ConvertGeometryToStroke(g);

            // The erase rectangle must be in the path's own coordinates, so p is mapped back
            // through the inverse render transform. The eraser size itself is not scaled.
            p = ele.RenderTransform.Inverse.Transform(p);

            if (toErase == null) return;
            // GetEraseResult returns the parts of the stroke outside the rectangle. The result is
            // empty when the rectangle covered everything, and holds several strokes when the
            // rectangle cut the stroke apart.
            StrokeCollection Res = toErase.GetEraseResult(new Rect(p.X - EraserSize / 2, p.Y - EraserSize / 2, EraserSize, EraserSize));
            IList<DropLayerEventArgs> UIaddElements = new List<DropLayerEventArgs>();

            if (Res.Count > 0)
                foreach (Stroke s_ in Res)
                {
                    System.Windows.Shapes.Path newPath = new System.Windows.Shapes.Path();
                    IList<Point> pointPath = default(IList<Point>);
                    Point pathpoint = default(Point);
                    // Each surviving stroke becomes a new geometry. The new path gets a copy of
                    // the original transform and is then shifted by the distance between where
                    // pathpoint and the origin land under that transform.
                    Geometry gg = GeometryHelper.ConvertStrokeToGeometry(s_, out pointPath, true, out pathpoint);
                    newPath.Data = gg;

                    Point newpos = ele.RenderTransform.Transform(pathpoint);
                    Point oldpos = ele.RenderTransform.Transform(new Point());

                    Transform t = ele.RenderTransform.Clone();

                    newPath.RenderTransform = t;

                    // If there is a single result whose bounds, truncated to whole units, match
                    // the original, the eraser removed nothing visible. The whole method then
                    // returns without raising StrokeErased.
                    if (Res.Count == 1)
                    {
                        Rect oldBounds = ele.Data.Bounds;
                        Rect newBounds = gg.Bounds;
                        if ((int)oldBounds.Width == (int)newBounds.Width && (int)oldBounds.Height == (int)newBounds.Height) return;
                    }

                    // Pieces with no points are dropped.
                    if (pointPath.Count != 0)
                    {
                        TransformHelper.Transform(newPath, newpos.X - oldpos.X, newpos.Y - oldpos.Y);

                        // Freezing makes the geometry unchangeable, and the bitmap cache lets the
                        // piece render from a cached bitmap.
                        gg.Freeze();

                        newPath.CacheMode = new BitmapCache();

                        // The piece copies every stroke style of the original; its fill is left
                        // unset.
                        newPath.Stroke = ele.Stroke;
                        newPath.StrokeThickness = ele.StrokeThickness;
                        newPath.StrokeDashArray = ele.StrokeDashArray;
                        newPath.StrokeDashCap = ele.StrokeDashCap;
                        newPath.StrokeDashOffset = ele.StrokeDashOffset;
                        newPath.StrokeStartLineCap = ele.StrokeStartLineCap;
                        newPath.StrokeEndLineCap = ele.StrokeEndLineCap;
                        newPath.StrokeLineJoin = ele.StrokeLineJoin;
                        newPath.StrokeMiterLimit = ele.StrokeMiterLimit;

                        // A new Path has no tag, so each piece receives a fresh GUID string.
                        if (newPath.Tag == null)
                            newPath.Tag = Guid.NewGuid().ToString();

                        UIElementProperties.SetIsLocalElement(newPath, true);

                        if (HandledPanel.ItemCanvas.Tag != null)
                            UIElementProperties.SetPageProperty(newPath, HandledPanel.ItemCanvas.Tag.ToString());

                        UIaddElements.Add(new DropLayerEventArgs(newPath) { PathPoints = pointPath });
                    }
                }

            // Raised once, after all pieces are built. An empty list means no visible part of the
            // original survived.
            if (StrokeErased != null)
                StrokeErased(this, new StrokeErasedEventArgs(ele, UIaddElements));
        }
        #endregion
    }
}
