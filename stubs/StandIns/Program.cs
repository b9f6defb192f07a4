// Runs the stand-ins that the driver talks to here: the Apple TV and the refusing licence server.
using System;
using System.Threading;

namespace StandIns
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StandInTextTable.Fill();
            using (LicenseServerStandIn licenseServer = new LicenseServerStandIn(StandInTextTable.LicenseServerUrl, Console.WriteLine))
            using (AppleTvStandIn appleTv = new AppleTvStandIn(args.Length > 0 ? args[0] : "Living Room", StandInTextTable.AppleTvAddress, Console.WriteLine))
            {
                licenseServer.Start();
                appleTv.Start();
                Console.WriteLine("Licence server stand-in on " + StandInTextTable.LicenseServerUrl + "; Ctrl+C ends.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
