/*
 * Saves and loads the list of apps found on a target as JSON, stamped with the target's name so
 * that a snapshot from another target is not used. SaveApps writes to the path from FileStorage.A,
 * and LoadApps reads that same path. LoadDisplayApps reads the TextTable.Dx() path directly, with
 * no directory creation or legacy copy. Loads give null on any problem instead of throwing, and
 * save failures are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Resources;

namespace AppleTvRemote
{
    internal static class AppSnapshotStore
    {
        private const string SnapshotDefaultPath = @"\user\Data\ThirdParty\CleanAppleTVV2\InstalledApps.json";
        internal const string InstalledAppsDisplayPath = @"\user\Data\ThirdParty\CleanAppleTVDisplay\InstalledApps.json";
        /// <summary>
        /// Applies to both saving and loading, so a list cut down by SaveApps always passes the
        /// load check.
        /// </summary>
        private const int MaxApps = 200;
        /// <summary>
        /// Limit, in characters, on the text that will be parsed.
        /// </summary>
        private const int MaxSnapshotLength = 262144;

        /// <summary>
        /// Shares the TextTable.DW() directory with the override file; on access, a file found only
        /// at the TextTable.DX() location is copied here.
        /// </summary>
        internal static string SnapshotFilePath
        {
            get { return FileStorage.A(TextTable.DW(), TextTable.Dw(), TextTable.DX()); }
        }

        internal static IEnumerable<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> LoadApps(string targetName)
        {
            return LoadFrom(SnapshotFilePath, targetName);
        }

        internal static IEnumerable<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> LoadDisplayApps(string targetName)
        {
            return LoadFrom(TextTable.Dx(), targetName);
        }

        /// <summary>
        /// Gives null, not an empty result, in several cases: a missing, empty or oversized file,
        /// bad JSON, more than MaxApps apps, or a target name that differs other than in case. A
        /// snapshot with a present but empty app list comes back as that empty list.
        /// </summary>
        private static IEnumerable<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> LoadFrom(string path, string targetName)
        {
            try
            {
                string json = FileStorage.B(path);

                if (string.IsNullOrEmpty(json) || json.Length > MaxSnapshotLength)
                {
                    return null;
                }

                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    CleanAppleTV.AppleTvV2Entity.AppSnapshot snapshot = (CleanAppleTV.AppleTvV2Entity.AppSnapshot)CreateSerializer().ReadObject(stream);

                    if (snapshot == null || snapshot.Apps == null || snapshot.Apps.Count > MaxApps)
                    {
                        return null;
                    }

                    // string.Equals counts two nulls as equal, so a snapshot without a target name
                    // matches a null targetName.
                    if (!string.Equals(snapshot.TargetName, targetName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }

                    return snapshot.Apps;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing for a blank target or a null or empty list, so an earlier snapshot is never
        /// replaced by an empty one. Past MaxApps apps only the first 200 are written, taken
        /// through GetRange as a new list, so the caller's list is untouched.
        /// </summary>
        internal static void SaveApps(string targetName, List<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> apps)
        {
            if (string.IsNullOrWhiteSpace(targetName) || apps == null || apps.Count == 0)
            {
                return;
            }

            try
            {
                CleanAppleTV.AppleTvV2Entity.AppSnapshot snapshot = new CleanAppleTV.AppleTvV2Entity.AppSnapshot
                {
                    TargetName = targetName,
                    Apps = apps.Count <= MaxApps ? apps : apps.GetRange(0, MaxApps)
                };

                using (MemoryStream stream = new MemoryStream())
                {
                    CreateSerializer().WriteObject(stream, snapshot);
                    // The JSON is written as UTF-8 bytes, decoded back to text here, and
                    // FileStorage.a then replaces the whole file with it.
                    FileStorage.a(SnapshotFilePath, Encoding.UTF8.GetString(stream.ToArray()));
                }
            }
            catch
            {
            }
        }

        private static DataContractJsonSerializer CreateSerializer() { return new DataContractJsonSerializer(typeof(CleanAppleTV.AppleTvV2Entity.AppSnapshot)); }
    }
}
