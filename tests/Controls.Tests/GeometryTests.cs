/*
 * Pins the results of NRect and GeometryHelper on small inputs whose answers can be worked out by
 * hand: rectangle conversion, distance, angles, rotation, spline points and ellipse points.
 * Floating-point results are compared to a fixed number of decimal places.
 */
using System.Windows;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using Xunit;

namespace Controls.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void NRect_ToRect_ClampsNegativeSize_AndRoundTrips()
        {
            // A width of -3 is expected to become 0 rather than throw, since WPF's Rect rejects
            // negative sizes.
            Rect r = new NRect(5, 6, -3, 4).ToRect();
            Assert.Equal(new Rect(5, 6, 0, 4), r);

            NRect back = NRect.ToNRect(new Rect(1, 2, 3, 4));
            Assert.Equal((1d, 2d, 3d, 4d), (back.X, back.Y, back.Width, back.Height));
        }

        [Fact]
        public void Distance_Angles_And_Rotation()
        {
            // The points (1,1) and (4,5) differ by 3 and 4, which gives a distance of 5.
            Assert.Equal(5, GeometryHelper.GetDistance(new Point(1, 1), new Point(4, 5)), 6);
            Assert.Equal(90, GeometryHelper.GetRotateAngle(new Point(0, 0), new Point(1, 0), new Vector(-1, 1)), 6);
            Assert.Equal(System.Math.PI, GeometryHelper.ToRadians(180), 9);

            // Rotating (1,0) by 90 gives (0,1), so the angle is in degrees and turns from +x
            // toward +y.
            Point p = GeometryHelper.RotateVector(90, new Vector(1, 0));
            Assert.Equal(0, p.X, 9);
            Assert.Equal(1, p.Y, 9);
        }

        [Fact]
        public void Interpolation_HitsTheKnots()
        {
            // Through knots 0, 1, 2 and 3 at t = 0.5, the result 1.5 lies halfway between the
            // middle knots.
            Assert.Equal(1.5, GeometryHelper.CubicInterpolate(0, 1, 2, 3, 0.5), 9);

            // With the end points repeated, the spline from (0,0) to (10,0) is expected to give 9
            // points and to end exactly at (10,0).
            var pts = GeometryHelper.CanonicalSplineInterpolate(new Point(0, 0), new Point(0, 0), new Point(10, 0), new Point(10, 0), 0.5, 0.5, 1);
            Assert.Equal(9, pts.Count);
            Assert.Equal(10, pts[pts.Count - 1].X, 9);
            Assert.Equal(0, pts[pts.Count - 1].Y, 9);

            // With centre (1,1), x radius -2 and y radius 1, the expected points are 30 degrees
            // apart: 13 of them, with the last repeating the first. The expected (3,1) shows that
            // the radius counts by its size, not its sign.
            Point[] ellipse = GeometryHelper.GetEllipsePointList2(new Point(1, 1), -2, 1);
            Assert.Equal(13, ellipse.Length);
            Assert.Equal(new Point(3, 1), ellipse[0]);
            Assert.Equal(new Point(1, 2), ellipse[3]);
            Assert.Equal(new Point(-1, 1), ellipse[6]);
            Assert.Equal(new Point(1, 0), ellipse[9]);
            Assert.Equal(ellipse[0], ellipse[12]);
        }
    }
}
