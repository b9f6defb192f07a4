using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace AppleTvRemote
{
    /// <summary>
    /// The driver's licence: a key counts only while the licence server has answered yes to it in
    /// this run. There is no trial and no offline pass: without that answer every feature is
    /// refused.
    /// </summary>
    internal sealed class License
    {
        internal sealed class LicenseConfig
        {
            /// <summary>The product name, which names the licence file.</summary>
            public string qc;
            /// <summary>The licence server's address.</summary>
            public string B;
            /// <summary>The activation path on that server.</summary>
            public string b;
            /// <summary>The organisation id sent with each request.</summary>
            public string C;
            /// <summary>The product id sent with each request.</summary>
            public string c;
            /// <summary>This build's id.</summary>
            public string qd;
            /// <summary>The directory that holds the licence file.</summary>
            public string D;
            /// <summary>Gives this machine's id.</summary>
            public Func<string> qe;
            /// <summary>Sends a request body to a url.</summary>
            public Func<string, string, ActivationResult> qf;
            public Action<string> qg;
            public Action<string> qh;
            /// <summary>Reads a file, null when there is none.</summary>
            public Func<string, string> qk;
            public Action<string, string> ql;
            public Action<string> qm;
        }

        /// <summary>The licence server's answer: the HTTP status (0 when none came), reason and body.</summary>
        internal sealed class ActivationResult
        {
            public int A;
            public string qb;
            public string a;
        }

        private readonly LicenseConfig config;
        private readonly object sync = new object();
        private bool valid;
        private int lastStatus;
        private string status = "not checked";

        public License(LicenseConfig config)
        {
            this.config = config;
        }

        /// <summary>The licence file's name for a product: its letters and digits.</summary>
        public static string C(string productName)
        {
            StringBuilder name = new StringBuilder();
            foreach (char ch in productName ?? string.Empty)
            {
                if (char.IsLetterOrDigit(ch))
                {
                    name.Append(ch);
                }
            }
            return name.Append(".lic").ToString();
        }

        /// <summary>The build id: the assembly's name and version.</summary>
        public static string A(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            return name.Name + "/" + name.Version;
        }

        private string FilePath
        {
            get { return FileStorage.A(config.D, C(config.qc), null); }
        }

        /// <summary>Activates a key: it is stored only when the licence server answers yes.</summary>
        public void a(string key)
        {
            key = (key ?? string.Empty).Trim();
            if (key.Length == 0)
            {
                Refuse("no licence key given");
                return;
            }
            if (Ask(key))
            {
                config.ql(FilePath, key);
            }
        }

        /// <summary>
        /// Loads the stored key and checks it with the licence server; a key the server refuses
        /// is deleted.
        /// </summary>
        public void c()
        {
            string key = (config.qk(FilePath) ?? string.Empty).Trim();
            if (key.Length == 0)
            {
                Refuse("no licence key activated");
                return;
            }
            if (!Ask(key) && lastStatus >= 400 && lastStatus < 500)
            {
                config.qm(FilePath);
            }
        }

        /// <summary>The status text.</summary>
        public string C()
        {
            lock (sync)
            {
                return status;
            }
        }

        /// <summary>True only while the licence is valid; a refused feature is logged.</summary>
        public bool A(string feature)
        {
            lock (sync)
            {
                if (!valid)
                {
                    config.qg("licence refuses " + feature + ": " + status);
                }
                return valid;
            }
        }

        private bool Ask(string key)
        {
            Dictionary<string, string> request = new Dictionary<string, string>
            {
                { "key", key },
                { "organization_id", config.C },
                { "product_id", config.c },
                { "machine", config.qe() },
                { "build", config.qd }
            };
            string url = (config.B ?? string.Empty).TrimEnd('/') + "/" + (config.b ?? string.Empty).TrimStart('/');
            ActivationResult result = config.qf(url, System.Text.Json.JsonSerializer.Serialize(request));
            lastStatus = result.A;
            if (result.A >= 200 && result.A < 300)
            {
                lock (sync)
                {
                    valid = true;
                    status = "licensed";
                }
                config.qg("licence server accepted the key");
                return true;
            }
            Refuse(result.A == 0 ? "no answer from the licence server: " + result.qb : "the licence server refused the key: " + result.A + " " + result.qb);
            return false;
        }

        private void Refuse(string reason)
        {
            lock (sync)
            {
                valid = false;
                status = "not licensed, " + reason;
            }
            config.qh(status);
        }
    }

    internal static class LicenseNative
    {
        /// <summary>
        /// Sends one HTTP request and gives the status, reason and body; any failure gives status
        /// 0 with the reason, never an exception.
        /// </summary>
        public static void SendHttpRequest(string method, string url, string contentType, string accept, string userAgent,
            byte[] body, int timeoutSeconds, bool keepAlive, out int status, out string reason, out string content)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) })
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    request.Content = new ByteArrayContent(body ?? new byte[0]);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    request.Headers.TryAddWithoutValidation("Accept", accept);
                    request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                    request.Headers.ConnectionClose = !keepAlive;
                    using (HttpResponseMessage response = client.Send(request))
                    using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        status = (int)response.StatusCode;
                        reason = response.ReasonPhrase ?? string.Empty;
                        content = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                status = 0;
                reason = ex.Message;
                content = string.Empty;
            }
        }
    }
}
