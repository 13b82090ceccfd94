/*
 * Fills the grid from four FastNoise fields configured in Initialize. GetData samples warped
 * height, heat and moisture in parallel over the Subdivides rectangles. It then rescales each map
 * to 0–1 from its observed range and fades heights toward the border. SpawnObject places each
 * biome's configured objects within a cell, using Halton offsets and the shared Random.
 */
#region Using Statements

using System.Threading;
using CoreUtil.ShardEngineMath;

#endregion

namespace CoreUtil.MapGen
{
    public class MapGenerator : Generator
    {
        #region Properties

        /// <summary>
        /// Starts at 1 and increments with each spawn, so ids run 1, 2, 3… in spawn order.
        /// </summary>
        private uint _spawnIdCounter = 1;
        /// <summary>
        /// Reset per cell from the seed and the cell coordinates, so the sequence of offsets inside
        /// a cell depends only on those two.
        /// </summary>
        private HaltonRandomGenerator _halton = new HaltonRandomGenerator();

        private FastNoise HeightMap;
        private FastNoise PerturbMap;
        private FastNoise HeatMap;
        private FastNoise MoistureMap;

        #endregion

        #region Protected Interface

        /// <summary>
        /// Each field gets a different multiple of the seed; for Seed 1337 these are 1337, 2674,
        /// 4011 and 5348. Only the perturbation field uses fixed octave, frequency and lacunarity
        /// values.
        /// </summary>
        protected override void Initialize()
        {
            HeightMap = new FastNoise(_settings.Seed);
            HeightMap.SetInterp(FastNoise.Interp.Quintic);
            HeightMap.SetFractalOctaves(_settings.TerrainOctaves);
            HeightMap.SetFrequency(_settings.TerrainFrequency);
            HeightMap.SetFractalLacunarity(_settings.TerrainLacunarity);

            PerturbMap = new FastNoise(_settings.Seed*4);
            PerturbMap.SetInterp(FastNoise.Interp.Quintic);
            PerturbMap.SetFractalOctaves(12);
            PerturbMap.SetFrequency(0.3f);
            PerturbMap.SetFractalLacunarity(2);

            HeatMap = new FastNoise(_settings.Seed*2);
            HeatMap.SetInterp(FastNoise.Interp.Quintic);
            HeatMap.SetFractalOctaves(_settings.HeatOctaves);
            HeatMap.SetFrequency(_settings.HeatFrequency);
            HeatMap.SetFractalLacunarity(_settings.HeatLacunarity);

            MoistureMap = new FastNoise(_settings.Seed*3);
            MoistureMap.SetInterp(FastNoise.Interp.Quintic);
            MoistureMap.SetFractalOctaves(_settings.MoistureOctaves);
            MoistureMap.SetFrequency(_settings.MoistureFrequency);
            MoistureMap.SetFractalLacunarity(_settings.MoistureLacunarity);
        }

        protected override void GetData()
        {
            int rCount = 0;
            var resetEvents = new ManualResetEvent[Subdivides.Count];
            foreach (var r in Subdivides)
            {
                resetEvents[rCount] = new ManualResetEvent(false);
                // Each work item writes only the indices inside its own rectangle and signals its
                // event at the end.
                ThreadPool.QueueUserWorkItem(data =>
                                             {
                                                 var i = (int) data;
                                                 var r1 = Subdivides[i];

                                                 int rRight = (int) r1.Right;
                                                 int rBottom = (int) r1.Bottom;
                                                 for (var x = (int) r1.Left; x < rRight; x++)
                                                 for (var y = (int) r1.Top; y < rBottom; y++)
                                                 {
                                                     var index = y*_settings.Size + x;

                                                     // Dividing by ResolutionScale (2048 by default) maps
                                                     // cell 512 to 0.25 in noise space before the domain
                                                     // warp shifts the point.
                                                     var xPerturb = (float) x/_settings.ResolutionScale;
                                                     var yPerturb = (float) y/_settings.ResolutionScale;
                                                     PerturbMap.GradientPerturbFractal(ref xPerturb, ref yPerturb);

                                                     // All three fields are read at the same warped
                                                     // point, so their features line up. (v + 1) / 2
                                                     // shifts the simplex output upward by one and halves
                                                     // it.
                                                     var h = (HeightMap.GetSimplexFractal(xPerturb, yPerturb) + 1)/2;
                                                     var a = (HeatMap.GetSimplexFractal(xPerturb, yPerturb) + 1)/2;
                                                     var m = (MoistureMap.GetSimplexFractal(xPerturb, yPerturb) + 1)/2;

                                                     Data.Height[index] = h;
                                                     Data.Heat[index] = a;
                                                     Data.Moisture[index] = m;

                                                 }

                                                 resetEvents[i].Set();
                                             }, rCount);

                rCount++;
            }

            foreach (var e in resetEvents)
            {
                e.WaitOne();
                e.Dispose();
            }

            // Counts down from Size*Size - 1 to 0 to find each map's range after all work items
            // have finished.
            int cellIndex = _settings.Size*_settings.Size;
            while (cellIndex-- > 0)
            {
                if (Data.Height[cellIndex] > Data.MaxHeight)
                    Data.MaxHeight = Data.Height[cellIndex];

                if (Data.Height[cellIndex] < Data.MinHeight)
                    Data.MinHeight = Data.Height[cellIndex];

                if (Data.Heat[cellIndex] > Data.MaxHeat)
                    Data.MaxHeat = Data.Heat[cellIndex];

                if (Data.Heat[cellIndex] < Data.MinHeat)
                    Data.MinHeat = Data.Heat[cellIndex];

                if (Data.Moisture[cellIndex] > Data.MaxMoisture)
                    Data.MaxMoisture = Data.Moisture[cellIndex];

                if (Data.Moisture[cellIndex] < Data.MinMoisture)
                    Data.MinMoisture = Data.Moisture[cellIndex];
            }

            var cell = 0;
            for (var j = 0; j < _settings.Size; j++)
            for (var i = 0; i < _settings.Size; i++)
            {
                // Rescales each map to 0–1 using its own range; for example, min 0.2, max 0.8 and
                // a value of 0.5 give 0.5.
                Data.Height[cell] = (Data.Height[cell] - Data.MinHeight)/(Data.MaxHeight - Data.MinHeight);
                Data.Moisture[cell] = (Data.Moisture[cell] - Data.MinMoisture)/(Data.MaxMoisture - Data.MinMoisture);
                Data.Heat[cell] = (Data.Heat[cell] - Data.MinHeat)/(Data.MaxHeat - Data.MinHeat);

                var dx = System.Math.Abs(i - _settings.Size*0.5f);
                var dy = System.Math.Abs(j - _settings.Size*0.5f);
                var d = (float) System.Math.Sqrt(dx* dx + dy* dy);

                // The radial falloff reaches full strength 4 cells short of the half-width. With
                // Size 512, a cell 126 from the centre has val 0.5 and falloff 0.25, so its height
                // is scaled by 0.75. From 252 outward the height becomes 0.
                var dm = _settings.Size* 0.5f - 4f;
                float val = d/dm;
                var falloff = val*val;

                Data.Height[cell] *= System.Math.Max(0, 1f - falloff);

                cell++;
            }
        }

        /// <summary>
        /// Only biomes with a BiomeSpawns entry produce objects.
        /// </summary>
        protected override void SpawnObject(int x, int y)
        {
            var index = y*_settings.Size + x;

            if (_settings.BiomeSpawns.ContainsKey(Data.BiomeType[index]))
            {
                var biome = _settings.BiomeSpawns[Data.BiomeType[index]];
                // Packs x into the high bits and adds y. For Seed 1337 at cell (2, 3), the reset
                // value is 1337 + 131072 + 3 = 132412.
                _halton.Reset(_settings.Seed + ((x << 16) + y));

                foreach (var g in biome.Entries)
                {
                    // The upper bound of Next is exclusive, so MaxSamples is included. A zero or
                    // negative count runs the loop zero times.
                    var spawns = _random.Next(g.MinSamples, g.MaxSamples + 1);
                    for (var s = 0; s < spawns; s++)
                    {
                        // Entries are picked uniformly, so weighting comes from the duplicates
                        // that MapSettings.Init appended.
                        var spawn = g.Entries[_random.Next(0, g.Entries.Count)];
                        _halton.Next();

                        var xOffset = x + _halton.X;
                        var yOffset = y + _halton.Y;
                        // Lowers the object on sloped ground. A height of 10 with a slope of 0.9
                        // gives 10 - 0.9/0.9×0.5 = 9.5.
                        var offset = Data.GetInterpolatedHeight(xOffset, yOffset) -
                                     Data.GetInterpolatedSlope(xOffset, yOffset)/0.9f*0.5f;

                        LocalToWorld(ref xOffset, ref yOffset);

                        // X and Z are world coordinates from LocalToWorld and Y is the height
                        // offset. R is between 0 and 360. S is a Gaussian draw scaled by (MaxScale
                        // - MinScale) and shifted by MinScale, so a draw of 0.3 with scales 1–2
                        // gives 1.3.
                        Spawns.Add(new SpawnedObject
                                   {
                                       Type = spawn.Type,
                                       Id = _spawnIdCounter++,
                                       X = xOffset,
                                       Y = (float) offset,
                                       Z = yOffset,
                                       R = (float) (_random.NextDouble()*360),
                                       S = (float) (ShardRand.NextGaussianDouble(_random)*(spawn.MaxScale - spawn.MinScale)) +
                                           spawn.MinScale
                                   });
                    }
                }
            }
        }

        #endregion
    }
}
