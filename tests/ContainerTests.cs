/*
 * Tests for the thread-safe containers and small helpers. ThreadSafeDictionary and ThreadSafeList
 * can share one ShardsReaderWriterLock, so concurrent writers must not lose entries. A lock taken
 * through one container also gates the others. The remaining tests cover list and queue
 * operations, what ThreadShutdownState.Reset clears, and how a SortedList behaves with
 * DuplicateKeyComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CoreUtil;
using Xunit;

namespace CoreUtil.Tests
{
    public class ContainerTests
    {
        [Fact]
        public void ConcurrentWritersOnASharedLockKeepEveryEntry()
        {
            // The dictionary and the list share this one lock, so each write to either container
            // contends with writes to the other.
            var shared = new ShardsReaderWriterLock();
            var dictionary = new ThreadSafeDictionary<int, int>(shared);
            var list = new ThreadSafeList<int>(shared);

            // The barrier releases all four threads together so their writes overlap.
            var start = new Barrier(4);
            Exception failure = null;
            // Thread t writes keys t*50000 through t*50000+49999. These ranges never overlap, so
            // the dictionary must end with 200000 distinct keys. The list gets 200000 values,
            // repeats included.
            var writers = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                start.SignalAndWait();
                try
                {
                    for (int i = 0; i < 50000; i++)
                    {
                        dictionary.Set(t * 50000 + i, i);
                        list.Add(i);
                    }
                }
                catch (Exception e)
                {
                    // An exception thrown on a worker thread would not fail the test by itself, so
                    // it is kept here and asserted null afterwards.
                    failure = e;
                }
            })).ToList();
            writers.ForEach(w => w.Start());
            writers.ForEach(w => w.Join());

            Assert.Null(failure);
            Assert.Equal(200000, dictionary.Count());
            Assert.Equal(200000, list.Count);
        }

        [Fact]
        public void AHeldLockLetsTheHolderUseEveryContainerOnIt()
        {
            var shared = new ShardsReaderWriterLock();
            var dictionary = new ThreadSafeDictionary<string, int>(shared);
            var list = new ThreadSafeList<int>(shared);

            // The write lock is taken through the dictionary but belongs to the shared lock. While
            // holding it, this thread can still add to the dictionary and the list.
            dictionary.EnterWriteLock();
            Assert.True(dictionary.AddIfNotExist("a", 1));
            Assert.False(dictionary.AddIfNotExist("a", 2));
            list.Add(5);
            var reader = new Thread(() => { int count = list.Count; });
            reader.Start();
            // The other thread's read of list.Count waits on the same lock, so it has not finished
            // after 100 ms. It completes only once the write lock is released.
            Assert.False(reader.Join(100));
            dictionary.ExitWriteLock();
            reader.Join();

            // Under the shared read lock, reads through both containers still work.
            dictionary.EnterReadLock();
            Assert.True(dictionary.TryGet("a", out int value));
            Assert.Equal(1, value);
            Assert.True(dictionary.TryRead("a", v => Assert.Equal(1, v)));
            Assert.Equal(1, list.Count);
            dictionary.ExitReadLock();

            // TryModify returns true for an existing key; TryRead on the missing key "b" returns
            // false.
            Assert.True(dictionary.TryModify("a", v => { }));
            Assert.False(dictionary.TryRead("b", v => { }));
            dictionary.RemoveIfExist("a");
            Assert.False(dictionary.Any());
            Assert.False(dictionary.ContainsKey("a"));
        }

        [Fact]
        public void ListQueueAndFlagOperations()
        {
            var list = new ThreadSafeList<int>();
            list.AddRange(new[] { 1, 2, 3, 4 });
            list.RemoveIfExist(2);
            // After removing 2 and every value above 3, the list [1, 2, 3, 4] becomes [1, 3].
            list.RemoveAll(i => i > 3);
            Assert.Equal(new List<string> { "1", "3" }, list.ConvertAll(i => i.ToString()));
            Assert.True(list.Any(i => i == 3));
            list.CopyTo(out int[] copy);
            Assert.Equal(new[] { 1, 3 }, copy);
            list.Clear();
            Assert.Equal(0, list.Count);

            var queue = new ThreadSafeQueue<int>();
            Assert.False(queue.TryPeek(out int peeked));
            queue.Enqueue(1);
            // This overload enqueues each item of the list, giving three items. One dequeue leaves
            // two.
            queue.Enqueue(new List<int> { 2, 3 });
            Assert.True(queue.TryPeek(out peeked));
            Assert.Equal(1, peeked);
            Assert.True(queue.TryDequeue(out int first));
            Assert.Equal(1, first);
            Assert.Equal(2, queue.Count);

            var state = new ThreadShutdownState { ShouldShutdown = true, ForceImmediateShutdown = true, Error = true, LastError = "disk" };
            // Reset clears only the two shutdown flags; Error and LastError keep their values.
            state.Reset();
            Assert.False(state.ShouldShutdown);
            Assert.False(state.ForceImmediateShutdown);
            Assert.True(state.Error);
            Assert.Equal("disk", state.LastError);
        }

        [Fact]
        public void DuplicateKeyComparerKeepsEqualKeysApart()
        {
            // Equal keys can be added more than once and stay in sorted order, but the test
            // expects IndexOfKey(2) to return -1: lookup does not find an existing key.
            var sorted = new SortedList<int, string>(new DuplicateKeyComparer<int>());
            sorted.Add(2, "b");
            sorted.Add(1, "a");
            sorted.Add(2, "c");
            Assert.Equal(new[] { 1, 2, 2 }, sorted.Keys);
            Assert.Equal(-1, sorted.IndexOfKey(2));
        }
    }
}
