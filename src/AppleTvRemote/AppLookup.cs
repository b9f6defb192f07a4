/*
 * Turns a free-form app name into a launch URI and a description, either from a few fixed names
 * handled directly or from a CSV catalog embedded in the assembly. TryLookupApp normalizes the
 * name, checks the fixed names and swaps some aliases for other keys. It then calls EnsureCatalog,
 * which on first use builds a group index and a key index under SyncRoot. A key that names a group
 * is settled by SelectEntry; any other key goes to the key index, where AddIndex lets primary
 * entries win. The indexes are static, shared by every caller and built once per process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Resources;

namespace AppleTvRemote
{
    internal static class AppLookup
    {
        /// <summary>
        /// One catalog row: CSV columns 0 to 3 fill BundleGroup, DisplayName, BundleId and AppGuid,
        /// and IsPrimary is derived from how the bundle id and display name end.
        /// </summary>
        private sealed class CatalogEntry
        {
            internal string BundleGroup;
            internal string DisplayName;
            internal string BundleId;
            internal string AppGuid;
            internal bool IsPrimary;

            /// <summary>
            /// Built on each read from three parts. First the TextTable.@is() prefix, then the
            /// bundle id passed through Uri.EscapeDataString so that a space becomes %20, then the
            /// TextTable.iT() separator, and last the GUID text exactly as it appeared in the CSV.
            /// </summary>
            internal string LaunchUri
            {
                get
                {
                    return TextTable.@is() + Uri.EscapeDataString(BundleId) + TextTable.iT() + AppGuid;
                }
            }
        }

        /// <summary>
        /// Guards both building the catalog and reading the group and key indexes.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Stays null until EnsureCatalog has finished; a non-null value is what tells later calls
        /// the catalog is built, which is why it is assigned after the other two fields.
        /// </summary>
        private static Dictionary<string, CatalogEntry> EntriesByKey;
        private static Dictionary<string, List<CatalogEntry>> EntriesByGroup;
        private static List<CatalogEntry> AllEntries;

        /// <summary>
        /// Gives false, with launchUri null and a reason in description, when the name is blank,
        /// when a group holds entries with different base bundle ids, or when nothing matches.
        /// Otherwise it gives true with both set. It can throw from EnsureCatalog when the embedded
        /// resource is absent.
        /// </summary>
        internal static bool TryLookupApp(string appName, out string launchUri, out string description)
        {
            launchUri = null;
            description = null;

            // Null, empty and whitespace-only names, and names made only of punctuation, all
            // normalize to an empty key.
            string key = NormalizeKey(appName);

            if (key.Length == 0)
            {
                description = TextTable.CG();
                return false;
            }

            // These two sets of fixed keys return fixed answers without loading the catalog at
            // all.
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

            EnsureCatalog();

            // Some keys are aliases swapped for another key before the index lookups; any other
            // key is used as it is.
            string lookupKey;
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

                // The lookup key is compared exactly and ordinally with BundleGroup as written in
                // the CSV; the stored side is not normalized.
                if (EntriesByGroup.TryGetValue(lookupKey, out group))
                {
                    entry = SelectEntry(group);

                    // A group whose entries don't share one base bundle id fails here, with the
                    // group key in the description, and does not fall back to the key index.
                    if (entry == null)
                    {
                        description = TextTable.CS() + lookupKey + TextTable.Cs();
                        return false;
                    }
                }
                else
                {
                    EntriesByKey.TryGetValue(lookupKey, out entry);
                }
            }

            if (entry == null)
            {
                // The description quotes the caller's name as given, not the normalized key.
                description = TextTable.CT() + appName + TextTable.Ct();
                return false;
            }

            launchUri = entry.LaunchUri;
            description = entry.DisplayName + TextTable.CU() + entry.BundleGroup + TextTable.F() + entry.BundleId + TextTable.Cu();
            return true;
        }

        /// <summary>
        /// Needs a non-empty group, and every list that EnsureCatalog stores has at least one
        /// entry. With several entries it gives null unless all share the first entry's base bundle
        /// id. When they do, the last primary entry wins because the loop keeps overwriting, and
        /// the first entry is used when none is primary. Example: three entries sharing one base
        /// key, where the second and third are primary, give the third.
        /// </summary>
        private static CatalogEntry SelectEntry(List<CatalogEntry> group)
        {
            if (group.Count == 1)
            {
                return group[0];
            }

            string baseKey = BaseBundleKey(group[0].BundleId);

            for (int index = 1; index < group.Count; index++)
            {
                if (BaseBundleKey(group[index].BundleId) != baseKey)
                {
                    return null;
                }
            }

            CatalogEntry selected = group[0];

            foreach (CatalogEntry candidate in group)
            {
                if (candidate.IsPrimary)
                {
                    selected = candidate;
                }
            }

            return selected;
        }

        /// <summary>
        /// Drops the last two characters of the normalized id when it ends with the TextTable.CV()
        /// text, compared ordinally; otherwise the normalized id itself is the result.
        /// </summary>
        private static string BaseBundleKey(string bundleId)
        {
            string normalized = NormalizeKey(bundleId);
            return normalized.EndsWith(TextTable.CV(), StringComparison.Ordinal)
                ? normalized.Substring(0, normalized.Length - 2)
                : normalized;
        }

        /// <summary>
        /// Upper-cases with the invariant culture and keeps only letters and digits, so " my-app 2
        /// " becomes MYAPP2. Index keys and lookup keys both pass through it, which makes matching
        /// blind to case, spaces and punctuation.
        /// </summary>
        private static string NormalizeKey(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            string upper = value.ToUpperInvariant();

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

        /// <summary>
        /// The check and the build both run under SyncRoot, so concurrent first calls build the
        /// catalog once. If reading throws, the fields stay null and the next call tries again.
        /// </summary>
        private static void EnsureCatalog()
        {
            lock (SyncRoot)
            {
                if (EntriesByKey != null)
                {
                    return;
                }

                Dictionary<string, CatalogEntry> byKey = new Dictionary<string, CatalogEntry>(StringComparer.Ordinal);
                Dictionary<string, List<CatalogEntry>> byGroup = new Dictionary<string, List<CatalogEntry>>(StringComparer.Ordinal);
                List<CatalogEntry> all = new List<CatalogEntry>();

                // The catalog is the manifest resource of the executing assembly named by
                // TextTable.Cv(); without it the build throws InvalidOperationException.
                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(TextTable.Cv()))
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException(TextTable.CW());
                    }

                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // The first line is a header and is discarded.
                        reader.ReadLine();
                        string line;

                        while ((line = reader.ReadLine()) != null)
                        {
                            List<string> fields = SplitCsvLine(line);

                            // Rows are skipped silently if they have fewer than four fields, a
                            // fourth field that is not a GUID, or a blank bundle id; columns past
                            // the fourth are ignored.
                            if (fields.Count < 4 || !Guid.TryParse(fields[3], out Guid parsedGuid) || string.IsNullOrWhiteSpace(fields[2]))
                            {
                                continue;
                            }

                            // A row is primary when its bundle id ends with TextTable.CV() or its
                            // display name ends with TextTable.Cw(), ignoring case in both.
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

                            // Groups keep rows in file order, and SelectEntry relies on that order
                            // for its first-entry fallback.
                            if (!byGroup.TryGetValue(entry.BundleGroup, out groupList))
                            {
                                groupList = new List<CatalogEntry>();
                                byGroup.Add(entry.BundleGroup, groupList);
                            }

                            groupList.Add(entry);
                            // Each row is indexed under its normalized bundle id, its normalized
                            // display name and its base bundle key. These keys may coincide, and
                            // AddIndex settles any clash.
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

        /// <summary>
        /// Skips empty keys. The first entry stored under a key keeps it unless a later entry is
        /// primary and the stored one is not, so among primaries the earliest row wins and a
        /// non-primary never replaces a primary.
        /// </summary>
        private static void AddIndex(Dictionary<string, CatalogEntry> index, string key, CatalogEntry entry)
        {
            if (key.Length == 0)
            {
                return;
            }

            CatalogEntry existing;

            if (!index.TryGetValue(key, out existing) || entry.IsPrimary && !existing.IsPrimary)
            {
                index[key] = entry;
            }
        }

        /// <summary>
        /// Splits on commas outside double quotes; a doubled quote inside quotes yields one quote
        /// character, and the enclosing quote marks are dropped. Example: a,"b,""c""",d gives a,
        /// then b,"c", then d. The last field is always added, so an empty line gives one empty
        /// field and a trailing comma adds an empty field.
        /// </summary>
        private static List<string> SplitCsvLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder current = new StringBuilder();
            bool inQuotes = false;

            for (int index = 0; index < line.Length; index++)
            {
                char c = line[index];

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

            fields.Add(current.ToString());
            return fields;
        }
    }
}
