/*
 * Wraps a root QuadTreeNode built over a fixed rectangle and forwards inserts, counts, rectangle
 * or point queries and traversal to it, passing smallestSize on every insert. Multi-result queries
 * fill one list owned by the tree, which is cleared and reused on each call. A returned list is
 * therefore overwritten by the next query, and callers must copy any results they keep. ShardRand
 * supplies a lazily created System.Random per thread and a bounded Gaussian sample.
 */
using System;
using System.Collections.Generic;

namespace CoreUtil.ShardEngineMath
{
    public class QuadTree<T> where T : class, IHasRect
    {
        public delegate void QTAction(QuadTreeNode<T> obj);

        QuadTreeNode<T> m_root;
        System.Collections.Generic.List<T> m_results;
        AARect2 m_rectangle;
        float m_smallestSize;

        public QuadTree(AARect2 rectangle, float smallestSize)
        {
            m_rectangle = rectangle;
            m_root = new QuadTreeNode<T>(m_rectangle);
            m_smallestSize = smallestSize;
        }

        public int Count
        {
            get { return m_root.Count; }
        }

        public void Insert(T item)
        {
            m_root.Insert(item, m_smallestSize);
        }

        /// <summary>
        /// maxResults only presizes the shared list; it is not passed to the node query.
        /// </summary>
        public System.Collections.Generic.List<T> Query(AARect2 area, int maxResults)
        {
            InitResults(maxResults);
            m_root.Query(area, ref m_results);
            return m_results;
        }

        public T QueryOne(AARect2 area)
        {
            return m_root.QueryOne(area);
        }

        public System.Collections.Generic.List<T> Query(Vec3 loc, int maxResults)
        {
            InitResults(maxResults);
            m_root.Query(loc, ref m_results);
            return m_results;
        }

        public T QueryOne(Vec3 area)
        {
            return m_root.QueryOne(area);
        }
        
        public void ForEach(QTAction action)
        {
            m_root.ForEach(action);
        }

        /// <summary>
        /// Creates the list on first use; afterwards it clears it and grows the capacity when
        /// needed, never shrinking it.
        /// </summary>
        private void InitResults(int maxResults)
        {
            if (m_results == null)
            {
                m_results = new System.Collections.Generic.List<T>(maxResults);
            }
            else
            {
                m_results.Clear();
                if (m_results.Capacity < maxResults)
                    m_results.Capacity = maxResults;
            }
        }
    }

    public static class ShardRand
    {
        /// <summary>
        /// With ThreadStatic, the null initializer applies only once rather than per thread, so
        /// every method checks for null and creates this thread's Random on first use.
        /// </summary>
        [ThreadStatic]
        private static Random _random = null;
        public static int Next()
        {
            if(_random == null)
                _random = new Random();

            return _random.Next();
        }
        public static double NextDouble()
        {
            if(_random == null)
                _random = new Random();

            return _random.NextDouble();
        }

        /// <summary>
        /// Marsaglia polar method: u and v are uniform in (-1,1), and pairs with S≥1 are rejected.
        /// u*fac is a standard normal sample, and v's matching sample is discarded. Scaling by 1/8
        /// and adding 0.5 gives mean 0.5 and standard deviation 0.125, and anything outside [0,1]
        /// (beyond four deviations) is redrawn. If S is 0, u*fac becomes NaN, which fails the range
        /// check and retries.
        /// </summary>
        public static double NextGaussianDouble(Random r = null)
        {
            if (r == null)
            {
                if (_random == null)
                    _random = new Random();
                r = _random;
            }
         
            double u, v, S;

            while (true)
            {
                u = 2.0d * r.NextDouble() - 1.0d;
                v = 2.0d * r.NextDouble() - 1.0d;
                S = u*u + v*v;
                if (S >= 1.0d)
                    continue;

                double fac = Math.Sqrt(-2.0 * Math.Log(S) / S);
                double val = u * fac * 1.0/8.0 + .50;
                if (val >= 0 && val <= 1.0)
                    return val;
            }
        }
    }
}
