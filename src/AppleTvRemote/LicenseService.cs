/*
 * Creates one shared License on first use and sends the driver's activate, status and check calls
 * to it. The License's config is built from this host's pieces: an Ethernet parameter as the
 * machine id, LicenseNative for the HTTP call, ErrorLog for notices and errors, and FileStorage to
 * read, write and delete the key file.
 */
using Crestron.SimplSharp;
using Resources;

namespace AppleTvRemote
{
    internal static class LicenseService
    {

        internal const string LicenseKeyField = "LicenseKey";

        private static readonly object SyncRoot = new object();
        private const string ApiUrl = "https://api.polar.sh";
        private const string OrganizationId = "YOUR_ORGANIZATION_ID";
        private const string ProductId = "YOUR_PRODUCT_ID";
        private const string ProductName = "CleanAppleTV";
        private static License license;

        internal static License License
        {
            get
            {
                // The lock ensures that callers racing on first use all get one instance.
                lock (SyncRoot)
                {
                    if (license == null)
                    {
                        FileStorage.A(TextTable.DW(), License.C(TextTable.hC()), null);
                        license = new License(new License.LicenseConfig()
                        {
                            qc = TextTable.hC(),
                            B = TextTable.hc(),
                            b = TextTable.hD(),
                            C = TextTable.hd(),
                            c = TextTable.hE(),
                            qd = License.A(typeof(LicenseService).Assembly),
                            D = TextTable.DW(),
                            qe = GetMacAddress,
                            qf = SendRequest,
                            qg = message => ErrorLog.Notice(TextTable.t() + message),
                            qh = message => ErrorLog.Error(TextTable.t() + message),
                            qk = FileStorage.B,
                            ql = FileStorage.a,
                            qm = FileStorage.b,
                        });
                    }

                    return license;
                }
            }
        }

        internal static void ActivateLicense(string message) { License.a(message); }
        /// <summary>
        /// License.c() sends the stored key to the licence server before the status is read. This
        /// call therefore waits on the network, and a 4xx refusal deletes the stored key.
        /// </summary>
        internal static void LogLicenseStatus() { License.c(); ErrorLog.Notice(TextTable.he() + License.C()); }
        /// <summary>
        /// Gives false until a server check has succeeded in this run; the argument becomes the
        /// feature text in License.A's refusal log.
        /// </summary>
        internal static bool ValidateLicense(string key) { return License.A(key); }

        private static string GetMacAddress()
        {
            short adapter = CrestronEthernetHelper.GetAdapterdIdForSpecifiedAdapterType((EthernetAdapterType)1);
            return CrestronEthernetHelper.GetEthernetParameter((CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET)21, adapter);
        }

        private static License.ActivationResult SendRequest(string url, string body)
        {
            int status;
            string reason, content;
            // Uses a fifteen-second timeout and closes the connection. A failed send returns
            // status 0, which License reports as no answer.
            LicenseNative.SendHttpRequest(TextTable.D(), url, TextTable.hF(), TextTable.hf(), TextTable.hf(), System.Text.Encoding.UTF8.GetBytes(body), 15, false, out status, out reason, out content);
            return new License.ActivationResult { A = status, qb = reason, a = content };
        }
    }
}
