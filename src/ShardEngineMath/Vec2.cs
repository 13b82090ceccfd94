/*
 * Value arithmetic on X-Z points: sums, differences, exact equality, distances, interpolation and
 * conversion between headings in degrees and directions. YAngleTo and Project share one heading
 * convention, so projecting from a point along its heading to another point, by their distance,
 * lands on that point up to float rounding.
 */
using System;

namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// A point or direction in the X-Z plane. Headings are degrees about the Y axis: 0 points
    /// along +Z and 90 along +X.
    /// </summary>
    public struct Vec2
    {
        public float X;
        public float Z;

        public static readonly Vec2 Zero = new Vec2(0, 0);

        public Vec2(float x, float z)
        {
            X = x;
            Z = z;
        }

        /// <summary>
        /// Drops Y and keeps the point's place on the X-Z plane.
        /// </summary>
        public Vec2(Vec3 v)
        {
            X = v.X;
            Z = v.Z;
        }

        public Vec2(Vec2 v)
        {
            X = v.X;
            Z = v.Z;
        }

        public static Vec2 operator +(Vec2 a, Vec2 b)
        {
            return new Vec2(a.X + b.X, a.Z + b.Z);
        }

        public static Vec2 operator -(Vec2 a, Vec2 b)
        {
            return new Vec2(a.X - b.X, a.Z - b.Z);
        }

        /// <summary>
        /// Compares floats exactly with no tolerance, so values that differ only by rounding are
        /// unequal; Equals and GetHashCode follow the same rule.
        /// </summary>
        public static bool operator ==(Vec2 a, Vec2 b)
        {
            return a.X == b.X && a.Z == b.Z;
        }

        public static bool operator !=(Vec2 a, Vec2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vec2 && this == (Vec2)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Z);
        }

        public float Distance(Vec2 other)
        {
            return (float)Math.Sqrt(DistanceSquared(other));
        }

        public float DistanceSquared(Vec2 other)
        {
            float dx = other.X - X;
            float dz = other.Z - Z;
            return dx * dx + dz * dz;
        }

        public float DotProduct(Vec2 other)
        {
            return X * other.X + Z * other.Z;
        }

        /// <summary>
        /// A t of 0 gives this point and 1 gives the target; values outside 0..1 extend past either
        /// end.
        /// </summary>
        public Vec2 LerpTo(Vec2 target, float t)
        {
            return new Vec2(X + (target.X - X) * t, Z + (target.Z - Z) * t);
        }

        public float YAngleTo(Vec2 other)
        {
            // Heading from this point to the other, in -180..180: from the origin, (1, 0) gives 90
            // and (0, -1) gives 180.
            return (float)(Math.Atan2(other.X - X, other.Z - Z) * 180.0 / Math.PI);
        }

        public Vec2 Project(float degrees, float distance)
        {
            // From the origin, Project(90, 2) gives about (2, 0), since sin gives the X share and
            // cos the Z share.
            double radians = degrees.ToRadians();
            return new Vec2(X + (float)(Math.Sin(radians) * distance), Z + (float)(Math.Cos(radians) * distance));
        }
    }
}
