/*
 * Tests that MapSettings reads XML preset files and round-trips through protobuf-net, and that
 * ClusterConfig deserializes with XmlSerializer. A preset fills only the members it names and
 * leaves the rest at their defaults. WireView reads the protobuf bytes under fixed field numbers,
 * which pins those numbers for MapSettings. The cluster test feeds one XML document holding
 * repeated, empty, missing and attribute-based sections and checks how each one lands.
 */
using System.IO;
using System.Xml.Serialization;
using CoreUtil.MapGen;
using CoreUtil.XML.ClusterConfig;
using ProtoBuf;
using Xunit;

namespace CoreUtil.Tests
{
    public class MapSettingsTests
    {
        /// <summary>
        /// A separate contract that reads only field numbers 2, 3, 5, 32 and 44. Decoding
        /// MapSettings bytes into it shows that those members are written under exactly these
        /// numbers; protobuf-net skips the other fields.
        /// </summary>
        [ProtoContract]
        public class WireView
        {
            [ProtoMember(2)] public int Seed;
            [ProtoMember(3)] public int Size;
            [ProtoMember(5)] public double WaterLevel;
            [ProtoMember(32)] public bool ErosionEnabled;
            [ProtoMember(44)] public double ErosionInitialSpeed;
        }

        [Fact]
        public void PresetFillsWhatItNamesAndDefaultsTheRest()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<MapSettings><Seed>42</Seed><Size>128</Size><ErosionEnabled>true</ErosionEnabled><WaterLevel>12.5</WaterLevel></MapSettings>");
            var settings = MapSettings.FromPreset(path);
            // The file is deleted straight after loading, so the final assert loads a missing path
            // and expects null.
            File.Delete(path);

            Assert.Equal((42, 128, true, 12.5), (settings.Seed, settings.Size, settings.ErosionEnabled, settings.WaterLevel));
            // Members absent from the preset match a default-constructed MapSettings. The defaults
            // also include ErosionSteps of 70000 and a Desert entry in BiomeSpawns.
            Assert.Equal(new MapSettings().Height, settings.Height);
            Assert.Equal(70000, settings.ErosionSteps);
            Assert.True(settings.BiomeSpawns.ContainsKey(BiomeType.Desert));
            Assert.Null(MapSettings.FromPreset(path));
        }

        [Fact]
        public void ProtobufFormKeepsTheNumberedMembers()
        {
            var settings = new MapSettings { Seed = 7, Size = 256, WaterLevel = 33.5, ErosionEnabled = true, ErosionInitialSpeed = 2.5, RockSlope = 9 };
            var stream = new MemoryStream();
            Serializer.Serialize(stream, settings);

            // The stream is rewound before each read; reading from its end would yield no data.
            stream.Position = 0;
            var copy = Serializer.Deserialize<MapSettings>(stream);
            Assert.Equal((7, 256, 33.5, true, 2.5), (copy.Seed, copy.Size, copy.WaterLevel, copy.ErosionEnabled, copy.ErosionInitialSpeed));
            // RockSlope was set to 9 but comes back as 1.0, so the test expects it not to travel
            // in the protobuf form.
            Assert.Equal(1.0, copy.RockSlope);

            stream.Position = 0;
            var wire = Serializer.Deserialize<WireView>(stream);
            Assert.Equal((7, 256, 33.5, true, 2.5), (wire.Seed, wire.Size, wire.WaterLevel, wire.ErosionEnabled, wire.ErosionInitialSpeed));
        }
    }

    public class ClusterConfigTests
    {
        [Fact]
        public void DeserializesSettingsSectionsAndRegions()
        {
            const string xml =
                "<ClusterConfig>" +
                "<ServerName>Test Cluster</ServerName><ClusterId>c-1</ClusterId><AuthenticationEnabled>false</AuthenticationEnabled>" +
                "<Performance /><NetworkSettings><SendTimeOut>30</SendTimeOut></NetworkSettings>" +
                "<Mod /><Mod /><InGameShop><Enabled>false</Enabled></InGameShop>" +
                "<Region ServerIndex=\"0\" Address=\"127.0.0.1:7000\" WorldName=\"North\" MaxUsers=\"50\" Required=\"true\">" +
                "<MapSeed>99</MapSeed><MapSize>512</MapSize></Region>" +
                "<Region ServerIndex=\"1\" WorldName=\"South\" Subregion=\"true\" />" +
                "</ClusterConfig>";

            // Every value in the config arrives as a string, including booleans and numbers.
            var config = (ClusterConfig) new XmlSerializer(typeof(ClusterConfig)).Deserialize(new StringReader(xml));

            Assert.Equal(("Test Cluster", "c-1", "false"), (config.ServerName, config.ClusterId, config.AuthenticationEnabled));
            // Element sections deserialize as arrays. A self-closing element gives one entry,
            // repeated elements give one entry each, and an absent section such as AutoRestart
            // stays null.
            Assert.Single(config.Performance);
            Assert.Equal(2, config.Mod.Length);
            Assert.Null(config.AutoRestart);
            Assert.Equal("30", config.NetworkSettings[0].SendTimeOut);
            Assert.Equal("false", config.InGameShop[0].Enabled);
            Assert.Equal(2, config.Region.Length);
            var north = config.Region[0];
            // Region fields come from attributes, except MapSeed and MapSize, which are child
            // elements.
            Assert.Equal(("0", "127.0.0.1:7000", "North", "50", "true", "99", "512"),
                         (north.ServerIndex, north.Address, north.WorldName, north.MaxUsers, north.Required, north.MapSeed, north.MapSize));
            // The second region has no Address attribute and adds Subregion.
            Assert.Equal(("South", "true"), (config.Region[1].WorldName, config.Region[1].Subregion));
        }
    }
}
