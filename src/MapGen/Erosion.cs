#region Using Statements
using System;
using System.Collections.Generic;
#endregion

namespace CoreUtil.MapGen
{
    /// <summary>
    /// Hydraulic droplet erosion of the generator's height map, driven by the Erosion settings.
    /// Droplets start at spots drawn from the generator's seeded Random, so one seed gives one
    /// result.
    /// </summary>
    public class Erosion
    {
        private readonly Generator _generator;
        private readonly int _size;

        /// <summary>
        /// For each cell, the cells within ErosionRadius and their weights, which are higher nearer
        /// the centre and sum to 1.
        /// </summary>
        private readonly int[][] _brushIndices;
        private readonly double[][] _brushWeights;

        public Erosion(Generator generator)
        {
            _generator = generator;
            _size = generator.Settings.Size;
            int radius = generator.Settings.ErosionRadius;

            _brushIndices = new int[_size * _size][];
            _brushWeights = new double[_size * _size][];

            var indices = new List<int>();
            var weights = new List<double>();
            for (var y = 0; y < _size; y++)
            for (var x = 0; x < _size; x++)
            {
                indices.Clear();
                weights.Clear();
                double total = 0;
                for (var dy = -radius; dy <= radius; dy++)
                for (var dx = -radius; dx <= radius; dx++)
                {
                    var dist = Math.Sqrt(dx * dx + dy * dy);
                    int bx = x + dx, by = y + dy;
                    if (dist > radius || bx < 0 || by < 0 || bx >= _size || by >= _size)
                        continue;

                    var weight = radius + 1 - dist;
                    indices.Add(by * _size + bx);
                    weights.Add(weight);
                    total += weight;
                }

                var i = y * _size + x;
                _brushIndices[i] = indices.ToArray();
                _brushWeights[i] = weights.ConvertAll(w => w / total).ToArray();
            }
        }

        public void Erode()
        {
            var s = _generator.Settings;
            var height = _generator.Data.Height;
            var random = _generator.Random;

            for (var step = 0; step < s.ErosionSteps; step++)
            {
                double posX = random.NextDouble() * (_size - 1);
                double posY = random.NextDouble() * (_size - 1);
                double dirX = 0, dirY = 0;
                double speed = s.ErosionInitialSpeed;
                double water = s.ErosionInitialWaterVolume;
                double sediment = 0;

                for (var life = 0; life < s.ErosionDropletLifetime; life++)
                {
                    int nodeX = (int) posX, nodeY = (int) posY;
                    var index = nodeY * _size + nodeX;
                    double offX = posX - nodeX, offY = posY - nodeY;

                    double gradX, gradY;
                    var oldHeight = HeightAndGradient(height, posX, posY, out gradX, out gradY);

                    // Turns toward the downhill gradient, keeping ErosionInteria of the old
                    // direction, and moves one cell.
                    dirX = dirX * s.ErosionInteria - gradX * (1 - s.ErosionInteria);
                    dirY = dirY * s.ErosionInteria - gradY * (1 - s.ErosionInteria);
                    var len = Math.Sqrt(dirX * dirX + dirY * dirY);
                    if (len == 0)
                        break;
                    dirX /= len;
                    dirY /= len;
                    posX += dirX;
                    posY += dirY;

                    if (posX < 0 || posY < 0 || posX >= _size - 1 || posY >= _size - 1)
                        break;

                    var deltaHeight = HeightAndGradient(height, posX, posY, out gradX, out gradY) - oldHeight;
                    var capacity = Math.Max(-deltaHeight * speed * water * s.ErosionSedimentCapacityFactor,
                                            s.ErosionSedimentMinCapacity);

                    if (sediment > capacity || deltaHeight > 0)
                    {
                        // Uphill it fills the climb with what it carries; otherwise it drops a
                        // share of the surplus. Either lands on the four cells around the old spot.
                        var deposit = deltaHeight > 0
                                          ? Math.Min(deltaHeight, sediment)
                                          : (sediment - capacity) * s.ErosionDespositSpeed;
                        sediment -= deposit;
                        height[index] += deposit * (1 - offX) * (1 - offY);
                        height[index + 1] += deposit * offX * (1 - offY);
                        height[index + _size] += deposit * (1 - offX) * offY;
                        height[index + _size + 1] += deposit * offX * offY;
                    }
                    else
                    {
                        // Never takes more than the drop, so it digs no pit ahead of itself.
                        var erode = Math.Min((capacity - sediment) * s.ErosionErodeSpeed, -deltaHeight);
                        var cells = _brushIndices[index];
                        var weights = _brushWeights[index];
                        for (var b = 0; b < cells.Length; b++)
                        {
                            var taken = Math.Min(height[cells[b]], erode * weights[b]);
                            height[cells[b]] -= taken;
                            sediment += taken;
                        }
                    }

                    speed = Math.Sqrt(Math.Max(0, speed * speed - deltaHeight * s.ErosionGravity));
                    water *= 1 - s.ErosionEvaporateSpeed;
                }
            }
        }

        /// <summary>
        /// Height and gradient at a point inside the map, by bilinear interpolation of the four
        /// cells around it.
        /// </summary>
        private double HeightAndGradient(double[] height, double x, double y, out double gradX, out double gradY)
        {
            int cx = (int) x, cy = (int) y;
            double u = x - cx, v = y - cy;
            var i = cy * _size + cx;
            double h00 = height[i], h10 = height[i + 1], h01 = height[i + _size], h11 = height[i + _size + 1];

            gradX = (h10 - h00) * (1 - v) + (h11 - h01) * v;
            gradY = (h01 - h00) * (1 - u) + (h11 - h10) * u;
            return Utilities.BilinearInterpolation(u, v, h00, h10, h01, h11);
        }
    }
}
