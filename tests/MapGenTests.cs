/*
 * Tests for map generation. They check how heights become height types, water and tiles; which
 * objects spawn; how static collision rectangles cover blocked cells; that erosion gives the same
 * result for one seed; and the point and neighbour queries on the generated data. A 128-cell map
 * with seed 1337 and erosion, plus its collision map, is built once through a Lazy and shared by
 * several tests. RampGenerator replaces the height step with a linear ramp to test aspect, and the
 * last test covers MapColor conversion and blending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreUtil;
using CoreUtil.MapGen;
using CoreUtil.ShardEngineMath;
using Xunit;

namespace CoreUtil.Tests
{
    public class MapGenTests
    {
        /// <summary>
        /// Init must come before Generate. The defaults are seed 1337 and 5000 erosion steps.
        /// </summary>
        private static MapGenerator Generate(int size, bool erosion, int seed = 1337, int erosionSteps = 5000)
        {
            var generator = new MapGenerator();
            generator.Init(new MapSettings { Seed = seed, Size = size, ErosionEnabled = erosion, ErosionSteps = erosionSteps });
            generator.Generate();
            return generator;
        }

        /// <summary>
        /// Lazy builds the generator and the map on first use, and every later caller shares the
        /// same pair. The collision map's size is the data's WorldSize, which is 512 for this
        /// 128-cell map.
        /// </summary>
        private static readonly Lazy<(MapGenerator, CollisionPathMap)> s_generated = new Lazy<(MapGenerator, CollisionPathMap)>(() =>
        {
            var generator = Generate(128, true);
            var map = new CollisionPathMap(new Vec2(generator.Data.WorldSize, generator.Data.WorldSize));
            map.LoadStaticCollisionFromGeneratedMap(generator);
            return (generator, map);
        });

        /// <summary>
        /// The example's map: seed 1337, size 128, eroded by 5000 droplets, its collision loaded.
        /// </summary>
        internal static CollisionPathMap GeneratedCollisionMap()
        {
            return s_generated.Value.Item2;
        }

        [Fact]
        public void GeneratesClassifiedMapsSpawnsAndCollision()
        {
            var generator = new MapGenerator();
            generator.Init(new MapSettings { Size = 64 });
            string report = generator.Generate();
            var data = generator.Data;
            var s = generator.Settings;

            // The report has one line per stage, name before the colon, in run order, ending with
            // Total.
            Assert.Equal(new[] { "PointData", "GetData", "LoadTiles", "SpawnObjects", "GenerateStaticCollision", "Total" },
                         report.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(':')[0]));
            Assert.All(data.Height, h => Assert.InRange(h, 0, 1));
            for (int i = 0; i < data.SizeSquare; i++)
            {
                // Thresholds are checked from lowest to highest, and the first one above the
                // height decides the type. Anything at or above Rock is Snow.
                var expected = data.Height[i] < s.DeepWater ? HeightType.DeepWater
                             : data.Height[i] < s.ShallowWater ? HeightType.ShallowWater
                             : data.Height[i] < s.Sand ? HeightType.Sand
                             : data.Height[i] < s.Grass ? HeightType.Grass
                             : data.Height[i] < s.Forest ? HeightType.Forest
                             : data.Height[i] < s.Rock ? HeightType.Rock : HeightType.Snow;
                Assert.Equal(expected, data.HeightType[i]);
                // Water is exactly the two types at or below ShallowWater, and a tile is Rock
                // exactly where its slope reaches RockSlope.
                Assert.Equal(expected <= HeightType.ShallowWater, data.IsWater[i]);
                Assert.Equal(data.Slope[i] >= s.RockSlope ? TileType.Rock : TileType.Normal, data.TileType[i]);
            }

            // Only deserts spawn, by the default settings.
            var spawns = generator.GetSpawnedObjects();
            Assert.NotEmpty(spawns);
            foreach (var spawn in spawns)
            {
                Assert.Equal("Desert", data.GetWorldBiomeType(spawn.X, spawn.Z));
                Assert.Equal(SpawnType.TreeGiantObject, spawn.Type);
                Assert.InRange(spawn.S, 1, 2);
            }
            // Every spawned object carries a distinct Id.
            Assert.Equal(spawns.Count, spawns.Select(o => o.Id).Distinct().Count());

            // Every blocked cell lies under a collision rectangle, and open ground stays open.
            var rects = generator.GetStaticCollision();
            var blocked = new List<Vec2>();
            var open = new List<Vec2>();
            for (int y = 0; y < s.Size; y++)
            for (int x = 0; x < s.Size; x++)
            {
                float wx = x, wz = y;
                // A cell index becomes a world position. The 0.1 offset puts the sample inside the
                // cell rather than on a rectangle edge.
                generator.LocalToWorld(ref wx, ref wz);
                (data.IsPassable(x, y) ? open : blocked).Add(new Vec2(wx + 0.1f, wz + 0.1f));
            }
            Assert.NotEmpty(blocked);
            Assert.All(blocked, p => Assert.Contains(rects, r => r.Contains(p)));
            // At least one open cell must lie outside every rectangle, so the rectangles do not
            // simply cover the whole map.
            Assert.Contains(open, p => !rects.Any(r => r.Contains(p)));
            // Each rectangle starts on a blocked sample, down to the smallest.
            Assert.All(rects, r =>
            {
                float x = r.Left, y = r.Top;
                // Each rectangle's Left and Top corner, taken back to local coordinates, must land
                // on a blocked cell.
                generator.WorldToLocal(ref x, ref y);
                Assert.False(data.IsPassable(x, y));
            });
        }

        [Fact]
        public void ErosionWearsHeightsDownTheSameWayForOneSeed()
        {
            var plain = Generate(64, false);
            var eroded = Generate(64, true);
            var again = Generate(64, true);

            // Two eroded runs with the same seed must give identical heights, and the heights must
            // stay finite.
            Assert.Equal(eroded.Data.Height, again.Data.Height);
            Assert.All(eroded.Data.Height, h => Assert.True(double.IsFinite(h)));
            // Erosion lowers the total height, yet some cells end higher than before. A different
            // seed gives different heights.
            Assert.True(eroded.Data.Height.Sum() < plain.Data.Height.Sum());
            Assert.True(eroded.Data.Height.Zip(plain.Data.Height, (e, p) => e > p).Count(b => b) > 0);
            Assert.NotEqual(Generate(64, true, 99).Data.Height, eroded.Data.Height);

            // A light erosion: moisture and heat take their height shift once, from the final
            // heights, and water raised to land is land.
            var dry = Generate(64, false, 2);
            // Seed 2 with only 100 erosion steps leaves many cells unchanged. Cells with
            // unchanged, positive height must keep the same heat and moisture as the uneroded run.
            var light = Generate(64, true, 2, 100).Data;
            var untouched = Enumerable.Range(0, light.SizeSquare).Where(i => light.Height[i] == dry.Data.Height[i] && light.Height[i] > 0).ToList();
            Assert.NotEmpty(untouched);
            Assert.All(untouched, i => Assert.Equal((dry.Data.Heat[i], dry.Data.Moisture[i]), (light.Heat[i], light.Moisture[i])));
            // At least one cell that was water without erosion must become land, and water must
            // still match the height type everywhere.
            Assert.Contains(Enumerable.Range(0, light.SizeSquare), i => dry.Data.IsWater[i] && light.HeightType[i] > HeightType.ShallowWater);
            Assert.All(Enumerable.Range(0, light.SizeSquare), i => Assert.Equal(light.HeightType[i] <= HeightType.ShallowWater, light.IsWater[i]));

            var report = new MapGenerator();
            report.Init(new MapSettings { Size = 32, ErosionEnabled = true, ErosionSteps = 100 });
            string text = report.Generate();
            // With erosion on, the report gains "Erosion Init" and "Erosion" lines.
            Assert.Contains("\nErosion Init: ", text);
            Assert.Contains("\nErosion: ", text);
        }

        [Fact]
        public void GeneratedCollisionLoadsOnlyWithinItsOuterBounds()
        {
            var full = GeneratedCollisionMap();
            var bounded = new CollisionPathMap(new Vec2(512, 512));
            // The bounds span x -64..64 and z 0..128, so (-250, -250) outside them is open in the
            // bounded map but blocked in the full one.
            bounded.LoadStaticCollisionFromGeneratedMap(s_generated.Value.Item1, new AARect2(-64, 0, 128, 128));

            Assert.False(full.IsPassable(new Vec2(-250, -250)));
            Assert.True(bounded.IsPassable(new Vec2(-250, -250)));
            // Samples step 4.5 apart inside the bounds, and both maps must agree at every one of
            // them.
            for (float x = -60; x < 60; x += 4.5f)
            for (float z = 4; z < 124; z += 4.5f)
                Assert.Equal(full.IsPassable(new Vec2(x, z)), bounded.IsPassable(new Vec2(x, z)));
        }

        [Fact]
        public void PointQueriesReadTheClassifiedMap()
        {
            var generator = s_generated.Value.Item1;
            var data = generator.Data;
            var s = generator.Settings;
            Assert.Equal(512, data.WorldSize);

            float x = 70, z = 50;
            generator.LocalToWorld(ref x, ref z);
            // Local (70, 50) maps to world (-56, 24), and WorldToLocal maps it back exactly.
            Assert.Equal((-56f, 24f), (x, z));
            generator.WorldToLocal(ref x, ref z);
            Assert.Equal((70f, 50f), (x, z));

            // Cells are stored row by row, so (70, 50) is 50*128 + 70 = 6470.
            int i = 50 * 128 + 70;
            // At whole cell coordinates, the interpolated height equals the stored height scaled
            // by Settings.Height. Water depth is WaterLevel minus that scaled height.
            Assert.Equal(data.Height[i] * s.Height, data.GetInterpolatedHeight(70, 50), 6);
            Assert.Equal(data.Height[i] * s.Height, data.GetWorldInterpolatedHeight(-56, 24), 6);
            Assert.Equal(s.WaterLevel - data.Height[i] * s.Height, data.GetWaterDepth(70, 50), 6);
            Assert.Equal(data.Slope[i], data.GetInterpolatedSlope(70, 50), 6);
            double between = data.GetInterpolatedHeight(70.5, 50);
            // Halfway along x, the height must lie between the scaled heights of cells i and i+1,
            // within 1e-9.
            Assert.InRange(between, Math.Min(data.Height[i], data.Height[i + 1]) * s.Height - 1e-9, Math.Max(data.Height[i], data.Height[i + 1]) * s.Height + 1e-9);
            Assert.Equal(data.GetBiomeType(70, 50).ToString(), data.GetWorldBiomeType(-56, 24));
            Assert.Equal(data.TileType[i], data.GetTileType(70, 50));
            // Outside the grid, a cell is not passable, x = 128 reads height 0, and the tile type
            // is Normal.
            Assert.False(data.IsPassable(-1, 5));
            Assert.Equal(0, data.GetInterpolatedHeight(128, 5));
            Assert.Equal(TileType.Normal, data.GetTileType(-1, 0));

            // Neighbour lookups: "Top" steps along x and "Right" along y.
            Assert.Equal(data.HeightType[i + 1], data.TopHeightType(70, 50));
            // Bottom is the cell at x−1, Left at y−1 (a step of 128), and Right at y+1.
            Assert.Equal(data.HeightType[i - 1], data.BottomHeightType(70, 50));
            Assert.Equal(data.HeightType[i - 128], data.LeftHeightType(70, 50));
            Assert.Equal(data.HeightType[i + 128], data.RightHeightType(70, 50));
            Assert.Equal(data.BiomeType[i + 128], data.RightBiomeType(70, 50));
            // Bits 1, 2, 4 and 8 mark top, right, bottom and left neighbours whose height type
            // matches the cell's. 15 means all four match, which the test expects for the corner
            // cell and for the off-grid query.
            int bitmask = (data.TopHeightType(70, 50) == data.HeightType[i] ? 1 : 0) + (data.RightHeightType(70, 50) == data.HeightType[i] ? 2 : 0)
                        + (data.BottomHeightType(70, 50) == data.HeightType[i] ? 4 : 0) + (data.LeftHeightType(70, 50) == data.HeightType[i] ? 8 : 0);
            Assert.Equal(bitmask, data.Bitmask[i]);
            Assert.Equal(15, data.GetBiomeBitmask(-1, 0));
            Assert.Equal(15, data.Bitmask[0]);
            Assert.Equal(15, data.GetBiomeBitmask(0, 0));
        }

        [Fact]
        public void BiomeSharesOfABlockSumToOne()
        {
            var data = s_generated.Value.Item1.Data;
            // A point off the grid reports a single DeepWater share of 1. Inside the grid, the
            // shares must sum to 1 within 5 decimal places.
            Assert.Equal(new Dictionary<BiomeType, float> { { BiomeType.DeepWater, 1f } }, data.Biomes(-5, -5));
            Assert.Equal(1f, data.Biomes(70, 50).Values.Sum(), 5);
        }

        /// <summary>
        /// Skips initialization and spawning and sets heights as a straight ramp, coordinate /
        /// Size; for example, x = 5 on a 32-cell map gives 5/32.
        /// </summary>
        private class RampGenerator : Generator
        {
            public bool AlongX;

            protected override void Initialize()
            {
            }

            protected override void GetData()
            {
                for (int y = 0; y < Settings.Size; y++)
                for (int x = 0; x < Settings.Size; x++)
                    Data.Height[y * Settings.Size + x] = (AlongX ? x : y) / (double) Settings.Size;
            }

            protected override void SpawnObject(int x, int y)
            {
            }
        }

        [Fact]
        public void AspectFollowsTheSlopesDirection()
        {
            var alongX = new RampGenerator { AlongX = true };
            alongX.Init(new MapSettings { Size = 32 });
            alongX.Generate();
            var alongY = new RampGenerator();
            alongY.Init(new MapSettings { Size = 32 });
            alongY.Generate();

            // A ramp rising along x has aspect 0, and one rising along y has −π/2, at both sampled
            // cells.
            Assert.Equal(0, alongX.Data.Aspect[5 * 32 + 5], 5);
            Assert.Equal(0, alongX.Data.Aspect[3 * 32 + 20], 5);
            Assert.Equal(-Math.PI / 2, alongY.Data.Aspect[5 * 32 + 5], 5);
            Assert.Equal(-Math.PI / 2, alongY.Data.Aspect[3 * 32 + 20], 5);
        }

        [Fact]
        public void MapColorsConvertBlendAndClone()
        {
            var red = new MapColor(System.Drawing.Color.Red);
            var unity = red.GetUnityColor();
            // Channels 0..255 scale to 0..1 floats for the Unity colour.
            Assert.Equal((1f, 0f, 0f, 1f), (unity.r, unity.g, unity.b, unity.a));
            Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 0, 0), red.GetSystemColor());

            // Two arguments make a grey: all three colour channels take the first value, and alpha
            // takes the second.
            var grey = new MapColor(100, 40);
            Assert.Equal((100, 100, 100, 40), (grey.r, grey.g, grey.b, grey.a));

            var blend = red.Clone();
            blend.Lerp(new MapColor(0, 200, 50, 0), 0.5f);
            // Halfway from (255, 0, 0, 255) to (0, 200, 50, 0): r = 127.5 stored as 127, g = 100
            // and b = 25, while alpha stays 255. The original red is unchanged, so Clone returns a
            // separate copy.
            Assert.Equal((127, 100, 25, 255), (blend.r, blend.g, blend.b, blend.a));
            Assert.Equal(255, red.r);
        }
    }
}
