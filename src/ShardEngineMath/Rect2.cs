using System;

namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// A rectangle in the X-Z plane that may be rotated, given by its four corners in order round
    /// the edge, either way round.
    /// </summary>
    public struct Rect2
    {
        private readonly Vec2 a;
        private readonly Vec2 b;
        private readonly Vec2 c;
        private readonly Vec2 d;

        public Rect2(Vec2 _a, Vec2 _b, Vec2 _c, Vec2 _d)
        {
            a = _a;
            b = _b;
            c = _c;
            d = _d;
        }

        /// <summary>
        /// True when every corner of the rectangle lies inside or on an edge. A rectangle without
        /// area contains nothing.
        /// </summary>
        public bool Contains(AARect2 rect)
        {
            Vec2[] corners = { a, b, c, d };
            // Twice the signed area: its sign tells which way round the corners run.
            float area = 0;
            for (int i = 0; i < 4; i++)
                area += Cross(corners[i], corners[(i + 1) % 4]);
            if (area == 0)
                return false;

            Vec2[] points = { rect.TopLeft, new Vec2(rect.Right, rect.Top), new Vec2(rect.Right, rect.Bottom), new Vec2(rect.Left, rect.Bottom) };
            foreach (var p in points)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (Cross(corners[(i + 1) % 4] - corners[i], p - corners[i]) * area < 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Separating axis test against the axes and this rectangle's edge normals. An overlap of
        /// zero length on any axis, as when only an edge is shared, separates them.
        /// </summary>
        internal bool Overlaps(AARect2 rect)
        {
            Vec2[] corners = { a, b, c, d };
            Vec2[] points = { rect.TopLeft, new Vec2(rect.Right, rect.Top), new Vec2(rect.Right, rect.Bottom), new Vec2(rect.Left, rect.Bottom) };
            Vec2[] axes = { new Vec2(1, 0), new Vec2(0, 1), Normal(a, b), Normal(b, c), Normal(c, d), Normal(d, a) };

            foreach (var axis in axes)
            {
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    float pa = corners[i].DotProduct(axis);
                    float pb = points[i].DotProduct(axis);
                    minA = Math.Min(minA, pa);
                    maxA = Math.Max(maxA, pa);
                    minB = Math.Min(minB, pb);
                    maxB = Math.Max(maxB, pb);
                }
                if (Math.Min(maxA, maxB) - Math.Max(minA, minB) <= 0)
                    return false;
            }
            return true;
        }

        private static Vec2 Normal(Vec2 from, Vec2 to)
        {
            return new Vec2(from.Z - to.Z, to.X - from.X);
        }

        private static float Cross(Vec2 u, Vec2 v)
        {
            return u.X * v.Z - u.Z * v.X;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Rect2)) { return false; }
            Rect2 other = (Rect2)obj;
            return a == other.a && b == other.b && c == other.c && d == other.d;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(a, b, c, d);
        }
    }
}
