/*
 * Smooths a pen stroke: consecutive duplicate points are dropped, cubic Bezier segments are fitted
 * to the rest, and each segment is sampled back into stylus points. FitCubic fits one curve over a
 * range, measures the largest squared distance, refines the parameters by Newton-Raphson when the
 * fit is close, and otherwise splits at the worst point and recurses on both halves. The tangents
 * at a split are opposite, so the joined curves keep one direction. The error bound is squared
 * once, since all measured errors are squared distances.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Fits cubic Bezier curves to digitized points (Philip J. Schneider, Graphics Gems, 1990)
    /// and returns the points of the fitted curves
    /// </summary>
    public static class FitCurves
    {
        /// <summary>
        /// Newton-Raphson rounds tried before a nearly good range is split.
        /// </summary>
        private const int MaxIterations = 4;
        /// <summary>
        /// Samples per fitted segment; the segment's start is not sampled, as it equals the end of
        /// the previous one.
        /// </summary>
        private const int StepsPerCurve = 8;

        public static StylusPointCollection FitCurve(StylusPointCollection points, double error)
        {
            StylusPointCollection result = new StylusPointCollection();
            List<Point> d = new List<Point>();
            foreach (StylusPoint sp in points)
            {
                Point p = sp.ToPoint();
                // Repeats are removed because a zero-length chord gives a zero tangent that cannot
                // be normalised.
                if (d.Count == 0 || d[d.Count - 1] != p)
                {
                    d.Add(p);
                }
            }
            // Fewer than three distinct points are returned as they are; an empty input gives an
            // empty result.
            if (d.Count < 3)
            {
                foreach (Point p in d)
                {
                    result.Add(new StylusPoint(p.X, p.Y));
                }
                return result;
            }

            List<Point[]> curves = new List<Point[]>();
            Vector tHat1 = ComputeLeftTangent(d, 0);
            Vector tHat2 = ComputeRightTangent(d, d.Count - 1);
            // error is squared here to match the squared distances; e.g. error 2 is compared
            // against 4.
            FitCubic(d, 0, d.Count - 1, tHat1, tHat2, error * error, curves);

            // The first point is added once and each segment adds its 8 samples, so n segments
            // give 8n+1 points.
            result.Add(new StylusPoint(d[0].X, d[0].Y));
            foreach (Point[] bez in curves)
            {
                for (int i = 1; i <= StepsPerCurve; i++)
                {
                    Point p = Bezier(bez, (double)i / StepsPerCurve);
                    result.Add(new StylusPoint(p.X, p.Y));
                }
            }
            return result;
        }

        private static void FitCubic(List<Point> d, int first, int last, Vector tHat1, Vector tHat2, double error, List<Point[]> curves)
        {
            int nPts = last - first + 1;
            // Two points: the control points lie a third of the chord along each tangent.
            if (nPts == 2)
            {
                double dist = (d[last] - d[first]).Length / 3.0;
                curves.Add(new Point[] { d[first], d[first] + tHat1 * dist, d[last] + tHat2 * dist, d[last] });
                return;
            }

            double[] u = ChordLengthParameterize(d, first, last);
            Point[] bezCurve = GenerateBezier(d, first, last, u, tHat1, tHat2);
            int splitPoint;
            double maxError = ComputeMaxError(d, first, last, bezCurve, u, out splitPoint);
            if (maxError < error)
            {
                curves.Add(bezCurve);
                return;
            }

            // Only a fit within four times the squared bound, twice the distance, is worth
            // reparameterizing; worse fits are split at once.
            if (maxError < error * 4)
            {
                for (int i = 0; i < MaxIterations; i++)
                {
                    u = Reparameterize(d, first, last, u, bezCurve);
                    bezCurve = GenerateBezier(d, first, last, u, tHat1, tHat2);
                    maxError = ComputeMaxError(d, first, last, bezCurve, u, out splitPoint);
                    if (maxError < error)
                    {
                        curves.Add(bezCurve);
                        return;
                    }
                }
            }

            // The split point ends the left range and starts the right one; the right half gets
            // the reversed centre tangent so both curves meet in the same direction.
            Vector tHatCenter = ComputeCenterTangent(d, splitPoint);
            FitCubic(d, first, splitPoint, tHat1, tHatCenter, error, curves);
            FitCubic(d, splitPoint, last, -tHatCenter, tHat2, error, curves);
        }

        /// <summary>
        /// With end points and tangent directions fixed, only the distances alphaL and alphaR along
        /// the tangents are solved, by least squares from a 2x2 system with Cramer's rule.
        /// </summary>
        private static Point[] GenerateBezier(List<Point> d, int first, int last, double[] uPrime, Vector tHat1, Vector tHat2)
        {
            int nPts = last - first + 1;
            Vector[,] A = new Vector[nPts, 2];
            for (int i = 0; i < nPts; i++)
            {
                // Each tangent weighted by its Bernstein value at that point's parameter.
                A[i, 0] = tHat1 * B1(uPrime[i]);
                A[i, 1] = tHat2 * B2(uPrime[i]);
            }

            double[,] C = new double[2, 2];
            double[] X = new double[2];
            for (int i = 0; i < nPts; i++)
            {
                C[0, 0] += A[i, 0] * A[i, 0];
                C[0, 1] += A[i, 0] * A[i, 1];
                C[1, 1] += A[i, 1] * A[i, 1];
                // The point minus the part of the curve given by the end points alone: first
                // weighted B0+B1, last B2+B3.
                Vector tmp = d[first + i] - (Point)(
                    (Vector)d[first] * (B0(uPrime[i]) + B1(uPrime[i])) +
                    (Vector)d[last] * (B2(uPrime[i]) + B3(uPrime[i])));
                X[0] += A[i, 0] * tmp;
                X[1] += A[i, 1] * tmp;
            }
            C[1, 0] = C[0, 1];

            double detC0C1 = C[0, 0] * C[1, 1] - C[1, 0] * C[0, 1];
            double detC0X = C[0, 0] * X[1] - C[1, 0] * X[0];
            double detXC1 = X[0] * C[1, 1] - X[1] * C[0, 1];
            // A singular matrix gives zero alphas, which fall into the fallback below.
            double alphaL = detC0C1 == 0 ? 0 : detXC1 / detC0C1;
            double alphaR = detC0C1 == 0 ? 0 : detC0X / detC0C1;

            double segLength = (d[last] - d[first]).Length;
            double epsilon = 1.0e-6 * segLength;
            // Negative or near-zero distances would give a degenerate curve, so the two-point rule
            // is used; e.g. a chord of 30 puts each control point 10 along its tangent.
            if (alphaL < epsilon || alphaR < epsilon)
            {
                double dist = segLength / 3.0;
                return new Point[] { d[first], d[first] + tHat1 * dist, d[last] + tHat2 * dist, d[last] };
            }
            return new Point[] { d[first], d[first] + tHat1 * alphaL, d[last] + tHat2 * alphaR, d[last] };
        }

        private static double[] Reparameterize(List<Point> d, int first, int last, double[] u, Point[] bezCurve)
        {
            double[] uPrime = new double[last - first + 1];
            for (int i = first; i <= last; i++)
            {
                uPrime[i - first] = NewtonRaphsonRootFind(bezCurve, d[i], u[i - first]);
            }
            return uPrime;
        }

        /// <summary>
        /// One Newton-Raphson step towards the parameter of the curve point nearest P, solving
        /// (Q(u)-P)·Q'(u)=0 with Q1 and Q2 as control points of the first and second derivatives.
        /// </summary>
        private static double NewtonRaphsonRootFind(Point[] Q, Point P, double u)
        {
            Point Q_u = Bezier(Q, u);
            Point[] Q1 = new Point[3];
            Point[] Q2 = new Point[2];
            for (int i = 0; i < 3; i++)
            {
                Q1[i] = (Point)((Q[i + 1] - Q[i]) * 3.0);
            }
            for (int i = 0; i < 2; i++)
            {
                Q2[i] = (Point)((Q1[i + 1] - Q1[i]) * 2.0);
            }
            Point Q1_u = Bezier(Q1, u);
            Point Q2_u = Bezier(Q2, u);

            double numerator = (Q_u.X - P.X) * Q1_u.X + (Q_u.Y - P.Y) * Q1_u.Y;
            double denominator = Q1_u.X * Q1_u.X + Q1_u.Y * Q1_u.Y + (Q_u.X - P.X) * Q2_u.X + (Q_u.Y - P.Y) * Q2_u.Y;
            // A zero denominator keeps u instead of dividing by zero.
            if (denominator == 0)
            {
                return u;
            }
            return u - numerator / denominator;
        }

        // Point on a Bezier curve of any degree (de Casteljau)
        private static Point Bezier(Point[] V, double t)
        {
            Point[] vtemp = (Point[])V.Clone();
            for (int i = 1; i < V.Length; i++)
            {
                for (int j = 0; j < V.Length - i; j++)
                {
                    vtemp[j] = new Point((1.0 - t) * vtemp[j].X + t * vtemp[j + 1].X, (1.0 - t) * vtemp[j].Y + t * vtemp[j + 1].Y);
                }
            }
            return vtemp[0];
        }

        private static double B0(double u) { double tmp = 1.0 - u; return tmp * tmp * tmp; }
        private static double B1(double u) { double tmp = 1.0 - u; return 3 * u * (tmp * tmp); }
        private static double B2(double u) { double tmp = 1.0 - u; return 3 * u * u * tmp; }
        private static double B3(double u) { return u * u * u; }

        private static Vector ComputeLeftTangent(List<Point> d, int end)
        {
            Vector tHat1 = d[end + 1] - d[end];
            tHat1.Normalize();
            return tHat1;
        }

        private static Vector ComputeRightTangent(List<Point> d, int end)
        {
            Vector tHat2 = d[end - 1] - d[end];
            tHat2.Normalize();
            return tHat2;
        }

        /// <summary>
        /// Average of the two chord directions around the split, normalised; both point back
        /// towards earlier points, matching the end tangent of the left half.
        /// </summary>
        private static Vector ComputeCenterTangent(List<Point> d, int center)
        {
            Vector V1 = d[center - 1] - d[center];
            Vector V2 = d[center] - d[center + 1];
            Vector tHatCenter = new Vector((V1.X + V2.X) / 2.0, (V1.Y + V2.Y) / 2.0);
            tHatCenter.Normalize();
            return tHatCenter;
        }

        /// <summary>
        /// Each point's share of the cumulative chord length, 0 at first and 1 at last; e.g. chords
        /// of 3 and 1 give 0, 0.75 and 1.
        /// </summary>
        private static double[] ChordLengthParameterize(List<Point> d, int first, int last)
        {
            double[] u = new double[last - first + 1];
            u[0] = 0.0;
            for (int i = first + 1; i <= last; i++)
            {
                u[i - first] = u[i - first - 1] + (d[i] - d[i - 1]).Length;
            }
            for (int i = first + 1; i <= last; i++)
            {
                u[i - first] = u[i - first] / u[last - first];
            }
            return u;
        }

        /// <summary>
        /// Largest squared distance from an inner point to its curve point, with that point's index
        /// in splitPoint; ends are skipped as the curve passes through them, and on ties the later
        /// point wins.
        /// </summary>
        private static double ComputeMaxError(List<Point> d, int first, int last, Point[] bezCurve, double[] u, out int splitPoint)
        {
            splitPoint = (last - first + 1) / 2;
            double maxDist = 0.0;
            for (int i = first + 1; i < last; i++)
            {
                Point P = Bezier(bezCurve, u[i - first]);
                double dist = (P - d[i]).LengthSquared;
                if (dist >= maxDist)
                {
                    maxDist = dist;
                    splitPoint = i;
                }
            }
            return maxDist;
        }
    }
}
