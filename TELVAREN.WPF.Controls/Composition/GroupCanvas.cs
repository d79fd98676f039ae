/*
 * A canvas used as a nestable group of drawing elements: groups hold shapes, paths and further
 * GroupCanvas instances, forming a tree through logical Parent links. Instance members measure the
 * group's top-left, bounds and centre from each child's RenderTransform and stroke, and manage
 * children and a pending z-index. Static helpers walk the tree upward to find enclosing groups,
 * and downward to flatten it, filter it by type or strip single-child layers. When the group's
 * visual parent changes, each descendant implementing IVisualTreeDisconnectedListener is notified.
 */
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Composition
{
    public class GroupCanvas : Canvas, IGroupCanvas, ILockable
    {
        /// <summary>
        /// Backing field for NewZIndex. Writes go through the property so that IsZIndexChanged gets
        /// set.
        /// </summary>
        private int _NewZIndex;
        public int Count
        {
            get
            {
                return Children.Count;
            }
        }

        /// <summary>
        /// Takes the smallest X and smallest Y over all children independently, so the result need
        /// not be any one child's corner. An empty group gives (0,0).
        /// </summary>
        public Point BasePosition
        {
            get
            {

                Point pt = new Point();
                bool isFirst = true;
                foreach (FrameworkElement e in Children)
                {
                    Point p;
                    if (e is GroupCanvas)
                    {
                        p = ((GroupCanvas)e).BasePosition;
                    }
                    else
                    {
                        // Position comes only from the RenderTransform applied to the origin, not
                        // from Canvas.Left/Top. For example, a translate of (10,20) gives (10,20).
                        if (!e.RenderTransform.Equals(Transform.Identity))
                        {
                            p = e.RenderTransform.Transform(new Point(0, 0));
                        }
                        else
                        {
                            p = new Point(0, 0);
                        }
                        if (e is Shape)
                        {
                            double thickness = ((Shape)e).StrokeThickness;
                            // Moves outward by half the stroke, because a stroke is centred on the
                            // outline. For example, (10,20) with thickness 4 becomes (8,18).
                            p = new Point(p.X - thickness / 2, p.Y - thickness / 2);
                        }
                    }
                    if (isFirst)
                    {
                        pt = p;
                        isFirst = false;
                    }
                    else
                    {
                        if (p.X < pt.X)
                            pt.X = p.X;

                        if (p.Y < pt.Y)
                            pt.Y = p.Y;
                    }
                }

                return pt;
            }
        }

        public Point BaseCenterPosition
        {
            get
            {
                NRect r = BaseRect;
                return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            }
        }

        /// <summary>
        /// Union of the children's bounds, recursing into nested groups. An empty group yields a
        /// zero rectangle at (0,0).
        /// </summary>
        public NRect BaseRect
        {
            get
            {
                NRect r = new NRect();
                bool isFirst = true;
                foreach (FrameworkElement e in Children)
                {
                    NRect element;
                    if (e is GroupCanvas)
                    {
                        element = ((GroupCanvas)e).BaseRect;
                    }
                    else
                    {
                        Size s = GeometryHelper.GetSizeOf(e);
                        if (!e.RenderTransform.Equals(Transform.Identity))
                        {
                            // TransformBounds returns the axis-aligned box of the transformed
                            // rectangle, so a rotated element gets a larger box.
                            element = NRect.ToNRect(e.RenderTransform.TransformBounds(new Rect(0, 0, s.Width, s.Height)));
                        }
                        else
                        {
                            element = new NRect(0, 0, s.Width, s.Height);
                        }
                    }
                    if (e is Shape)
                    {
                        double thickness = ((Shape)e).StrokeThickness;
                        // scale the points to accomodate for the line width using effective scale
                        var scale = e.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));
                        element.X -= ((double)thickness / 2 )* scale.Width;
                        element.Y -= ((double)thickness / 2) * scale.Height;
                    }
                    if (isFirst)
                    {
                        // During the loop, r.Width and r.Height hold the right and bottom edges,
                        // not sizes.
                        r = new NRect(element.X, element.Y, element.X + element.Width, element.Y + element.Height);
                        isFirst = false;
                    }
                    else
                    {
                        if (element.X < r.X)
                            r.X = element.X;

                        if (element.Y < r.Y)
                            r.Y = element.Y;

                        if (element.X + element.Width > r.Width)
                            r.Width = element.X + element.Width;

                        if (element.Y + element.Height > r.Height)
                            r.Height = element.Y + element.Height;
                    }
                }
                // Converts the edges back to sizes. For example, children (0,0,10,10) and
                // (5,5,10,10) leave r at X 0, Y 0, right 15, bottom 15, which is returned as
                // (0,0,15,15).
                return new NRect(r.X, r.Y, r.Width - r.X, r.Height - r.Y);
            }
        }

        public bool IsZIndexChanged { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// Any assignment, even of the same value, sets IsZIndexChanged. Nothing in this class
        /// resets the flag.
        /// </summary>
        public int NewZIndex
        {
            get
            {
                return _NewZIndex;
            }
            set
            {
                _NewZIndex = value;
                IsZIndexChanged = true;
            }
        }

        public bool IsFixedGroup { get; set; }

        public void Add(FrameworkElement e)
        {
            // Null, duplicate and already-parented elements are skipped, because WPF allows an
            // element only one parent.
            if (e != null && !Children.Contains(e) && e.Parent == null)
            {
                Children.Add(e);
            }
            // The Path branch runs even when the add above was skipped. It records the geometry's
            // own bounds as the attached BaseWidth and BaseHeight.
            if (e is Path)
            {
                UIElementProperties.SetBaseWidth(e, (((Path)e).Data as Geometry).Bounds.Width);
                UIElementProperties.SetBaseHeight(e, (((Path)e).Data as Geometry).Bounds.Height);
            }
        }

        public void Remove(FrameworkElement e)
        {
            Children.Remove(e);
        }

        public FrameworkElement Get(int i)
        {
            // Returns null for an index at or beyond Count.
            if (Children.Count > i)
            {
                return Children[i] as FrameworkElement;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Climbs while the parent is a GroupCanvas and returns the outermost group. A null canvas
        /// gives null.
        /// </summary>
        public static GroupCanvas GetTopMostGroupParent(GroupCanvas canvas)
        {
            if (canvas != null && canvas.Parent != null && canvas.Parent is GroupCanvas)
            {
                return GetTopMostGroupParent(canvas.Parent as GroupCanvas);
            }
            return canvas;
        }

        public static GroupCanvas GetTopMostGroupChild(GroupCanvas canvas)
        {
            // Stops one level below the root group: for A containing B containing C, starting at C
            // returns B. The canvas must not be null.
            if (canvas.Parent != null && canvas.Parent is GroupCanvas && (canvas.Parent as GroupCanvas).Parent != null && (canvas.Parent as GroupCanvas).Parent is GroupCanvas)
            {
                return GetTopMostGroupChild(canvas.Parent as GroupCanvas);
            }
            return canvas;
        }

        /// <summary>
        /// Direct GroupCanvas children are searched but not listed. Deeper groups are both listed
        /// and searched, because the list overload with a null type adds every child.
        /// </summary>
        public static IList<FrameworkElement> GetAllTreeChildren(GroupCanvas canvas)
        {
            IList<FrameworkElement> result = new List<FrameworkElement>();
            if (canvas != null)
            {
                foreach (FrameworkElement e in canvas.Children)
                {
                    if (e is GroupCanvas)
                    {
                        GetAllTreeChildren(e as GroupCanvas, result);
                    }
                    else
                    {
                        result.Add(e);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Type matching is exact, so subclasses do not match. A matching group is listed but not
        /// searched further. With a null type, every descendant is listed, but canvas itself is
        /// not.
        /// </summary>
        public static void GetAllTreeChildren(GroupCanvas canvas, IList<FrameworkElement> list, Type type)
        {
            if (canvas != null && list != null)
            {
                if (type != null)
                {
                    if (canvas.GetType() == type)
                    {
                        list.Add(canvas);
                    }
                }
                foreach (FrameworkElement e in canvas.Children)
                {
                    if (type == null || e.GetType() == type)
                    {
                        list.Add(e);
                    }
                    if (e is GroupCanvas && e.GetType() != type)
                    {
                        GetAllTreeChildren(e as GroupCanvas, list, type);
                    }
                }
            }
        }

        public static void GetAllTreeChildren(GroupCanvas canvas, IList<FrameworkElement> list)
        {
            GetAllTreeChildren(canvas, list, null);
        }

        public static GroupCanvas GetTopMostGroupParentWithOneChild(GroupCanvas canvas)
        {
            return GetTopMostGroupParentWithOneChild(canvas, null);
        }

        /// <summary>
        /// Follows chains of single GroupCanvas children downward. A group with several children
        /// returns its parent group, and one with a single non-group child returns itself. An empty
        /// group returns its parent, and a null canvas logs to the console and returns null.
        /// </summary>
        public static GroupCanvas GetBottomMostGroupParentWithOneChild(GroupCanvas canvas)
        {
            if (canvas != null)
            {
                if (canvas.Children.Count > 0)
                {
                    if (canvas.Children.Count > 1)
                    {
                        return canvas.Parent as GroupCanvas;
                    }
                    else if (canvas.Children.Count == 1)
                    {
                        if (canvas.Children[0] is GroupCanvas)
                        {
                            return GetBottomMostGroupParentWithOneChild(canvas.Children[0] as GroupCanvas);
                        }
                        else
                        {
                            return canvas;
                        }
                    }
                }
            }
            else
            {
                Console.WriteLine("Error canvas is null");
                return null;
            }
            return canvas.Parent as GroupCanvas;
        }

        /// <summary>
        /// Descends through groups whose only child is a group. At the first level that is not such
        /// a group, it moves every child into result and removes them from that group. gc must not
        /// be null.
        /// </summary>
        public static void FilterSingleElementTopLayers(GroupCanvas gc, IList<FrameworkElement> result)
        {
            if (gc.Children.Count == 1 && gc.Children[0] is GroupCanvas)
            {
                FilterSingleElementTopLayers(gc.Children[0] as GroupCanvas, result);
            }
            else
            {
                foreach (FrameworkElement e in gc.Children)
                {
                    result.Add(e);
                }
                // Removal is a second pass because removing inside the first foreach would change
                // the collection being enumerated.
                foreach (FrameworkElement e in result)
                {
                    gc.Remove(e);
                }
                return;
            }
        }

        /// <summary>
        /// Uses the flattened list from GetAllTreeChildren with exact type equality, unlike
        /// Contains&lt;T&gt;, which also matches subclasses.
        /// </summary>
        public static bool ContainsElementType(GroupCanvas canvas, Type type)
        {
            foreach (FrameworkElement e in GetAllTreeChildren(canvas))
            {
                if (e.GetType() == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walking upward, it keeps the highest group, this one included, that has exactly one
        /// child. It returns null when no such group exists.
        /// </summary>
        public static GroupCanvas GetTopMostGroupParentWithOneChild(GroupCanvas canvas, GroupCanvas buffer)
        {
            if (canvas != null)
            {
                if (canvas.Children.Count == 1)
                    buffer = canvas;

                if (canvas.Parent != null && canvas.Parent is GroupCanvas)
                {
                    return GetTopMostGroupParentWithOneChild(canvas.Parent as GroupCanvas,
        buffer);
                }
                else
                {
                    return buffer;
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs logical parents until it reaches the element sitting directly in a GroupCanvas.
        /// If there is none, it returns the element whose Parent is null.
        /// </summary>
        public static FrameworkElement GetElementUnderGroupCanvas(FrameworkElement e)
        {
            if (e.Parent != null)
            {
                if (!(e.Parent is GroupCanvas))
                {
                    return GetElementUnderGroupCanvas(e.Parent as FrameworkElement);
                }
                else
                {
                    return e;
                }
            }
            return e;
        }

        /// <summary>
        /// Returns the first child's Tag as text. A null group, an empty group or a missing Tag
        /// gives an empty string.
        /// </summary>
        public static string GetElementID(GroupCanvas gc)
        {
            if (gc == null)
            {
                return "";
            }

            var item = gc.Get(0);

            if (item == null || item.Tag == null)
            {
                return "";
            }

            return item.Tag.ToString();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Runs on every visual-parent change, attach as well as detach, and passes the
            // previous parent. It uses the same flattened list as GetAllTreeChildren.
            foreach (FrameworkElement e in GroupCanvas.GetAllTreeChildren(this))
            {
                if (e is IVisualTreeDisconnectedListener)
                {
                    (e as IVisualTreeDisconnectedListener).OnDisconnected(oldParent);
                }
            }
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Collects every descendant from GetAllTreeChildren that is a T, subclasses included, into
        /// an array that is empty when none match.
        /// </summary>
        public FrameworkElement[] Contains<T>()
        {
            IList<FrameworkElement> children = GetAllTreeChildren(this);
            List<FrameworkElement> res = new List<FrameworkElement>();
            foreach (FrameworkElement e in children)
            {
                if (e is T)
                {
                    res.Add(e);
                }
            }
            return res.ToArray();
        }
    }
}
