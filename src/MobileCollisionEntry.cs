/*
 * A circle on the X/Z plane, tagged with an object id, with equality by shape and overlap tests
 * against other circles, line segments, axis-aligned rectangles and points. All tests use Center
 * and Radius only.
 */
using System;
using CoreUtil.ShardEngineMath;

namespace CoreUtil
{
	public class MobileCollisionEntry
	{
		public UInt64 ObjectId;
		public CoreUtil.ShardEngineMath.Vec2 Center;
		public Single Radius;

		/// <summary>
		/// Equality and the hash look only at Center and Radius, so two entries with different
		/// ObjectIds but the same circle are equal.
		/// </summary>
		public Boolean Equals(MobileCollisionEntry entry)
		{
			if (entry == null) return false;
			if (this == entry) return true;
			return (this.Center == entry.Center) && (this.Radius == entry.Radius);
		}

		public override Boolean Equals(Object obj)
		{
			var entry = obj as MobileCollisionEntry;
			return this.Equals(entry);
		}

		public override Int32 GetHashCode()
		{
			return this.Center.GetHashCode() ^ this.Radius.GetHashCode();
		}

		public Boolean Intersects(MobileCollisionEntry other)
		{
			// Edges that just touch count as intersecting, because the comparison is <=.
			return ((other.Center.Distance(this.Center)) <= (other.Radius + this.Radius));
		}

		public Boolean IntersectsLine(CoreUtil.ShardEngineMath.Vec2 _start, CoreUtil.ShardEngineMath.Vec2 _end)
		{
			// Solves |_start + t·a − Center|² = Radius² for t, where t = 0 is _start and t = 1 is
			// _end.
			Vec2 a = _end - _start;
			Vec2 b = _start - this.Center;

			Single A = a.DotProduct(a);
			Single B = 2 * b.DotProduct(a);
			Single C = b.DotProduct(b) - (this.Radius * this.Radius);

			Single d = ((B * B) - (4 * A * C));

			if (d < 0) //no intersection
				return false;

			d = (Single)System.Math.Sqrt(d);

			Single t1 = (-B - d) / (2f * A);
			Single t2 = (-B + d) / (2f * A);

			// A root in 0..1 is a crossing point that lies on the segment itself.
			if (t1 >= 0 && t1 <= 1)
			{
				return true;
			}

			if (t2 >= 0 && t2 <= 1)
			{
				return true;
			}

			//no intersection
			return false;
		}

		public Boolean IntersectsAARect(CoreUtil.ShardEngineMath.AARect2 _rect)
		{
			var circlePos = _rect.Center;
			var deltaX = System.Math.Abs(this.Center.X - circlePos.X);
			var deltaZ = System.Math.Abs(this.Center.Z - circlePos.Z);

			// Uses half-extents. If the center is farther than the half-size plus the radius on
			// either axis, the shapes cannot meet.
			if (deltaX > ((_rect.Width / 2) + this.Radius))
				return false;

			if (deltaZ > ((_rect.Height / 2) + this.Radius))
				return false;

			if (deltaX <= (_rect.Width / 2))
				return true;

			if (deltaZ <= (_rect.Height / 2))
				return true;

			// Only the corner region is left, so this tests the distance to the nearest corner.
			return ((System.Math.Pow(deltaX - _rect.Width / 2, 2)) + (System.Math.Pow(deltaZ - _rect.Height / 2, 2)) <= (System.Math.Pow(this.Radius, 2)));
		}

		public Boolean IsPointInCircle(CoreUtil.ShardEngineMath.Vec2 point)
		{
			Single deltaX = System.Math.Abs(point.X - this.Center.X);

			if (deltaX > this.Radius)
				return false;

			Single deltaZ = System.Math.Abs(point.Z - this.Center.Z);

			if (deltaZ > this.Radius)
				return false;

			// Cheap accept before squaring. For example, Radius 5 and deltas (3, 1) give 4 <= 5,
			// which returns true.
			if (deltaX + deltaZ <= this.Radius)
				return true;

			return (deltaX * deltaX) + (deltaZ * deltaZ) <= (this.Radius * this.Radius);
		}

		public Boolean IsPointInCircle(CoreUtil.ShardEngineMath.Vec3 point)
		{
			return IsPointInCircle(new CoreUtil.ShardEngineMath.Vec2(point));
		}
	}
}
