// Generates a small map from a preset, loads its collision and finds a path between two points.
// Usage: Example [preset.xml] [x1 z1 x2 z2]
using System;
using System.Globalization;
using System.IO;
using CoreUtil;
using CoreUtil.MapGen;
using CoreUtil.ShardEngineMath;

public static class Program
{
    public static int Main(string[] args)
    {
        string presetPath = Path.Combine(AppContext.BaseDirectory, "preset.xml");
        // An odd count means the first argument is the preset path: one argument gives only a
        // preset, and five give a preset plus coordinates. Even counts keep preset.xml next to the
        // executable.
        if (args.Length % 2 == 1)
        {
            presetPath = args[0];
        }

        // The code treats a null result as a missing file and exits with status 1 before any
        // generation.
        MapSettings settings = MapSettings.FromPreset(presetPath);
        if (settings == null)
        {
            Console.Error.WriteLine("Map preset not found: " + presetPath);
            return 1;
        }

        var generator = new MapGenerator();
        generator.Init(settings);
        Console.Write(generator.Generate());
        Console.WriteLine("Spawned objects: " + generator.GetSpawnedObjects().Count);
        Console.WriteLine("Static collision rectangles: " + generator.GetStaticCollision().Count);

        int worldSize = generator.Data.WorldSize;
        // The collision map is square, with WorldSize on both X and Z.
        var map = new CollisionPathMap(new Vec2(worldSize, worldSize));
        map.LoadStaticCollisionFromGeneratedMap(generator);

        // Default endpoints as X1, Z1, X2, Z2.
        float[] p = { -24, 63, -45, 66 };
        if (args.Length >= 4)
        {
            for (int i = 0; i < 4; i++)
            {
                // The coordinates are always the last four arguments, so with five arguments the
                // preset at args[0] is skipped. Invariant culture makes '.' the decimal point in
                // every locale, and text that is not a number throws.
                p[i] = float.Parse(args[args.Length - 4 + i], CultureInfo.InvariantCulture);
            }
        }
        var from = new Vec2(p[0], p[1]);
        var to = new Vec2(p[2], p[3]);

        Console.WriteLine($"IsPassable ({from.X}, {from.Z}): {map.IsPassable(from)}");
        Console.WriteLine($"IsPassable ({to.X}, {to.Z}): {map.IsPassable(to)}");
        Console.WriteLine("HasLineOfSight: " + map.HasLineOfSight(from, to, 1.0f));

        // Both ends get a Y of 0, and a null result means no path.
        Vec2[] path = map.PathTo(new Vec3(from.X, 0, from.Z), new Vec3(to.X, 0, to.Z), null, false);
        if (path == null)
        {
            Console.WriteLine("No path found.");
        }
        else
        {
            Console.WriteLine("Path:");
            foreach (var point in path)
            {
                Console.WriteLine($"  ({point.X}, {point.Z})");
            }
        }
        return 0;
    }
}
