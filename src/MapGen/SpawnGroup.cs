/*
 * Plain data holders: a biome's list of SpawnGroup entries, and a weighted spawn type with a scale
 * range that defaults to 1.
 */
using System.Collections.Generic;

namespace CoreUtil.MapGen
{
    public class SpawnBiome
    {
        public List<SpawnGroup> Entries;
    }

    public class SpawnGroupEntry
    {
        public SpawnType Type;
        public int Weight;

        public float MinScale = 1.0f;
        public float MaxScale = 1.0f;
    }
}
