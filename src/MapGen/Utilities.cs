/*
 * Static numeric helpers for clamping, and for bilinear or cosine blending of four corner values
 * by fractional x and y.
 */
using UnityEngine;
using System;

namespace CoreUtil.MapGen
{
    class Utilities
    {
        /// <summary>
        /// Argument order is min, max, value. The max test runs first, so if min exceeds max, any v
        /// above max returns max.
        /// </summary>
        public static float Clamp(float min, float max, float v)
        {
            if (v > max)
                return max;
            if (v < min)
                return min;
            return v;
        }

        public static double BilinearInterpolation(double x, double y, double Q11, double Q21, double Q12, double Q22)
        {
            // x is 0.0 to 1.0 represents left to right, y is 0.0 to 1.0 represents top to bottom
            var a = (1.0 - x) * Q11 + x * Q21;
            var b = (1.0 - x) * Q12 + x * Q22;
            return (1 - y) * a + y * b;
        }

        /// <summary>
        /// Blends Q11 to Q21 and Q12 to Q22 along x, then blends those two results along y, so Q11
        /// and Q21 form the y=0 row.
        /// </summary>
        public static double CosineInterpolation(double x, double y, double Q11, double Q21, double Q12, double Q22)
        {
            var b = InterpolateCosine(Q11, Q21, x);
            var a = InterpolateCosine(Q12, Q22, x);
            return InterpolateCosine(b, a, y);
        }

        /// <summary>
        /// The eased weight f = (1 - cos(πx))/2 is 0 at x=0, 0.5 at x=0.5 and 1 at x=1, with zero
        /// slope at both ends; e.g. x=0.25 gives f≈0.146.
        /// </summary>
        private static double InterpolateCosine(double a, double b, double x)
        {
            var ft = x*Math.PI;
            var f = (1 - Math.Cos(ft))*.5;
            return a*(1 - f) + b*f;
        }
    }
}
