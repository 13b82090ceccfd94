namespace CoreUtil.MapGen
{
    #region Using Statements
    using System;

    #endregion

    public static class MathHelper
    {
        // Clamp value v to within l and h inclusive.
        public static double Clamp(double v, double l, double h)
        {
            if (v < l)
                v = l;

            if (v > h)
                v = h;

            return v;
        }

        /// <summary>
        /// t = 0 gives a and t = 1 gives b. t is not clamped.
        /// </summary>
        public static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        /// <summary>
        /// 6t^5-15t^4+10t^3 maps 0 to 0 and 1 to 1, with zero first and second derivatives at both
        /// ends.
        /// </summary>
        public static double QuinticBlend(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        /// <summary>
        /// Perlin Recommended Bias and Gains
        /// </summary>
        public static double Bias(double b, double t)
        {
            // Bias(b, 0.5) equals b.
            return Math.Pow(t, Math.Log(b) / Math.Log(0.5));
        }

        /// <summary>
        /// Applies bias in each half, mirrored around 0.5, so Gain(g, 0.5) is 0.5.
        /// </summary>
        public static double Gain(double g, double t)
        {
            if (t < 0.5)
                return Bias(1 - g, 2 * t) / 2;
            return 1 - Bias(1 - g, 2 - 2 * t) / 2;
        }

        // Modulus implementation that treats negative numbers correctly.
        // http://en.wikipedia.org/wiki/Modulo_operation
        public static int Mod(int x, int m)
        {
            var r = x % m;
            // For example, Mod(-1, 4) gives 3 where % gives -1. m must be positive.
            return r < 0 ? r + m : r;
        }
    }
}
