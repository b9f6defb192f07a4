/*
 * Runs the driver end to end, one scenario per test. Each test builds a Driver from Harness.cs and
 * acts on its AppleTvV2Entity through configuration items, console lines, UDP datagrams to
 * loopback port 46320, or reflection into private members. It then polls the line logs that
 * Harness collects from the console and from the Apple TV and licence-server processes. A mark is
 * read before each action so that a wait only sees lines written after it, which makes the order
 * mark, act, wait matter. Tests share fixed ports and process-wide logs, so Harness turns off
 * parallel test runs for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AppleTvRemote;
using Crestron.SimplSharp;
using Resources;
using Xunit;

namespace CleanAppleTV.Tests
{
    /// <summary>What the driver does, each end to end through the entity on the host stand-in and the Apple TV stand-in.</summary>
    public class DriverJobTests
    {
        /// <summary>
        /// Sends one UTF-8 datagram to port 46320 from an ephemeral loopback port and returns the
        /// first datagram that comes back as text. The sender of the reply is not checked. With the
        /// 5 s receive timeout, a missing reply throws SocketException instead of hanging the test.
        /// </summary>
        private static string Loopback(string datagram)
        {
            // Binding to port 0 picks a free port, so the reply comes back to this client alone,
            // and disposal releases the port between calls.
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 5000;
                byte[] request = Encoding.UTF8.GetBytes(datagram);
                client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 46320));
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                return Encoding.UTF8.GetString(client.Receive(ref remote));
            }
        }

        /// <summary>Answers one question from the driver on the voice driver's port.</summary>
        private static string AnswerVoiceQuestion(UdpClient voice, string answer)
        {
            // Blocks until the driver sends a question, then replies to the endpoint that Receive
            // filled in. It returns the question so the caller can assert on its text.
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            string question = Encoding.UTF8.GetString(voice.Receive(ref remote));
            byte[] reply = Encoding.UTF8.GetBytes(answer);
            voice.Send(reply, reply.Length, remote);
            return question;
        }

        /// <summary>
        /// Binds the fixed loopback port 46321, where the driver sends its questions. Only one such
        /// client can be bound at a time, so callers dispose it with using. The 15 s timeout covers
        /// the driver's own delay before it asks.
        /// </summary>
        private static UdpClient VoiceDriver()
        {
            UdpClient voice = new UdpClient(new IPEndPoint(IPAddress.Loopback, 46321));
            voice.Client.ReceiveTimeout = 15000;
            return voice;
        }

        [Fact]
        public void DriverStartRegistersConsoleCommandsListensOnLoopbackLogsRefusedLicenceAndPublishesEmptyApps()
        {
            // The mark is taken before the Driver is constructed, so the startup log lines are
            // inside the wait window.
            int mark = Harness.ConsoleMark;
            using (Driver driver = new Driver())
            {
                // Both RunLine results must be non-null, which shows that each console command was
                // registered when the entity was created.
                Assert.NotNull(CrestronConsole.RunLine(TextTable.h()));
                Assert.NotNull(CrestronConsole.RunLine(TextTable.j()));
                Assert.True(Harness.WaitForConsole(mark, TextTable.he() + "not licensed"));
                // No target and no app list exist yet, so this is the fixed node count that
                // WithSession adds app counts to.
                Assert.Equal(2, driver.Entity.MediaDeviceNodes.Count);
                // The reply must echo the tag and sequence number 1 from the request before its
                // payload.
                Assert.StartsWith(TextTable.aW() + "|1|" + TextTable.Bs(), Loopback(TextTable.aW() + "|1|" + TextTable.BF()));
            }
        }

        [Fact]
        public void SettingTheTargetDiscoversTheBoxAndConnects()
        {
            int mark = Harness.DeviceMark;
            int console = Harness.ConsoleMark;
            using (Driver driver = new Driver())
            {
                // Only the box name is given, so the asserted Host below shows that discovery
                // resolved the name to the address the Apple TV process listens on.
                driver.Configure(TextTable.W, Harness.BoxName);
                Assert.True(Harness.WaitForDevice(mark, "driver connected"));
                Assert.Contains(Harness.ConsoleSince(console), line => line.Contains(TextTable.GA() + Harness.BoxName + TextTable.Ga()));
                Assert.Equal(StandIns.StandInTextTable.AppleTvAddress, driver.Client.Host);
                // Another target that nothing answers: resuming must not reconnect to the old box.
                driver.Configure(TextTable.W, "Another Room");
                // The mark is reset after reconfiguring so the earlier "driver connected" line
                // cannot satisfy the wait.
                mark = Harness.DeviceMark;
                driver.Client.Resume();
                // A short wait whose expected result is false: no new connection line may appear
                // within 1.5 s of Resume.
                Assert.False(Harness.WaitForDevice(mark, "driver connected", 1500));
            }
        }

        [Fact]
        public void PairingWithThePinWritesCredentialsAndAWrongPinFailsWritingNothing()
        {
            using (Driver driver = new Driver())
            {
                // A null pin means the Apple TV process's own PIN. Single() also asserts that
                // exactly one credential file was written anywhere under the root.
                Assert.True(driver.Pair(null));
                Assert.Contains(TextTable.GK() + "=", File.ReadAllText(Directory.GetFiles(driver.Root, TextTable.GG() + "*", SearchOption.AllDirectories).Single()));
            }
            // Each Driver gets a fresh root, so this second pairing starts with no credential
            // file.
            using (Driver driver = new Driver())
            {
                Assert.True(driver.Pair("abcd"));
                // After the wrong PIN, the client's status text must become the status prefix
                // followed by "2".
                Assert.True(Harness.WaitFor(() => driver.Client.StatusText == TextTable.FW() + "2"));
                Assert.Empty(Directory.GetFiles(driver.Root, TextTable.GG() + "*", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void ReconnectVerifiesOpensTheEncryptedSessionThenAsksProbeInfoAndAppList()
        {
            int mark = Harness.DeviceMark;
            using (Driver driver = Driver.WithSession())
            {
                // Only Pair-verify and Session lines are kept. "session open" lines are dropped
                // next, so the exact order applies to the five listed steps alone.
                List<string> seen = Harness.DeviceSince(mark).Where(line => line.StartsWith("Pair-verify") || line.StartsWith("Session")).ToList();
                Assert.Equal(new[] { "Pair-verify: started", "Session: session start", "Session: probe", "Session: info request", "Session: app list request" },
                    seen.Where(line => !line.Contains("session open")).ToArray());
                Assert.True(driver.Client.IsSessionOpen);
            }
        }

        [Fact]
        public void AppListPublishesNodesAndRoutesSavesTheSnapshotAndTheSnapshotLoadsWhenTheTargetIsSetAgain()
        {
            // The root outlives the first driver so that the second driver can start from a copy
            // of its files.
            string root;
            using (Driver driver = Driver.WithSession())
            {
                root = driver.Root;
                Assert.Contains(TextTable.aJ() + "com.netflix.Netflix", driver.Entity.MediaDeviceNodes.Keys);
                Assert.Contains(TextTable.aB(), driver.Entity.MediaDeviceAvailableRoutes[TextTable.aa()].VideoSources);
                // The snapshot is saved in the background, so the test polls the snapshot path
                // before disposing. Otherwise the copied root could miss it.
                Assert.True(Harness.WaitFor(() => FileStorage.B(AppSnapshotStore.SnapshotFilePath) != null));
            }
            using (Driver driver = new Driver(null, root))
            {
                // Nothing is awaited after setting the target, so YouTube's node name must come
                // from the snapshot loaded during Configure, not from a later app list.
                driver.Configure(TextTable.W, Harness.BoxName);
                Assert.Equal("YouTube", driver.Entity.MediaDeviceNodes[TextTable.aJ() + "com.google.ios.youtube"].Name);
            }
        }

        [Fact]
        public void OverridesRenameHideAndReiconApps()
        {
            int mark = Harness.DeviceMark;
            using (Driver driver = new Driver(null, Harness.PairedRoot))
            {
                // The override file is written under the paired root before the target is set, so
                // it is already in place when the app list arrives. It has three entries: a
                // rename, a hide and an icon URI.
                FileStorage.a(AppOverrideStore.OverridesFilePath, "{\"apps\":[{\"bundleId\":\"com.netflix.Netflix\",\"displayName\":\"Films\"},"
                    + "{\"bundleId\":\"com.google.ios.youtube\",\"hidden\":true},{\"bundleId\":\"com.example.weather\",\"iconUri\":\"http://icons.invalid/w.png\"}]}");
                driver.Configure(TextTable.W, Harness.BoxName);
                Assert.True(Harness.WaitForDevice(mark, "app list request"));
                // The test waits on the published node count, because nodes appear after the list
                // request is logged.
                Assert.True(Harness.WaitFor(() => driver.Entity.MediaDeviceNodes.Count == 4));
                Assert.Equal("Films", driver.Entity.MediaDeviceNodes[TextTable.aJ() + "com.netflix.Netflix"].Name);
                Assert.False(driver.Entity.MediaDeviceNodes.ContainsKey(TextTable.aJ() + "com.google.ios.youtube"));
                Assert.Equal("http://icons.invalid/w.png", driver.Entity.MediaDeviceNodes[TextTable.aJ() + "com.example.weather"].Icons.Single().Uri);
            }
        }

        [Fact]
        public void KeysPulseSendsPressAndReleaseAndAHeldKeyIsReleasedOnLow()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                // A pulse must produce both a press and a release. The test waits for the release,
                // then checks that a press was logged since the same mark.
                driver.Client.PressKey(HidCommand.Up);
                Assert.True(Harness.WaitForDevice(mark, "key 1 release"));
                Assert.Contains("Session: key 1 press", Harness.DeviceSince(mark));

                mark = Harness.DeviceMark;
                // The Down press is sent straight to the client, and _heldKey is set by
                // reflection. The entity then treats Down as held, and the "Low" command must
                // release it as key 2.
                driver.Client.SendHidAction(HidCommand.Down, HidAction.Press);
                typeof(AppleTvV2Entity).GetField("_heldKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(driver.Entity, (HidCommand?)HidCommand.Down);
                driver.Entity.RunCommand("menuButton:down", "Low");
                Assert.True(Harness.WaitForDevice(mark, "key 2 release"));

                mark = Harness.DeviceMark;
                typeof(AppleTvV2Entity).GetField("_heldKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(driver.Entity, (HidCommand?)HidCommand.Left);
                // OnHoldFailsafe is invoked with no Low command at all, and must still release the
                // held Left key, logged as key 3.
                Harness.Call(driver.Entity, "OnHoldFailsafe", (object)null);
                Assert.True(Harness.WaitForDevice(mark, "key 3 release"));

                int console = Harness.ConsoleMark;
                // The static companion-command path is gated by the licence: its reply starts with
                // the refusal text, and the console logs which key was refused.
                string reply = AppleTvV2Entity.RunCompanionCommand(TextTable.aZ() + " " + TextTable.bO() + " " + TextTable.Bj() + " " + TextTable.az());
                Assert.StartsWith(TextTable.BL(), reply);
                Assert.Contains(Harness.ConsoleSince(console), line => line.Contains("licence refuses " + TextTable.af() + "Down"));
            }
        }

        [Fact]
        public void LaunchesAnAppByBundleIdAndLinksAfterAWakeWithTheReplyReportedBack()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                driver.Client.SelectById("com.netflix.Netflix");
                // The mark is not reset before the link checks, so the wake-key line searched for
                // below may come from anything since this launch.
                Assert.True(Harness.WaitForDevice(mark, "launch app com.netflix.Netflix"));

                int console = Harness.ConsoleMark;
                string link = "https://play.invalid/" + TextTable.n() + "/1";
                // The console command answers at once with a fixed reply. Opening the link happens
                // later, so the test waits for it separately.
                Assert.Equal(TextTable.p(), CrestronConsole.RunLine(TextTable.j() + " " + link));
                Assert.True(Harness.WaitForDevice(mark, "open link " + link));
                Assert.True(Harness.WaitForConsole(console, TextTable.l() + link + TextTable.M()));
                // Key 13 with the wake tag must have been released, showing that a wake is sent
                // around the link.
                Assert.Contains("Session: key 13 release (wake)", Harness.DeviceSince(mark));

                mark = Harness.DeviceMark;
                // The link followed by two further arguments must still be accepted and opened
                // within one second.
                Assert.Equal(TextTable.p(), CrestronConsole.RunLine(TextTable.j() + " " + link + "2 " + TextTable.N() + " tv1"));
                Assert.True(Harness.WaitForDevice(mark, "open link " + link + "2", 1000));

                mark = Harness.DeviceMark;
                string hostLink = "https://www." + TextTable.bz() + "/" + TextTable.n();
                // CompanionLink is called by reflection with a link on another host and must
                // return its reply and open that link.
                Assert.Equal(TextTable.Br(), Harness.Call(driver.Entity, "CompanionLink", hostLink));
                Assert.True(Harness.WaitForDevice(mark, "open link " + hostLink));
            }
        }

        [Fact]
        public void TuneAndQuitRunThroughTheAppSwitcherAndTheVolumeFade()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                // The console command matches the app by the name "Netflix". The test waits for
                // the switcher link to open and for the fade to reach phase 4 at level 20, then
                // requires exactly four log lines for key 7.
                Assert.StartsWith(TextTable.S(), CrestronConsole.RunLine(TextTable.h() + " Netflix"));
                Assert.True(Harness.WaitForDevice(mark, "open link " + TextTable.@is()));
                Assert.True(Harness.WaitForDevice(mark, "volume level 20 phase 4"));
                Assert.Equal(4, Harness.DeviceSince(mark).Count(line => line.StartsWith("Session: key 7")));

                mark = Harness.DeviceMark;
                // Appending the same q() text to both sides makes this equivalent to asserting
                // that the reply equals v().
                Assert.Equal(TextTable.v() + TextTable.q(), CrestronConsole.RunLine(TextTable.i()) + TextTable.q());
                Assert.True(Harness.WaitForDevice(mark, "volume level 20 phase 4"));
                // Quitting runs the same volume fade but must open no link.
                Assert.DoesNotContain(Harness.DeviceSince(mark), line => line.Contains("open link"));
            }
        }

        [Fact]
        public void TextEntryReachesTheBoxAndSearchRunsItsSequence()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                // Typing must clear the existing text before entering the new text. Both lines are
                // checked since the same mark.
                Assert.Equal(TextTable.bV(), Harness.Call(driver.Entity, "CompanionType", "hello"));
                Assert.True(Harness.WaitForDevice(mark, "text entered 'hello'"));
                Assert.Contains("Session: text cleared", Harness.DeviceSince(mark));

                mark = Harness.DeviceMark;
                // Five key=value pairs separated by ';'. The second value is empty and the last
                // three are 0.
                string options = TextTable.bf() + "=" + TextTable.bn() + ";" + TextTable.bG() + "=;" + TextTable.bH() + "=0;" + TextTable.bI() + "=0;" + TextTable.bi() + "=0";
                // The argument is the bundle id, then the options, then the remaining words as the
                // query "find me". The reply is the search prefix plus the bundle id.
                Assert.Equal(TextTable.bE() + "com.netflix.Netflix", Harness.Call(driver.Entity, "CompanionSearch", "com.netflix.Netflix " + options + " find me"));
                // The search sequence has many steps, so the timeout is raised to 20 s.
                Assert.True(Harness.WaitForDevice(mark, "text entered 'find me'", 20000));
                List<string> keys = Harness.DeviceSince(mark).Where(line => line.Contains(" press") || line.Contains("launch")).ToList();
                // The presses and launches must occur in exactly this order, with the app launched
                // twice.
                Assert.Equal(new[] { "Session: launch app com.netflix.Netflix", "Session: key 7 press", "Session: key 7 press", "Session: key 1 press",
                    "Session: key 1 press", "Session: launch app com.netflix.Netflix", "Session: key 6 press", "Session: key 1 press" }, keys);
            }
        }

        [Fact]
        public void WakeComesBeforeALaunchAndSleepWaitsAndIsVetoedByRecentActivity()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                int console = Harness.ConsoleMark;
                // QueueWake is called by reflection. The power state must already be PoweringOn
                // when the call returns, before any key reaches the box.
                Harness.Call(driver.Entity, "QueueWake", "com.google.ios.youtube", null, false);
                Assert.Equal(DevicePowerState.PoweringOn, driver.Entity.DevicePowerState);
                // A non-forced sleep is scheduled right after the wake. The launch that follows
                // counts as recent activity, and the console must report that the "test" sleep was
                // refused.
                Harness.Call(driver.Entity, "ScheduleSleep", "test", false);
                Assert.True(Harness.WaitForDevice(mark, "launch app com.google.ios.youtube"));
                Assert.Contains("Session: key 13 release (wake)", Harness.DeviceSince(mark));
                Assert.Equal(DevicePowerState.On, driver.Entity.DevicePowerState);
                Assert.True(Harness.WaitForConsole(console, TextTable.Bv() + "test" + TextTable.BW()));

                // A forced sleep ignores recent activity. The sleep key is released and the state
                // ends Off.
                Harness.Call(driver.Entity, "ScheduleSleep", "forced", true);
                Assert.True(Harness.WaitForDevice(mark, "key 12 release (sleep)"));
                Assert.Equal(DevicePowerState.Off, driver.Entity.DevicePowerState);
            }
        }

        [Fact]
        public void SleepAsksTheRoomWhichVetoesOrLetsItProceed()
        {
            using (UdpClient voice = VoiceDriver())
            using (Driver driver = Driver.WithSession())
            {
                // The pause lets just over three seconds pass after session setup before the
                // non-forced sleep is scheduled.
                Thread.Sleep(3100);
                int console = Harness.ConsoleMark;
                Harness.Call(driver.Entity, "ScheduleSleep", "idle", false);
                // The driver's question must equal the expected text. The first answer makes the
                // room veto the sleep, which the console confirms.
                Assert.Equal(TextTable.bB(), AnswerVoiceQuestion(voice, TextTable.bC() + "|" + TextTable.Bx()));
                Assert.True(Harness.WaitForConsole(console, TextTable.Bv() + "idle" + TextTable.BY()));

                int mark = Harness.DeviceMark;
                Harness.Call(driver.Entity, "ScheduleSleep", "idle", false);
                // A different answer lets the second sleep go ahead, so the sleep key is released.
                AnswerVoiceQuestion(voice, TextTable.bC() + "|" + TextTable.Bz());
                Assert.True(Harness.WaitForDevice(mark, "key 12 release (sleep)"));
            }
        }

        [Fact]
        public void LicenceRefusesGatedCommandsAndTheActivationOfAKey()
        {
            using (Driver driver = Driver.WithSession())
            {
                int mark = Harness.DeviceMark;
                int console = Harness.ConsoleMark;
                // Four gated entity commands follow, and the loopback command below makes a fifth,
                // matching the five refusals counted afterwards.
                driver.Entity.RunCommand("devicePower:on", null);
                driver.Entity.RunCommand("devicePower:off", null);
                driver.Entity.RunCommand("menuButton:select", "Pulse");
                driver.Entity.RunCommand("mediaDevice:route", new Dictionary<string, MediaDeviceActiveRoute>
                {
                    { TextTable.aa(), new MediaDeviceActiveRoute(TextTable.aJ() + "com.netflix.Netflix", TextTable.aJ() + "com.netflix.Netflix") }
                });
                Assert.Equal(TextTable.aW() + "|2|" + TextTable.Ba(), Loopback(TextTable.aW() + "|2|" + TextTable.BB()));
                Assert.Equal(5, Harness.ConsoleSince(console).Count(line => line.Contains("licence refuses")));

                // Activating a key makes the licence server refuse it, and the licence state must
                // then carry the 403 status.
                driver.Configure(TextTable.X, "KEY-1");
                Assert.True(Harness.WaitForDevice(mark, "Licence server: refused"));
                Assert.Contains("403", LicenseService.License.C());
                // After 1.5 s, no Session line may have appeared and power must still be Off, so a
                // refused activation neither opens a session nor powers on.
                Thread.Sleep(1500);
                Assert.DoesNotContain(Harness.DeviceSince(mark), line => line.StartsWith("Session"));
                Assert.Equal(DevicePowerState.Off, driver.Entity.DevicePowerState);
            }
        }

        [Fact]
        public void ConsoleCommandsAnswerBadLinksUnknownAppsAndAMissingTarget()
        {
            using (Driver driver = new Driver())
            {
                // A text that is not a link and a file: link both get the same rejection.
                Assert.Equal(TextTable.O(), CrestronConsole.RunLine(TextTable.j() + " no-link"));
                Assert.Equal(TextTable.O(), CrestronConsole.RunLine(TextTable.j() + " file:///tmp/" + TextTable.n()));
                // A well-formed https link gets a different answer here, because this driver has
                // no target set.
                Assert.Equal(TextTable.P(), CrestronConsole.RunLine(TextTable.j() + " https://x.invalid/" + TextTable.n()));
                Assert.StartsWith(TextTable.Q(), CrestronConsole.RunLine(TextTable.h() + " nothing-like-it"));
                Assert.Equal(TextTable.V(), CrestronConsole.RunLine(TextTable.i()));
                Assert.Equal(TextTable.ax() + TextTable.q(), CrestronConsole.RunLine(TextTable.at()));
            }
        }

        [Fact]
        public void LoopbackCommandsArePlainOrAddressedToABox()
        {
            using (Driver living = new Driver())
            {
                living.Configure(TextTable.W, Harness.BoxName);
                // The tag appended with "x" and the numbers 3 to 7 keep each reply
                // distinguishable.
                string tag = TextTable.av() + "x";
                Assert.StartsWith(tag + "|3|" + TextTable.Bs() + Harness.BoxName, Loopback(tag + "|3|" + Harness.BoxName + "|" + TextTable.BF()));
                // With only one driver running, a request addressed to an unknown box name is
                // still answered by that driver under its own name.
                Assert.StartsWith(tag + "|4|" + TextTable.Bs() + Harness.BoxName, Loopback(tag + "|4|Nowhere|" + TextTable.BF()));
                using (Driver kitchen = new Driver())
                {
                    kitchen.Configure(TextTable.W, "Kitchen");
                    Assert.StartsWith(tag + "|5|" + TextTable.Bs() + "Kitchen", Loopback(tag + "|5|Kitchen|" + TextTable.BF()));
                    // Once a second driver exists, the unknown name instead gets an exact reply
                    // naming "Nowhere".
                    Assert.Equal(tag + "|6|" + TextTable.aY() + "Nowhere" + TextTable.Y(), Loopback(tag + "|6|Nowhere|" + TextTable.BF()));
                }
                // A datagram without the expected fields is answered with an error text that
                // repeats the input.
                Assert.StartsWith(TextTable.aW() + "|7|" + TextTable.BH() + "nonsense", Loopback(TextTable.aW() + "|7|nonsense"));
            }
        }

        [Fact]
        public void PowerOnTellsTheVoiceDriverWhichClaimsTheBoxWhenItAnswers()
        {
            using (UdpClient voice = VoiceDriver())
            using (Driver driver = new Driver())
            {
                driver.Configure(TextTable.W, Harness.BoxName);
                int console = Harness.ConsoleMark;
                driver.Entity.RunCommand("devicePower:on", null);
                // Powering on must send the voice driver a question that includes the port 46320.
                // Answering it makes the entity log the claim and set _claimedVoice.
                Assert.StartsWith(TextTable.iM() + "46320", AnswerVoiceQuestion(voice, "ok " + TextTable.im()));
                Assert.True(Harness.WaitForConsole(console, TextTable.iN()));
                Assert.True((bool)Harness.Field(driver.Entity, "_claimedVoice"));
            }
        }

        [Fact]
        public void BundledIconsArePublishedOnceAndOnlyWhenTheirNamesAreKnown()
        {
            int console = Harness.ConsoleMark;
            // The text table is shared by the whole process, so it is cloned before the change and
            // restored in finally even when an assertion fails.
            string[] cache = TextTable.Cache;
            string data = Path.Combine(Path.GetTempPath(), "cleanappletv-tests", Guid.NewGuid().ToString("N"));
            string published = Path.Combine(data, "published");
            Directory.CreateDirectory(Path.Combine(data, TextTable.aP()));
            // Two icons carry the recognised prefixes and other.png carries neither. The published
            // folder already holds b.png with different contents.
            File.WriteAllText(Path.Combine(data, TextTable.aP(), TextTable.aq() + "a.png"), "a");
            File.WriteAllText(Path.Combine(data, TextTable.aP(), TextTable.aR() + "b.png"), "b");
            File.WriteAllText(Path.Combine(data, TextTable.aP(), "other.png"), "c");
            Directory.CreateDirectory(published);
            File.WriteAllText(Path.Combine(published, TextTable.aR() + "b.png"), "kept");
            try
            {
                TextTable.Cache = (string[])cache.Clone();
                // This entry of the cloned table is pointed at the test's published folder.
                TextTable.Cache[83] = published;
                using (new Driver(data))
                {
                    // Only the two prefixed icons end up published, and other.png is skipped.
                    Assert.Equal(new[] { TextTable.aq() + "a.png", TextTable.aR() + "b.png" }, Directory.GetFiles(published).Select(Path.GetFileName).OrderBy(n => n));
                    // The existing b.png keeps its contents, so files that are already published
                    // are not overwritten.
                    Assert.Equal("kept", File.ReadAllText(Path.Combine(published, TextTable.aR() + "b.png")));
                }
            }
            finally
            {
                TextTable.Cache = cache;
            }
        }

        [Fact]
        public void DisposeStopsTheClientAndLeavesTheConsoleWithoutATarget()
        {
            // No using block here, because the test needs lines logged after Dispose returns.
            Driver driver = Driver.WithSession();
            int mark = Harness.DeviceMark;
            int console = Harness.ConsoleMark;
            driver.Dispose();
            Assert.True(Harness.WaitForDevice(mark, "connection closed"));
            // After disposal, the console reports that there is no target for the box, and link
            // commands get the reply for a missing target.
            Assert.Contains(Harness.ConsoleSince(console), line => line.Contains(TextTable.x() + TextTable.Y() + Harness.BoxName));
            Assert.Equal(TextTable.o(), CrestronConsole.RunLine(TextTable.j() + " https://x.invalid/" + TextTable.n()));
        }
    }
}
