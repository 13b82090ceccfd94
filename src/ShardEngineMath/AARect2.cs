using System;

namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// Axis-aligned rectangle in the X-Z plane. X runs from Left to Right and Z from Top to Bottom,
    /// so Top is the smaller Z. Width and Height follow the edges, which callers may change.
    /// </summary>
    public struct AARect2
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public static readonly AARect2 UnitCube = new AARect2(0, 0, 1, 1);

        public AARect2(float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Right = left + width;
            Bottom = top + height;
        }

        public float Width { get { return Right - Left; } }

        public float Height { get { return Bottom - Top; } }

        public Vec2 Center { get { return new Vec2((Left + Right) / 2, (Top + Bottom) / 2); } }

        public Vec2 TopLeft { get { return new Vec2(Left, Top); } }

        /// <summary>
        /// The four quarters, indexed x * 2 + z like CollisionNode's children: (low X, low Z),
        /// (low X, high Z), (high X, low Z), (high X, high Z).
        /// </summary>
        public AARect2[] Subdivide()
        {
            Vec2 c = Center;
            return new[]
                {
                    new AARect2 { Left = Left, Top = Top, Right = c.X, Bottom = c.Z },
                    new AARect2 { Left = Left, Top = c.Z, Right = c.X, Bottom = Bottom },
                    new AARect2 { Left = c.X, Top = Top, Right = Right, Bottom = c.Z },
                    new AARect2 { Left = c.X, Top = c.Z, Right = Right, Bottom = Bottom }
                };
        }

        /// <summary>
        /// Shared edges count as inside.
        /// </summary>
        public bool Contains(AARect2 other)
        {
            return other.Left >= Left && other.Right <= Right && other.Top >= Top && other.Bottom <= Bottom;
        }

        /// <summary>
        /// Half open, like CollisionNode.GetChild: a point on the Right or Bottom edge lies outside.
        /// </summary>
        public bool Contains(Vec2 point)
        {
            return point.X >= Left && point.X < Right && point.Z >= Top && point.Z < Bottom;
        }

        /// <summary>
        /// True only for an overlap with positive area; rectangles that share an edge do not
        /// intersect.
        /// </summary>
        public bool Intersects(AARect2 other)
        {
            return Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;
        }

        public bool Intersects(Rect2 other)
        {
            return other.Overlaps(this);
        }

        /// <summary>
        /// True when the segment crosses or touches an edge; a segment wholly inside crosses none.
        /// </summary>
        public bool IntersectsLine(Vec2 a, Vec2 b)
        {
            Vec2 point;
            return GetNearestIntersectPoint(a, b, out point);
        }

        /// <summary>
        /// The point nearest to a where the segment a-b meets an edge.
        /// </summary>
        public bool GetNearestIntersectPoint(Vec2 a, Vec2 b, out Vec2 point)
        {
            Vec2[] corners = { TopLeft, new Vec2(Right, Top), new Vec2(Right, Bottom), new Vec2(Left, Bottom) };
            Vec2 d = b - a;
            float best = float.MaxValue;
            point = Vec2.Zero;

            for (int i = 0; i < 4; i++)
            {
                Vec2 e = corners[(i + 1) % 4] - corners[i];
                float denom = Cross(d, e);
                // A segment parallel to this edge meets it, if at all, where it crosses the
                // neighbouring edges.
                if (denom == 0)
                    continue;

                Vec2 ap = corners[i] - a;
                float t = Cross(ap, e) / denom;
                float u = Cross(ap, d) / denom;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1 && t < best)
                {
                    best = t;
                    point = a.LerpTo(b, t);
                }
            }

            return best != float.MaxValue;
        }

        private static float Cross(Vec2 a, Vec2 b)
        {
            return a.X * b.Z - a.Z * b.X;
        }

        public static bool operator ==(AARect2 a, AARect2 b)
        {
            return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        }

        public static bool operator !=(AARect2 a, AARect2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is AARect2 && this == (AARect2)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Right, Bottom);
        }
    }
}
