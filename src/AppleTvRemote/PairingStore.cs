/*
 * Persists pairing credentials as a UTF-8 text file of key=value lines, with key bytes stored as
 * Base64. Load parses the file into Credentials, Save writes all fields and then adopts the saved
 * object, and DeleteStore removes the file. Each of these clears or replaces the Credentials field
 * that HasCredentials checks. BuildStorePath derives the file name from a sanitized device name.
 * Errors in Load and DeleteStore are only logged, while Save logs and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crestron.SimplSharp.CrestronIO;

namespace AppleTvRemote {
    internal sealed class PairingStore {
        private const string DefaultDirectory = "\\user\\Data\\ThirdParty\\ValdeBex\\CleanAppleTV\\AppleTv";

        private string filePath;

        private PairingCredentials credentials;

        /// <summary>
        /// Optional sink for formatted log lines; null disables logging.
        /// </summary>
        public Action<string> Logger;

        public string FilePath { get { return this.filePath; } private set { this.filePath = value; } }
        public PairingCredentials Credentials { get { return this.credentials; } private set { this.credentials = value; } }

        /// <summary>
        /// True only when client id, device id and all three keys are non-empty;
        /// Identifier and Timestamp are not required.
        /// </summary>
        public bool HasCredentials {
            get {
                return this.Credentials != null && !string.IsNullOrEmpty(this.Credentials.ClientId) && !string.IsNullOrEmpty(this.Credentials.DeviceId) && this.Credentials.PublicKey != null && this.Credentials.PublicKey.Length != 0 && this.Credentials.PrivateKey != null && this.Credentials.PrivateKey.Length != 0 && this.Credentials.DeviceKey != null && this.Credentials.DeviceKey.Length != 0;
            }
        }

        public PairingStore(string filePath) {
            this.FilePath = filePath;
        }

        /// <summary>
        /// A null or empty name falls back to the Gf() default before sanitizing.
        /// </summary>
        public static string BuildStorePath(string name) {
            string safeName = Sanitize(string.IsNullOrEmpty(name) ? Resources.TextTable.Gf() : name);
            return FileStorage.A(Resources.TextTable.DW(), Resources.TextTable.GG() + safeName + Resources.TextTable.Gg(), null);
        }

        /// <summary>
        /// Credentials is cleared first, so a missing file or any error leaves it null. Lines split
        /// at the first '=', and keys and values are trimmed, with keys matched ignoring case.
        /// Lines with no '=' or starting with it are skipped, and a later duplicate key wins. A
        /// file lacking some keys still yields an object with empty strings and empty arrays, which
        /// HasCredentials reports as incomplete.
        /// </summary>
        public void Load() {
            this.Credentials = null;
            try {
                if (string.IsNullOrEmpty(this.FilePath) || !File.Exists(this.FilePath)) {
                    this.Log(Resources.TextTable.GH());
                }
                else {
                    string[] lines = PairingStore.ReadAllLines(this.FilePath);
                    Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < lines.Length; i++) {
                        string line = lines[i];
                        if (!string.IsNullOrEmpty(line)) {
                            int separator = line.IndexOf('=');
                            if (separator > 0) {
                                string key = line.Substring(0, separator).Trim();
                                string value = line.Substring(separator + 1).Trim();
                                fields[key] = value;
                            }
                        }
                    }
                    PairingCredentials loaded = new PairingCredentials();
                    loaded.Identifier = GetString(fields, Resources.TextTable.W());
                    loaded.DeviceId = GetString(fields, Resources.TextTable.Gh());
                    // Malformed Base64 makes GetBytes throw, and the catch below then leaves
                    // Credentials null.
                    loaded.DeviceKey = GetBytes(fields, Resources.TextTable.GI());
                    loaded.ClientId = GetString(fields, Resources.TextTable.Gi());
                    loaded.PublicKey = GetBytes(fields, Resources.TextTable.GJ());
                    loaded.PrivateKey = GetBytes(fields, Resources.TextTable.Gj());
                    loaded.Timestamp = GetString(fields, Resources.TextTable.GK());
                    this.Credentials = loaded;
                    if (this.HasCredentials) {
                        this.Log(Resources.TextTable.Gk(), this.FilePath);
                    }
                    else {
                        this.Log(Resources.TextTable.GL(), this.FilePath);
                    }
                }
            }
            catch (Exception ex) {
                this.Credentials = null;
                this.Log(Resources.TextTable.Gl(), ex.ToString());
            }
        }

        /// <summary>
        /// Throws on null. The directory is created if needed, and an empty Timestamp is filled
        /// with the current UTC time, which changes the caller's object. The file is overwritten,
        /// not appended. Credentials is replaced only after the write succeeds, and a failure is
        /// logged and rethrown.
        /// </summary>
        public void Save(PairingCredentials credentials) {
            if (credentials == null) {
                throw new ArgumentNullException(Resources.TextTable.GM());
            }
            try {
                string directory = PairingStore.GetDirectory(this.FilePath);
                if (!Directory.Exists(directory)) {
                    Directory.CreateDirectory(directory);
                }
                if (string.IsNullOrEmpty(credentials.Timestamp)) {
                    credentials.Timestamp = DateTime.UtcNow.ToString(Resources.TextTable.Gm());
                }
                List<string> lines = new List<string>();
                lines.Add(Resources.TextTable.GN());
                lines.Add(Resources.TextTable.Gn() + PairingStore.OrEmpty(credentials.Identifier));
                lines.Add(Resources.TextTable.GO() + PairingStore.OrEmpty(credentials.DeviceId));
                // Null or empty arrays are written as an empty value, which GetBytes reads back as
                // an empty array.
                lines.Add(Resources.TextTable.Go() + ToBase64(credentials.DeviceKey));
                lines.Add(Resources.TextTable.GP() + PairingStore.OrEmpty(credentials.ClientId));
                lines.Add(Resources.TextTable.Gp() + ToBase64(credentials.PublicKey));
                lines.Add(Resources.TextTable.GQ() + ToBase64(credentials.PrivateKey));
                lines.Add(Resources.TextTable.Gq() + PairingStore.OrEmpty(credentials.Timestamp));
                PairingStore.WriteAllLines(this.FilePath, lines.ToArray());
                this.Credentials = credentials;
                this.Log(Resources.TextTable.GR(), this.FilePath);
            }
            catch (Exception ex) {
                this.Log(Resources.TextTable.Gr(), ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Credentials is cleared before the delete, so it stays null even if deletion fails;
        /// errors are logged, not thrown.
        /// </summary>
        public void DeleteStore() {
            try {
                this.Credentials = null;
                if (!string.IsNullOrEmpty(this.FilePath) && File.Exists(this.FilePath)) {
                    File.Delete(this.FilePath);
                    this.Log(Resources.TextTable.GS(), this.FilePath);
                }
                else {
                    this.Log(Resources.TextTable.Gs());
                }
            }
            catch (Exception ex) {
                this.Log(Resources.TextTable.GT(), ex.ToString());
            }
        }

        /// <summary>
        /// Each character outside ASCII letters and digits becomes '_', so 'Den 2!' becomes
        /// 'Den_2_' at this step. The loop then replaces Gt() with GU() until no occurrence
        /// remains. Underscores are then trimmed from both ends, and an empty result becomes the
        /// Gf() default.
        /// </summary>
        private static string Sanitize(string name) {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++) {
                char c = name[i];
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) {
                    builder.Append(c);
                }
                else {
                    builder.Append('_');
                }
            }
            string result;
            for (result = builder.ToString(); result.IndexOf(Resources.TextTable.Gt(), StringComparison.Ordinal) >= 0; result = result.Replace(Resources.TextTable.Gt(), Resources.TextTable.GU())) {
            }
            result = result.Trim('_');
            if (string.IsNullOrEmpty(result)) {
                result = Resources.TextTable.Gf();
            }
            return result;
        }

        /// <summary>
        /// Returns the text before the last backslash. A null or empty path, or one whose last
        /// backslash is missing or at position 0, yields the Gu() fallback.
        /// </summary>
        private static string GetDirectory(string path) {
            if (string.IsNullOrEmpty(path)) {
                return Resources.TextTable.Gu();
            }
            int separator = path.LastIndexOf('\\');
            if (separator <= 0) {
                return Resources.TextTable.Gu();
            }
            return path.Substring(0, separator);
        }

        private static string GetString(Dictionary<string, string> fields, string key) {
            string result;
            if (fields.TryGetValue(key, out result)) {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// A missing or empty value gives an empty array rather than null.
        /// </summary>
        private static byte[] GetBytes(Dictionary<string, string> fields, string key) {
            string value;
            if (!fields.TryGetValue(key, out value) || string.IsNullOrEmpty(value)) {
                return new byte[0];
            }
            return Convert.FromBase64String(value);
        }

        private static string ToBase64(byte[] bytes) {
            if (bytes != null && bytes.Length != 0) {
                return Convert.ToBase64String(bytes);
            }
            return string.Empty;
        }

        private static string OrEmpty(string text) {
            return text ?? string.Empty;
        }

        /// <summary>
        /// Reads every line as UTF-8 until the end of the stream.
        /// </summary>
        private static string[] ReadAllLines(string path) {
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    lines.Add(line);
                }
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Opens with append false, so any existing file is replaced; a null array leaves an empty
        /// file.
        /// </summary>
        private static void WriteAllLines(string path, string[] lines) {
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8)) {
                if (lines != null) {
                    for (int i = 0; i < lines.Length; i++) {
                        writer.WriteLine(lines[i]);
                    }
                }
            }
        }

        private void Log(string format, params object[] args) {
            Action<string> action = this.Logger;
            if (action != null) {
                action(string.Format(format, args));
            }
        }
    }
}
