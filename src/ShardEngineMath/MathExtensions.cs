/*
 * Converts a float angle in degrees to radians as a double for Vec2.Project.
 */
using System;

namespace CoreUtil.ShardEngineMath
{
    public static class MathExtensions
    {
        public static double ToRadians(this float degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
