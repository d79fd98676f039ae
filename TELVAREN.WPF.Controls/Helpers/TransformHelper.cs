/*
 * Every overload ends in a matrix form that reads the current RenderTransform as a matrix, applies
 * scale, then rotation about a centre, then a move, and sets a new MatrixTransform. Shorter
 * overloads fill in no rotation, unit scale and the element's current visual centre. Group methods
 * apply the same change to each child of a GroupCanvas, recursing into nested groups, around the
 * group's BaseCenterPosition. Each returns a ManipulationDelta describing the change with zero
 * expansion.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Moves, rotates and scales board elements by composing their RenderTransform matrix
    /// </summary>
    public static class TransformHelper
    {
        /// <summary>
        /// Pure move: angle 0 and scale 1 make Apply only translate.
        /// </summary>
        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y)
        {
            return Transform(e, x, y, 0, 1, 1);
        }

        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle)
        {
            return Transform(e, x, y, angle, 1, 1);
        }

        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle, double scale)
        {
            return Transform(e, x, y, angle, scale, scale);
        }

        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle, double scale, Point center)
        {
            return Transform(e, x, y, angle, scale, scale, center);
        }

        /// <summary>
        /// The centre comes from the current transform, so scaling and rotating happen around where
        /// the element appears now.
        /// </summary>
        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle, double scaleX, double scaleY)
        {
            return Transform(e, x, y, angle, scaleX, scaleY, GetCenter(e));
        }

        // absolute: x/y give the new position instead of a move
        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle, double scaleX, double scaleY, bool absolute)
        {
            // The origin mapped through the matrix is the current position; subtracting it turns a
            // target into a move, e.g. target 100,50 from 30,20 moves by 70,30. This is exact only
            // with angle 0 and scale 1, since scaling and rotating around the centre also shift
            // the origin.
            if (absolute)
            {
                Point pos = GetMatrix(e).Transform(new Point(0, 0));
                x -= pos.X;
                y -= pos.Y;
            }
            return Transform(e, x, y, angle, scaleX, scaleY);
        }

        public static ManipulationDelta Transform(this FrameworkElement e, double x, double y, double angle, double scaleX, double scaleY, Point center)
        {
            Matrix m = GetMatrix(e);
            Apply(ref m, x, y, angle, scaleX, scaleY, center);
            // Replaces any earlier transform object, such as a TransformGroup, with the combined
            // matrix.
            e.RenderTransform = new MatrixTransform(m);
            return new ManipulationDelta(new Vector(x, y), angle, new Vector(scaleX, scaleY), new Vector(0, 0));
        }

        public static ManipulationDelta Transform(this UIElement e, ManipulationDelta delta)
        {
            return Transform(e, delta, GetCenter(e));
        }

        public static ManipulationDelta Transform(this UIElement e, ManipulationDelta delta, Point center)
        {
            Matrix m = GetMatrix(e);
            Apply(ref m, delta.Translation.X, delta.Translation.Y, delta.Rotation, delta.Scale.X, delta.Scale.Y, center);
            e.RenderTransform = new MatrixTransform(m);
            return delta;
        }

        public static ManipulationDelta TransformGroup(GroupCanvas group, double x, double y)
        {
            return TransformGroup(group, x, y, 0, 1, 1, group.BaseCenterPosition);
        }

        public static ManipulationDelta TransformGroup(GroupCanvas group, double x, double y, double angle, double scaleX, double scaleY, Point center)
        {
            // Children are changed one by one while the group's own RenderTransform stays as it
            // is; sharing one centre makes them move as a whole.
            foreach (UIElement child in group.Children)
            {
                if (child is GroupCanvas)
                {
                    TransformGroup(child as GroupCanvas, x, y, angle, scaleX, scaleY, center);
                }
                else
                {
                    Matrix m = GetMatrix(child);
                    Apply(ref m, x, y, angle, scaleX, scaleY, center);
                    child.RenderTransform = new MatrixTransform(m);
                }
            }
            return new ManipulationDelta(new Vector(x, y), angle, new Vector(scaleX, scaleY), new Vector(0, 0));
        }

        public static ManipulationDelta TransformGroup(GroupCanvas group, ManipulationDelta delta)
        {
            return TransformGroup(group, delta, group.BaseCenterPosition);
        }

        public static ManipulationDelta TransformGroup(GroupCanvas group, ManipulationDelta delta, Point center)
        {
            TransformGroup(group, delta.Translation.X, delta.Translation.Y, delta.Rotation, delta.Scale.X, delta.Scale.Y, center);
            return delta;
        }

        // Moves the element so that its centre lies in the centre of the given area
        public static ManipulationDelta TransformToCenter(FrameworkElement e, Size area)
        {
            // E.g. a centre at 100,100 in an 800 by 600 area gives a move of 300,200.
            Point center = GetCenter(e);
            return Transform(e, area.Width / 2 - center.X, area.Height / 2 - center.Y);
        }

        private static void Apply(ref Matrix m, double x, double y, double angle, double scaleX, double scaleY, Point center)
        {
            // Neutral steps are skipped; ScaleAt, RotateAt and Translate append to the existing
            // matrix, so they act in parent coordinates after the current transform.
            if (scaleX != 1 || scaleY != 1)
            {
                m.ScaleAt(scaleX, scaleY, center.X, center.Y);
            }
            if (angle != 0)
            {
                m.RotateAt(angle, center.X, center.Y);
            }
            m.Translate(x, y);
        }

        private static Matrix GetMatrix(UIElement e)
        {
            // A null RenderTransform counts as identity.
            return e.RenderTransform != null ? e.RenderTransform.Value : Matrix.Identity;
        }

        private static Point GetCenter(UIElement e)
        {
            // Size comes from GeometryHelper for a FrameworkElement and from RenderSize otherwise;
            // the local centre is mapped through the current matrix.
            Size s = e is FrameworkElement ? GeometryHelper.GetSizeOf(e as FrameworkElement) : e.RenderSize;
            return GetMatrix(e).Transform(new Point(s.Width / 2, s.Height / 2));
        }
    }
}
