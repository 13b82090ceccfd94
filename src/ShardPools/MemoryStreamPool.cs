/*
 * Keeps two pools of reusable objects, MemoryStreams and fixed-size byte arrays, so callers reuse
 * them instead of allocating new ones each time. Each pool starts with a queue of initialCapacity
 * free items. Acquiring dequeues one, and when the queue is empty it counts a miss and adds
 * growRate new items before dequeuing. Releasing puts an item back on the queue, and the acquire,
 * release, free and stats calls each lock the pool instance so one pool can be shared across
 * threads.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CoreUtil.ShardPools
{
    //! A class implementing a pool of memory streams to lighten GC pressure and improve packet transfer timings
    public class MemoryStreamPool
    {
        private string m_Name;
        private int m_InitialCapacity;
        private int m_BufferSize;
        /// <summary>
        /// Counts how often the queue was empty on acquire; each miss added m_GrowRate streams,
        /// which GetStats uses to derive current capacity.
        /// </summary>
        private int m_Misses;
        private int m_GrowRate;

        public int FreeStreamCount
        {
            get { return m_FreeStreams.Count; }
        }

        /// <summary>
        /// Incremented on each acquire and decremented on each non-null release, so it tracks
        /// streams handed out and not yet returned.
        /// </summary>
        public int ActiveStreamCount;
        private Queue<MemoryStream> m_FreeStreams;

        /// <summary>
        /// Fills the queue with initialCapacity streams whose capacity is bufferSize; an
        /// initialCapacity of zero leaves it empty, so the first acquire grows it.
        /// </summary>
        public MemoryStreamPool(string name, int bufferSize, int initialCapacity, int growRate)
        {
            m_Name = name;
            m_InitialCapacity = initialCapacity;
            m_BufferSize = bufferSize;
            m_GrowRate = growRate;
            m_FreeStreams = new Queue<MemoryStream>(initialCapacity);

            int count = initialCapacity;
            while (count-- > 0)
            {
                m_FreeStreams.Enqueue(new MemoryStream(bufferSize));
            }
        }

        /// <summary>
        /// Hands out a free stream, growing the pool when none are left. With growRate 4 and an
        /// empty queue, four streams of m_BufferSize capacity are enqueued and one is returned,
        /// leaving three free. If growRate is zero or less nothing is added, and Dequeue throws
        /// InvalidOperationException.
        /// </summary>
        public MemoryStream AcquireStream()
        {
            lock (this)
            {
                ActiveStreamCount++;
                if (m_FreeStreams.Count > 0)
                {
                    return m_FreeStreams.Dequeue();
                }

                ++m_Misses;
                for (int i = 0; i < m_GrowRate; ++i)
                {
                    m_FreeStreams.Enqueue(new MemoryStream(m_BufferSize));
                }
                return m_FreeStreams.Dequeue();
            }
        }

        //! Return a memory stream to the pool
        public void ReleaseStream(MemoryStream stream)
        {
            if (stream == null)
            {
                return;
            }
            
            lock (this)
            {
                ActiveStreamCount--;
                // Reset length to allow the stream to be reused
                stream.SetLength(0);
                m_FreeStreams.Enqueue(stream);
            }
        }

        /// <summary>
        /// Drops the free items without disposing them; streams still held by callers can be
        /// released afterwards and are queued again.
        /// </summary>
        public void Free()
        {
            lock (this)
            {
                m_FreeStreams.Clear();
            }
        }

        public void GetStats(out string name, out int freeCount, out int initialCapcity, out int currentCapacity, out int bufferSize, out int misses)
        {
            lock (this)
            {
                name = m_Name;
                freeCount = m_FreeStreams.Count;
                initialCapcity = m_InitialCapacity;
                // Derived rather than counted: initial 8, growRate 4 and 3 misses give 8 + 3 * 4 =
                // 20, the total streams the pool has created.
                currentCapacity = m_InitialCapacity + m_Misses * m_GrowRate;
                bufferSize = m_BufferSize;
                misses = m_Misses;
            }
        }

    }//class MemoryStreamPool

    //! A class implementing a pool of byte buffers to lighten GC pressure and improve packet transfer timings
    public class ByteBufferPool
    {
        private string m_Name;
        private int m_InitialCapacity;
        private int m_BufferSize;
        private int m_Misses;
        private int m_GrowRate;
        private Queue<byte[]> m_FreeStreams;

        public ByteBufferPool(string name, int bufferSize, int initialCapacity, int growRate)
        {
            m_Name = name;
            m_InitialCapacity = initialCapacity;
            m_BufferSize = bufferSize;
            m_GrowRate = growRate;
            m_FreeStreams = new Queue<byte[]>(initialCapacity);

            int count = initialCapacity;
            while (count-- > 0)
            {
                m_FreeStreams.Enqueue(new byte[bufferSize]);
            }
        }

        /// <summary>
        /// Same grow-on-miss path as AcquireStream but with no active counter; newly created arrays
        /// are zero-filled, recycled ones keep whatever was last written.
        /// </summary>
        public byte[] AcquireBuffer()
        {
            lock (this)
            {
                if (m_FreeStreams.Count > 0)
                {
                    return m_FreeStreams.Dequeue();
                }
                else
                {
                    ++m_Misses;
                    for (int i = 0; i < m_GrowRate; ++i)
                    {
                        m_FreeStreams.Enqueue(new byte[m_BufferSize]);
                    }

                    return m_FreeStreams.Dequeue();
                }
            }

        }

        public void ReleaseBuffer(byte[] buffer)
        {
            if (buffer == null)
            {
                return;
            }
            // Arrays whose length differs from m_BufferSize are dropped without error, so the
            // queue only ever holds buffers of the configured size.
            if (buffer.Length != m_BufferSize)
            {
                return;
            }
            
            lock (this)
            {
                m_FreeStreams.Enqueue(buffer);
            }
        }

        public void Free()
        {
            lock (this)
            {
                m_FreeStreams.Clear();
            }
        }

        public void GetStats(out string name, out int freeCount, out int initialCapcity, out int currentCapacity, out int bufferSize, out int misses)
        {
            lock (this)
            {
                name = m_Name;
                freeCount = m_FreeStreams.Count;
                initialCapcity = m_InitialCapacity;
                currentCapacity = m_InitialCapacity + m_Misses * m_GrowRate;
                bufferSize = m_BufferSize;
                misses = m_Misses;
            }
        }

    }//class ByteBufferPool
}//namespace CoreUtil.ShardPools
