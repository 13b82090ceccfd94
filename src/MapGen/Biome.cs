/*
 * Value sets for map generation: biome, height band, tile, moisture and heat categories, spawnable
 * tree kinds, and a SpawnGroup holding sample bounds with entries.
 */
using System.Collections.Generic;

namespace CoreUtil.MapGen
{
	public enum BiomeType
	{
		DeepWater = 0,
		ShallowWater = 1,
		Desert = 2,
		Savanna = 3,
		TropicalRainforest = 4,
		Grassland = 5,
		Woodland = 6,
		SeasonalForest = 7,
		TemperateRainforest = 8,
		BorealForest = 9,
		Tundra = 10,
		Ice = 11,
	}
	
	public enum HeightType
	{
		/// <summary>
		/// In the order in which Generator.UpdateTypes climbs the height bands.
		/// </summary>
		DeepWater,
		ShallowWater,
		Shore,
		Sand,
		Grass,
		Forest,
		Rock,
		Snow,
	}
	
	public enum TileType
	{
		Normal = 0,
		Rock = 1,
		Dirt = 2,
	}
	
	public enum MoistureType
	{
		/// <summary>
		/// Declared from high to low, but values still rise with wetness, so Dryest is 0.
		/// </summary>
		Wettest = 5,
		Wetter = 4,
		Wet = 3,
		Dry = 2,
		Dryer = 1,
		Dryest = 0,
	}
	
	public enum HeatType
	{
		Coldest = 0,
		Colder = 1,
		Cold = 2,
		Warm = 3,
		Warmer = 4,
		Warmest = 5,
	}
	
	public enum SpawnType
	{
		/// <summary>
		/// Values are explicit and gapped, so casting any other integer yields an unnamed member.
		/// </summary>
		TreeGiantObject = 3,
		TreePine1Object = 13,
		TreePine2Object = 14,
		TreePineLarge1Object = 15,
		TreePineLarge2Object = 16,
		TreePineSmall1Object = 17,
		TreePineSmall2Object = 18,
		TreePolyPine1Object = 19,
		TreePolyPine2Object = 20,
		TreePolyPine3Object = 21,
	}

	public struct SpawnGroup
	{
		public int MinSamples;
		public int MaxSamples;
		/// <summary>
		/// A copied SpawnGroup shares this list, and a default instance holds null here.
		/// </summary>
		public List<SpawnGroupEntry> Entries;
	}
}
