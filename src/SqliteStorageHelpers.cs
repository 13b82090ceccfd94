/*
 * Names, finds and prunes backup save files kept in ./backups. Each file is named
 * tag.base.kind.save, where kind is inc, hourly or daily; BuildSaveFileName produces these names
 * and GetAllSaveFiles matches them with a wildcard on the tag. Listings are sorted by descending
 * string. GetLatestSave uses that order to return the first file whose numeric tag does not exceed
 * a limit, and RollBackups uses it to delete all but the first files of each kind.
 */
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CoreUtil
{
    public static class SQLiteStorageHelpers
    {
        /// <summary>
        /// Per-kind retention limits used by RollBackups: the first N files in descending name
        /// order are kept and the rest deleted.
        /// </summary>
        public static readonly int c_MAX_BACKUPS_DAILY = 5;
        public static readonly int c_MAX_BACKUPS_HOURLY = 23;
        public static readonly int c_MAX_BACKUPS_INCREMENTAL = 12;
        public static readonly string c_BACKUP_PATH = "./backups";

        public enum SaveType
        {
            Incremental,
            Hourly,
            Daily
        }

        public static IEnumerable<string> GetAllSaveFiles(string baseFileName, SaveType _saveType = SaveType.Incremental)
        {
            string saveFilter = "";
            switch (_saveType)
            {
                case SaveType.Incremental:
                    saveFilter = $"*.{baseFileName}.inc.save";
                    break;
                case SaveType.Daily:
                    saveFilter = $"*.{baseFileName}.daily.save";
                    break;
                case SaveType.Hourly:
                    saveFilter = $"*.{baseFileName}.hourly.save";
                    break;
            }
            // Sorting compares path strings, so for numeric tags it matches numeric order only
            // when tags have the same number of digits; 250 sorts ahead of 1000.
            return Directory.GetFiles(c_BACKUP_PATH, saveFilter).OrderByDescending(s => s);
        }

        /// <summary>
        /// Returns only the file name, not the path; a _maxAge of 0 turns the lookup off and
        /// returns null.
        /// </summary>
        public static string GetLatestSave(string baseFileName, ulong _maxAge, string _logScope)
        {
            if (_maxAge == 0)
            {
                return null;
            }
            // The middle wildcard matches every kind, so incremental, hourly and daily files are
            // searched together.
            var files = Directory.GetFiles(SQLiteStorageHelpers.c_BACKUP_PATH, $"*.{baseFileName}.*.save")
                .OrderByDescending(s => s);
            if (files.Any())
            {
                List<string> filesList = files.ToList();
                for (int i = 0; i < filesList.Count; ++i)
                {
                    string fileName = Path.GetFileName(filesList[i]);
                    string timestamp = SQLiteStorageHelpers.ParseBackupTag(fileName);
                    ulong parsedTimestamp = 0;
                    // A tag that does not parse leaves parsedTimestamp at 0, which never exceeds
                    // _maxAge, so such a file is returned as soon as it is reached. Example: tags
                    // 300, 250, 120 with _maxAge 260 skip 300 and return the 250 file.
                    ulong.TryParse(timestamp, out parsedTimestamp);
                    if (parsedTimestamp > _maxAge)
                    {
                        using (new DebugLogScope(_logScope))
                        {
                            ShardEngineDebug.DebugLog(TraceEventType.Information, "Skipping backup file: " + fileName + " file is newer than target timestamp of: " + _maxAge.ToString());
                        }
                        continue;
                    } else
                    {
                        return Path.GetFileName(filesList[i]);
                    }
                }
            }
            return null;
        }

        public static string ParseBackupTag(string _saveFile)
        {
            // Takes the text before the first dot: for 250.world.inc.save the tag is 250; a name
            // with no dot comes back whole, and null yields null.
            return _saveFile?.Split('.').FirstOrDefault();
        }

        public static string BuildSaveFileName(string baseFileName, string _backupTag, SaveType _saveType = SaveType.Incremental)
        {
            string saveFileName = "";
            switch (_saveType)
            {
                case SaveType.Incremental:
                    saveFileName = $"{_backupTag}.{baseFileName}.inc.save";
                    break;
                case SaveType.Daily:
                    saveFileName = $"{_backupTag}.{baseFileName}.daily.save";
                    break;
                case SaveType.Hourly:
                    saveFileName = $"{_backupTag}.{baseFileName}.hourly.save";
                    break;
            }
            return saveFileName;
        }
        public static void RollBackups(string baseFileName)
        {
            IEnumerable<string> incrementalSaveFiles = GetAllSaveFiles(baseFileName);
            // Skip keeps the first 12 of the descending list and deletes the remainder; having
            // fewer files than the limit deletes nothing.
            foreach (string saveFile in incrementalSaveFiles.Skip(c_MAX_BACKUPS_INCREMENTAL))
            {
                File.Delete(saveFile);
            }
            IEnumerable<string> hourlyFiles = GetAllSaveFiles(baseFileName, SaveType.Hourly);
            foreach (string saveFile in hourlyFiles.Skip(c_MAX_BACKUPS_HOURLY))
            {
                File.Delete(saveFile);
            }

            // Roll off the daily backup files that are no longer needed
            IEnumerable<string> dailyHistoricalSaveFiles = GetAllSaveFiles(baseFileName, SaveType.Daily);
            foreach (string saveFile in dailyHistoricalSaveFiles.Skip(c_MAX_BACKUPS_DAILY))
            {
                File.Delete(saveFile);
            }
        }
    }
}
