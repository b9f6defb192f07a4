using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Resources;

namespace CleanAppleTV
{
    [EntityDataTypeAttribute(Id = "crestron:Icon")]
    public sealed class Icon
    {
        public Icon(
            string uri,
            string type,
            ICollection<IconCategory> categories)
        {
            Uri = uri;
            Type = type;
            Categories = categories;
        }

        [EntityProperty]
        public string Uri { get; }

        [EntityProperty]
        public string Type { get; }

        [EntityProperty]
        public ICollection<IconCategory> Categories { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:Node")]
    public sealed class MediaDeviceNode
    {
        public MediaDeviceNode(
            string name,
            ICollection<MediaDeviceContentAttribute> contentAttributes,
            ICollection<Icon> icons)
        {
            Name = name;
            ContentAttributes = contentAttributes;
            Icons = icons;
        }

        [EntityProperty]
        public string Name { get; }

        [EntityProperty]
        public ICollection<MediaDeviceContentAttribute> ContentAttributes { get; }

        [EntityProperty]
        public ICollection<Icon> Icons { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:AvailableRoute")]
    public sealed class MediaDeviceAvailableRoute
    {
        public MediaDeviceAvailableRoute(
            ICollection<string> audioSources,
            ICollection<string> videoSources,
            bool permanentlyActive,
            string subContainerId)
        {
            AudioSources = audioSources;
            VideoSources = videoSources;
            PermanentlyActive = permanentlyActive;
            SubContainerId = subContainerId;
        }

        [EntityProperty]
        public ICollection<string> AudioSources { get; }

        [EntityProperty]
        public ICollection<string> VideoSources { get; }

        [EntityProperty]
        public bool PermanentlyActive { get; }

        [EntityProperty]
        public string SubContainerId { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:Connector")]
    public sealed class MediaDeviceConnector
    {
        public MediaDeviceConnector(
            string name,
            string node,
            string group,
            ICollection<MediaDeviceContentAttribute> contentAttributes,
            string slotLabel,
            MediaDeviceConnectorType type,
            ICollection<string> mutuallyExclusiveConnectors,
            ICollection<string> compatibilityIds)
        {
            Name = name;
            Node = node;
            Group = group;
            ContentAttributes = contentAttributes;
            SlotLabel = slotLabel;
            Type = type;
            MutuallyExclusiveConnectors = mutuallyExclusiveConnectors;
            CompatibilityIds = compatibilityIds;
        }

        [EntityProperty]
        public string Name { get; }

        [EntityProperty]
        public string Node { get; }

        [EntityProperty]
        public string Group { get; }

        [EntityProperty]
        public ICollection<MediaDeviceContentAttribute> ContentAttributes { get; }

        [EntityProperty]
        public string SlotLabel { get; }

        [EntityProperty]
        public MediaDeviceConnectorType Type { get; }

        [EntityProperty]
        public ICollection<string> MutuallyExclusiveConnectors { get; }

        [EntityProperty]
        public ICollection<string> CompatibilityIds { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:ActiveRoute")]
    public sealed class MediaDeviceActiveRoute
    {
        public MediaDeviceActiveRoute(string audio, string video)
        {
            Audio = audio;
            Video = video;
        }

        [EntityProperty]
        public string Audio { get; }

        [EntityProperty]
        public string Video { get; }
    }
}

namespace AppleTvRemote
{
    internal static class AppLookup
    {
        private sealed class CatalogEntry
        {
            internal string BundleGroup;
            internal string DisplayName;
            internal string BundleId;
            internal string AppGuid;
            internal bool IsPrimary;

            internal string LaunchUri
            {
                get
                {
                    return TextTable.@is() + Uri.EscapeDataString(BundleId) + TextTable.iT() + AppGuid;
                }
            }
        }

        private static readonly object SyncRoot = new object();
        private static Dictionary<string, CatalogEntry> EntriesByKey;
        private static Dictionary<string, List<CatalogEntry>> EntriesByGroup;
        private static List<CatalogEntry> AllEntries;

        internal static bool TryLookupApp(string appName, out string launchUri, out string description)
        {
            launchUri = null;
            description = null;

            string key = NormalizeKey(appName);

            if (key.Length == 0)
            {
                description = TextTable.CG();
                return false;
            }

            // These aliases are checked before the catalog is loaded and return fixed links, so
            // they keep working even if the embedded catalog resource is missing.
            if (key == TextTable.Cg() || key == TextTable.CH() || key == TextTable.Ch())
            {
                launchUri = TextTable.CI();
                description = TextTable.Ci();
                return true;
            }

            if (key == TextTable.CJ() || key == TextTable.Cj() || key == TextTable.CK())
            {
                launchUri = TextTable.Ck();
                description = TextTable.CL();
                return true;
            }

            // Loading here throws if the embedded resource is missing; the lookups below assume
            // the indexes are already built.
            EnsureCatalog();

            string lookupKey;
            // Remaps well-known aliases onto the catalog key that stands for them; any other key
            // is looked up as given.
            if (key == TextTable.Cn() || key == TextTable.CO())
            {
                lookupKey = TextTable.Cp();
            }
            else if (key == TextTable.Cl())
            {
                lookupKey = TextTable.CP();
            }
            else if (key == TextTable.CM())
            {
                lookupKey = TextTable.CQ();
            }
            else if (key == TextTable.Cm())
            {
                lookupKey = TextTable.Cq();
            }
            else if (key == TextTable.CN())
            {
                lookupKey = TextTable.CR();
            }
            else if (key == TextTable.Co())
            {
                lookupKey = TextTable.Cr();
            }
            else
            {
                lookupKey = key;
            }

            CatalogEntry entry = null;

            lock (SyncRoot)
            {
                List<CatalogEntry> group;

                // Group names are matched exactly, because the group index uses ordinal comparison
                // on the raw first field. Only when no group matches does the normalized key index
                // get a turn.
                if (EntriesByGroup.TryGetValue(lookupKey, out group))
                {
                    entry = SelectEntry(group);

                    if (entry == null)
                    {
                        description = TextTable.CS() + lookupKey + TextTable.Cs();
                        return false;
                    }
                }
                else
                {
                    // The key index holds the normalized bundle id, display name and base bundle
                    // key for every entry, so any of these spellings can find an app.
                    EntriesByKey.TryGetValue(lookupKey, out entry);
                }
            }

            if (entry == null)
            {
                // The message echoes the caller's original text rather than the normalized key, so
                // the user sees what they typed.
                description = TextTable.CT() + appName + TextTable.Ct();
                return false;
            }

            launchUri = entry.LaunchUri;
            description = entry.DisplayName + TextTable.CU() + entry.BundleGroup + TextTable.F() + entry.BundleId + TextTable.Cu();
            return true;
        }

        private static CatalogEntry SelectEntry(List<CatalogEntry> group)
        {
            if (group.Count == 1)
            {
                return group[0];
            }

            // A group with several entries is resolved only when every entry shares one base
            // bundle key; otherwise null is returned and the caller reports the group as ambiguous
            // rather than picking an arbitrary app.
            string baseKey = BaseBundleKey(group[0].BundleId);

            for (int index = 1; index < group.Count; index++)
            {
                if (BaseBundleKey(group[index].BundleId) != baseKey)
                {
                    return null;
                }
            }

            CatalogEntry selected = group[0];

            // The last primary entry in list order wins; with no primary entry the first entry is
            // kept.
            foreach (CatalogEntry candidate in group)
            {
                if (candidate.IsPrimary)
                {
                    selected = candidate;
                }
            }

            return selected;
        }

        private static string BaseBundleKey(string bundleId)
        {
            string normalized = NormalizeKey(bundleId);
            // The suffix test runs on the normalized key and strips two characters, so it relies
            // on the suffix being two letters or digits long; a longer or shorter suffix would cut
            // the wrong amount.
            return normalized.EndsWith(TextTable.CV(), StringComparison.Ordinal)
                ? normalized.Substring(0, normalized.Length - 2)
                : normalized;
        }

        private static string NormalizeKey(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            string upper = value.ToUpperInvariant();

            // Only letters and digits survive, so case, spaces and punctuation never affect a
            // match: "Apple TV+" and "apple-tv" give the same key. Null, empty or whitespace-only
            // input gives an empty key.
            for (int index = 0; index < upper.Length; index++)
            {
                char c = upper[index];

                if (char.IsLetterOrDigit(c))
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        private static void EnsureCatalog()
        {
            lock (SyncRoot)
            {
                // The check and the build share one lock, so the catalog is built at most once;
                // the three fields are assigned only after a full, successful read, so a failed
                // build leaves EntriesByKey null and the next call tries again.
                if (EntriesByKey != null)
                {
                    return;
                }

                Dictionary<string, CatalogEntry> byKey = new Dictionary<string, CatalogEntry>(StringComparer.Ordinal);
                Dictionary<string, List<CatalogEntry>> byGroup = new Dictionary<string, List<CatalogEntry>>(StringComparer.Ordinal);
                List<CatalogEntry> all = new List<CatalogEntry>();

                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(TextTable.Cv()))
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException(TextTable.CW());
                    }

                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // The first line is a header row and is discarded without checking.
                        reader.ReadLine();
                        string line;

                        while ((line = reader.ReadLine()) != null)
                        {
                            List<string> fields = SplitCsvLine(line);

                            // Rows with fewer than four fields, an unparsable GUID in the fourth
                            // field or a blank bundle id are skipped silently; fields beyond the
                            // fourth are ignored.
                            if (fields.Count < 4 || !Guid.TryParse(fields[3], out Guid parsedGuid) || string.IsNullOrWhiteSpace(fields[2]))
                            {
                                continue;
                            }

                            CatalogEntry entry = new CatalogEntry
                            {
                                BundleGroup = fields[0],
                                DisplayName = fields[1],
                                BundleId = fields[2],
                                AppGuid = fields[3],
                                IsPrimary = fields[2].EndsWith(TextTable.CV(), StringComparison.OrdinalIgnoreCase) || fields[1].EndsWith(TextTable.Cw(), StringComparison.OrdinalIgnoreCase)
                            };

                            all.Add(entry);
                            List<CatalogEntry> groupList;

                            if (!byGroup.TryGetValue(entry.BundleGroup, out groupList))
                            {
                                groupList = new List<CatalogEntry>();
                                byGroup.Add(entry.BundleGroup, groupList);
                            }

                            groupList.Add(entry);
                            AddIndex(byKey, NormalizeKey(entry.BundleId), entry);
                            AddIndex(byKey, NormalizeKey(entry.DisplayName), entry);
                            AddIndex(byKey, BaseBundleKey(entry.BundleId), entry);
                        }
                    }
                }

                AllEntries = all;
                EntriesByGroup = byGroup;
                EntriesByKey = byKey;
            }
        }

        private static void AddIndex(Dictionary<string, CatalogEntry> index, string key, CatalogEntry entry)
        {
            // Empty keys are skipped so that a display name or bundle id made only of punctuation
            // cannot claim the empty key.
            if (key.Length == 0)
            {
                return;
            }

            CatalogEntry existing;

            // A primary entry replaces a non-primary one already under the same key, but never the
            // other way round. Between two entries of equal rank the first one read from the
            // catalog keeps the key.
            if (!index.TryGetValue(key, out existing) || entry.IsPrimary && !existing.IsPrimary)
            {
                index[key] = entry;
            }
        }

        private static List<string> SplitCsvLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder current = new StringBuilder();
            bool inQuotes = false;

            for (int index = 0; index < line.Length; index++)
            {
                char c = line[index];

                // Inside quotes a doubled quote yields one literal quote; any other quote toggles
                // quoting and is never copied into the field. A comma splits fields only outside
                // quotes. Input that ends inside quotes is not an error: the rest of the line
                // becomes the last field.
                if (c == '"')
                {
                    if (inQuotes && index + 1 < line.Length && line[index + 1] == '"')
                    {
                        current.Append('"');
                        index++;
                    }
                    else
                    {
                        inQuotes = !inQuotes;
                    }
                    continue;
                }

                if (c == ',' && !inQuotes)
                {
                    fields.Add(current.ToString());
                    current.Clear();
                    continue;
                }

                current.Append(c);
            }

            // The last field is always added, so an empty line yields one empty field and a
            // trailing comma yields an empty last field.
            fields.Add(current.ToString());
            return fields;
        }
    }
}

namespace AppleTvRemote
{
    internal static class AppSnapshotStore
    {
        private const string SnapshotDefaultPath = @"\user\Data\ThirdParty\CleanAppleTVV2\InstalledApps.json";
        internal const string InstalledAppsDisplayPath = @"\user\Data\ThirdParty\CleanAppleTVDisplay\InstalledApps.json";
        private const int MaxApps = 200;
        private const int MaxSnapshotLength = 262144;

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

        private static IEnumerable<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> LoadFrom(string path, string targetName)
        {
            try
            {
                string json = FileStorage.B(path);

                // Empty or oversized files (over 262144 characters) are treated as having no
                // snapshot, as is any read or parse failure caught below.
                if (string.IsNullOrEmpty(json) || json.Length > MaxSnapshotLength)
                {
                    return null;
                }

                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    CleanAppleTV.AppleTvV2Entity.AppSnapshot snapshot = (CleanAppleTV.AppleTvV2Entity.AppSnapshot)CreateSerializer().ReadObject(stream);

                    // More than 200 apps counts as a bad file and the whole snapshot is dropped,
                    // which matches the cap applied when saving.
                    if (snapshot == null || snapshot.Apps == null || snapshot.Apps.Count > MaxApps)
                    {
                        return null;
                    }

                    // A snapshot saved for a different device name is ignored, compared without
                    // regard to case, so one device never shows another device's apps.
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

        internal static void SaveApps(string targetName, List<CleanAppleTV.AppleTvV2Entity.DiscoveredApp> apps)
        {
            // Null, empty or blank input leaves the existing file untouched, so an empty discovery
            // result never wipes a saved list.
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

namespace AppleTvRemote
{
    internal static class AppOverrideStore
    {
        private const string OverridesDefaultPath = @"\user\Data\ThirdParty\CleanAppleTVV2\AppOverrides.json";

        internal static string OverridesFilePath
        {
            get { return FileStorage.A(TextTable.DW(), TextTable.DY(), TextTable.Dy()); }
        }

        internal static IDictionary<string, AppOverride> LoadOverrides()
        {
            // Bundle ids are keyed without regard to case and trimmed, so lookups match however
            // the user typed the id.
            Dictionary<string, AppOverride> overrides = new Dictionary<string, AppOverride>(StringComparer.OrdinalIgnoreCase);

            try
            {
                string json = FileStorage.B(OverridesFilePath);

                // Files over 131072 characters or with more than 200 entries are ignored as a
                // whole, and any read or parse failure also gives an empty set, never an
                // exception.
                if (string.IsNullOrEmpty(json) || json.Length > 131072)
                {
                    return overrides;
                }

                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(OverrideFile));
                    OverrideFile file = (OverrideFile)serializer.ReadObject(stream);

                    if (file == null || file.Apps == null || file.Apps.Count > 200)
                    {
                        return overrides;
                    }

                    foreach (AppOverride entry in file.Apps)
                    {
                        if (entry != null && !string.IsNullOrWhiteSpace(entry.BundleId))
                        {
                            // When two entries share a bundle id, the later one in the file
                            // replaces the earlier.
                            overrides[entry.BundleId.Trim()] = entry;
                        }
                    }
                }
            }
            catch
            {
            }

            return overrides;
        }

        [DataContract]
        internal sealed class OverrideFile
        {
            [DataMember(Name = "apps")]
            public List<AppOverride> Apps { get; set; }
        }

        [DataContract]
        internal sealed class AppOverride
        {
            [DataMember(Name = "bundleId")]
            public string BundleId { get; set; }

            [DataMember(Name = "displayName")]
            public string DisplayName { get; set; }

            [DataMember(Name = "iconUri")]
            public string IconUri { get; set; }

            [DataMember(Name = "hidden")]
            public bool Hidden { get; set; }
        }
    }
}

namespace AppleTvRemote
{
    internal static class AppNameResolver
    {
        public static string ResolveDisplayName(string bundleId, string appName, string fallbackName)
        {
            string result;
            // Bundle id matches come first, then aliases by app name, then aliases by the fallback
            // name. All lookups trim the key and ignore case; a blank key never matches.
            if (TryFind(NamesByBundleId, bundleId, out result) || TryFind(NamesByAlias, appName, out result) || TryFind(NamesByAlias, fallbackName, out result))
            {
                return result;
            }
            // The decorated table is consulted only when no plain match exists, and its result is
            // wrapped in the surrounding markers. Null means no name could be found.
            if (TryFind(DecoratedNames, appName, out result) || TryFind(DecoratedNames, fallbackName, out result))
            {
                return TextTable.aq() + result + TextTable.ar();
            }
            return null;
        }

        private static bool TryFind(IDictionary<string, string> table, string key, out string value)
        {
            value = null;
            return !string.IsNullOrWhiteSpace(key) && table.TryGetValue(key.Trim(), out value);
        }

        private static readonly IDictionary<string, string> NamesByBundleId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.CX(), TextTable.Cx() }, { TextTable.CY(), TextTable.Cy() },
            { TextTable.CZ(), TextTable.Cz() }, { TextTable.cA(), TextTable.ca() },
            { TextTable.cB(), TextTable.cb() }, { TextTable.cC(), TextTable.cc() },
            { TextTable.cD(), TextTable.cd() }, { TextTable.cE(), TextTable.ce() },
            { TextTable.aK(), TextTable.cF() }, { TextTable.cf(), TextTable.cG() },
            { TextTable.cg(), TextTable.cH() }, { TextTable.ch(), TextTable.cI() },
            { TextTable.ci(), TextTable.cJ() }, { TextTable.cj(), TextTable.cK() },
            { TextTable.ck(), TextTable.cL() }, { TextTable.cl(), TextTable.cM() },
            { TextTable.cm(), TextTable.cN() }, { TextTable.cn(), TextTable.cO() },
            { TextTable.co(), TextTable.cP() }, { TextTable.cp(), TextTable.cQ() },
            { TextTable.cq(), TextTable.cR() }, { TextTable.cr(), TextTable.cS() },
            { TextTable.cs(), TextTable.cT() }, { TextTable.ct(), TextTable.cU() },
            { TextTable.cu(), TextTable.cV() }, { TextTable.cv(), TextTable.cW() },
            { TextTable.cw(), TextTable.cX() }, { TextTable.cx(), TextTable.cY() }
        };

        private static readonly IDictionary<string, string> NamesByAlias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.cy(), TextTable.Cx() }, { TextTable.cZ(), TextTable.Cx() },
            { TextTable.cz(), TextTable.Cy() }, { TextTable.DA(), TextTable.Cz() },
            { TextTable.Da(), TextTable.ca() }, { TextTable.DB(), TextTable.ca() },
            { TextTable.Db(), TextTable.ca() }, { TextTable.DC(), TextTable.cb() },
            { TextTable.Dc(), TextTable.cb() }, { TextTable.DD(), TextTable.cc() },
            { TextTable.Dd(), TextTable.cd() }, { TextTable.DE(), TextTable.ce() },
            { TextTable.De(), TextTable.cF() }, { TextTable.ak(), TextTable.cF() },
            { TextTable.DF(), TextTable.cG() }, { TextTable.Df(), TextTable.cG() },
            { TextTable.DG(), TextTable.cH() }, { TextTable.Dg(), TextTable.cH() },
            { TextTable.Cg(), TextTable.cI() }, { TextTable.CJ(), TextTable.cJ() },
            { TextTable.DH(), TextTable.cK() }, { TextTable.Dh(), TextTable.cL() },
            { TextTable.DI(), TextTable.cM() }, { TextTable.Di(), TextTable.cN() },
            { TextTable.DJ(), TextTable.cN() }, { TextTable.Dj(), TextTable.cO() },
            { TextTable.DK(), TextTable.cP() }, { TextTable.Dk(), TextTable.cQ() },
            { TextTable.DL(), TextTable.cR() }, { TextTable.Dl(), TextTable.cS() },
            { TextTable.DM(), TextTable.cT() }, { TextTable.Dm(), TextTable.cU() },
            { TextTable.DN(), TextTable.cV() }, { TextTable.Dn(), TextTable.cW() },
            { TextTable.DO(), TextTable.cX() }, { TextTable.Do(), TextTable.cY() }
        };

        private static readonly IDictionary<string, string> DecoratedNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.DP(), TextTable.Dp() }, { TextTable.DQ(), TextTable.Dq() },
            { TextTable.DR(), TextTable.Dr() }, { TextTable.DS(), TextTable.Ds() },
            { TextTable.DT(), TextTable.Dt() }, { TextTable.DU(), TextTable.Du() },
            { TextTable.DV(), TextTable.Dv() }
        };
    }
}
