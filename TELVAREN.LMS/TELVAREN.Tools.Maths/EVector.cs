/*
 * A mutable 2-D vector with copy, subtraction and Euclidean length; for example, (3,4) has a
 * Length of 5.
 */
using System;

namespace TELVAREN.Tools.Maths
{
    /// <summary>
    /// A 2-D vector.
    /// </summary>
    public class EVector
    {
        public double X { get; set; }
        public double Y { get; set; }

        public EVector(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Returns a new vector, so changing it leaves this one as it is.
        /// </summary>
        public EVector Clone
        {
            get { return new EVector(X, Y); }
        }

        public EVector Sub(EVector v)
        {
            return new EVector(X - v.X, Y - v.Y);
        }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }
    }
}
