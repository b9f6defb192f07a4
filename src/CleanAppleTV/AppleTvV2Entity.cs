/*
 * Drives one streaming box per instance through an AppleTvClient session and exposes it to the
 * platform as a media device, with one route node per discovered app plus an input node, power
 * commands and menu-button commands. Configuration supplies the target name, a pairing PIN and a
 * license; a new target republishes the stored app list, and the client's live list later replaces
 * it and is saved. Launches and power-on go through a timer-driven wake sequence, while power-off
 * and sleep requests go through a delayed timer that can ask a peer on a loopback UDP port whether
 * the room is occupied. A process-wide list of live instances, guarded by DeepLinkConsoleSync,
 * lets static console commands and a loopback UDP listener run a small text protocol against a
 * chosen instance; per-instance state sits under _sync. Long key sequences for searching and
 * closing apps run on background threads and stop once a shared serial number moves on.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using AppleTvRemote;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Crestron.DeviceDrivers.SDK.Util.MediaServiceDatabase;
using Crestron.SimplSharp;
using Resources;

namespace CleanAppleTV
{
    /// <summary>
    /// The base constructor receives the same TextTable.H() value that the constructor passes to
    /// DataDrivenConfigurationControllerArgs.FromResources, and the EntityProperty and
    /// EntityCommand attributes below publish the media, power and menu-button members under the
    /// ids they name.
    /// </summary>
    public sealed class AppleTvV2Entity : ReflectedAttributeDriverEntity
    {
        /// <summary>
        /// Serialized shape that pairs a target name with its app list; the stored keys come from
        /// the DataMember names, so renaming the C# properties leaves existing data readable while
        /// changing a Name value does not.
        /// </summary>
        [DataContract]
        internal sealed class AppSnapshot
        {
            [DataMember(Name = "targetName")]
            public string TargetName { get; set; }

            [DataMember(Name = "apps")]
            public List<DiscoveredApp> Apps { get; set; }
        }

        /// <summary>
        /// One app as reported by the client or loaded from storage; either field may be null or
        /// blank, and ApplyApps drops such entries rather than publishing them.
        /// </summary>
        [DataContract]
        internal sealed class DiscoveredApp
        {
            [DataMember(Name = "name")]
            public string Name { get; set; }

            [DataMember(Name = "bundleId")]
            public string BundleId { get; set; }
        }

        /// <summary>
        /// Process-wide lock shared by every instance: it guards LiveInstances, each instance's
        /// _boxId and _claimedVoice, the console and companion-host registration flags and the
        /// write of _disposed, so static console and UDP handlers can choose an instance without
        /// racing Dispose or a target change.
        /// </summary>
        private static readonly object DeepLinkConsoleSync = new object();
        /// <summary>
        /// Every constructed instance not yet disposed, in the order they registered;
        /// VoiceTargetLocked relies on that order when it falls back to the first entry.
        /// </summary>
        private static readonly List<AppleTvV2Entity> LiveInstances = new List<AppleTvV2Entity>();

        private bool _disposed;
        /// <summary>
        /// At most one instance holds true: ClaimVoiceTarget and NotifyHomePowerOn clear the flag
        /// on all live instances before setting their own, and VoiceTargetLocked returns the first
        /// claimed instance it meets.
        /// </summary>
        private bool _claimedVoice;
        /// <summary>
        /// Routing key derived from the target name by BoxIdFor and read or written under
        /// DeepLinkConsoleSync; it stays null until a non-blank target is configured, and
        /// FindBoxLocked compares it ordinally with box ids arriving over UDP.
        /// </summary>
        private string _boxId;
        private static bool _deepLinkConsoleRegistered;
        private static bool _tuneConsoleRegistered;
        /// <summary>
        /// One client per instance carries all traffic; its three callbacks are attached in the
        /// constructor and detached in Dispose before the client itself is disposed.
        /// </summary>
        private readonly AppleTvClient _client;
        /// <summary>
        /// Per-instance lock for target, PIN, wake, hold, switcher and sleep state and the bundle
        /// map; methods ending in Locked, other than the three static lookups marked for
        /// DeepLinkConsoleSync, expect it to be held.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Maps each published node id to the bundle id exactly as discovered, untrimmed; ApplyApps
        /// rebuilds it, MediaDeviceRoute resolves route selections through it, and CompanionLaunch
        /// and CompanionSearch trim its values to decide whether an id is currently published.
        /// </summary>
        private readonly Dictionary<string, string> _bundleByNodeId
            = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Verbs in this array need a license check inside RunCompanionCommand; a verb missing from
        /// it, such as those compared with TextTable.BC() and TextTable.BF(), runs without one.
        /// </summary>
        private static readonly string[] LicensedVerbs = new[]
        {
            TextTable.aZ(), TextTable.BB(), TextTable.Bd(), TextTable.Bb(), TextTable.Be(),
            TextTable.Bc(), TextTable.Bf(), TextTable.BE(), TextTable.BD()
        };
        /// <summary>
        /// Stamped by NoteActivityLocked; OnSleepTimer compares it with the sleep request time and
        /// with the moment the timer fired to decide whether user activity cancels a sleep.
        /// </summary>
        private DateTime _lastActivityUtc = DateTime.MinValue;
        /// <summary>
        /// Replaced as a whole list by ApplyApps and never mutated afterwards, so CompanionApps can
        /// copy the reference under _sync and join its entries after releasing the lock.
        /// </summary>
        private List<string> _companionApps = new List<string>();
        private string _targetName;
        /// <summary>
        /// PIN received from configuration and held until the client reports that it is waiting for
        /// one; StartOrUpdateTarget discards it when the target changes.
        /// </summary>
        private string _pendingPin;
        /// <summary>
        /// Timer driving OnWakeTick; ClearWakeLocked disposes it and sets it to null, so it exists
        /// only while a wake is pending.
        /// </summary>
        private CTimer _wakeTimer;
        /// <summary>
        /// Timer for the four-step key sequence in OnSwitcherTick; while it exists and is not
        /// disposed, StartSwitcherTest refuses another sequence. _switcherStep counts claimed
        /// steps, _switcherStepUtc marks when the last one ran, and _switcherTuneUrl is the link
        /// launched by the final step, or null for no launch.
        /// </summary>
        private CTimer _switcherTimer;
        private int _switcherStep;
        private DateTime _switcherStepUtc;
        private string _switcherTuneUrl;
        /// <summary>
        /// Wake state: _wakePending says a wake is in progress, _wakeSent says the wake key went
        /// out on the current session, and the queued bundle id and link are mutually exclusive,
        /// with the most recent caller winning.
        /// </summary>
        private bool _wakePending;
        private bool _wakeSent;
        private string _queuedBundleId;
        private string _queuedDeepLinkUrl;
        /// <summary>
        /// True when the pending wake came only from voice or console paths; such wakes never move
        /// DevicePowerState, neither to PoweringOn at the start nor to On or Off at the end.
        /// </summary>
        private bool _wakeFromVoice;
        /// <summary>
        /// _wakeStartedUtc anchors the 30-second wake timeout, _wakeSentUtc the 1100 ms pause
        /// before the queued launch, and _lastConnectAttemptUtc spaces Resume calls at least three
        /// seconds apart.
        /// </summary>
        private DateTime _wakeStartedUtc;
        private DateTime _wakeSentUtc;
        private DateTime _lastConnectAttemptUtc;
        /// <summary>
        /// Key currently pressed down by a High command, or null, so only one key is held at a
        /// time; _holdFailsafe releases it after HoldMaxMs, 12 seconds, if no Low command arrives
        /// first.
        /// </summary>
        private HidCommand? _heldKey;
        private CTimer _holdFailsafe;
        private const int HoldMaxMs = 12000;

        internal const string OutputNodeId = "apple-tv-hdmi";
        internal const string InputNodeId = "hdmi-in";
        /// <summary>
        /// Loopback UDP port served by CompanionLoopbackLoop; the number is also embedded in the
        /// messages sent by ClaimVoiceTarget, NotifyHomePowerOn and AskVoiceDriverAboutRoom.
        /// </summary>
        internal const int CompanionLoopbackPort = 46320;

        /// <summary>
        /// Loopback port to which AskVoiceDriver sends every question before waiting for a single
        /// reply datagram.
        /// </summary>
        private const int RoomQuestionPort = 46321;
        private const string RoomOn = "ON";
        private const string RoomOff = "OFF";
        private const string RoomUnknown = "UNKNOWN";
        /// <summary>
        /// SleepDelayMs is the pause between ScheduleSleep and OnSleepTimer; SleepGuardMs cancels a
        /// normal sleep when activity fell within that window before the request; RoomRecheckMs is
        /// the single retry delay after a TextTable.BX() room answer; RoomAnswerTimeoutMs bounds
        /// the room question, so one OnSleepTimer run can block its timer thread for up to 20
        /// seconds.
        /// </summary>
        private const int SleepDelayMs = 2500;
        private const int SleepGuardMs = 3000;
        private const int RoomRecheckMs = 6000;
        private const int RoomAnswerTimeoutMs = 20000;
        /// <summary>
        /// Set once by StartCompanionHostLocked under DeepLinkConsoleSync, so the companion console
        /// command and listener thread exist only once per process.
        /// </summary>
        private static bool _companionHostStarted;
        /// <summary>
        /// Becomes true once the loopback peer shows it understands box ids, either by sending a
        /// boxed command or by a matching reply; it is never reset, and is volatile because the
        /// listener thread and thread-pool callbacks write it while sleep checks read it.
        /// </summary>
        private static volatile bool _voiceKnowsBoxes;
        /// <summary>
        /// Sleep state: _sleepRequestedUtc and _sleepReason record the last ScheduleSleep call,
        /// _sleepNow skips the activity and room checks, and _sleepRechecked limits the
        /// occupied-room retry to one per request.
        /// </summary>
        private CTimer _sleepTimer;
        private DateTime _sleepRequestedUtc;
        private string _sleepReason;
        private bool _sleepNow;
        private bool _sleepRechecked;

        /// <summary>
        /// Construction order matters: configuration is wired before the client, the client
        /// callbacks are attached before RegisterDeepLinkTestCommand makes the instance reachable
        /// from console and UDP handlers, and ApplyApps with an empty list then publishes the fixed
        /// nodes and connectors so the media properties are never null.
        /// </summary>
        public AppleTvV2Entity(DriverControllerCreationArgs args, DriverImplementationResources resources)
            : base(TextTable.H())
        {
            // Routes log lines from the AppleTvRemote library into the platform error log; the
            // hook is a static member, so the most recently constructed instance sets it for all
            // of them.
            AppleTvRemote.Logging.Hook = delegate(string error)
            {
                ErrorLog.Notice(TextTable.t() + error);
            };

            if (!string.IsNullOrWhiteSpace(args.DriverDataDirectoryPath))
            {
                // Icons are copied before any app list is applied, so catalog icon files are in
                // place when ApplyApps builds links to them.
                TryPublishBundledIcons(args.DriverDataDirectoryPath);
            }

            var configArgs = DataDrivenConfigurationControllerArgs.FromResources(
                args,
                resources,
                TextTable.H());

            // Only the apply callback is supplied; ApplyConfigurationItems handles the target, PIN
            // and license items.
            ConfigurationController = new DelegateDataDrivenConfigurationController(
                configArgs,
                ApplyConfigurationItems,
                null,
                null);

            _client = new AppleTvClient();
            _client.ListLoaded = OnLiveAppsChanged;
            _client.MessageReceived = OnLinkReply;
            _client.StateChanged = OnClientStateChanged;
            RegisterDeepLinkTestCommand();
            ApplyApps(new List<DiscoveredApp>());
            LicenseService.LogLicenseStatus();

        }

        /// <summary>
        /// Adds this instance to LiveInstances and, once per process, starts the companion host and
        /// registers the console commands. The tune and quit commands count as registered only when
        /// both calls succeed, so a failed pair is attempted again by the next instance. Only the
        /// deep-link registration sits in a try block; its failure is printed to the console rather
        /// than thrown.
        /// </summary>
        private void RegisterDeepLinkTestCommand()
        {
            lock (DeepLinkConsoleSync)
            {
                LiveInstances.Add(this);
                StartCompanionHostLocked();
                if (!_tuneConsoleRegistered)
                {
                    bool tuneRegistered = CrestronConsole.AddNewConsoleCommand(
                        HandleTuneConsoleCommand,
                        TextTable.h(),
                        TextTable.I(),
                        ConsoleAccessLevelEnum.AccessOperator,
                        true);

                    bool quitRegistered = CrestronConsole.AddNewConsoleCommand(
                        HandleQuitConsoleCommand,
                        TextTable.i(),
                        TextTable.J(),
                        ConsoleAccessLevelEnum.AccessOperator,
                        true);

                    _tuneConsoleRegistered = tuneRegistered && quitRegistered;
                }
                if (_deepLinkConsoleRegistered) return;

                try
                {
                    _deepLinkConsoleRegistered = CrestronConsole.AddNewConsoleCommand(
                        HandleDeepLinkConsoleCommand,
                        TextTable.j(),
                        TextTable.K(),
                        ConsoleAccessLevelEnum.AccessOperator,
                        true);
                    if (!_deepLinkConsoleRegistered)
                    {
                        CrestronConsole.PrintLine(TextTable.k());
                    }
                }
                catch (Exception ex)
                {
                    CrestronConsole.PrintLine(TextTable.L() + ex.Message);
                }
            }
        }

        private void OnLinkReply(string link, string reply)
        {
            // An empty reply is logged as TextTable.m() so the line never ends with an empty
            // field.
            ErrorLog.Notice(TextTable.l() + link + TextTable.M() + (reply.Length == 0 ? TextTable.m() : reply));
        }

        /// <summary>
        /// Console entry point for launching a link. An optional screen id follows the last
        /// TextTable.N() marker; with it the link goes straight to LaunchUri, skipping the wake
        /// sequence, and without it the link is queued through QueueWake as a voice request, which
        /// leaves the power state untouched.
        /// </summary>
        private static void HandleDeepLinkConsoleCommand(string parameters)
        {
            string args = (parameters ?? string.Empty).Trim();
            string screenId = null;
            // A marker at index 0 is ignored because the test is greater than zero, so the whole
            // input is then taken as the link; the screen id is read from four characters past the
            // start of the marker.
            int screenMarker = args.LastIndexOf(TextTable.N(), StringComparison.OrdinalIgnoreCase);
            if (screenMarker > 0)
            {
                screenId = args.Substring(screenMarker + 4).Trim();
                args = args.Substring(0, screenMarker).Trim();
            }
            // One pair of enclosing double quotes is removed, so a link pasted in quotes parses
            // the same as one without.
            if (args.Length >= 2 && args[0] == '"' && args[args.Length - 1] == '"')
            {
                args = args.Substring(1, args.Length - 2);
            }

            Uri url;
            // The link must be 1 to 4096 characters, an absolute URI, contain the TextTable.n()
            // text and not be a file URI; every failure gives the same usage response.
            if (args.Length == 0 || args.Length > 4096
                || !Uri.TryCreate(args, UriKind.Absolute, out url)
                || !args.Contains(TextTable.n()) || url.IsFile)
            {
                CrestronConsole.ConsoleCommandResponse(TextTable.O());
                return;
            }

            // The instance is chosen under the static lock, but its target is then checked under
            // its own _sync, so the two locks are never held together here.
            AppleTvV2Entity entity;
            lock (DeepLinkConsoleSync)
                entity = VoiceTargetLocked();
            if (entity == null)
            {
                CrestronConsole.ConsoleCommandResponse(TextTable.o());
                return;
            }
            lock (entity._sync)
            {
                if (string.IsNullOrWhiteSpace(entity._targetName))
                {
                    CrestronConsole.ConsoleCommandResponse(TextTable.P());
                    return;
                }
            }

            if (screenId != null)
                entity._client.LaunchUri(args, screenId);
            else
                entity.QueueWake(null, args, true);
            CrestronConsole.ConsoleCommandResponse(TextTable.p());
        }

        /// <summary>
        /// Console tune command: looks the input up through AppLookup and, on a match, runs the
        /// switcher sequence on the voice target with the looked-up link as its last step. A failed
        /// lookup echoes whatever AppLookup placed in displayedChannel, and an exception from the
        /// lookup is reported with its message instead of escaping to the console.
        /// </summary>
        private static void HandleTuneConsoleCommand(string parameters)
        {
            string input = (parameters ?? string.Empty).Trim();
            string url;
            string displayedChannel;
            try
            {
                if (!AppLookup.TryLookupApp(input, out url, out displayedChannel))
                {
                    CrestronConsole.ConsoleCommandResponse(TextTable.Q() + displayedChannel +
                                                           TextTable.q());
                    return;
                }
            }
            catch (Exception ex)
            {
                CrestronConsole.ConsoleCommandResponse(TextTable.R() + ex.Message +
                                                       TextTable.q());
                return;
            }

            AppleTvV2Entity entity;
            lock (DeepLinkConsoleSync)
                entity = VoiceTargetLocked();
            // StartSwitcherTest returns false when no session is open, no target is set or a
            // sequence is already running; all three share this one response.
            if (entity == null || !entity.StartSwitcherTest(url))
            {
                CrestronConsole.ConsoleCommandResponse(TextTable.r());
                return;
            }

            CrestronConsole.ConsoleCommandResponse(TextTable.S() + displayedChannel +
                                                   TextTable.s());
        }

        /// <summary>
        /// Non-console path to the same lookup and switcher sequence, used by CompanionTune; it
        /// logs the outcome and turns any exception into false.
        /// </summary>
        internal bool TryTuneChannel(string channel)
        {
            try
            {
                string url;
                string displayed;
                if (!AppLookup.TryLookupApp(channel, out url, out displayed))
                {
                    ErrorLog.Notice(TextTable.T() + channel);
                    return false;
                }

                bool started = StartSwitcherTest(url);
                ErrorLog.Notice(TextTable.t() + displayed + TextTable.U() + started);
                return started;
            }
            catch (Exception ex)
            {
                ErrorLog.Error(TextTable.u() + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs the switcher sequence with no link, so the final step launches nothing and only the
        /// two TV presses and the fade are sent.
        /// </summary>
        private static void HandleQuitConsoleCommand(string parameters)
        {
            AppleTvV2Entity entity;
            lock (DeepLinkConsoleSync)
                entity = VoiceTargetLocked();
            if (entity == null || !entity.StartSwitcherTest(null))
            {
                CrestronConsole.ConsoleCommandResponse(TextTable.V());
                return;
            }

            CrestronConsole.ConsoleCommandResponse(TextTable.v());
        }

        /// <summary>
        /// Only one sequence per instance can run. The timer ticks every 100 ms and step 0 needs no
        /// delay, so the first TV press goes out on the first tick, about 100 ms after the call.
        /// </summary>
        private bool StartSwitcherTest(string afterQuitUrl)
        {
            lock (_sync)
            {
                if (!_client.IsSessionOpen ||
                    string.IsNullOrWhiteSpace(_targetName) ||
                    (_switcherTimer != null && !_switcherTimer.Disposed))
                {
                    return false;
                }

                _switcherTuneUrl = afterQuitUrl;
                _switcherStep = 0;
                _switcherStepUtc = DateTime.UtcNow;
                _switcherTimer = new CTimer(OnSwitcherTick, null, 100L, 100L);
                return true;
            }
        }

        private void OnSwitcherTick(object state)
        {
            int requestedStep = -1;
            string tuneUrl = null;
            lock (_sync)
            {
                double elapsedMs = (DateTime.UtcNow - _switcherStepUtc).TotalMilliseconds;
                // Minimum gap since the previous step: 0 ms before step 0, 120 ms before step 1,
                // 700 ms before step 2 and 800 ms before step 3. With 100 ms ticks and a start at
                // time 0, the steps land near 100, 300, 1000 and 1800 ms.
                int requiredMs = _switcherStep == 0 ? 0 : (_switcherStep == 1 ? 120 : (_switcherStep == 2 ? 700 : 800));
                if (elapsedMs < requiredMs)
                {
                    return;
                }

                // The step is claimed and, on the last one, the timer disposed while still under
                // _sync, so the client calls below run outside the lock and a new sequence may
                // start as soon as step 3 is claimed.
                requestedStep = _switcherStep++;
                _switcherStepUtc = DateTime.UtcNow;
                if (requestedStep == 3)
                {
                    tuneUrl = _switcherTuneUrl;
                    _switcherTuneUrl = null;
                    if (_switcherTimer != null && !_switcherTimer.Disposed)
                    {
                        _switcherTimer.Stop();
                        _switcherTimer.Dispose();
                    }
                    _switcherTimer = null;
                }
            }

            // A closed session still consumes the step: the sequence keeps advancing without
            // sending, and the final launch is skipped if the session is closed at that moment.
            if (!_client.IsSessionOpen)
            {
                return;
            }

            if (requestedStep == 0 || requestedStep == 1)
            {
                _client.PressKey(HidCommand.TV);
            }
            else if (requestedStep == 2)
            {
                _client.Fade();
            }
            else if (requestedStep == 3 && tuneUrl != null)
            {
                // The final launch goes through the wake queue as a voice request, so it gets the
                // connect, wake key and 1100 ms pause before LaunchUri.
                QueueWake(null, tuneUrl, true);
            }
        }

        internal DataDrivenConfigurationController ConfigurationController { get; private set; }

        /// <summary>
        /// Apply callback for configuration. The storage-sync action is acknowledged without
        /// changes, and every path returns null, so no per-item errors are ever reported.
        /// </summary>
        private ConfigurationItemErrors ApplyConfigurationItems(
            DataDrivenConfigurationController.ApplyConfigurationAction action,
            string stepId,
            IDictionary<string, DriverEntityValue?> values)
        {
            if (action == DataDrivenConfigurationController.ApplyConfigurationAction.SyncRuntimeWithStorage)
            {
                return null;
            }

            // The target is applied before the PIN because StartOrUpdateTarget clears _pendingPin
            // when the name changes; the reverse order would drop a PIN supplied in the same batch
            // as a new target.
            if (values != null && values.TryGetValue(TextTable.W(), out var targetValue) && targetValue.HasValue)
            {
                string name = targetValue.Value.GetValue<string>();
                if (!string.IsNullOrWhiteSpace(name))
                    StartOrUpdateTarget(name.Trim());
            }

            if (values != null && values.TryGetValue(TextTable.w(), out var pinValue) && pinValue.HasValue)
            {
                string pin = pinValue.Value.GetValue<string>();
                if (!string.IsNullOrWhiteSpace(pin))
                {
                    lock (_sync)
                        _pendingPin = pin.Trim();
                    // Called right after storing the PIN so it is submitted at once if the client
                    // is already waiting; otherwise the client's next StateChanged callback
                    // submits it.
                    OnClientStateChanged();
                }
            }

            if (values != null && values.TryGetValue(TextTable.X(), out var licenseValue) && licenseValue.HasValue)
                LicenseService.ActivateLicense(licenseValue.Value.GetValue<string>());

            return null;
        }

        /// <summary>
        /// Switches the instance to a new target name; repeating the current name, compared
        /// ordinally, does nothing, so reapplying the same configuration leaves a running wake or
        /// held key alone.
        /// </summary>
        private void StartOrUpdateTarget(string name)
        {
            lock (_sync)
            {
                if (string.Equals(_targetName, name, StringComparison.Ordinal))
                    return;

                ClearWakeLocked();
                ReleaseHeldLocked();
                _targetName = name;
                _pendingPin = null;
            }

            // _boxId is written under the static lock because static handlers read it there; the
            // two locks are taken one after the other, never nested.
            lock (DeepLinkConsoleSync)
                _boxId = BoxIdFor(name);

            // Stored apps for this name are published first, falling back to LoadDisplayApps and
            // then to an empty list, so nodes appear before the client connects; OnLiveAppsChanged
            // replaces them once the live list loads. SetAddress comes last, after the bundle map
            // already matches the new target.
            IEnumerable<DiscoveredApp> apps = AppSnapshotStore.LoadApps(name);
            if (apps == null)
                apps = AppSnapshotStore.LoadDisplayApps(name);
            ApplyApps(apps ?? new List<DiscoveredApp>());
            _client.SetAddress(name);
        }

        // Must be called with DeepLinkConsoleSync held.
        private static AppleTvV2Entity VoiceTargetLocked()
        {
            // Picks the instance that console and unboxed UDP commands act on: the first instance
            // with _claimedVoice, else the first with a box id, else the first live instance, else
            // null. Example: with A unconfigured and B and C configured, none claimed, B is
            // returned; once C claims, C wins.
            AppleTvV2Entity bound = null;
            foreach (AppleTvV2Entity candidate in LiveInstances)
            {
                if (candidate._claimedVoice)
                {
                    return candidate;
                }
                if (bound == null && candidate._boxId != null)
                {
                    bound = candidate;
                }
            }

            return bound ?? (LiveInstances.Count > 0 ? LiveInstances[0] : null);
        }

        // Must be called with DeepLinkConsoleSync held.
        private static AppleTvV2Entity FindBoxLocked(string boxId)
        {
            // Ordinal lookup of a live instance by box id; if two targets produced the same id,
            // the earlier instance wins.
            foreach (AppleTvV2Entity candidate in LiveInstances)
            {
                if (string.Equals(candidate._boxId, boxId, StringComparison.Ordinal))
                    return candidate;
            }
            return null;
        }

        // Must be called with DeepLinkConsoleSync held. A "named" driver has a configured target.
        private static AppleTvV2Entity OnlyNamedLocked()
        {
            // Returns the single instance that has a box id, or null when there are none or more
            // than one; the loop stops at the second named instance.
            AppleTvV2Entity named = null;
            foreach (AppleTvV2Entity candidate in LiveInstances)
            {
                if (candidate._boxId == null)
                    continue;
                if (named != null)
                    return null;
                named = candidate;
            }
            return named;
        }

        /// <summary>
        /// Makes a target name usable as a field in the '|'-separated loopback protocol: '|'
        /// becomes '/', CR and LF become spaces, the result is trimmed and cut to 64 characters,
        /// and an empty result gives null. Example: a leading space, then Den|TV, then a newline
        /// becomes Den/TV.
        /// </summary>
        private static string BoxIdFor(string name)
        {
            string boxId = (name ?? string.Empty)
                .Replace('|', '/').Replace('\r', ' ').Replace('\n', ' ').Trim();
            if (boxId.Length > 64)
                boxId = boxId.Substring(0, 64);
            return boxId.Length == 0 ? null : boxId;
        }

        /// <summary>
        /// Teardown in a fixed order: mark disposed and leave LiveInstances under the static lock
        /// so no static handler picks this instance again, bump the search serial so background
        /// sequences stop at their next pause, stop every timer under _sync, then detach the client
        /// callbacks before disposing the client. A second call returns at the first check.
        /// </summary>
        public override void Dispose()
        {
            string message;

            lock (DeepLinkConsoleSync)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                LiveInstances.Remove(this);
                message = _boxId;
            }

            CancelSearch();
            // The log line names the box id between TextTable.Y() delimiters, or uses
            // TextTable.y() when no target was ever configured.
            ErrorLog.Notice(TextTable.x() + (message == null ? TextTable.y() : TextTable.Y() + message + TextTable.Y()) + TextTable.Z());

            lock (_sync)
            {
                ClearWakeLocked();
                ReleaseHeldLocked();
                CancelSleepLocked();
                if (_switcherTimer != null && !_switcherTimer.Disposed)
                {
                    _switcherTimer.Stop();
                    _switcherTimer.Dispose();
                }
                _switcherTimer = null;
            }

            try
            {
                _client.ListLoaded = null;
                _client.MessageReceived = null;
                _client.StateChanged = null;
                _client.Dispose();
            }
            catch (Exception ex)
            {
                ErrorLog.Notice(TextTable.z() + ex.Message);
            }

            base.Dispose();
        }

        /// <summary>
        /// Delivers a stored PIN exactly once: it is taken only when the client reports
        /// IsAwaitingPin and a non-blank PIN exists, cleared under the lock, and submitted after
        /// the lock is released.
        /// </summary>
        private void OnClientStateChanged()
        {
            string pendingPin;
            lock (_sync)
            {
                if (!_client.IsAwaitingPin || string.IsNullOrWhiteSpace(_pendingPin))
                {
                    return;
                }
                pendingPin = _pendingPin;
                _pendingPin = null;
            }

            _client.SubmitPin(pendingPin);
        }

        /// <summary>
        /// ListLoaded callback: copies the client's indexed list into DiscoveredApp entries,
        /// skipping any with a blank id or name. An empty result is ignored so a transient empty
        /// load does not wipe the published nodes, and nothing is applied or saved while no target
        /// is set. Saving under the target name lets StartOrUpdateTarget republish this list on a
        /// later start.
        /// </summary>
        private void OnLiveAppsChanged()
        {
            var apps = new List<DiscoveredApp>();
            for (int index = 0; index < _client.Count; index++)
            {
                string bundleId = _client.GetId(index);
                string name = _client.GetName(index);
                if (string.IsNullOrWhiteSpace(bundleId) || string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                apps.Add(new DiscoveredApp { Name = name, BundleId = bundleId });
            }

            if (apps.Count == 0)
            {
                return;
            }

            string targetName;
            lock (_sync)
                targetName = _targetName;

            if (string.IsNullOrWhiteSpace(targetName))
            {
                return;
            }

            ApplyApps(apps);
            AppSnapshotStore.SaveApps(targetName, apps);
        }

        #region Media Devices

        /// <summary>
        /// The four media properties are replaced as whole dictionaries by ApplyApps and
        /// MediaDeviceRoute, not edited in place, and each replacement is followed by
        /// NotifyPropertyChanged.
        /// </summary>
        [EntityProperty(Id = "mediaDevice:nodes")]
        public IDictionary<string, MediaDeviceNode> MediaDeviceNodes { get; private set; }

        [EntityProperty(Id = "mediaDevice:availableRoutes")]
        public IDictionary<string, MediaDeviceAvailableRoute> MediaDeviceAvailableRoutes { get; private set; }

        [EntityProperty(Id = "mediaDevice:connectors")]
        public IDictionary<string, MediaDeviceConnector> MediaDeviceConnectors { get; private set; }

        [EntityProperty(Id = "mediaDevice:activeRoutes")]
        public IDictionary<string, MediaDeviceActiveRoute> MediaDeviceActiveRoutes { get; private set; }

        /// <summary>
        /// Handles a route request. Only the entry under the TextTable.aa() key is read, video is
        /// preferred over audio, and the node must be the input node or a published app node;
        /// anything else returns without a change. Choosing the input claims voice targeting for
        /// this instance and wakes without an app, while an app node queues a wake that launches
        /// its bundle; both are non-voice wakes, so PoweringOn is reported.
        /// </summary>
        [EntityCommand(Id = "mediaDevice:route")]
        public void MediaDeviceRoute(IDictionary<string, MediaDeviceActiveRoute> routes)
        {
            if (routes == null || !LicenseService.ValidateLicense(TextTable.aA()))
            {
                return;
            }

            // A running search or close sequence is cancelled once the license passes, even if the
            // requested route then turns out to be unknown.
            CancelSearch();

            if (!routes.TryGetValue(TextTable.aa(), out var activeRoute) || activeRoute == null)
            {
                return;
            }

            string selectedNodeId = activeRoute.Video ?? activeRoute.Audio;
            string bundleId = null;
            bool inputSelected = selectedNodeId == TextTable.aB();
            lock (_sync)
            {
                if (selectedNodeId == null ||
                    (!inputSelected && !_bundleByNodeId.TryGetValue(selectedNodeId, out bundleId)))
                {
                    return;
                }
            }

            if (inputSelected)
            {
                ErrorLog.Notice(TextTable.ab());
                ClaimVoiceTarget();
            }

            QueueWake(bundleId);
            // The published active route uses the selected node for both video and audio, even
            // when the request named only one of them.
            MediaDeviceActiveRoutes = new Dictionary<string, MediaDeviceActiveRoute>
            {
                { TextTable.aa(), new MediaDeviceActiveRoute(selectedNodeId, selectedNodeId) }
            };
            NotifyPropertyChanged(TextTable.aC(), CreateValueForEntries(MediaDeviceActiveRoutes));
        }

        #endregion

        #region Power

        [EntityProperty(Id = "devicePower:state")]
        public DevicePowerState DevicePowerState { get; private set; }

        /// <summary>
        /// NotifyHomePowerOn runs before the license check, so the loopback notification goes out
        /// whether or not the license validates. QueueWake with no app or link keeps any launch
        /// already queued, so a power-on during a pending launch does not cancel it.
        /// </summary>
        [EntityCommand(Id = "devicePower:on")]
        public void DevicePowerOn()
        {
            NotifyHomePowerOn();
            if (!LicenseService.ValidateLicense(TextTable.ac()))
            {
                return;
            }

            ErrorLog.Notice(TextTable.aD());
            QueueWake(null);
        }

        /// <summary>
        /// The power state is reported Off right away, with always set so the change is announced
        /// even if it already was Off; the sleep key itself is sent later by OnSleepTimer after its
        /// delay and its activity and room checks.
        /// </summary>
        [EntityCommand(Id = "devicePower:off")]
        public void DevicePowerOff()
        {
            if (!LicenseService.ValidateLicense(TextTable.ad()))
            {
                return;
            }

            ErrorLog.Notice(TextTable.aE());
            CancelSearch();
            lock (_sync)
            {
                ClearWakeLocked();
                ReleaseHeldLocked();
            }
            SetPowerState(DevicePowerState.Off, always: true);
            ScheduleSleep(TextTable.ae());
        }

        /// <summary>
        /// Sets and announces the power state; without always, setting the current value is silent.
        /// </summary>
        private void SetPowerState(DevicePowerState state, bool always = false)
        {
            if (DevicePowerState == state && !always)
            {
                return;
            }

            DevicePowerState = state;
            NotifyPropertyChanged(TextTable.aF(), CreateValueForObject(state));
        }

        /// <summary>
        /// Starts or extends a wake. A bundle id replaces any queued link and a link replaces any
        /// queued bundle id; passing neither keeps what is queued. Each call restarts the 30-second
        /// timeout and clears the last connect time, so the next tick connects at once. The timer
        /// first fires after 100 ms, then every 400 ms.
        /// </summary>
        private void QueueWake(string bundleId, string deepLinkUrl = null, bool fromVoice = false)
        {
            lock (_sync)
            {
                if (bundleId != null)
                {
                    _queuedBundleId = bundleId;
                    _queuedDeepLinkUrl = null;
                }
                if (deepLinkUrl != null)
                {
                    _queuedDeepLinkUrl = deepLinkUrl;
                    _queuedBundleId = null;
                }
                // A wake stays non-voice once any non-voice caller joins it: a voice call keeps
                // the flag only when nothing was pending or the pending wake was already voice.
                // Example: DevicePowerOn followed by CompanionLaunch within the timeout leaves the
                // flag false, so the power state still reaches On.
                _wakeFromVoice = fromVoice && (!_wakePending || _wakeFromVoice);
                _wakePending = true;
                _wakeSent = false;
                _wakeStartedUtc = DateTime.UtcNow;
                _lastConnectAttemptUtc = DateTime.MinValue;
                // Counts as user activity, which cancels any scheduled sleep.
                NoteActivityLocked();
                if (_wakeTimer == null || _wakeTimer.Disposed)
                {
                    _wakeTimer = new CTimer(OnWakeTick, null, 100L, 400L);
                }
                if (_wakeFromVoice) return;
            }

            SetPowerState(DevicePowerState.PoweringOn);
        }

        /// <summary>
        /// One step of the wake state machine per tick. Past 30 seconds since the last QueueWake it
        /// gives up; with no session it calls Resume at most every 3 seconds and forgets that the
        /// wake key was sent, so it is sent again after a reconnect; with a session it sends the
        /// wake key once; and 1100 ms later it takes the queued app or link, clears the wake and
        /// launches. Decisions are made under _sync and client calls run afterwards without it.
        /// </summary>
        private void OnWakeTick(object state)
        {
            bool connect = false;
            bool sendWake = false;
            bool timedOut = false;
            bool sendPending = false;
            bool announceWoken;
            string bundleId = null;
            string deepLinkUrl = null;
            DateTime now = DateTime.UtcNow;

            lock (_sync)
            {
                if (!_wakePending)
                {
                    return;
                }

                // Read on each tick, so a wake that a non-voice caller joined after it began from
                // voice still announces its result.
                announceWoken = !_wakeFromVoice;

                if ((now - _wakeStartedUtc).TotalSeconds >= 30)
                {
                    timedOut = true;
                    ClearWakeLocked();
                }
                else if (!_client.IsSessionOpen)
                {
                    _wakeSent = false;
                    if ((now - _lastConnectAttemptUtc).TotalSeconds >= 3)
                    {
                        _lastConnectAttemptUtc = now;
                        connect = true;
                    }
                }
                else if (!_wakeSent)
                {
                    _wakeSent = true;
                    _wakeSentUtc = now;
                    sendWake = true;
                }
                else if ((now - _wakeSentUtc).TotalMilliseconds >= 1100)
                {
                    sendPending = true;
                    bundleId = _queuedBundleId;
                    deepLinkUrl = _queuedDeepLinkUrl;
                    ClearWakeLocked();
                }
            }

            // A timed-out non-voice wake reports Off; a timed-out voice wake leaves the power
            // state alone.
            if (timedOut)
            {
                if (announceWoken)
                {
                    SetPowerState(DevicePowerState.Off);
                }
                return;
            }

            try
            {
                if (connect)
                {
                    _client.Resume();
                }

                if (sendWake)
                {
                    _client.SendHidAction(HidCommand.Wake, HidAction.Release);
                }

                if (sendPending)
                {
                    if (announceWoken)
                    {
                        SetPowerState(DevicePowerState.On);
                    }
                    // A link is tried before a bundle id, though QueueWake keeps at most one of
                    // them set; with neither queued the wake ends after the wake key alone.
                    if (_client.IsSessionOpen)
                    {
                        if (deepLinkUrl != null)
                            _client.LaunchUri(deepLinkUrl, null);
                        else if (bundleId != null)
                            _client.SelectById(bundleId);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Resets all wake state and drops the queued launch; it does not touch DevicePowerState,
        /// so callers that need Off set it themselves.
        /// </summary>
        private void ClearWakeLocked()
        {
            _wakePending = false;
            _wakeSent = false;
            _queuedBundleId = null;
            _queuedDeepLinkUrl = null;
            if (_wakeTimer != null && !_wakeTimer.Disposed)
            {
                _wakeTimer.Stop();
                _wakeTimer.Dispose();
            }
            _wakeTimer = null;
        }

        #endregion

        #region Menu Buttons

        /// <summary>
        /// Each menu command forwards its key and press mode to SendMenuButton.
        /// </summary>
        [EntityCommand(Id = "menuButton:up")]
        public void MenuButtonUp(CommandFunction action)
        {
            SendMenuButton(HidCommand.Up, action);
        }

        [EntityCommand(Id = "menuButton:down")]
        public void MenuButtonDown(CommandFunction action)
        {
            SendMenuButton(HidCommand.Down, action);
        }

        [EntityCommand(Id = "menuButton:left")]
        public void MenuButtonLeft(CommandFunction action)
        {
            SendMenuButton(HidCommand.Left, action);
        }

        [EntityCommand(Id = "menuButton:right")]
        public void MenuButtonRight(CommandFunction action)
        {
            SendMenuButton(HidCommand.Right, action);
        }

        [EntityCommand(Id = "menuButton:select")]
        public void MenuButtonSelect(CommandFunction action)
        {
            SendMenuButton(HidCommand.Select, action);
        }

        [EntityCommand(Id = "menuButton:menu")]
        public void MenuButtonMenu(CommandFunction action)
        {
            SendMenuButton(HidCommand.Menu, action);
        }

        /// <summary>
        /// Back and exit send the same Menu key as the menu command, and home and info both send
        /// the TV key.
        /// </summary>
        [EntityCommand(Id = "menuButton:back")]
        public void MenuButtonBack(CommandFunction action)
        {
            SendMenuButton(HidCommand.Menu, action);
        }

        [EntityCommand(Id = "menuButton:exit")]
        public void MenuButtonExit(CommandFunction action)
        {
            SendMenuButton(HidCommand.Menu, action);
        }

        [EntityCommand(Id = "menuButton:home")]
        public void MenuButtonHome(CommandFunction action)
        {
            SendMenuButton(HidCommand.TV, action);
        }

        [EntityCommand(Id = "menuButton:pageUp")]
        public void MenuButtonPageUp(CommandFunction action)
        {
            SendMenuButton(HidCommand.PageUp, action);
        }

        [EntityCommand(Id = "menuButton:pageDown")]
        public void MenuButtonPageDown(CommandFunction action)
        {
            SendMenuButton(HidCommand.PageDown, action);
        }

        [EntityCommand(Id = "menuButton:info")]
        public void MenuButtonInfo(CommandFunction action)
        {
            SendMenuButton(HidCommand.TV, action);
        }

        /// <summary>
        /// Low releases a held key, High presses and holds, and any other function taps the key. A
        /// release skips the license check and does not cancel searches, so it always reaches the
        /// hold logic. Resume is called before each IsSessionOpen check; if the session is still
        /// closed at that point the press is dropped without a message.
        /// </summary>
        private void SendMenuButton(HidCommand key, CommandFunction action)
        {
            if (action != CommandFunction.Low && !LicenseService.ValidateLicense(TextTable.af() + key))
            {
                return;
            }

            if (action != CommandFunction.Low)
            {
                CancelSearch();
            }

            _client.Resume();

            lock (_sync)
            {
                if (action == CommandFunction.Low)
                {
                    // A Low for a key other than the one held is ignored, so a late release cannot
                    // cut short a newer hold.
                    if (_heldKey == key)
                    {
                        ReleaseHeldLocked();
                    }

                    return;
                }

                if (action == CommandFunction.High)
                {
                    // A repeated High for the held key does nothing and leaves the existing
                    // failsafe running; a High for a different key first releases the old one.
                    if (_heldKey == key)
                    {
                        return;
                    }

                    ReleaseHeldLocked();
                    if (!_client.IsSessionOpen)
                    {
                        return;
                    }

                    _client.SendHidAction(key, HidAction.Press);
                    _heldKey = key;
                    // ReleaseHeldLocked above already disposed any earlier failsafe, so at most
                    // one failsafe timer exists.
                    _holdFailsafe = new CTimer(OnHoldFailsafe, null, HoldMaxMs);
                    return;
                }

                // A tap releases any held key before pressing, so a hold never overlaps a tap.
                ReleaseHeldLocked();
                if (_client.IsSessionOpen)
                {
                    _client.PressKey(key);
                }
            }
        }

        /// <summary>
        /// Fires 12 seconds after a hold began unless released earlier, and releases whatever key
        /// is held at that moment.
        /// </summary>
        private void OnHoldFailsafe(object state)
        {
            lock (_sync)
            {
                ReleaseHeldLocked();
            }
        }

        /// <summary>
        /// Always disposes the failsafe timer, then clears the held key; the release action is sent
        /// only when a key was held and the session is open, otherwise the key is forgotten without
        /// sending anything.
        /// </summary>
        private void ReleaseHeldLocked()
        {
            if (_holdFailsafe != null && !_holdFailsafe.Disposed)
            {
                _holdFailsafe.Stop();
                _holdFailsafe.Dispose();
            }
            _holdFailsafe = null;
            if (!_heldKey.HasValue)
            {
                return;
            }

            HidCommand heldKey = _heldKey.Value;
            _heldKey = null;
            if (_client.IsSessionOpen)
            {
                _client.SendHidAction(heldKey, HidAction.Release);
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds all media properties from an app list under _sync. Two fixed nodes come first;
        /// apps with blank fields, the bundle id TextTable.ai(), a duplicate node id or a hidden
        /// override are skipped, keeping the first occurrence of a duplicate. Node ids are
        /// TextTable.aJ() plus the trimmed bundle id. Each remaining app goes into the nodes, the
        /// bundle map, the route list and the companion list.
        /// </summary>
        internal void ApplyApps(IEnumerable<DiscoveredApp> apps)
        {
            lock (_sync)
            {
                // Computed once per rebuild; a null base means catalog icons are left out for
                // every app.
                string processorIconBase = BuildProcessorIconUri(string.Empty);
                var videoAudioContent = new List<MediaDeviceContentAttribute>
                {
                    MediaDeviceContentAttribute.Video,
                    MediaDeviceContentAttribute.Audio,
                    MediaDeviceContentAttribute.StereoAudio
                };
                var nodes = new Dictionary<string, MediaDeviceNode>(StringComparer.Ordinal)
                {
                    { TextTable.aa(), new MediaDeviceNode(TextTable.aG(), videoAudioContent, null) },
                    { TextTable.aB(), new MediaDeviceNode(TextTable.ag(), videoAudioContent, null) }
                };
                MediaDeviceConnectors = new Dictionary<string, MediaDeviceConnector>
                {
                    { TextTable.aH(), new MediaDeviceConnector(TextTable.ah(), TextTable.aa(),
                          null, videoAudioContent, null, MediaDeviceConnectorType.Hdmi, null, null) },
                    { TextTable.aI(), new MediaDeviceConnector(TextTable.ag(), TextTable.aB(),
                          null, videoAudioContent, null, MediaDeviceConnectorType.Hdmi, null, null) }
                };
                var nodeIds = new List<string>();
                var companionApps = new List<string>();
                IDictionary<string, AppOverrideStore.AppOverride> appOverrides = AppOverrideStore.LoadOverrides();
                MediaServiceMatch mediaMatch = null;
                // The bundle map is cleared and refilled under the same lock as the nodes, so
                // MediaDeviceRoute never sees a map that disagrees with the published nodes.
                _bundleByNodeId.Clear();

                foreach (DiscoveredApp discovered in apps)
                {
                    if (discovered == null ||
                        string.IsNullOrWhiteSpace(discovered.BundleId) ||
                        string.IsNullOrWhiteSpace(discovered.Name) ||
                        string.Equals(discovered.BundleId.Trim(), TextTable.ai(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string nodeId = TextTable.aJ() + discovered.BundleId.Trim();
                    if (nodes.ContainsKey(nodeId))
                    {
                        continue;
                    }

                    AppOverrideStore.AppOverride appOverride;
                    appOverrides.TryGetValue(discovered.BundleId.Trim(), out appOverride);
                    if (appOverride != null && appOverride.Hidden)
                    {
                        continue;
                    }

                    // Display name precedence, lowest to highest: the discovered name, the media
                    // database friendly name, the fixed TextTable.ak() name for TextTable.aK(),
                    // then a non-blank override name. Icon precedence is the database icon, then a
                    // catalog icon when a processor base URI exists, then an override icon.
                    string displayName = discovered.Name.Trim();
                    ICollection<Icon> iconsSource = null;

                    if (MediaServiceDatabase.Instance.TryMatch(displayName, discovered.BundleId, ref mediaMatch) && mediaMatch != null)
                    {
                        if (!string.IsNullOrWhiteSpace(mediaMatch.FriendlyName))
                        {
                            displayName = mediaMatch.FriendlyName;
                        }

                        if (mediaMatch.HasIcon)
                        {
                            iconsSource = new List<Icon>
                            {
                                new Icon(mediaMatch.IconUri, TextTable.aj(), null)
                            };
                        }
                    }

                    if (string.Equals(discovered.BundleId.Trim(), TextTable.aK(),
                        StringComparison.OrdinalIgnoreCase))
                    {
                        displayName = TextTable.ak();
                    }

                    // The value returned by ResolveDisplayName is used as an icon file name
                    // appended to the processor base URI, not as a display name; null means no
                    // catalog icon.
                    string catalogIcon = AppNameResolver.ResolveDisplayName(
                        discovered.BundleId, discovered.Name, displayName);
                    if (catalogIcon != null && processorIconBase != null)
                    {
                        iconsSource = new List<Icon>
                        {
                            new Icon(processorIconBase + catalogIcon, TextTable.aL(), null)
                        };
                    }

                    if (appOverride != null)
                    {
                        if (!string.IsNullOrWhiteSpace(appOverride.DisplayName))
                        {
                            displayName = appOverride.DisplayName.Trim();
                        }
                        if (!string.IsNullOrWhiteSpace(appOverride.IconUri))
                        {
                            iconsSource = new List<Icon>
                            {
                                new Icon(appOverride.IconUri.Trim(),
                                    GetIconMimeType(appOverride.IconUri.Trim()), null)
                            };
                        }
                    }

                    nodes.Add(nodeId, new MediaDeviceNode(displayName, videoAudioContent, iconsSource));
                    // The map keeps the bundle id as discovered, while the node id and companion
                    // entry use the trimmed form.
                    _bundleByNodeId.Add(nodeId, discovered.BundleId);
                    nodeIds.Add(nodeId);
                    // Tabs and newlines in the name become spaces so each app stays a single
                    // companion entry.
                    companionApps.Add(discovered.BundleId.Trim() + TextTable.al() +
                                      displayName.Replace('\t', ' ').Replace('\n', ' '));
                }

                _companionApps = companionApps;

                MediaDeviceNodes = nodes;
                // The input node is appended last, so the route list offers every app node plus
                // the input, for both video and audio.
                var routeNodeIds = new List<string>(nodeIds) { TextTable.aB() };
                MediaDeviceAvailableRoutes = new Dictionary<string, MediaDeviceAvailableRoute>
                {
                    { TextTable.aa(),
                        new MediaDeviceAvailableRoute(routeNodeIds, routeNodeIds, true, null) }
                };
                // A rebuild clears the active route, since its node may no longer exist.
                MediaDeviceActiveRoutes = new Dictionary<string, MediaDeviceActiveRoute>();
                NotifyPropertyChanged(TextTable.aM(), CreateValueForEntries(MediaDeviceNodes));
                NotifyPropertyChanged(TextTable.am(), CreateValueForEntries(MediaDeviceConnectors));
                NotifyPropertyChanged(TextTable.aN(),
                    CreateValueForEntries(MediaDeviceAvailableRoutes));
                NotifyPropertyChanged(TextTable.aC(), CreateValueForEntries(MediaDeviceActiveRoutes));
            }
        }

        /// <summary>
        /// Builds an icon URI on the processor's own web server from the LAN adapter's current IPv4
        /// address. It returns null when the address does not parse, is not IPv4 or is the
        /// any-address, and on any exception. The port is added only when it parses, is positive
        /// and is not 80: port 8080 adds TextTable.an() followed by 8080, while port 80 or a failed
        /// parse adds nothing.
        /// </summary>
        private static string BuildProcessorIconUri(string fileName)
        {
            try
            {
                short adapterId = CrestronEthernetHelper.GetAdapterdIdForSpecifiedAdapterType(
                    EthernetAdapterType.EthernetLANAdapter);
                IPAddress processorAddress;
                if (!IPAddress.TryParse(
                        CrestronEthernetHelper.GetEthernetParameter(
                            CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_CURRENT_IP_ADDRESS,
                            adapterId),
                        out processorAddress) ||
                    processorAddress.AddressFamily != AddressFamily.InterNetwork ||
                    IPAddress.Any.Equals(processorAddress))
                {
                    return null;
                }

                int serverPort;
                string portPart = int.TryParse(
                    CrestronEthernetHelper.GetEthernetParameter(
                        CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_CURRENT_CONTROL_SERVER_PORT,
                        adapterId),
                    out serverPort) &&
                    serverPort > 0 &&
                    serverPort != 80
                        ? TextTable.an() + serverPort
                        : string.Empty;

                return TextTable.aO() + processorAddress + portPart + TextTable.ao() + fileName;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies bundled icon files from the TextTable.aP() folder under the driver data directory
        /// into TextTable.ap(), keeping only names that start with TextTable.aq() or
        /// TextTable.aR(). Existing files are not overwritten, and every error is swallowed so a
        /// failed copy never stops construction.
        /// </summary>
        private static void TryPublishBundledIcons(string driverDataDirectoryPath)
        {
            try
            {
                string sourceIconDir = System.IO.Path.Combine(driverDataDirectoryPath, TextTable.aP());
                if (!System.IO.Directory.Exists(sourceIconDir))
                {
                    return;
                }

                System.IO.Directory.CreateDirectory(TextTable.ap());
                foreach (string sourcePath in System.IO.Directory.GetFiles(sourceIconDir, TextTable.aQ()))
                {
                    string name = System.IO.Path.GetFileName(sourcePath);
                    if (!name.StartsWith(TextTable.aq(), StringComparison.Ordinal) &&
                        !name.StartsWith(TextTable.aR(), StringComparison.Ordinal))
                    {
                        continue;
                    }

                    string destination = System.IO.Path.Combine(TextTable.ap(), System.IO.Path.GetFileName(sourcePath));
                    if (!System.IO.File.Exists(destination))
                    {
                        System.IO.File.Copy(sourcePath, destination);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chooses an icon MIME type from the path ending for http, https and file URIs;
        /// AbsolutePath leaves out any query string. Other schemes, unparsable text and unmatched
        /// endings fall back to TextTable.aj().
        /// </summary>
        private static string GetIconMimeType(string uri)
        {
            Uri parsed;
            if (Uri.TryCreate(uri, UriKind.Absolute, out parsed) &&
                (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps || parsed.Scheme == Uri.UriSchemeFile))
            {
                string path = parsed.AbsolutePath;
                if (path.EndsWith(TextTable.ar(), StringComparison.OrdinalIgnoreCase))
                {
                    return TextTable.aL();
                }
                if (path.EndsWith(TextTable.aS(), StringComparison.OrdinalIgnoreCase) ||
                    path.EndsWith(TextTable.@as(), StringComparison.OrdinalIgnoreCase))
                {
                    return TextTable.aT();
                }
            }

            return TextTable.aj();
        }

        /// <summary>
        /// Runs once per process under DeepLinkConsoleSync: the console command feeds its whole
        /// line to RunCompanionCommand without a box id, and the listener is a background thread so
        /// it does not keep the process alive.
        /// </summary>
        private static void StartCompanionHostLocked()
        {
            if (_companionHostStarted)
                return;

            _companionHostStarted = true;
            CrestronConsole.AddNewConsoleCommand(line =>
            {
                CrestronConsole.ConsoleCommandResponse(RunCompanionCommand(line) + TextTable.q());
            }, TextTable.at(), TextTable.aU(), ConsoleAccessLevelEnum.AccessOperator, true);
            Thread listener = new Thread(CompanionLoopbackLoop)
            {
                IsBackground = true,
                Name = TextTable.au()
            };
            listener.Start();
        }

        /// <summary>
        /// Serves the loopback text protocol forever. Datagrams from non-loopback sources or over
        /// 2048 bytes are dropped. A plain message has three '|' fields, the first equal to
        /// TextTable.aW() and the command third; one starting with TextTable.av() has four, with
        /// the box id third and the command fourth. Split limits keep any '|' inside the command.
        /// Other shapes get no reply. Any exception, including a failed bind, closes the socket and
        /// retries after 5 seconds.
        /// </summary>
        private static void CompanionLoopbackLoop()
        {
            while (true)
            {
                UdpClient client = null;
                try
                {
                    client = new UdpClient(new IPEndPoint(IPAddress.Loopback, CompanionLoopbackPort));
                    ErrorLog.Notice(TextTable.aV() + CompanionLoopbackPort);
                    while (true)
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        byte[] datagram = client.Receive(ref remote);
                        if (!IPAddress.IsLoopback(remote.Address) || datagram.Length > 2048)
                        {
                            continue;
                        }

                        string text = Encoding.UTF8.GetString(datagram);
                        bool hasBox = text.StartsWith(TextTable.av(), StringComparison.Ordinal);
                        string[] parts = text.Split(new[] { '|' }, hasBox ? 4 : 3);
                        string reply;
                        if (!hasBox && parts.Length == 3 && parts[0] == TextTable.aW())
                        {
                            reply = RunCompanionCommand(parts[2]);
                        }
                        else if (hasBox && parts.Length == 4)
                        {
                            // A boxed message proves the peer knows box ids, so later room
                            // questions include this instance's box id.
                            _voiceKnowsBoxes = true;
                            reply = RunCompanionCommand(parts[3], parts[2]);
                        }
                        else
                        {
                            continue;
                        }

                        // The first two fields are echoed ahead of the reply so the sender can
                        // match the answer to its question.
                        string answer = parts[0] + TextTable.aw() + parts[1] + TextTable.aw() + reply;
                        byte[] response = Encoding.UTF8.GetBytes(answer);
                        client.Send(response, response.Length, remote);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Error(TextTable.aX() + ex.Message);
                    try { if (client != null) client.Close(); } catch { }
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Unboxed form used by the console command and plain loopback messages; it targets
        /// VoiceTargetLocked.
        /// </summary>
        internal static string RunCompanionCommand(string line)
        {
            return RunCompanionCommand(line, null);
        }

        /// <summary>
        /// Takes the first word as the verb, case-insensitively through ToUpperInvariant, and the
        /// rest as arguments. A box id selects the instance with that id, or the only configured
        /// instance when none matches, and otherwise returns an error naming the id. Licensed verbs
        /// are validated per call, except a TextTable.aZ() command whose arguments end with
        /// TextTable.az(). Handler exceptions come back as text, so neither the console nor the
        /// listener thread sees them.
        /// </summary>
        internal static string RunCompanionCommand(string line, string boxId)
        {
            string[] parts = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return TextTable.ax();
            }

            AppleTvV2Entity entity;
            lock (DeepLinkConsoleSync)
            {
                if (boxId == null)
                {
                    entity = VoiceTargetLocked();
                }
                else
                {
                    entity = FindBoxLocked(boxId) ?? OnlyNamedLocked();
                    if (entity == null)
                    {
                        return TextTable.aY() + boxId + TextTable.Y();
                    }
                }
            }
            if (entity == null)
            {
                return TextTable.ay();
            }

            string args = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            string verb = parts[0].ToUpperInvariant();

            bool addressedByInstanceId = verb == TextTable.aZ() &&
                                         args.EndsWith(TextTable.az(), StringComparison.OrdinalIgnoreCase);
            if (Array.IndexOf(LicensedVerbs, verb) >= 0 && !addressedByInstanceId && !LicenseService.ValidateLicense(verb.ToLowerInvariant() + TextTable.BA()))
            {
                return TextTable.Ba();
            }

            try
            {
                if (verb == TextTable.aZ())
                    return entity.CompanionKey(args);
                if (verb == TextTable.BB())
                {
                    entity.QueueWake(null, null, fromVoice: true);
                    return TextTable.BG();
                }
                if (verb == TextTable.Bd())
                    return entity.CompanionSleep(args.Equals(TextTable.Bg(), StringComparison.OrdinalIgnoreCase));
                if (verb == TextTable.Bb())
                    return entity.CompanionTune(args);
                if (verb == TextTable.BC())
                    return entity.CompanionApps();
                if (verb == TextTable.Be())
                    return entity.CompanionLaunch(args);
                if (verb == TextTable.BF())
                    return entity.CompanionStatus();
                if (verb == TextTable.Bc())
                    return entity.CompanionLink(args);
                if (verb == TextTable.Bf())
                    return entity.CompanionSearch(args);
                if (verb == TextTable.BE())
                    return entity.CompanionClose();
                if (verb == TextTable.BD())
                    return entity.CompanionType(args);
                return TextTable.BH() + parts[0];
            }
            catch (Exception ex)
            {
                return TextTable.Bh() + ex.Message;
            }
        }

        /// <summary>
        /// Key names accepted by CompanionKey, matched case-insensitively; RunSearch indexes it
        /// with names that ReadSearchKeys has already lowercased and limited to five entries of
        /// this table.
        /// </summary>
        private static readonly Dictionary<string, HidCommand> CompanionKeys =
            new Dictionary<string, HidCommand>(StringComparer.OrdinalIgnoreCase)
            {
                { TextTable.bn(), HidCommand.Up },
                { TextTable.bO(), HidCommand.Down },
                { TextTable.bo(), HidCommand.Left },
                { TextTable.bP(), HidCommand.Right },
                { TextTable.bk(), HidCommand.Select },
                { TextTable.bv(), HidCommand.Menu },
                { TextTable.bW(), HidCommand.TV },
                { TextTable.bw(), HidCommand.PlayPause },
                { TextTable.bX(), HidCommand.ChannelUp },
                { TextTable.bx(), HidCommand.ChannelDown },
                { TextTable.bY(), HidCommand.Guide },
                { TextTable.by(), HidCommand.PageUp },
                { TextTable.bZ(), HidCommand.PageDown }
            };

        /// <summary>
        /// Sends one key. The first token names it; an optional second token picks TextTable.Bi()
        /// for High, TextTable.BJ() for Low or TextTable.Bj() for the default Pulse, and anything
        /// else is rejected. Activity is noted first so a pending sleep is cancelled.
        /// SendMenuButton drops the key without a message when no session is open, so the reply
        /// checks the session afterwards and reports TextTable.Bk() in that case.
        /// </summary>
        private string CompanionKey(string args)
        {
            string[] tokens = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            HidCommand key;
            if (tokens.Length == 0 || !CompanionKeys.TryGetValue(tokens[0], out key))
            {
                return TextTable.BI();
            }

            CommandFunction function = CommandFunction.Pulse;
            if (tokens.Length > 1)
            {
                if (tokens[1].Equals(TextTable.Bi(), StringComparison.OrdinalIgnoreCase))
                {
                    function = CommandFunction.High;
                }
                else if (tokens[1].Equals(TextTable.BJ(), StringComparison.OrdinalIgnoreCase))
                {
                    function = CommandFunction.Low;
                }
                else if (!tokens[1].Equals(TextTable.Bj(), StringComparison.OrdinalIgnoreCase))
                {
                    return TextTable.BK();
                }
            }

            lock (_sync)
            {
                NoteActivityLocked();
            }

            SendMenuButton(key, function);
            if (!_client.IsSessionOpen)
            {
                return TextTable.Bk();
            }
            return TextTable.BL() + key + TextTable.Bl() + function;
        }

        /// <summary>
        /// Cancels any search, notes activity and runs the tune lookup and switcher sequence; the
        /// reply only says whether the sequence started, not whether the channel opened.
        /// </summary>
        private string CompanionTune(string channel)
        {
            CancelSearch();

            lock (_sync)
            {
                NoteActivityLocked();
            }

            if (!TryTuneChannel(channel))
            {
                return TextTable.BM() + channel;
            }

            return TextTable.Bm() + channel;
        }

        private string CompanionApps()
        {
            List<string> companionApps;
            lock (_sync)
            {
                companionApps = _companionApps;
            }

            // The reply is the app count followed by each entry built by ApplyApps, all separated
            // by TextTable.Bn().
            return TextTable.BN() + companionApps.Count + TextTable.Bn() + string.Join(TextTable.Bn(), companionApps);
        }

        /// <summary>
        /// Launches only a bundle id that is currently published, comparing trimmed ids ordinally,
        /// and queues the trimmed id as a voice wake so the power state is not changed.
        /// </summary>
        private string CompanionLaunch(string bundleId)
        {
            string id = (bundleId ?? string.Empty).Trim();
            bool known = false;
            lock (_sync)
            {
                foreach (string bundle in _bundleByNodeId.Values)
                {
                    if (string.Equals(bundle.Trim(), id, StringComparison.Ordinal))
                    {
                        known = true;
                        break;
                    }
                }
            }
            if (!known)
            {
                return TextTable.BO() + id;
            }

            CancelSearch();
            QueueWake(id, fromVoice: true);
            return TextTable.Bo() + id;
        }

        /// <summary>
        /// Both forms release a held key. With now set, a pending wake is cancelled and
        /// OnSleepTimer skips the activity and room checks, though it still waits SleepDelayMs;
        /// otherwise a pending wake or recent activity can still cancel the sleep.
        /// </summary>
        private string CompanionSleep(bool now)
        {
            CancelSearch();
            lock (_sync)
            {
                ReleaseHeldLocked();
                if (now)
                {
                    ClearWakeLocked();
                }
            }

            ScheduleSleep(now ? TextTable.Bp() : TextTable.BP(), now);
            return TextTable.BQ();
        }

        /// <summary>
        /// Accepts only an absolute https link of up to 1024 characters on an allowed host, and
        /// only when a target is configured, then queues it as a voice wake.
        /// </summary>
        private string CompanionLink(string url)
        {
            string link = (url ?? string.Empty).Trim();
            Uri parsed;
            if (link.Length == 0 || link.Length > 1024
                || !Uri.TryCreate(link, UriKind.Absolute, out parsed)
                || parsed.Scheme != Uri.UriSchemeHttps || !IsStreamingHost(parsed.Host))
            {
                return TextTable.Bq();
            }

            lock (_sync)
            {
                if (string.IsNullOrWhiteSpace(_targetName))
                    return TextTable.BR();
            }

            CancelSearch();
            QueueWake(null, link, fromVoice: true);
            return TextTable.Br();
        }

        /// <summary>
        /// Matches a host that equals an allowed entry, or ends with TextTable.BS() followed by
        /// one, after lowercasing the host.
        /// </summary>
        private static bool IsStreamingHost(string host)
        {
            string lower = (host ?? string.Empty).ToLowerInvariant();
            foreach (string allowed in StreamingHosts)
            {
                if (lower == allowed || lower.EndsWith(TextTable.BS() + allowed, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        private static readonly string[] StreamingHosts =
        {
            TextTable.bz(), TextTable.CA(), TextTable.Ca(), TextTable.CB(), TextTable.Cb(),
            TextTable.CC(), TextTable.Cc(), TextTable.CD(), TextTable.Cd(), TextTable.CE(),
            TextTable.Ce(), TextTable.CF(), TextTable.Cf()
        };

        /// <summary>
        /// Status text with the target or TextTable.BT(), session state, power state and client
        /// host or TextTable.BV(); the session and host are read without _sync.
        /// </summary>
        private string CompanionStatus()
        {
            string target;
            lock (_sync)
            {
                target = _targetName;
            }

            return TextTable.Bs() + (target ?? TextTable.BT()) + TextTable.Bt() + _client.IsSessionOpen +
                TextTable.BU() + DevicePowerState + TextTable.Bu() + (_client.Host ?? TextTable.BV());
        }

        #region Auto-sleep and room occupancy

        /// <summary>
        /// Any user action cancels a scheduled sleep outright; callers hold _sync.
        /// </summary>
        private void NoteActivityLocked()
        {
            _lastActivityUtc = DateTime.UtcNow;
            CancelSleepLocked();
        }

        /// <summary>
        /// A repeat request restarts the full 2.5-second delay and resets the recheck flag; the
        /// timer is one-shot.
        /// </summary>
        private void ScheduleSleep(string reason, bool now = false)
        {
            lock (_sync)
            {
                _sleepRequestedUtc = DateTime.UtcNow;
                _sleepReason = reason;
                _sleepNow = now;
                _sleepRechecked = false;
                if (_sleepTimer == null || _sleepTimer.Disposed)
                {
                    _sleepTimer = new CTimer(OnSleepTimer, null, SleepDelayMs);
                }
                else
                {
                    _sleepTimer.Reset(SleepDelayMs);
                }
            }
        }

        /// <summary>
        /// Decides whether a scheduled sleep proceeds. A normal sleep is skipped when a wake is
        /// pending or activity came less than SleepGuardMs before the request. It then asks the
        /// loopback peer about the room outside the lock, and skips again if activity arrived
        /// meanwhile. A TextTable.BX() answer waits RoomRecheckMs once and asks again; a second
        /// TextTable.BX() or a TextTable.Bx() answer skips. No answer, or any other answer, lets
        /// the sleep go ahead.
        /// </summary>
        private void OnSleepTimer(object state)
        {
            string reason;
            bool now;
            // Despite the name this is the time the timer fired; activity after it, during the
            // room question, cancels the sleep.
            DateTime requestedUtc = DateTime.UtcNow;
            string room;
            lock (_sync)
            {
                reason = _sleepReason;
                now = _sleepNow;
                // Clearing the timer here lets a later ScheduleSleep create a fresh one.
                CancelSleepLocked();
                if (!now && (_wakePending ||
                    (_sleepRequestedUtc - _lastActivityUtc).TotalMilliseconds < SleepGuardMs))
                {
                    ErrorLog.Notice(TextTable.Bv() + reason + TextTable.BW());
                    return;
                }
            }

            room = now ? null : AskVoiceDriverAboutRoom();

            lock (_sync)
            {
                if (!now && (_wakePending || _lastActivityUtc > requestedUtc))
                {
                    ErrorLog.Notice(TextTable.Bv() + reason + TextTable.Bw());
                    return;
                }

                if (room == TextTable.BX() && !_sleepRechecked)
                {
                    _sleepRechecked = true;
                    // The recheck keeps _sleepRequestedUtc and _sleepNow, so the second run
                    // repeats the same guards against the original request.
                    _sleepTimer = new CTimer(OnSleepTimer, null, RoomRecheckMs);
                    return;
                }
            }

            if (room == TextTable.BX() || room == TextTable.Bx())
            {
                ErrorLog.Notice(TextTable.Bv() + reason + (room == TextTable.BX() ? TextTable.By() : TextTable.BY()));
                return;
            }

            ErrorLog.Notice(TextTable.BZ() + reason + (now ? string.Empty : (room == TextTable.Bz() ? TextTable.ba() : TextTable.bA())));
            // Power is reported Off before the sleep key is sent; the key needs an open session
            // after Resume, otherwise only the reported state changes.
            SetPowerState(DevicePowerState.Off);
            _client.Resume();
            if (_client.IsSessionOpen)
            {
                _client.SendHidAction(HidCommand.Sleep, HidAction.Release);
            }
        }

        /// <summary>
        /// Makes this instance the one unboxed commands act on, then tells the loopback peer in the
        /// background, with a 2-second timeout, which port and box id to use. A reply containing
        /// TextTable.ij() turns on boxed room questions; the claim stands whatever the reply.
        /// </summary>
        private void ClaimVoiceTarget()
        {
            string canonical;
            lock (DeepLinkConsoleSync)
            {
                foreach (AppleTvV2Entity other in LiveInstances)
                    other._claimedVoice = false;
                _claimedVoice = true;
                canonical = _boxId;
            }

            ThreadPool.QueueUserWorkItem(delegate
            {
                string reply = AskVoiceDriver(TextTable.ii() + CompanionLoopbackPort +
                    TextTable.iJ() + (canonical == null ? string.Empty : TextTable.aw() + canonical), AfterWakeMs);
                if (reply != null && reply.IndexOf(TextTable.ij(), StringComparison.Ordinal) >= 0)
                    _voiceKnowsBoxes = true;
                ErrorLog.Notice(TextTable.iK() + (canonical == null ? string.Empty : TextTable.ik() + canonical + TextTable.Y()) + TextTable.c() + (reply == null ? TextTable.il() : TextTable.iL() + reply));
            });
        }

        /// <summary>
        /// Tells the loopback peer about a power-on without blocking DevicePowerOn, waiting up to
        /// 1.5 seconds. Unlike ClaimVoiceTarget, this instance takes the voice claim only when the
        /// reply contains TextTable.im(); no reply or any other reply changes nothing.
        /// </summary>
        private void NotifyHomePowerOn()
        {
            string canonical;
            lock (DeepLinkConsoleSync)
            {
                canonical = _boxId;
            }

            ThreadPool.QueueUserWorkItem(delegate
            {
                string reply = AskVoiceDriver(TextTable.iM() + CompanionLoopbackPort +
                    TextTable.iJ() + (canonical == null ? string.Empty : TextTable.aw() + canonical),
                    1500);
                if (reply == null || reply.IndexOf(TextTable.im(), StringComparison.Ordinal) < 0)
                    return;
                _voiceKnowsBoxes = true;
                lock (DeepLinkConsoleSync)
                {
                    foreach (AppleTvV2Entity other in LiveInstances)
                        other._claimedVoice = false;
                    _claimedVoice = true;
                }
                ErrorLog.Notice(TextTable.iN() + (canonical == null ? string.Empty : TextTable.@in() + canonical + TextTable.iO()) + TextTable.io() + reply);
            });
        }

        /// <summary>
        /// Asks about room occupancy, sending the boxed question only when the peer is known to
        /// handle box ids and this instance has one. The reply must be exactly two '|' fields with
        /// TextTable.bC() first; the second field is returned, and anything else gives null, which
        /// OnSleepTimer treats as no objection.
        /// </summary>
        private string AskVoiceDriverAboutRoom()
        {
            string boxId;
            lock (DeepLinkConsoleSync)
                boxId = _boxId;
            string reply = AskVoiceDriver(_voiceKnowsBoxes && boxId != null
                ? TextTable.bb() + CompanionLoopbackPort + TextTable.aw() + boxId
                : TextTable.bB(), RoomAnswerTimeoutMs);
            if (reply == null)
                return null;

            string[] parts = reply.Split('|');
            if (parts.Length != 2 || parts[0] != TextTable.bC())
                return null;
            return parts[1];
        }

        /// <summary>
        /// Sends one datagram from an ephemeral loopback socket to RoomQuestionPort and blocks for
        /// one reply up to timeoutMs; a timeout or any socket error returns null. The reply is
        /// accepted from any sender.
        /// </summary>
        private static string AskVoiceDriver(string message, int timeoutMs)
        {
            try
            {
                using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    client.Client.ReceiveTimeout = timeoutMs;
                    byte[] question = Encoding.UTF8.GetBytes(message);
                    client.Send(question, question.Length, new IPEndPoint(IPAddress.Loopback, RoomQuestionPort));
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    return Encoding.UTF8.GetString(client.Receive(ref remote));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stops and disposes the sleep timer if present; repeating the call does nothing more.
        /// </summary>
        private void CancelSleepLocked()
        {
            if (_sleepTimer != null && !_sleepTimer.Disposed)
            {
                _sleepTimer.Stop();
                _sleepTimer.Dispose();
            }
            _sleepTimer = null;
        }

        #endregion

        /// <summary>
        /// Generation number for background key sequences. Starting a search or close takes a new
        /// value and CancelSearch bumps it, so a running sequence finds its own serial no longer
        /// current at its next SearchPause and stops. It is accessed through Interlocked because
        /// background threads read it.
        /// </summary>
        private int _searchSerial;

        /// <summary>
        /// MaxSearchKeys caps each key list in search options and MaxSearchWaitMs caps each timing
        /// option; the rest are fixed pauses for CloseFrontApp and RunSearch, and AfterWakeMs also
        /// serves as ClaimVoiceTarget's reply timeout and CompanionClose's pause.
        /// </summary>
        private const int MaxSearchKeys = 20;
        private const int MaxSearchWaitMs = 30000;
        private const int SwitcherTapGapMs = 180;
        private const int CloseUpGapMs = 300;
        private const int AfterCloseMs = 1000;
        private const int AfterWakeMs = 2000;
        private const int TypeRetryMs = 3000;
        private const int AfterKeyMs = 400;

        /// <summary>
        /// Sends TV twice 180 ms apart, waits switcherMs, sends Up twice 300 ms apart, then waits
        /// AfterCloseMs. Returns false when no session is open at the start or the sequence is
        /// cancelled during a pause; the fixed gaps between paired presses are plain sleeps that do
        /// not check for cancellation.
        /// </summary>
        private bool CloseFrontApp(int switcherMs, int serial)
        {
            if (!_client.IsSessionOpen)
            {
                return false;
            }

            _client.PressKey(HidCommand.TV);
            Thread.Sleep(SwitcherTapGapMs);
            _client.PressKey(HidCommand.TV);

            if (!SearchPause(switcherMs, serial)) return false;
            _client.PressKey(HidCommand.Up);
            Thread.Sleep(CloseUpGapMs);
            _client.PressKey(HidCommand.Up);

            return SearchPause(AfterCloseMs, serial);
        }

        /// <summary>
        /// Runs a whole search on a background thread and returns a status text, TextTable.bp()
        /// whenever it was cancelled. It wakes the box with the app queued, polls up to 150 times
        /// at 200 ms, about 30 seconds, for the wake to finish with a session open, closes the
        /// front app, selects the app again, optionally presses Select, sends the navigation keys,
        /// types the query with one retry after 3 seconds, then sends the follow-up keys.
        /// </summary>
        private string RunSearch(SearchPlan plan, int serial)
        {
            lock (_sync)
            {
                ReleaseHeldLocked();
            }

            QueueWake(plan.BundleId2, fromVoice: true);
            for (int i = 0; i < 150; i++)
            {
                bool pending;
                lock (_sync)
                    pending = _wakePending;
                if (!pending && _client.IsSessionOpen)
                    break;
                if (!SearchPause(200, serial)) return TextTable.bp();
            }
            if (!_client.IsSessionOpen)
            {
                return TextTable.bQ();
            }

            if (!SearchPause(AfterWakeMs, serial)) return TextTable.bp();

            // A close failure that is not a cancellation reports TextTable.bq(), so a cancellation
            // and a lost session give different answers.
            if (!CloseFrontApp(plan.SwitcherMs, serial))
            {
                if (!SearchLive(serial)) return TextTable.bp();
                return TextTable.bq();
            }

            _client.SelectById(plan.BundleId2);
            if (!SearchPause(plan.FirstWaitMs, serial)) return TextTable.bp();

            if (plan.SelectFirst)
            {
                _client.PressKey(HidCommand.Select);
            }

            if (!SearchPause(plan.SecondWaitMs, serial)) return TextTable.bp();

            foreach (string name in plan.Keys)
            {
                _client.PressKey(CompanionKeys[name]);
                // Pause after each navigation key: CloseUpGapMs, 300 ms, after TextTable.bn() or
                // TextTable.bk(), and 900 ms after any other.
                if (!SearchPause(name == TextTable.bn() || name == TextTable.bk() ? CloseUpGapMs : 900, serial)) return TextTable.bp();
            }

            string result;
            // TryEnterText fills result either way; after two failures the reply lists the
            // navigation keys used together with the client's message.
            if (!_client.TryEnterText(plan.Query, true, out result))
            {
                if (!SearchPause(TypeRetryMs, serial)) return TextTable.bp();
                if (!_client.TryEnterText(plan.Query, true, out result))
                {
                    return TextTable.bR() + string.Join(TextTable.br(), plan.Keys) + TextTable.C() + result;
                }
            }

            // An empty follow-up list, which ReadSearchOptions allows, ends the search right after
            // typing.
            if (plan.FollowUpKeys.Length == 0)
            {
                return result + TextTable.bS();
            }

            if (!SearchPause(plan.SettleMs, serial)) return TextTable.bp();
            foreach (string name in plan.FollowUpKeys)
            {
                _client.PressKey(CompanionKeys[name]);
                if (!SearchPause(AfterKeyMs, serial)) return TextTable.bp();
            }
            return result + TextTable.bs() + string.Join(TextTable.br(), plan.FollowUpKeys);
        }

        /// <summary>
        /// Starts a close sequence in the background and replies at once; taking a new serial
        /// cancels any search still running, and the outcome only reaches the log.
        /// </summary>
        private string CompanionClose()
        {
            if (!_client.IsSessionOpen)
            {
                return TextTable.Bk();
            }

            int serial = Interlocked.Increment(ref _searchSerial);
            var thread = new Thread(delegate()
            {
                try
                {
                    bool closed = CloseFrontApp(AfterWakeMs, serial);
                    ErrorLog.Notice(TextTable.iQ() + (closed ? TextTable.iR() : TextTable.iq()));
                }
                catch (Exception ex)
                {
                    ErrorLog.Error(TextTable.ir() + ex.Message);
                }
            })
            {
                IsBackground = true,
                Name = TextTable.bT()
            };
            thread.Start();
            return TextTable.bt();
        }

        /// <summary>
        /// Invalidates every running sequence without starting a new one.
        /// </summary>
        private void CancelSearch()
        {
            Interlocked.Increment(ref _searchSerial);
        }

        /// <summary>
        /// A sequence is live while the instance is not disposed and the current serial still
        /// equals the one it started with; CompareExchange with equal values serves as an atomic
        /// read.
        /// </summary>
        private bool SearchLive(int serial)
        {
            return !_disposed && Interlocked.CompareExchange(ref _searchSerial, 0, 0) == serial;
        }

        /// <summary>
        /// Waits ms milliseconds in slices of at most 100 ms, so a cancellation is noticed within
        /// about 100 ms. With ms of zero or less it returns true at once if the sequence is still
        /// live.
        /// </summary>
        private bool SearchPause(int ms, int serial)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(ms);
            while (true)
            {
                if (!SearchLive(serial)) return false;
                int slice = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (slice <= 0) return true;
                Thread.Sleep(Math.Min(slice, 100));
            }
        }

        /// <summary>
        /// Splits the arguments on spaces into bundle id, options and query, the query keeping its
        /// own spaces, so the options field cannot contain a space. Control characters are stripped
        /// from the query, which must end up 1 to 200 characters, and the bundle must be published.
        /// The serial is taken only after validation, so a rejected request does not cancel a
        /// running search. The reply comes back before the search runs; its result is logged.
        /// </summary>
        private string CompanionSearch(string args)
        {
            string[] parts = (args ?? string.Empty).Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3)
            {
                return TextTable.bc();
            }

            var plan = new SearchPlan { BundleId2 = parts[0].Trim() };
            string optionError = ReadSearchOptions(parts[1], plan);
            if (optionError != null)
            {
                return TextTable.Bh() + optionError;
            }

            var text = new StringBuilder();
            foreach (char c in parts[2].Trim())
            {
                if (!char.IsControl(c))
                {
                    text.Append(c);
                }
            }
            plan.Query = text.ToString();
            if (plan.Query.Length == 0 || plan.Query.Length > 200)
            {
                return TextTable.bD();
            }

            bool knownBundle = false;
            lock (_sync)
            {
                if (string.IsNullOrWhiteSpace(_targetName))
                {
                    return TextTable.BR();
                }
                foreach (string bundle in _bundleByNodeId.Values)
                {
                    if (string.Equals(bundle.Trim(), plan.BundleId2, StringComparison.Ordinal))
                    {
                        knownBundle = true;
                        break;
                    }
                }
            }
            if (!knownBundle)
            {
                return TextTable.BO() + plan.BundleId2;
            }

            int serial = Interlocked.Increment(ref _searchSerial);
            var thread = new Thread(delegate ()
            {
                try
                {
                    ErrorLog.Notice(TextTable.iP() + plan.BundleId2 + TextTable.ik() + plan.Query + TextTable.Ga() + RunSearch(plan, serial));
                }
                catch (Exception ex)
                {
                    ErrorLog.Error(TextTable.iP() + plan.BundleId2 + TextTable.ip() + ex.Message);
                }
            })
            {
                IsBackground = true,
                Name = TextTable.bd()
            };
            thread.Start();
            return TextTable.bE() + plan.BundleId2;
        }

        /// <summary>
        /// Options for one search; the defaults hold unless ReadSearchOptions overrides them, and
        /// Keys has no default, so it must be given.
        /// </summary>
        private sealed class SearchPlan
        {
            internal string BundleId2;
            internal string Query;
            internal string[] Keys;
            /// <summary>
            /// Default follow-up keys, TextTable.bO() then TextTable.bk(), given as names from
            /// CompanionKeys.
            /// </summary>
            internal string[] FollowUpKeys = { TextTable.bO(), TextTable.bk() };
            internal bool SelectFirst = true;
            internal int FirstWaitMs = 3000;
            internal int SecondWaitMs = 2000;
            internal int SwitcherMs = 2000;
            internal int SettleMs = 1500;
        }

        /// <summary>
        /// Reads ';'-separated key=value tokens with lowercased keys. TextTable.bf() sets the
        /// navigation keys and must list at least one; TextTable.bG() sets follow-up keys and may
        /// be empty; TextTable.bg() takes TextTable.bk() or TextTable.bL(); the four wait keys take
        /// 0 to 30000 ms. A token without '=' or starting with it, an unknown key or a bad value
        /// returns an error text at once; null means success. A later token overwrites an earlier
        /// one with the same key.
        /// </summary>
        private static string ReadSearchOptions(string options, SearchPlan plan)
        {
            foreach (string token in options.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = token.IndexOf('=');
                if (equals <= 0)
                {
                    return TextTable.be() + token + TextTable.bF();
                }

                string key = token.Substring(0, equals).Trim().ToLowerInvariant();
                string value = token.Substring(equals + 1).Trim();
                if (key == TextTable.bf())
                {
                    plan.Keys = ReadSearchKeys(value);
                    if (plan.Keys == null || plan.Keys.Length == 0)
                    {
                        return TextTable.bJ() + MaxSearchKeys + TextTable.bj();
                    }
                }
                else if (key == TextTable.bG())
                {
                    plan.FollowUpKeys = ReadSearchKeys(value);
                    if (plan.FollowUpKeys == null)
                    {
                        return TextTable.bK() + MaxSearchKeys + TextTable.bj();
                    }
                }
                else if (key == TextTable.bg())
                {
                    if (value.Equals(TextTable.bk(), StringComparison.OrdinalIgnoreCase))
                    {
                        plan.SelectFirst = true;
                    }
                    else if (value.Equals(TextTable.bL(), StringComparison.OrdinalIgnoreCase))
                    {
                        plan.SelectFirst = false;
                    }
                    else
                    {
                        return TextTable.bl();
                    }
                }
                else if (key == TextTable.bH() || key == TextTable.bh() ||
                         key == TextTable.bI() || key == TextTable.bi())
                {
                    int waitMs;
                    if (!int.TryParse(value, out waitMs) || waitMs < 0 || waitMs > MaxSearchWaitMs)
                    {
                        return key + TextTable.bM() + MaxSearchWaitMs;
                    }
                    // Wait key mapping: TextTable.bH() sets FirstWaitMs, TextTable.bI()
                    // SecondWaitMs, TextTable.bi() SwitcherMs, and TextTable.bh() SettleMs.
                    if (key == TextTable.bH())
                    {
                        plan.FirstWaitMs = waitMs;
                    }
                    else if (key == TextTable.bI())
                    {
                        plan.SecondWaitMs = waitMs;
                    }
                    else if (key == TextTable.bi())
                    {
                        plan.SwitcherMs = waitMs;
                    }
                    else
                    {
                        plan.SettleMs = waitMs;
                    }
                }
                else
                {
                    return TextTable.bm() + key;
                }
            }
            // The navigation keys are required even though every other option has a default.
            if (plan.Keys == null)
            {
                return TextTable.bN();
            }
            return null;
        }

        /// <summary>
        /// Splits on commas, dropping empty entries, so an empty list yields an empty array rather
        /// than null. More than MaxSearchKeys entries, or any name outside the five allowed, gives
        /// null. Names are trimmed and lowercased in place.
        /// </summary>
        private static string[] ReadSearchKeys(string list)
        {
            string[] names = (list ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length > MaxSearchKeys)
            {
                return null;
            }

            for (int i = 0; i < names.Length; i++)
            {
                names[i] = names[i].Trim().ToLowerInvariant();
                if (names[i] != TextTable.bn() && names[i] != TextTable.bO() && names[i] != TextTable.bo() &&
                    names[i] != TextTable.bP() && names[i] != TextTable.bk())
                {
                    return null;
                }
            }

            return names;
        }

        /// <summary>
        /// Types free text of 1 to 200 characters on a background thread and replies before typing
        /// finishes; whether TryEnterText succeeded only reaches the log. Typing takes no serial,
        /// so CancelSearch does not stop it.
        /// </summary>
        private string CompanionType(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length > 200)
            {
                return TextTable.bU();
            }

            if (!_client.IsSessionOpen)
            {
                return TextTable.Bk();
            }

            var thread = new Thread(delegate ()
            {
                string result;
                bool ok = _client.TryEnterText(text, true, out result);
                ErrorLog.Notice(TextTable.iS() + (ok ? TextTable.BL() : TextTable.Bh()) + result);
            })
            {
                IsBackground = true,
                Name = TextTable.bu()
            };
            thread.Start();
            return TextTable.bV();
        }
    }
}
