// Small working replacement for the FastNoise noise library that MapGenerator calls, which no
// package here serves. It has only the members MapGenerator uses: seeded 2D simplex noise summed
// over fractal octaves, and a perturbation of a point by noise of its own.
using System;

public class FastNoise
{
    public enum Interp
    {
        Quintic
    }

    // Skew and unskew factors between the square grid and the triangle grid of 2D simplex noise.
    private const double c_F2 = 0.36602540378443865;
    private const double c_G2 = 0.21132486540518713;

    private static readonly double[] s_gradX = { 1, -1, 1, -1, 1, -1, 0, 0 };
    private static readonly double[] s_gradY = { 1, 1, -1, -1, 0, 0, 1, -1 };

    private readonly int[] perm = new int[512];
    private int octaves = 1;
    private double frequency = 1;
    private double lacunarity = 2;

    public FastNoise(int seed)
    {
        // The seed shuffles the lattice hashes, so one seed always gives the same noise.
        var random = new Random(seed);
        for (int i = 0; i < 256; i++)
            perm[i] = i;
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (perm[i], perm[j]) = (perm[j], perm[i]);
        }
        for (int i = 0; i < 256; i++)
            perm[i + 256] = perm[i];
    }

    /// <summary>
    /// Simplex noise sums corner contributions and does not interpolate, so this changes nothing.
    /// </summary>
    public void SetInterp(Interp interp)
    {
    }

    public void SetFractalOctaves(int value)
    {
        octaves = value;
    }

    public void SetFrequency(double value)
    {
        frequency = value;
    }

    public void SetFractalLacunarity(double value)
    {
        lacunarity = value;
    }

    /// <summary>
    /// About -1..1: each octave multiplies the frequency by the lacunarity and halves the
    /// amplitude, and the sum is divided by the total amplitude.
    /// </summary>
    public float GetSimplexFractal(double x, double y)
    {
        return (float)Fractal(x, y);
    }

    /// <summary>
    /// Moves the point by up to about one unit, reading the two offsets from the fractal noise at
    /// shifted places so they differ.
    /// </summary>
    public void GradientPerturbFractal(ref double x, ref double y)
    {
        double dx = Fractal(x + 31.416, y - 27.183);
        double dy = Fractal(x - 14.142, y + 17.321);
        x += dx;
        y += dy;
    }

    private double Fractal(double x, double y)
    {
        double sum = 0, total = 0, amp = 1, freq = frequency;
        for (int o = 0; o < octaves; o++)
        {
            sum += Simplex(x * freq, y * freq) * amp;
            total += amp;
            freq *= lacunarity;
            amp *= 0.5;
        }
        return sum / total;
    }

    private double Simplex(double x, double y)
    {
        double s = (x + y) * c_F2;
        int i = (int)Math.Floor(x + s);
        int j = (int)Math.Floor(y + s);
        double t = (i + j) * c_G2;
        double x0 = x - (i - t);
        double y0 = y - (j - t);

        // The lower or upper triangle of the skewed cell decides the middle corner.
        int i1 = x0 > y0 ? 1 : 0;
        int j1 = 1 - i1;

        double x1 = x0 - i1 + c_G2;
        double y1 = y0 - j1 + c_G2;
        double x2 = x0 - 1 + 2 * c_G2;
        double y2 = y0 - 1 + 2 * c_G2;

        int ii = i & 255;
        int jj = j & 255;
        double n = Corner(perm[ii + perm[jj]], x0, y0)
                 + Corner(perm[ii + i1 + perm[jj + j1]], x1, y1)
                 + Corner(perm[ii + 1 + perm[jj + 1]], x2, y2);

        // Scales the summed contributions to about -1..1.
        return 70 * n;
    }

    private static double Corner(int hash, double x, double y)
    {
        double t = 0.5 - x * x - y * y;
        if (t < 0)
            return 0;
        t *= t;
        int g = hash & 7;
        return t * t * (s_gradX[g] * x + s_gradY[g] * y);
    }
}
