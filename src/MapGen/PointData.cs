/*
 * Holds per-cell terrain layers for a square map of Settings.Size cells per side, stored row-major
 * in flat arrays indexed y*size+x, along with min/max trackers for height, heat and moisture.
 * Lookups return fixed defaults for off-map cells instead of throwing: 0 for height and slope,
 * DeepWater, a Normal tile and a full bitmask. Fractional positions are sampled by cosine-blending
 * the four surrounding cells. Passability checks bounds, interpolated slope and water depth
 * against the generator's settings. The bitmask updates record which of a cell's four neighbours
 * share its height or biome class.
 */
using System.Collections.Generic;
using System.Linq;
using CoreUtil.LuaCustomAttributes;

namespace CoreUtil.MapGen
{
    [LuaClass(Name = "MapData")]
    public class PointData
    {
        public double[] Height;
        public double[] Heat;
        public double[] Moisture;
        public double[] Slope;
        public double[] Aspect;

        public HeightType[] HeightType;
        public MoistureType[] MoistureType;
        public HeatType[] HeatType;
        public BiomeType[] BiomeType;
        public TileType[] TileType;
        public bool[] IsWater;

        /// <summary>
        /// Start inverted, with min at MaxValue and max at MinValue, so any real value is below the
        /// initial min and above the initial max.
        /// </summary>
        public double MinHeight = double.MaxValue;
        public double MaxHeight = double.MinValue;
        public double MinHeat = double.MaxValue;
        public double MaxHeat = double.MinValue;
        public double MinMoisture = double.MaxValue;
        public double MaxMoisture = double.MinValue;
        
        public Generator Generator;

        private int _size;
        /// <summary>
        /// Cell count, size squared; every per-cell array has this length.
        /// </summary>
        public int SizeSquare;

        public int[] Bitmask;
        public int[] BiomeBitmask;

        /// <summary>
        /// Four times the cells per side; e.g. a size of 256 gives 1024.
        /// </summary>
        public int WorldSize
        {
            get { return _size*4; }
        }

        /// <summary>
        /// Settings.Size is read once here, so every array is sized for that value and later
        /// changes to the setting do not resize them.
        /// </summary>
        public PointData(Generator generator)
        {
            Generator = generator;
            _size = Generator.Settings.Size;
            SizeSquare = _size*_size;
            Height = new double[SizeSquare];
            Heat = new double[SizeSquare];
            Moisture = new double[SizeSquare];
            Slope = new double[SizeSquare];
            Aspect = new double[SizeSquare];
            HeightType = new HeightType[SizeSquare];
            MoistureType = new MoistureType[SizeSquare];
            HeatType = new HeatType[SizeSquare];
            BiomeType = new BiomeType[SizeSquare];
            TileType = new TileType[SizeSquare];
            IsWater = new bool[SizeSquare];
            Bitmask = new int[SizeSquare];
            BiomeBitmask = new int[SizeSquare];
        }

        /// <summary>
        /// A position fails if it is off-map, if its slope is strictly above RockSlope, or if its
        /// water depth is strictly above PathableWaterDepth; values equal to a limit still pass.
        /// </summary>
        public bool IsPassable(double x, double y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
            {
                return false;
            }
            if (GetInterpolatedSlope(x, y) > Generator.Settings.RockSlope)
            {
                return false;
            }
            if (GetWaterDepth(x, y) > Generator.Settings.PathableWaterDepth)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Positive when the scaled surface lies below WaterLevel; e.g. a water level of 10 over a
        /// height of 7 gives 3. Off-map height is 0, so the depth there equals WaterLevel.
        /// </summary>
        public double GetWaterDepth(double x, double y)
        {
            return Generator.Settings.WaterLevel - GetInterpolatedHeight(x, y);
        }

        /// <summary>
        /// The integer parts pick the base cell and the fractions are the blend weights; e.g.
        /// x=3.25 gives X=3 and bX=0.25. The base cell is read directly because the bounds check
        /// already covers it. Neighbours go through SlopeValue, which returns 0 past the edge, so
        /// the last row and column blend toward 0.
        /// </summary>
        public double GetInterpolatedSlope(double x, double y)
        {
            if(x < 0 || y < 0 || x >= _size || y >= _size)
            {
                return 0;
            }
            var X = (int) x;
            var bX = x - X;
            var Y = (int) y;
            var bY = y - Y;
            return
                Utilities.CosineInterpolation(
                    bX, bY,
                    Slope[Y * _size + X],
                    SlopeValue(X + 1, Y),
                    SlopeValue(X, Y + 1),
                    SlopeValue(X + 1, Y + 1));
        }

        /// <summary>
        /// Same sampling as GetInterpolatedSlope, but the blended raw height is multiplied by
        /// Settings.Height; e.g. a blend of 0.5 with Height 40 returns 20.
        /// </summary>
        public double GetInterpolatedHeight(double x, double y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
            {
                return 0;
            }
            var X = (int) x;
            var bX = x - X;
            var Y = (int) y;
            var bY = y - Y;
            return Utilities.CosineInterpolation(
                bX, bY,
                Height[Y * _size + X],
                HeightValue(X + 1, Y),
                HeightValue(X, Y + 1),
                HeightValue(X + 1, Y + 1))*Generator.Settings.Height;
        }

        public double GetWorldInterpolatedHeight(float x, float z)
        {
            // WorldToLocal rewrites the local copies of x and z through ref, and the results are
            // then used as map cell coordinates.
            Generator.WorldToLocal(ref x, ref z);
            return GetInterpolatedHeight(x, z);
        }

        public string GetWorldBiomeType(float x, float z)
        {
            Generator.WorldToLocal(ref x, ref z);
            // The int cast truncates toward zero. The biome comes back as its enum name.
            return GetBiomeType((int) x, (int) z).ToString();
        }

        /// <summary>
        /// Sets bit 1 for top, 2 for right, 4 for bottom and 8 for left when that neighbour has the
        /// same HeightType. For example, matching top and left gives 9. Off-map neighbours read as
        /// DeepWater, so DeepWater cells on the border match across the edge.
        /// </summary>
        public void UpdateBitmask(int x, int y)
        {
            var i = y*_size + x;
            Bitmask[i] = 0;
            if (TopHeightType(x, y) == HeightType[i])
                Bitmask[i] += 1;
            if (RightHeightType(x, y) == HeightType[i])
                Bitmask[i] += 2;
            if (BottomHeightType(x, y) == HeightType[i])
                Bitmask[i] += 4;
            if (LeftHeightType(x, y) == HeightType[i])
                Bitmask[i] += 8;
        }

        /// <summary>
        /// Top reads x+1, Bottom x-1, Left y-1 and Right y+1; the Biome neighbour methods use the
        /// same offsets.
        /// </summary>
        public HeightType TopHeightType(int x, int y)
        {
            x++;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.HeightType.DeepWater;
            return HeightType[y*_size + x];
        }

        public HeightType BottomHeightType(int x, int y)
        {
            x--;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.HeightType.DeepWater;
            return HeightType[y*_size + x];
        }

        public HeightType LeftHeightType(int x, int y)
        {
            y--;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.HeightType.DeepWater;
            return HeightType[y*_size + x];
        }

        public HeightType RightHeightType(int x, int y)
        {
            y++;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.HeightType.DeepWater;
            return HeightType[y*_size + x];
        }

        /// <summary>
        /// The tests run in a different order from UpdateBitmask but assign the same bit weights,
        /// so the two masks share one layout.
        /// </summary>
        public void UpdateBiomeBitmask(int x, int y)
        {
            var i = y*_size + x;
            BiomeBitmask[i] = 0;
            if (TopBiomeType(x, y) == BiomeType[i])
                BiomeBitmask[i] += 1;
            if (BottomBiomeType(x, y) == BiomeType[i])
                BiomeBitmask[i] += 4;
            if (LeftBiomeType(x, y) == BiomeType[i])
                BiomeBitmask[i] += 8;
            if (RightBiomeType(x, y) == BiomeType[i])
                BiomeBitmask[i] += 2;
        }

        /// <summary>
        /// Off-map cells report 15, meaning all four neighbours match.
        /// </summary>
        public int GetBiomeBitmask(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return 15;
            return BiomeBitmask[y*_size + x];
        }

        public BiomeType GetBiomeType(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.BiomeType.DeepWater;
            return BiomeType[y*_size + x];
        }

        public BiomeType TopBiomeType(int x, int y)
        {
            x++;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.BiomeType.DeepWater;
            return BiomeType[y*_size + x];
        }

        public BiomeType BottomBiomeType(int x, int y)
        {
            x--;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.BiomeType.DeepWater;
            return BiomeType[y*_size + x];
        }

        public BiomeType LeftBiomeType(int x, int y)
        {
            y--;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.BiomeType.DeepWater;
            return BiomeType[y*_size + x];
        }

        public BiomeType RightBiomeType(int x, int y)
        {
            y++;
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.BiomeType.DeepWater;
            return BiomeType[y*_size + x];
        }

        /// <summary>
        /// Off-map cells read as Normal.
        /// </summary>
        public TileType GetTileType(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return global::CoreUtil.MapGen.TileType.Normal;
            return TileType[y*_size + x];
        }

        /// <summary>
        /// Raw height, not scaled by Settings.Height; 0 off-map.
        /// </summary>
        public double HeightValue(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
            {
                return 0;
            }
            return (Height[y*_size + x]);
        }

        public double SlopeValue(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _size || y >= _size)
                return 0;
            return (Slope[y*_size + x]);
        }

        /// <summary>
        /// Row 0 holds x offsets and row 1 holds y offsets; taken as pairs they walk the 3x3 block
        /// around a cell row by row, from (-1,-1) to (1,1).
        /// </summary>
        static int[][] _nearby = new int[2][]
        {
            new int[9] {-1, 0, 1, -1, 0, 1, -1, 0, 1},
            new int[9] {-1, -1, -1, 0, 0, 0, 1, 1, 1}
        };

        /// <summary>
        /// Shares of the nine cells, summing to 1. Off-map cells count as DeepWater.
        /// </summary>
        public Dictionary<BiomeType, float> Biomes(int x, int y)
        {
            // Counts each biome among the nine cells, then divides by 9; e.g. six Grassland and
            // three off-map cells give about 0.667 and 0.333.
            var result = new Dictionary<BiomeType, float>();
            for (var i = 0; i < 9; i++)
            {
                var bt = GetBiomeType(x + _nearby[0][i], y + _nearby[1][i]);
                if(!result.ContainsKey(bt))
                {
                    result.Add(bt, 1);
                }
                else
                {
                    result[bt]++;
                }
            }
            // The keys are copied first, because assigning values while enumerating the live Keys
            // collection can invalidate its enumerator.
            foreach (var bt in result.Keys.ToList())
            {
                result[bt] = result[bt] / 9f;
            }
            return result;
        }
    }
}
