using System;
using System.Collections.Generic;

namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// A node of QuadTree. An item sits in the deepest node whose bounds hold its WorldBounds
    /// wholly.
    /// </summary>
    public class QuadTreeNode<T> where T : class, IHasRect
    {
        private readonly AARect2 m_bounds;
        private readonly List<T> m_contents = new List<T>();
        private QuadTreeNode<T>[] m_nodes;

        public QuadTreeNode(AARect2 bounds)
        {
            m_bounds = bounds;
        }

        /// <summary>
        /// The items in this node and in every node below it.
        /// </summary>
        public int Count
        {
            get
            {
                int count = m_contents.Count;
                if (m_nodes != null)
                {
                    foreach (var node in m_nodes)
                        count += node.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Splits while the quarters are at least smallestSize wide.
        /// </summary>
        public void Insert(T item, float smallestSize)
        {
            if (m_nodes == null && m_bounds.Width / 2 >= smallestSize)
            {
                var quarters = m_bounds.Subdivide();
                m_nodes = new QuadTreeNode<T>[quarters.Length];
                for (int i = 0; i < quarters.Length; i++)
                    m_nodes[i] = new QuadTreeNode<T>(quarters[i]);
            }

            if (m_nodes != null)
            {
                foreach (var node in m_nodes)
                {
                    if (node.m_bounds.Contains(item.WorldBounds))
                    {
                        node.Insert(item, smallestSize);
                        return;
                    }
                }
            }

            m_contents.Add(item);
        }

        /// <summary>
        /// Adds every item whose WorldBounds intersect the area.
        /// </summary>
        public void Query(AARect2 area, ref List<T> results)
        {
            Find(bounds => bounds.Intersects(area), results);
        }

        public T QueryOne(AARect2 area)
        {
            return Find(bounds => bounds.Intersects(area), null);
        }

        /// <summary>
        /// Adds every item whose WorldBounds contain the point (loc.X, loc.Z).
        /// </summary>
        public void Query(Vec3 loc, ref List<T> results)
        {
            var point = new Vec2(loc);
            Find(bounds => bounds.Contains(point), results);
        }

        public T QueryOne(Vec3 loc)
        {
            var point = new Vec2(loc);
            return Find(bounds => bounds.Contains(point), null);
        }

        /// <summary>
        /// Walks the nodes whose bounds pass the test. With a results list it adds every item that
        /// passes and returns null; without one it returns the first such item.
        /// </summary>
        private T Find(Func<AARect2, bool> test, List<T> results)
        {
            foreach (var item in m_contents)
            {
                if (test(item.WorldBounds))
                {
                    if (results == null)
                        return item;
                    results.Add(item);
                }
            }

            if (m_nodes != null)
            {
                foreach (var node in m_nodes)
                {
                    T found = test(node.m_bounds) ? node.Find(test, results) : null;
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public void ForEach(QuadTree<T>.QTAction action)
        {
            action(this);

            if (m_nodes != null)
            {
                foreach (var node in m_nodes)
                    node.ForEach(action);
            }
        }
    }
}
