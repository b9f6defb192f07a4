/*
 * Provides the shared setup for all driver tests, built once per process. The static constructor
 * finds a free port for the licence server, fills the string table, redirects Console into a line
 * list, and starts the licence-server and Apple TV processes, both logging into a second list.
 * Tests read marks from these lists and poll them with the Wait helpers. Driver wraps one entity
 * per test with a fresh processor root, published through the CRESTRON_ROOT environment variable.
 * These process-wide settings are why test parallelism is disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using CleanAppleTV;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Resources;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CleanAppleTV.Tests
{
    /// <summary>
    /// One process-wide setup: the stand-in string table, the Apple TV and licence-server stand-ins,
    /// and the console lines that the processor's log writes.
    /// </summary>
    internal static class Harness
    {
        public const string BoxName = "Living Room";
        /// <summary>
        /// Both lists are locked on themselves by every reader and writer, including the marks.
        /// </summary>
        private static readonly List<string> consoleLines = new List<string>();
        private static readonly List<string> deviceLines = new List<string>();
        public static readonly AppleTvStandIn AppleTv;
        public static readonly LicenseServerStandIn LicenseServer;

        static Harness()
        {
            // The listener only obtains a free port number. It is stopped before the licence
            // server is started with that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Environment.SetEnvironmentVariable("LICENSE_SERVER_PORT", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
            probe.Stop();
            StandInTextTable.Fill();
            // Console output is redirected before the servers start, so no console line is missed.
            Console.SetOut(new LineWriter(consoleLines));
            LicenseServer = new LicenseServerStandIn(StandInTextTable.LicenseServerUrl, Record(deviceLines));
            LicenseServer.Start();
            AppleTv = new AppleTvStandIn(BoxName, StandInTextTable.AppleTvAddress, Record(deviceLines));
            AppleTv.Start();
        }

        /// <summary>
        /// Paired credentials are created once, and later tests copy them through NewProcessorRoot.
        /// </summary>
        private static string pairedRoot;

        /// <summary>Gives a fresh processor file system for one test, a copy of copyFrom if given.</summary>
        public static string NewProcessorRoot(string copyFrom = null)
        {
            // The copy keeps relative paths. CRESTRON_ROOT is set process-wide, so the most
            // recently created Driver's root is the one in force.
            string root = Path.Combine(Path.GetTempPath(), "cleanappletv-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            if (copyFrom != null)
            {
                foreach (string file in Directory.GetFiles(copyFrom, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(root, Path.GetRelativePath(copyFrom, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
            Environment.SetEnvironmentVariable("CRESTRON_ROOT", root);
            return root;
        }

        /// <summary>A processor file system holding credentials that the Apple TV stand-in knows.</summary>
        public static string PairedRoot
        {
            get
            {
                // There is no lock here, which relies on tests running one at a time.
                if (pairedRoot == null)
                {
                    using (Driver driver = new Driver())
                    {
                        Assert.True(driver.Pair(null));
                        pairedRoot = driver.Root;
                    }
                }
                return pairedRoot;
            }
        }

        /// <summary>
        /// Accepts a Type for static methods or an instance. It picks the first method matching the
        /// name and argument count, so overloads with the same count are not told apart. Unwrapping
        /// TargetInvocationException lets tests see the real exception.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo info = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Looks up a non-public instance field on the runtime type only. A private field declared
        /// on a base class is not found and causes a NullReferenceException.
        /// </summary>
        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// A mark is the current line count. Passing it to ConsoleSince or DeviceSince returns only
        /// the lines added afterwards.
        /// </summary>
        public static int ConsoleMark { get { lock (consoleLines) return consoleLines.Count; } }

        public static int DeviceMark { get { lock (deviceLines) return deviceLines.Count; } }

        public static List<string> ConsoleSince(int mark)
        {
            lock (consoleLines) return consoleLines.Skip(mark).ToList();
        }

        public static List<string> DeviceSince(int mark)
        {
            lock (deviceLines) return deviceLines.Skip(mark).ToList();
        }

        /// <summary>Waits for a line containing the text in what the Apple TV or licence server printed.</summary>
        public static bool WaitForDevice(int mark, string text, int timeoutMs = 10000)
        {
            return WaitFor(() => DeviceSince(mark).Any(line => line.Contains(text)), timeoutMs);
        }

        public static bool WaitForConsole(int mark, string text, int timeoutMs = 10000)
        {
            return WaitFor(() => ConsoleSince(mark).Any(line => line.Contains(text)), timeoutMs);
        }

        /// <summary>
        /// Checks the condition first, so a condition already true returns at once. It then polls
        /// every 50 ms and returns false only after the deadline has passed with the condition
        /// still false. For example, 1500 ms allows about 30 polls.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        private static Action<string> Record(List<string> lines)
        {
            return line => { lock (lines) lines.Add(line); };
        }

        /// <summary>
        /// Splits output on '\n' only, so a '\r' stays at the end of a line. A partial line is not
        /// listed until its newline arrives. Write(string) holds the lock and re-enters it per
        /// character, which Monitor allows.
        /// </summary>
        private sealed class LineWriter : TextWriter
        {
            private readonly List<string> lines;
            private readonly StringBuilder current = new StringBuilder();

            public LineWriter(List<string> lines)
            {
                this.lines = lines;
            }

            public override Encoding Encoding { get { return Encoding.UTF8; } }

            public override void Write(char value)
            {
                lock (lines)
                {
                    if (value == '\n')
                    {
                        lines.Add(current.ToString());
                        current.Clear();
                    }
                    else
                    {
                        current.Append(value);
                    }
                }
            }

            public override void Write(string value)
            {
                lock (lines)
                {
                    foreach (char c in value ?? string.Empty) Write(c);
                }
            }
        }
    }

    /// <summary>The driver host's part for one test: an entity, what it reports, and its configuration.</summary>
    internal sealed class Driver : IDisposable
    {
        public readonly AppleTvV2Entity Entity;
        public readonly string DataDirectory;

        public readonly string Root;

        public Driver(string dataDirectory = null, string copyRoot = null)
        {
            Root = Harness.NewProcessorRoot(copyRoot);
            // All drivers without their own data directory share this one path.
            DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "cleanappletv-tests", "no-driver-data");
            Entity = new AppleTvV2Entity(new DriverControllerCreationArgs(DataDirectory), new DriverImplementationResources());
        }

        /// <summary>
        /// Item is a function returning the configuration key, and the value is applied to the
        /// running entity.
        /// </summary>
        public void Configure(Func<string> item, string value)
        {
            Entity.ConfigurationController.ApplyConfiguration(DataDrivenConfigurationController.ApplyConfigurationAction.ApplyToRuntime, "test",
                new Dictionary<string, DriverEntityValue?> { { item(), new DriverEntityValue(value) } });
        }

        internal AppleTvRemote.AppleTvClient Client
        {
            get { return (AppleTvRemote.AppleTvClient)Harness.Field(Entity, "_client"); }
        }

        /// <summary>A driver whose client holds an open session with the Apple TV stand-in.</summary>
        public static Driver WithSession(string dataDirectory = null)
        {
            // The mark is read before construction so the app list request sent during connection
            // is inside the wait window. The node count must then reach the fixed nodes plus every
            // app the Apple TV process lists.
            int mark = Harness.DeviceMark;
            Driver driver = new Driver(dataDirectory, Harness.PairedRoot);
            driver.Configure(TextTable.W, Harness.BoxName);
            Assert.True(Harness.WaitForDevice(mark, "app list request"));
            Assert.True(Harness.WaitFor(() => driver.Entity.MediaDeviceNodes.Count == 2 + Harness.AppleTv.Apps.Count));
            return driver;
        }

        /// <summary>Sets the target, and gives the PIN (the stand-in's when pin is null) once it is shown.</summary>
        public bool Pair(string pin)
        {
            // Returns true when the expected outcome occurs. With the right PIN, one credential
            // file appears. With a given PIN, the Apple TV process reports a wrong PIN. It returns
            // false if no PIN prompt appears or the client never waits for one.
            int mark = Harness.DeviceMark;
            Configure(TextTable.W, Harness.BoxName);
            if (!Harness.WaitForDevice(mark, "PIN") || !Harness.WaitFor(() => Client.IsAwaitingPin))
            {
                return false;
            }
            Configure(TextTable.w, pin ?? Harness.AppleTv.Pin);
            return pin == null ? Harness.WaitFor(() => Directory.GetFiles(Root, TextTable.GG() + "*", SearchOption.AllDirectories).Length == 1)
                : Harness.WaitForDevice(mark, "wrong PIN");
        }

        public void Dispose()
        {
            Entity.Dispose();
        }
    }
}
