/*
 * Builds a square terrain grid and derives per-cell terrain classes, spawned objects and merged
 * collision rectangles from it. Init must run first: it stores the settings, seeds the shared
 * Random, splits the map into work rectangles and then calls the subclass Initialize hook.
 * Generate creates a PointData, lets the subclass fill raw height, heat and moisture through
 * GetData, and classifies every cell in LoadTiles. If erosion is enabled it erodes the heights and
 * classifies again from the raw maps. It then calls SpawnObject for each cell and builds collision
 * rectangles on the thread pool, returning a timing report.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CoreUtil.ShardEngineMath;
#endregion

namespace CoreUtil.MapGen
{
    public abstract class Generator
    {
        #region Vector2 Class

        private class Vector2
        {
            public Vector2()
            {
                setValue(0, 0);
            }

            public Vector2(int x, int y)
            {
                setValue(x, y);
            }

            public int x { get; private set; }
            public int y { get; private set; }

            public void setValue(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            /// <summary>
            /// Euclidean length of the integer vector, for example (3, 4) gives 5.
            /// </summary>
            public float magnitude
            {
                get { return (float) Math.Sqrt(x*x + y*y); }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds a default instance until Init replaces it with the given settings or a new default
        /// one.
        /// </summary>
        protected MapSettings _settings = new MapSettings();

        /// <summary>
        /// Replaced by a new PointData on every Generate call; its per-cell arrays are indexed
        /// row-major as y*Size + x.
        /// </summary>
        public PointData Data;

        /// <summary>
        /// Filled by Init with the rectangles from two levels of AARect2.Subdivide over the
        /// Size×Size square. Each rectangle becomes one thread-pool work item, both in the
        /// subclass's GetData and in GenerateStaticCollision.
        /// </summary>
        public List<AARect2> Subdivides = new List<AARect2>();
        protected Erosion _erosion;

        /// <summary>
        /// Seeded from Settings.Seed in Init; SpawnObjects then draws from it cell by cell in a
        /// fixed order.
        /// </summary>
        protected Random _random;
        protected List<SpawnedObject> Spawns = new List<SpawnedObject>();
        /// <summary>
        /// Written by several thread-pool work items at once, so every add goes through
        /// AddStaticCollisionForAARect, which takes a lock on this list.
        /// </summary>
        protected List<AARect2> StaticCollision = new List<AARect2>();
        /// <summary>
        /// Looked up as [moisture class, heat class] for land cells. In rows 0–2, heat columns 0–1
        /// give Woodland, 2–3 give Grassland and 4–5 give Desert; rows 3–5 widen Woodland to three
        /// columns. For example, row 0 with column 4 gives Desert.
        /// </summary>
        protected BiomeType[,] BiomeTable = new BiomeType[,]
                {
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland, BiomeType.Desert,BiomeType.Desert},
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland, BiomeType.Desert,BiomeType.Desert},
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland, BiomeType.Desert,BiomeType.Desert},
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland,BiomeType.Desert},
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland,BiomeType.Desert},
                    {BiomeType.Woodland, BiomeType.Woodland, BiomeType.Woodland, BiomeType.Grassland, BiomeType.Grassland,BiomeType.Desert}
                };

        public MapSettings Settings
        {
            get { return _settings; }
        }

        public Random Random
        {
            get { return _random; }
        }

        /// <summary>
        /// Sobel operators that UpdateSlope applies to the 3×3 height neighbourhood: X weights
        /// columns by -1/0/+1 and Y weights rows the same way, with the centre line weighted by 2.
        /// </summary>
        private static int[,] sobelKernelX =
                {
                    {-1, 0, 1},
                    {-2, 0, 2},
                    {-1, 0, 1}
                };

        private static int[,] sobelKernelY =
                {
                    {-1, -2, -1},
                    {0, 0, 0},
                    {1, 2, 1}
                };

        /// <summary>
        /// Eight neighbour offsets, the four diagonals first and then the four axis neighbours.
        /// </summary>
        private static int[][] erode_kernel =
                new int[][]
                        {
                                new int[] {-1, -1}, new int[] {1, -1}, new int[] {-1, 1}, new int[] {1, 1},
                                new int[] {-1, 0}, new int[] {1, 0}, new int[] {0, 1}, new int[] {0, -1}
                        };

        /// <summary>
        /// Size*2 is half the world width, because LocalToWorld scales local units by 4. For Size
        /// 512 this is 1024, which centres the 2048-wide world on the origin.
        /// </summary>
        private int _TwoSize;

        private Stopwatch watch = new Stopwatch();

        /// <summary>
        /// Timing lines collect here as "name: ms" lines, and _profile_total sums the milliseconds
        /// of each timed step for the Total line.
        /// </summary>
        private string _profile = "";
        private long _profile_total = 0;

        #endregion

        #region Protected Interface

        protected abstract void Initialize();

        protected abstract void GetData();

        protected abstract void SpawnObject(int x, int y);

        protected Generator()
        {
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// A null argument gives a default MapSettings. The settings' spawn weights are expanded
        /// before anything else, the Random is seeded and Subdivides is filled. Initialize runs
        /// last, so the subclass already sees the final _settings and Random.
        /// </summary>
        public void Init(MapSettings settings = null)
        {
            _settings = settings != null ? settings : new MapSettings();
            _settings.Init();
            _TwoSize = _settings.Size * 2;
            _random = new Random(_settings.Seed);

            var rect = new AARect2(0, 0, _settings.Size, _settings.Size);

            foreach (var r in rect.Subdivide())
            {
                foreach (var r2 in r.Subdivide())
                {
                    Subdivides.Add(r2);
                }
            }

            Initialize();
        }

        /// <summary>
        /// Stop and Reset clear the elapsed time before Start, so each step is timed on its own
        /// rather than added to earlier ones.
        /// </summary>
        private void ProfileStart()
        {
            watch.Stop();
            watch.Reset();
            watch.Start();
        }

        /// <summary>
        /// Reads the elapsed time while the watch keeps running; the next ProfileStart resets it.
        /// </summary>
        private void ProfileStop(string name)
        {
            var total = watch.ElapsedMilliseconds;
            _profile += (string.Format("{0}: {1}\n", name, total));

            _profile_total += total;
        }

        /// <summary>
        /// Runs the whole pipeline in a fixed order; each stage reads what the one before it wrote
        /// into Data. The result is the timing report, not the map.
        /// </summary>
        public string Generate()
        {
            ProfileStart();
            // PointData is built first, so GetData has arrays to write into.
            Data = new PointData(this);
            ProfileStop("PointData");

            ProfileStart();
            GetData();
            ProfileStop("GetData");

            // LoadTiles shifts Moisture and Heat in place, so the raw maps are kept for a second
            // pass after erosion.
            var moisture = (double[]) Data.Moisture.Clone();
            var heat = (double[]) Data.Heat.Clone();

            ProfileStart();
            LoadTiles();
            ProfileStop("LoadTiles");

            // Erosion is created only here, so _erosion stays unset when ErosionEnabled is false.
            if (_settings.ErosionEnabled)
            {
                ProfileStart();
                _erosion = new Erosion(this);
                ProfileStop("Erosion Init");

                ProfileStart();
                _erosion.Erode();
                // Reclassification starts again from the raw Moisture and Heat, so the
                // height-based adjustments are applied once, from the eroded heights.
                Data.Moisture = moisture;
                Data.Heat = heat;
                LoadTiles();
                ProfileStop("Erosion");
            }

            ProfileStart();
            SpawnObjects();
            ProfileStop("SpawnObjects");

            ProfileStart();
            GenerateStaticCollision();
            ProfileStop("GenerateStaticCollision");

            // Yields text such as "PointData: 3\nGetData: 120\n...Total: 123\n".
            return _profile + string.Format("Total: {0}\n", _profile_total);
        }

        /// <summary>
        /// Walks rows top to bottom and cells left to right. The order of draws from the shared
        /// Random, and with it the spawn results for a seed, depends on this traversal.
        /// </summary>
        private void SpawnObjects()
        {
            for (var j = 0; j < _settings.Size; j++)
                for (var i = 0; i < _settings.Size; i++)
                {
                    // Both bitmasks are refreshed before SpawnObject, so the subclass sees current
                    // neighbour data for the cell.
                    Data.UpdateBitmask(i, j);
                    Data.UpdateBiomeBitmask(i, j);

                    SpawnObject(i, j);
                }
        }

        /// <summary>
        /// Processes each Subdivides rectangle as its own thread-pool item. The method blocks until
        /// every item has signalled its ManualResetEvent, so StaticCollision is complete on return.
        /// </summary>
        private void GenerateStaticCollision()
        {
            int rCount = 0;
            var resetEvents = new ManualResetEvent[Subdivides.Count];
            foreach (var r in Subdivides)
            {
                resetEvents[rCount] = new ManualResetEvent(false);
                // The index and rectangle travel in the state object rather than through the
                // captured loop variable rCount, which keeps changing after the item is queued.
                ThreadPool.QueueUserWorkItem((data =>
                                              {
                                                  var _data = (object[]) data;
                                                  var c = (int) _data[0];

                                                  GenerateStaticCollision((AARect2) _data[1]);

                                                  resetEvents[c].Set();
                                              }), new object[] {rCount, r});

                rCount++;
            }

            // The events are awaited in index order. Each is disposed only after its own wait
            // returns, so no work item can Set a disposed event.
            foreach (var e in resetEvents)
            {
                e.WaitOne();
                e.Dispose();
            }
        }

        /// <summary>
        /// Quadtree merge. Once a rectangle reaches node size it is emitted whole when its top-left
        /// sample is blocked. A larger rectangle with every in-bounds sample blocked becomes one
        /// rectangle. A mixed rectangle is split further, and an all-passable one adds nothing.
        /// </summary>
        private void GenerateStaticCollision(AARect2 curRect)
        {
            // With the default CollisionNodeSize of 0.35, any rectangle 0.35 wide or less is
            // decided by its single top-left sample.
            if (curRect.Width <= Settings.CollisionNodeSize)
            {
                if (!Data.IsPassable(curRect.Left, curRect.Top))
                {
                    AddStaticCollisionForAARect(curRect);
                }
                return;
            }

            var allBlocked = true;
            var allPassable = true;

            // Samples on a grid with a step of CollisionNodeSize. A 2-wide rectangle with step
            // 0.35 samples x at 0, 0.35, … 1.75, which gives 6 columns and 36 samples in all.
            for (double y = curRect.Top; y < curRect.Bottom; y += Settings.CollisionNodeSize)
            {
                for (double x = curRect.Left; x < curRect.Right; x += Settings.CollisionNodeSize)
                {
                    // Samples outside the map are skipped. A rectangle with no in-bounds sample
                    // keeps both flags true and is therefore emitted whole as blocked.
                    if (x < 0 || y < 0 || x >= _settings.Size || y >= _settings.Size)
                    {
                        continue;
                    }

                    if (!Data.IsPassable(x, y))
                    {
                        allPassable = false;
                    }
                    else
                    {
                        allBlocked = false;
                    }
                }
            }

            if (allBlocked)
            {
                AddStaticCollisionForAARect(curRect);
                return;
            }

            // Reached only when the rectangle is mixed. A fully passable rectangle falls through
            // and adds nothing.
            if (!allPassable)
            {
                foreach (var c in curRect.Subdivide())
                {
                    GenerateStaticCollision(c);
                }
            }
        }

        /// <summary>
        /// Converts both corners to world space before storing. Because LocalToWorld swaps axes,
        /// the world Left comes from the local Top and the world Top from the local Left.
        /// </summary>
        private void AddStaticCollisionForAARect(AARect2 rect)
        {
            LocalToWorld(ref rect.Left, ref rect.Top);
            LocalToWorld(ref rect.Right, ref rect.Bottom);
            
            lock (StaticCollision)
            {
                StaticCollision.Add(rect);
            }
        }

        /// <summary>
        /// Swaps the axes, scales by 4 and shifts by 2×Size. With Size 512, local (10, 20) becomes
        /// world (20*4-1024, 10*4-1024) = (-944, -984).
        /// </summary>
        public void LocalToWorld(ref float x, ref float y)
        {
            var tmp = x;

            x = y*4-_TwoSize;
            y = tmp*4-_TwoSize;
        }

        /// <summary>
        /// Inverse of LocalToWorld with the same axis swap. World (x -944, z -984) maps back to
        /// local (10, 20) for Size 512.
        /// </summary>
        public void WorldToLocal(ref float x, ref float z)
        {
            var tmp = x;

            x = (z + _TwoSize) * 0.25f;
            z = (tmp + _TwoSize) * 0.25f;
        }

        /// <summary>
        /// Returns the generator's own list, so callers see and share its contents.
        /// </summary>
        public List<SpawnedObject> GetSpawnedObjects()
        {
            return Spawns;
        }

        public List<AARect2> GetStaticCollision()
        {
            return StaticCollision;
        }

        #endregion

        #region Private Interface

        /// <summary>
        /// Classifies one cell by height, moisture, heat and biome, then sets its slope, aspect and
        /// tile type. Moisture and Heat are adjusted by height before they are classified, so those
        /// arrays are changed in place.
        /// </summary>
        private void UpdateTypes(int x, int y)
        {
            // Precalc
            var i = y*_settings.Size + x;

            // HeightMap
            // Cleared first, because erosion can raise a water cell to land before a second pass.
            Data.IsWater[i] = false;
            // The chain relies on ascending thresholds (defaults 0.2 < 0.3 < 0.4 < 0.6 < 0.7 <
            // 0.8). For example, a height of 0.35 fails the DeepWater and ShallowWater tests and
            // becomes Sand.
            if (Data.Height[i] < _settings.DeepWater)
            {
                Data.HeightType[i] = HeightType.DeepWater;
                Data.IsWater[i] = true;
            }
            else if (Data.Height[i] < _settings.ShallowWater)
            {
                Data.HeightType[i] = HeightType.ShallowWater;
                Data.IsWater[i] = true;
            }
            else if (Data.Height[i] < _settings.Sand)
            {
                Data.HeightType[i] = HeightType.Sand;
            }
            else if (Data.Height[i] < _settings.Grass)
            {
                Data.HeightType[i] = HeightType.Grass;
            }
            else if (Data.Height[i] < _settings.Forest)
            {
                Data.HeightType[i] = HeightType.Forest;
            }
            else if (Data.Height[i] < _settings.Rock)
            {
                Data.HeightType[i] = HeightType.Rock;
            }
            else
            {
                Data.HeightType[i] = HeightType.Snow;
            }

            // MoistureMap
            if (Data.HeightType[i] == HeightType.DeepWater)
            {
                // Lower height types gain moisture in proportion to their height. Deep water at
                // height 0.1 gains 0.8, and sand at 0.35 gains 0.07.
                Data.Moisture[i] += 8 * Data.Height[i];
            }
            else if (Data.HeightType[i] == HeightType.ShallowWater)
            {
                Data.Moisture[i] += 3 * Data.Height[i];
            }
            else if (Data.HeightType[i] == HeightType.Shore)
            {
                Data.Moisture[i] += 1 * Data.Height[i];
            }
            else if (Data.HeightType[i] == HeightType.Sand)
            {
                Data.Moisture[i] += 0.2 * Data.Height[i];
            }

            // Thresholds must ascend. With the defaults, a moisture of 0.5 is at least DryValue
            // 0.4 but below WetValue 0.6, so it becomes Dry.
            if (Data.Moisture[i] < _settings.DryerValue)
            {
                Data.MoistureType[i] = MoistureType.Dryest;
            }
            else if (Data.Moisture[i] < _settings.DryValue)
            {
                Data.MoistureType[i] = MoistureType.Dryer;
            }
            else if (Data.Moisture[i] < _settings.WetValue)
            {
                Data.MoistureType[i] = MoistureType.Dry;
            }
            else if (Data.Moisture[i] < _settings.WetterValue)
            {
                Data.MoistureType[i] = MoistureType.Wet;
            }
            else if (Data.Moisture[i] < _settings.WettestValue)
            {
                Data.MoistureType[i] = MoistureType.Wetter;
            }
            else
            {
                Data.MoistureType[i] = MoistureType.Wettest;
            }

            // HeatMap
            if (Data.HeightType[i] == HeightType.Forest)
            {
                // Higher ground loses heat in proportion to its height; forest at 0.65 loses
                // 0.065. Every other height type gains 0.01×height.
                Data.Heat[i] -= 0.1 * Data.Height[i];
            }
            else if (Data.HeightType[i] == HeightType.Rock)
            {
                Data.Heat[i] -= 0.25 * Data.Height[i];
            }
            else if (Data.HeightType[i] == HeightType.Snow)
            {
                Data.Heat[i] -= 0.4 * Data.Height[i];
            }
            else
            {
                Data.Heat[i] += 0.01 * Data.Height[i];
            }

            // With the defaults, a heat of 0.5 is at least ColdValue 0.4 but below WarmValue 0.6,
            // so it becomes Warm.
            if (Data.Heat[i] < _settings.ColdestValue)
            {
                Data.HeatType[i] = HeatType.Coldest;
            }
            else if (Data.Heat[i] < _settings.ColderValue)
            {
                Data.HeatType[i] = HeatType.Colder;
            }
            else if (Data.Heat[i] < _settings.ColdValue)
            {
                Data.HeatType[i] = HeatType.Cold;
            }
            else if (Data.Heat[i] < _settings.WarmValue)
            {
                Data.HeatType[i] = HeatType.Warm;
            }
            else if (Data.Heat[i] < _settings.WarmerValue)
            {
                Data.HeatType[i] = HeatType.Warmer;
            }
            else
            {
                Data.HeatType[i] = HeatType.Warmest;
            }

            // BiomeMap
            if (Data.HeightType[i] == HeightType.ShallowWater)
            {
                Data.BiomeType[i] = BiomeType.ShallowWater;
            }
            else if (Data.HeightType[i] == HeightType.DeepWater)
            {
                Data.BiomeType[i] = BiomeType.DeepWater;
            }
            else
            {
                // The enum values are used directly as row and column indices, so both must fall
                // within 0–5 for this 6×6 table.
                Data.BiomeType[i] = BiomeTable[(int) Data.MoistureType[i], (int) Data.HeatType[i]];
            }

            // UpdateSlope reads only Height, which this pass does not change, so the order in
            // which cells are visited does not affect slopes.
            UpdateSlope(i, x, y);

            // MapTile (Path-finding)
            Data.TileType[i] = Data.Slope[i] >= _settings.RockSlope ? TileType.Rock : TileType.Normal;
        }

        /// <summary>
        /// Combines the two Sobel responses over the 3×3 neighbourhood read through
        /// Data.HeightValue. When skipAspect is true, Aspect keeps its previous value.
        /// </summary>
        private void UpdateSlope(int index, int x, int y, bool skipAspect = false)
        {
            var gradX = sobelKernelX[0, 0] * Data.HeightValue(x - 1, y - 1) +
                    sobelKernelX[0, 1] * Data.HeightValue(x, y - 1) +
                    sobelKernelX[0, 2] * Data.HeightValue(x + 1, y - 1) +
                    sobelKernelX[1, 0] * Data.HeightValue(x - 1, y) + sobelKernelX[1, 1] * Data.HeightValue(x, y) +
                    sobelKernelX[1, 2] * Data.HeightValue(x + 1, y) +
                    sobelKernelX[2, 0] * Data.HeightValue(x - 1, y + 1) +
                    sobelKernelX[2, 1] * Data.HeightValue(x, y + 1) +
                    sobelKernelX[2, 2] * Data.HeightValue(x + 1, y + 1);
            var gradY = sobelKernelY[0, 0] * Data.HeightValue(x - 1, y - 1) +
                        sobelKernelY[0, 1] * Data.HeightValue(x, y - 1) +
                        sobelKernelY[0, 2] * Data.HeightValue(x + 1, y - 1) +
                        sobelKernelY[1, 0] * Data.HeightValue(x - 1, y) + sobelKernelY[1, 1] * Data.HeightValue(x, y) +
                        sobelKernelY[1, 2] * Data.HeightValue(x + 1, y) +
                        sobelKernelY[2, 0] * Data.HeightValue(x - 1, y + 1) +
                        sobelKernelY[2, 1] * Data.HeightValue(x, y + 1) +
                        sobelKernelY[2, 2] * Data.HeightValue(x + 1, y + 1);

            // For a ramp rising 0.01 per cell in x, gradX = (1+2+1)×0.02 = 0.08 and gradY = 0, so
            // the slope is 0.8. That is below the default RockSlope of 1, so the tile stays
            // Normal.
            Data.Slope[index] = ((float) Math.Sqrt(gradX*gradX + gradY*gradY))*10.0;

            if (skipAspect)
            {
                return;
            }

            // Direction of the gradient in radians, shifted by -π/2.
            Data.Aspect[index] = (float) (Math.Atan2(gradX, gradY) - Math.PI/2);
        }

        /// <summary>
        /// Classifies every cell in row-major order.
        /// </summary>
        private void LoadTiles()
        {
            for (var j = 0; j < _settings.Size; j++)
                for (var i = 0; i < _settings.Size; i++)
                {
                    UpdateTypes(i, j);
                }
        }

        #endregion
    }
}
