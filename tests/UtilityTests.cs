/*
 * Tests small helpers: ServerAddress parsing, equality and private-range checks, the random and
 * Halton generators, Unix time and hour/day rounding, MathHelper curves, and the counts kept by
 * MemoryStreamPool and ByteBufferPool. Exact values are asserted, so each traced number below
 * shows the rule expected.
 */
using System;
using System.IO;
using CoreUtil;
using CoreUtil.MapGen;
using CoreUtil.ShardEngineMath;
using CoreUtil.ShardPools;
using Xunit;

namespace CoreUtil.Tests
{
    public class ServerAddressTests
    {
        [Fact]
        public void ParsesPrintsComparesAndClassifies()
        {
            // FromString splits host and port at the colon, ToString rebuilds the same text, and
            // equality and hash use both parts, so a different port is unequal.
            var address = ServerAddress.FromString("192.168.1.5:7000");
            Assert.Equal("192.168.1.5", address.ipAddress);
            Assert.Equal(7000, address.port);
            Assert.Equal("192.168.1.5:7000", address.ToString());
            Assert.Equal(new ServerAddress("192.168.1.5", 7000), address);
            Assert.Equal(new ServerAddress("192.168.1.5", 7000).GetHashCode(), address.GetHashCode());
            Assert.NotEqual(new ServerAddress("192.168.1.5", 7001), address);
            Assert.True(address.IsPrivateIP());
            // localhost, loopback and addresses in the private blocks count as private, while an
            // address just past a private block's end and a public one do not.
            Assert.True(new ServerAddress("localhost", 1).IsPrivateIP());
            Assert.True(new ServerAddress("172.20.0.1", 1).IsPrivateIP());
            Assert.True(new ServerAddress("127.0.0.1", 1).IsPrivateIP());
            Assert.False(new ServerAddress("172.32.0.1", 1).IsPrivateIP());
            Assert.False(new ServerAddress("8.8.8.8", 1).IsPrivateIP());
        }

        [Fact]
        public void RejectsAddressesWithoutAValidPort()
        {
            // With no colon there is no port part, giving IndexOutOfRangeException, and a
            // non-numeric port gives FormatException.
            Assert.Throws<IndexOutOfRangeException>(() => ServerAddress.FromString("example"));
            Assert.Throws<FormatException>(() => ServerAddress.FromString("example:port"));
        }
    }

    public class HelperTests
    {
        [Fact]
        public void RandomAndHaltonSequences()
        {
            Assert.True(ShardRand.Next() >= 0);
            double d = ShardRand.NextDouble();
            Assert.InRange(d, 0, 1);
            for (int i = 0; i < 200; i++)
                Assert.InRange(ShardRand.NextGaussianDouble(), 0, 1);
            // Two Randoms with the same seed give the same Gaussian value, so the draw depends
            // only on the generator passed in.
            Assert.Equal(ShardRand.NextGaussianDouble(new Random(5)), ShardRand.NextGaussianDouble(new Random(5)));

            var halton = new HaltonRandomGenerator();
            halton.Reset(1);
            // After Reset(1), successive points are the radical inverses of 1 and 2 in bases 2 and
            // 3: (0.5, 1/3), then (0.25, 2/3).
            halton.Next();
            Assert.Equal(0.5f, halton.X, 5);
            Assert.Equal(1 / 3f, halton.Y, 5);
            halton.Next();
            Assert.Equal(0.25f, halton.X, 5);
            Assert.Equal(2 / 3f, halton.Y, 5);
        }

        [Fact]
        public void UnixTimeAndNextHourOrDay()
        {
            Assert.Equal(new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc), 1000000000L.FromUnixTime());
            Assert.Equal(1000000000L, new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc).ToUnixTime());
            // NextHour and NextDay round up to the start of the next hour or day, rolling over
            // day, month and year.
            Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0), new DateTime(2025, 12, 31, 23, 40, 0).NextHour());
            Assert.Equal(new DateTime(2026, 3, 1), new DateTime(2026, 2, 28, 13, 5, 0).NextDay());
            var utc = new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc);
            // 1000000000 is 2800 s past an hour and 6400 s past midnight, so NextHour adds 800 and
            // NextDay 80000, and both keep the Utc kind.
            Assert.Equal((DateTimeKind.Utc, 1000000800L), (utc.NextHour().Kind, utc.NextHour().ToUnixTime()));
            Assert.Equal((DateTimeKind.Utc, 1000080000L), (utc.NextDay().Kind, utc.NextDay().ToUnixTime()));
        }

        [Fact]
        public void MathHelperRules()
        {
            Assert.Equal(2.0, MathHelper.Clamp(5, 0, 2));
            Assert.Equal(0.0, MathHelper.Clamp(-5, 0, 2));
            Assert.Equal(15.0, MathHelper.Lerp(0.5, 10, 20));
            Assert.Equal(0.5, MathHelper.QuinticBlend(0.5), 10);
            Assert.Equal(1.0, MathHelper.QuinticBlend(1));
            Assert.Equal(0.3, MathHelper.Bias(0.3, 0.5), 10);
            Assert.Equal(0.5, MathHelper.Gain(0.8, 0.5), 10);
            Assert.True(MathHelper.Gain(0.8, 0.25) < 0.25);
            // Mod gives a non-negative result, so -1 mod 4 is 3 where the % operator would give
            // -1.
            Assert.Equal(3, MathHelper.Mod(-1, 4));
            Assert.Equal(1, MathHelper.Mod(5, 4));
        }
    }

    public class PoolTests
    {
        [Fact]
        public void MemoryStreamPoolGrowsOnAMissAndReusesReleasedStreams()
        {
            // With 2 streams at the start, the third acquire misses and the pool grows to 5 in
            // all, leaving 2 free.
            var pool = new MemoryStreamPool("streams", 64, 2, 3);
            var a = pool.AcquireStream();
            pool.AcquireStream();
            pool.AcquireStream();
            Assert.Equal(3, pool.ActiveStreamCount);
            Assert.Equal(2, pool.FreeStreamCount);

            a.WriteByte(7);
            pool.ReleaseStream(a);
            // A released stream is reset to length 0 and goes back to the free list, and releasing
            // null changes nothing.
            pool.ReleaseStream(null);
            Assert.Equal(2, pool.ActiveStreamCount);
            Assert.Equal(0, a.Length);

            pool.GetStats(out string name, out int free, out int initial, out int current, out int size, out int misses);
            Assert.Equal(("streams", 3, 2, 5, 64, 1), (name, free, initial, current, size, misses));

            pool.Free();
            Assert.Equal(0, pool.FreeStreamCount);
        }

        [Fact]
        public void ByteBufferPoolTakesBackOnlyBuffersOfItsSize()
        {
            // The second acquire misses the single 16-byte buffer and the pool grows to 3.
            // Releasing a makes 2 free, and an 8-byte buffer is not taken in.
            var pool = new ByteBufferPool("buffers", 16, 1, 2);
            var a = pool.AcquireBuffer();
            var b = pool.AcquireBuffer();
            Assert.Equal(16, b.Length);

            pool.ReleaseBuffer(a);
            pool.ReleaseBuffer(new byte[8]);
            pool.GetStats(out string name, out int free, out int initial, out int current, out int size, out int misses);
            Assert.Equal(("buffers", 2, 1, 3, 16, 1), (name, free, initial, current, size, misses));

            pool.Free();
            pool.GetStats(out name, out free, out initial, out current, out size, out misses);
            Assert.Equal(0, free);
        }
    }
}
