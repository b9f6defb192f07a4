/*
 * Reads per-app overrides from a JSON file, keyed by bundle id: a display name, an icon URI and a
 * hidden flag. The path comes from FileStorage.A, which creates the directory and copies over a
 * file found only at the legacy location. An absent, empty, oversized or unparsable file gives an
 * empty map rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Resources;

namespace AppleTvRemote
{
    internal static class AppOverrideStore
    {
        private const string OverridesDefaultPath = @"\user\Data\ThirdParty\CleanAppleTVV2\AppOverrides.json";

        /// <summary>
        /// Evaluated on each read, so every access checks the directory, may create it and may copy
        /// the legacy file.
        /// </summary>
        internal static string OverridesFilePath
        {
            get { return FileStorage.A(TextTable.DW(), TextTable.DY(), TextTable.Dy()); }
        }

        /// <summary>
        /// Keys are trimmed bundle ids compared without regard to case; a later entry with the same
        /// key replaces an earlier one, and entries without a bundle id are dropped. A file over
        /// 131072 characters or with more than 200 entries is ignored whole, not cut down.
        /// </summary>
        internal static IDictionary<string, AppOverride> LoadOverrides()
        {
            Dictionary<string, AppOverride> overrides = new Dictionary<string, AppOverride>(StringComparer.OrdinalIgnoreCase);

            try
            {
                string json = FileStorage.B(OverridesFilePath);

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

        /// <summary>
        /// Properties absent from the JSON keep their defaults, null strings and hidden false.
        /// Example: {"apps":[{"bundleId":"x","hidden":true}]} yields one entry under key x with no
        /// display name.
        /// </summary>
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
