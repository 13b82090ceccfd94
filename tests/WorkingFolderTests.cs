/*
 * Tests code that works on files in the working folder: AccessListManager reading AccessList.xml,
 * and SQLiteStorageHelpers naming, finding and pruning saves in the backups folder. Each test
 * writes its own files before the call under test, and Dispose removes them, so no state carries
 * from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using CoreUtil;
using Xunit;

namespace CoreUtil.Tests
{
    /// <summary>
    /// These read AccessList.xml and ./backups from the working folder, so they run one at a time.
    /// </summary>
    [CollectionDefinition("WorkingFolder", DisableParallelization = true)]
    public class WorkingFolderCollection
    {
    }

    [Collection("WorkingFolder")]
    public class AccessListTests : IDisposable
    {
        /// <summary>
        /// xUnit calls Dispose after every test, so each test starts without AccessList.xml.
        /// </summary>
        public void Dispose()
        {
            File.Delete("AccessList.xml");
        }

        [Fact]
        public void LoadsEntriesAndLooksThemUpWithoutCase()
        {
            File.WriteAllText("AccessList.xml",
                "<AccessList>" +
                "<Entry UserId=\"Alice\" Name=\"Alice A\" AccessLevel=\"god\" RegionAdmin=\"true\" />" +
                "<Entry UserId=\"bob\" Name=\"Bob\" />" +
                "<Entry UserId=\"carol\" Name=\"Carol\" AccessLevel=\"Immortal\" RegionAdmin=\"false\" />" +
                "</AccessList>");

            // Initialize(true) loads the file with authentication on, and GetEntry matches user
            // ids without regard to case.
            AccessListManager.Initialize(true);

            var alice = AccessListManager.GetEntry("ALICE");
            Assert.Equal("Alice A", alice.UserName);
            Assert.Equal(AccessLevel.God, alice.UserAccessLevel);
            Assert.True(alice.IsRegionAdmin);
            // A missing AccessLevel gives Mortal, and level names such as "god" parse without
            // regard to case.
            Assert.Equal(AccessLevel.Mortal, AccessListManager.GetEntry("bob").UserAccessLevel);
            Assert.Equal(AccessLevel.Immortal, AccessListManager.GetEntry("Carol").UserAccessLevel);

            // RemoveEntry changes only the loaded list, so Reload reads bob back from the file.
            AccessListManager.RemoveEntry("Bob");
            Assert.Null(AccessListManager.GetEntry("bob"));
            AccessListManager.Reload();
            Assert.NotNull(AccessListManager.GetEntry("bob"));
        }

        [Fact]
        public void UnknownUserGetsGuestOnlyWithAuthenticationOff()
        {
            File.WriteAllText("AccessList.xml", "<AccessList><Entry UserId=\"alice\" AccessLevel=\"God\" /></AccessList>");

            AccessListManager.Initialize(true);
            Assert.Null(AccessListManager.GetEntry("stranger"));

            // With authentication off, an unknown user gets the shared c_DefaultLocalEntry, and an
            // entry with no Name attribute has an empty UserName.
            AccessListManager.Initialize(false);
            Assert.Same(AccessEntry.c_DefaultLocalEntry, AccessListManager.GetEntry("stranger"));
            Assert.Equal("", AccessListManager.GetEntry("alice").UserName);
        }

        [Fact]
        public void UnknownLevelNameStopsTheLoadAtThatEntry()
        {
            File.WriteAllText("AccessList.xml",
                "<AccessList>" +
                "<Entry UserId=\"first\" AccessLevel=\"DemiGod\" />" +
                "<Entry UserId=\"second\" AccessLevel=\"Emperor\" />" +
                "<Entry UserId=\"third\" AccessLevel=\"God\" />" +
                "</AccessList>");

            // Loading stops at the first unknown level name. Entries before it stay, while that
            // entry and the ones after it are dropped, without an exception reaching the caller.
            AccessListManager.Initialize(true);

            Assert.Equal(AccessLevel.DemiGod, AccessListManager.GetEntry("first").UserAccessLevel);
            Assert.Null(AccessListManager.GetEntry("second"));
            Assert.Null(AccessListManager.GetEntry("third"));
        }
    }

    [Collection("WorkingFolder")]
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test starts with an empty backups folder.
        /// </summary>
        public BackupTests()
        {
            if (Directory.Exists(SQLiteStorageHelpers.c_BACKUP_PATH))
                Directory.Delete(SQLiteStorageHelpers.c_BACKUP_PATH, true);
            Directory.CreateDirectory(SQLiteStorageHelpers.c_BACKUP_PATH);
        }

        public void Dispose()
        {
            Directory.Delete(SQLiteStorageHelpers.c_BACKUP_PATH, true);
        }

        private static void Save(string tag, SQLiteStorageHelpers.SaveType type)
        {
            // The files are left empty because only their names are read.
            File.WriteAllText(Path.Combine(SQLiteStorageHelpers.c_BACKUP_PATH, SQLiteStorageHelpers.BuildSaveFileName("world", tag, type)), "");
        }

        [Fact]
        public void FindsTheLatestSaveNoNewerThanTheLimit()
        {
            // Names take the form tag.world.kind.save, with incremental as the default kind.
            Assert.Equal("1000.world.inc.save", SQLiteStorageHelpers.BuildSaveFileName("world", "1000"));
            Assert.Equal("1000.world.daily.save", SQLiteStorageHelpers.BuildSaveFileName("world", "1000", SQLiteStorageHelpers.SaveType.Daily));
            Save("1000", SQLiteStorageHelpers.SaveType.Incremental);
            Save("2000", SQLiteStorageHelpers.SaveType.Hourly);
            Save("3000", SQLiteStorageHelpers.SaveType.Daily);
            Save("9999", SQLiteStorageHelpers.SaveType.Incremental);
            Save("5000", SQLiteStorageHelpers.SaveType.Incremental);

            // GetAllSaveFiles defaults to incremental saves, returns paths newest tag first and
            // skips other kinds.
            var incremental = SQLiteStorageHelpers.GetAllSaveFiles("world").Select(Path.GetFileName).ToArray();
            Assert.Equal(new[] { "9999.world.inc.save", "5000.world.inc.save", "1000.world.inc.save" }, incremental);

            // GetLatestSave picks the highest tag at or below the limit across all kinds: at 4000
            // the daily 3000 beats the incremental 1000, and at 999 or 0 nothing qualifies, so it
            // returns null.
            Assert.Equal("3000.world.daily.save", SQLiteStorageHelpers.GetLatestSave("world", 4000, "backup"));
            Assert.Equal("9999.world.inc.save", SQLiteStorageHelpers.GetLatestSave("world", ulong.MaxValue, "backup"));
            Assert.Null(SQLiteStorageHelpers.GetLatestSave("world", 999, "backup"));
            Assert.Null(SQLiteStorageHelpers.GetLatestSave("world", 0, "backup"));
            Assert.Equal("3000", SQLiteStorageHelpers.ParseBackupTag("3000.world.daily.save"));
        }

        [Fact]
        public void RollBackupsKeepsTheNewestOfEachKind()
        {
            // Tags 10 to 39 give 30 saves of each kind.
            for (int i = 10; i < 40; i++)
            {
                Save(i.ToString(), SQLiteStorageHelpers.SaveType.Incremental);
                Save(i.ToString(), SQLiteStorageHelpers.SaveType.Hourly);
                Save(i.ToString(), SQLiteStorageHelpers.SaveType.Daily);
            }

            SQLiteStorageHelpers.RollBackups("world");

            var incremental = SQLiteStorageHelpers.GetAllSaveFiles("world").ToList();
            Assert.Equal(SQLiteStorageHelpers.c_MAX_BACKUPS_INCREMENTAL, incremental.Count);
            // Only the newest incremental saves survive, tags 39 down to 28.
            Assert.EndsWith("39.world.inc.save", incremental.First());
            Assert.EndsWith("28.world.inc.save", incremental.Last());
            Assert.Equal(SQLiteStorageHelpers.c_MAX_BACKUPS_HOURLY, SQLiteStorageHelpers.GetAllSaveFiles("world", SQLiteStorageHelpers.SaveType.Hourly).Count());
            var daily = SQLiteStorageHelpers.GetAllSaveFiles("world", SQLiteStorageHelpers.SaveType.Daily).ToList();
            Assert.Equal(SQLiteStorageHelpers.c_MAX_BACKUPS_DAILY, daily.Count);
            // The oldest daily save kept is tag 35, so only the five newest daily saves remain.
            Assert.EndsWith("35.world.daily.save", daily.Last());
        }
    }
}
