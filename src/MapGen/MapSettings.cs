/*
 * Holds every generation parameter as public fields. The numbered members form the protobuf-net
 * layout, and presets are read as XML through FromPreset. The constructor supplies defaults,
 * including the spawn table. Init expands spawn weights into duplicate entries, which SpawnObject
 * then picks from uniformly.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ProtoBuf;

#endregion

namespace CoreUtil.MapGen
{
    [ProtoContract]
    [Serializable]
    public class MapSettings
    {
        /// <summary>
        /// Excluded from XML and from binary-formatter serialization, but still written by
        /// protobuf-net as member 1.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        [ProtoMember(1)]
        public string _Preset;

        /// <summary>
        /// Protobuf-net identifies fields by these numbers, so reusing or changing one makes
        /// earlier serialized settings read into the wrong field.
        /// </summary>
        [ProtoMember(2)]
        public int Seed;
        /// <summary>
        /// Side length of the grid in cells; the per-cell maps hold Size*Size values.
        /// </summary>
        [ProtoMember(3)]
        public int Size;
        [ProtoMember(4)]
        public int Height;
        [ProtoMember(5)]
        public double WaterLevel;
        [ProtoMember(6)]
        public double ResolutionScale;

        [ProtoMember(7)]
        public int TerrainOctaves;
        [ProtoMember(8)]
        public double TerrainFrequency;
        [ProtoMember(9)]
        public double TerrainLacunarity;

        /// <summary>
        /// Upper bounds for the height classes in UpdateTypes, which tests them in this order, so
        /// they must ascend. Anything at or above Rock is Snow.
        /// </summary>
        [ProtoMember(10)]
        public double DeepWater;
        [ProtoMember(11)]
        public double ShallowWater;
        [ProtoMember(12)]
        public double Sand;
        [ProtoMember(13)]
        public double Grass;
        [ProtoMember(14)]
        public double Forest;
        [ProtoMember(15)]
        public double Rock;

        [ProtoMember(16)]
        public int HeatOctaves;
        [ProtoMember(17)]
        public double HeatFrequency;
        [ProtoMember(18)]
        public double HeatLacunarity;

        /// <summary>
        /// Heat class bounds, tested in ascending order; values at or above WarmerValue are
        /// Warmest.
        /// </summary>
        [ProtoMember(19)]
        public double ColdestValue;
        [ProtoMember(20)]
        public double ColderValue;
        [ProtoMember(21)]
        public double ColdValue;
        [ProtoMember(22)]
        public double WarmValue;
        [ProtoMember(23)]
        public double WarmerValue;

        [ProtoMember(24)]
        public int MoistureOctaves;
        [ProtoMember(25)]
        public double MoistureFrequency;
        [ProtoMember(26)]
        public double MoistureLacunarity;

        /// <summary>
        /// Moisture class bounds, tested in ascending order; values below DryerValue are Dryest.
        /// </summary>
        [ProtoMember(27)]
        public double DryerValue;
        [ProtoMember(28)]
        public double DryValue;
        [ProtoMember(29)]
        public double WetValue;
        [ProtoMember(30)]
        public double WetterValue;
        [ProtoMember(31)]
        public double WettestValue;

        /// <summary>
        /// These three have no ProtoMember, so protobuf-net does not carry them. RockSlope marks a
        /// tile Rock when its slope reaches it. CollisionNodeSize is both the smallest collision
        /// rectangle width and the sampling step.
        /// </summary>
        public double RockSlope;
        public double PathableWaterDepth;
        public double CollisionNodeSize;

        [ProtoMember(32)]
        public bool ErosionEnabled;
        [ProtoMember(33)]
        public int ErosionSteps;
        [ProtoMember(34)]
        public int ErosionRadius;

        [ProtoMember(35)]
        public double ErosionInteria;
        [ProtoMember(36)]
        public double ErosionSedimentCapacityFactor;
        [ProtoMember(37)]
        public double ErosionSedimentMinCapacity;

        [ProtoMember(38)]
        public double ErosionErodeSpeed;
        [ProtoMember(39)]
        public double ErosionDespositSpeed;
        [ProtoMember(40)]
        public double ErosionEvaporateSpeed;
        [ProtoMember(41)]
        public double ErosionGravity;

        [ProtoMember(42)]
        public int ErosionDropletLifetime;

        [ProtoMember(43)]
        public double ErosionInitialWaterVolume;
        [ProtoMember(44)]
        public double ErosionInitialSpeed;

        /// <summary>
        /// Not serialized in any format. XmlSerializer runs the constructor, so presets loaded
        /// through FromPreset keep the default table.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public Dictionary<BiomeType, SpawnBiome> BiomeSpawns;

        /// <summary>
        /// Appends Weight − 1 extra references to each entry. An entry with Weight 3 gains two
        /// copies and is then drawn three times as often as one with Weight 1. jC is read before
        /// appending, so the new copies are not expanded again within the call. Each call appends
        /// further copies.
        /// </summary>
        public void Init()
        {
            foreach (var t in BiomeSpawns.Keys)
                for (int i = 0, iC = BiomeSpawns[t].Entries.Count; i < iC; i++)
                    for (int j = 0, jC = BiomeSpawns[t].Entries[i].Entries.Count; j < jC; j++)
                        for (int w = 1, wc = BiomeSpawns[t].Entries[i].Entries[j].Weight; w < wc; w++)
                            BiomeSpawns[t].Entries[i].Entries.Add(BiomeSpawns[t].Entries[i].Entries[j]);
        }

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it deserializes the whole document
        /// into a new instance.
        /// </summary>
        public static MapSettings FromPreset(string presetPath)
        {
            if (File.Exists(presetPath))
            {
                using var file = File.OpenText(presetPath);
                var xmlSerializer = new XmlSerializer(typeof (MapSettings));
                // With DTD processing prohibited, a document containing a DOCTYPE makes the reader
                // throw. With no resolver, external resources are not fetched.
                var reader = XmlReader.Create(file, new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null});
                var m = (MapSettings) xmlSerializer.Deserialize(reader);
                file.Close();
                return m;
            }

            return null;
        }

        /// <summary>
        /// The defaults keep each threshold group ascending, as UpdateTypes requires.
        /// </summary>
        public MapSettings()
        {
            Seed = 1337;
            Size = 512;
            Height = 200;
            WaterLevel = 50f;
            ResolutionScale = 2048f;

            TerrainOctaves = 12;
            TerrainFrequency = 1.25f;
            TerrainLacunarity = 2f;

            DeepWater = 0.2f;
            ShallowWater = 0.3f;
            Sand = 0.4f;
            Grass = 0.6f;
            Forest = 0.7f;
            Rock = 0.8f;

            HeatOctaves = 7;
            HeatFrequency = 4f;
            HeatLacunarity = 2f;
            ColdestValue = 0.05f;
            ColderValue = 0.18f;
            ColdValue = 0.4f;
            WarmValue = 0.6f;
            WarmerValue = 0.8f;

            MoistureOctaves = 7;
            MoistureFrequency = 4f;
            MoistureLacunarity = 2f;
            DryerValue = 0.27f;
            DryValue = 0.4f;
            WetValue = 0.6f;
            WetterValue = 0.8f;
            WettestValue = 0.9f;

            RockSlope = 1f;
            PathableWaterDepth = 0.5f;
            CollisionNodeSize = 0.35f;

            ErosionSteps = 70000;
            ErosionRadius = 4;
            ErosionInteria = 0.001f;
            ErosionSedimentCapacityFactor = 4f;
            ErosionSedimentMinCapacity = 0.035f;
            ErosionErodeSpeed = 0.3f;
            ErosionDespositSpeed = 0.3f;
            ErosionEvaporateSpeed = 0.01f;
            ErosionGravity = 4f;
            ErosionDropletLifetime = 30;
            ErosionInitialWaterVolume = 1;
            ErosionInitialSpeed = 1;

            BiomeSpawns =
                    new Dictionary<BiomeType, SpawnBiome>
                    {
                        {
                            BiomeType.Desert,
                            new SpawnBiome
                            {
                                Entries =
                                        new List<SpawnGroup>
                                        {
                                            new SpawnGroup
                                            {
                                                // Next(-6, 2) yields one of eight values from -6 to
                                                // 1, and only 1 spawns anything. Roughly one desert
                                                // cell in eight gets a single giant tree.
                                                MinSamples = -6,
                                                MaxSamples = 1,
                                                Entries =
                                                        new List<SpawnGroupEntry>
                                                        {
                                                            new SpawnGroupEntry
                                                            {
                                                                Type = SpawnType.TreeGiantObject,
                                                                Weight = 1,
                                                                MinScale = 1,
                                                                MaxScale = 2
                                                            }
                                                        }
                                            }
                                        }
                            }
                        },
                    };
        }
    }
}
