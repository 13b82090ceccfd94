/*
 * Defines two collision records whose equality and hashing rest only on their rectangles: a struct
 * over an AARect2 and a class over a Rect2 with a settable height. Height takes no part in
 * equality, so two entries with the same bounds but different heights compare equal.
 */
using System;

using CoreUtil.ShardEngineMath;

namespace CoreUtil
{
    public struct StaticCollisionEntry
    {
        public AARect2 Bounds;

        public bool Equals(StaticCollisionEntry entry)
        {
            return Bounds.Equals(entry.Bounds);
        }

        public override bool Equals(Object obj)
        {
            // Null or any other type gives false before the unboxing cast.
            if (!(obj is StaticCollisionEntry)) { return false; }
            StaticCollisionEntry other = (StaticCollisionEntry)obj;
            return Bounds.Equals(other.Bounds);
        }

        public override int GetHashCode()
        {
            return Bounds.GetHashCode();
        }
    }

    public class CollisionEntry
    {
        private Rect2 collisionBounds;

        private float height;

        public Rect2 CollisionBounds { get { return collisionBounds; } set { collisionBounds = value; } }

        public float Height { get { return height; } set { height = value; } }

        #region BaseImplementations

        public bool Equals(CollisionEntry entry)
        {
            // A null entry is never equal; the same reference always is.
            if (entry == null) { return false; }
            if (System.Object.ReferenceEquals(this, entry)) { return true; }

            // Compares the rectangles directly, so CollisionBounds can change after the entry is
            // stored in a hashed collection and move its hash code.
            return collisionBounds.Equals(entry.collisionBounds);
        }

        public override bool Equals(Object obj)
        {
            CollisionEntry other = obj as CollisionEntry;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            return CollisionBounds.GetHashCode();
        }

        #endregion
    }
}
