/*
 * Produces a two-dimensional low-discrepancy sequence of points in [0,1) by taking the radical
 * inverse of a running index in base 2 for X and base 3 for Y. Reset sets the index, and each Next
 * then writes X and Y and advances the index by one.
 */
namespace CoreUtil.MapGen
{
    public class HaltonRandomGenerator
    {
        public float X;
        public float Y;
        private uint Index;
        
        public void Reset(int Seed)
        {
            // A negative seed wraps to a large unsigned index. Index 0 yields the point (0,0).
            Index = (uint)Seed;
        }

        public void Next()
        {
            X = Halton(Index, 2);
            Y = Halton(Index, 3);
            Index += 1;
        }
        
        /// <summary>
        /// Mirrors I's base-Base digits about the radix point; e.g. I=6 is 110 in base 2, so the
        /// steps add 0, then 0.25, then 0.125, giving 0.375.
        /// </summary>
        private float Halton(uint I, uint Base)
        {
            float Answer = 0;
            var BaseInv = 1/ (float)Base;
            var BaseInvPow = BaseInv;
            while (I > 0)
            {
                Answer += (I % Base)*BaseInvPow;
                I = I/Base;
                BaseInvPow *= BaseInv;
            }
            return Answer;
        }
    }
}
