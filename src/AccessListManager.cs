/*
 * Keeps a table of per-user access entries read from an XML file and answers lookups by user id.
 * Initialize records whether authentication is on and loads the file, and Reload reads it again.
 * Keys are stored lower-cased, so GetEntry and RemoveEntry match ids without regard to case. When
 * authentication is off, any user not in the table gets a shared default entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using CoreUtil.XML.AccessList;

namespace CoreUtil
{
    public class AccessEntry
    {
        public string UserName = null;
        public AccessLevel UserAccessLevel = AccessLevel.Mortal;
        public bool IsRegionAdmin = false;

		/// <summary>
		/// One shared instance is returned to every unknown user when authentication is off, so
		/// changing its fields affects all of them.
		/// </summary>
		public static readonly AccessEntry c_DefaultLocalEntry = new AccessEntry("Guest", AccessLevel.God, false);

        public AccessEntry(string _userName, AccessLevel _level, bool _isRegionAdmin = false)
        {
            UserName = _userName;
            UserAccessLevel = _level;
            IsRegionAdmin = _isRegionAdmin;
        }
    }


    public static class AccessListManager
    {

        private static readonly string c_fileName = "AccessList.xml";
        private static Dictionary<string, AccessEntry> accessEntries = new Dictionary<string, AccessEntry>();
        private static bool authenticationEnabled = true;

        public static void Initialize(bool _authenticationEnabled)
        {
            authenticationEnabled = _authenticationEnabled;
            LoadFromFile();
        }

        public static void Reload()
        {
            LoadFromFile();
        }

        private static void LoadFromFile()
        {
            // If the file is missing, the table already in memory is kept as it is.
            if (File.Exists(c_fileName))
            {
                FileStream fileIn = new FileStream(c_fileName, FileMode.Open, FileAccess.Read);

                // The old table is dropped before parsing, so an error partway through leaves only
                // the entries read before it.
                accessEntries = new Dictionary<string, AccessEntry>();

                XmlSerializer serializer = new XmlSerializer(typeof(AccessList));
                XmlReader reader = null;

                try
                {
                    reader = XmlReader.Create(fileIn);
                    AccessList list = serializer.Deserialize(reader) as AccessList;

                    if (list == null || list.Items == null)
                    {
                        return;
                    }

                    foreach (AccessListEntry entry in list.Items)
                    {
                        // Entries with a null or empty UserId are skipped.
                        if (entry.UserId != null && entry.UserId != "")
                        {
                            string userName = entry.Name != null ? entry.Name : "";

                            AccessLevel level = AccessLevel.Mortal;
                            if (entry.AccessLevel != null)
                            {
                                // The match ignores case, so "god" and "God" give the same level.
                                // An unknown name throws, which stops the load at this entry.
                                level = (AccessLevel)Enum.Parse(typeof(AccessLevel), entry.AccessLevel, true);
                            }

                            bool regionAdmin = entry.RegionAdmin != null ? Convert.ToBoolean(entry.RegionAdmin) : false;

                            AccessEntry accessEntry = new AccessEntry(userName, level, regionAdmin);


                            // If an id appears more than once, the last entry wins.
                            accessEntries[entry.UserId.ToLower()] = accessEntry;
                        }
                    }
                }
                catch (Exception e)
                {
                    ShardEngineDebug.LogException(e);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }

                    fileIn.Close();
                }
            }
        }

        public static AccessEntry GetEntry(string _key)
        {
            // _key must not be null.
            string key = _key.ToLower();

            if (accessEntries.ContainsKey(key))
            {
                return accessEntries[key];
            }
            else if (!authenticationEnabled)
            {
                return AccessEntry.c_DefaultLocalEntry;
            }

            // Null means the user is unknown and authentication is on.
            return null;
        }

        public static void RemoveEntry(string _key)
        {
            accessEntries.Remove(_key.ToLower());
        }
    }
}
