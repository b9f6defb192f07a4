/*
 * Connects to one network media device over TCP and keeps that link going. A discovery browser
 * reports a host and port, and the client opens a socket to it. If the pairing store holds no
 * credentials, it runs a PIN-based pair-setup exchange in version 4 frames and saves the result.
 * With stored credentials it runs a verify exchange in version 6 frames that builds a
 * SecureChannel. Once a version 8 frame decrypts, the session is open: the client sends a probe,
 * an info request and an app-list request in turn, then takes key presses, app and link launches,
 * text entry and volume fades. Received bytes go into one fixed buffer, are split into frames,
 * dispatched by version, and matched to waiting callers by sequence id, while state flags shared
 * between user calls and socket callbacks drive the StateChanged notifications.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;
using Resources;

namespace AppleTvRemote
{
    /// <summary>
    /// One instance serves one device address at a time. SetAddress and Connect replace the pairing
    /// store and the discovery browser rather than adding more, so calls made before a change act
    /// on the old device and calls made after it act on the new one.
    /// </summary>
    internal sealed class AppleTvClient : IDisposable
    {
        /// <summary>
        /// Represents a delegate that receives text log messages produced by the driver.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public delegate void LogHandler(string message);

        /// <summary>
        /// Discovery browser for the current address. Connect recreates it, SetAddress and Dispose
        /// dispose it, and its found-service callback is OnServiceFound, which opens the
        /// connection.
        /// </summary>
        private MdnsBrowser _browser;
        /// <summary>
        /// Current TCP connection, or null. ConnectTo replaces it after CloseSocket has unhooked,
        /// disconnected and disposed the previous one.
        /// </summary>
        private TCPClient _client;
        /// <summary>
        /// Credential store tied to _address. BeginVerify reloads it before each verify, Unpair
        /// deletes its contents and HandlePairingComplete saves new credentials into it.
        /// </summary>
        private PairingStore _store;
        /// <summary>
        /// Created by StartPairVerify from the stored credentials. HandleVerifyFrame uses it for
        /// verify states 2 and 4, and CloseSocket sets it back to null.
        /// </summary>
        private KeyExchangeSession _keyExchange;
        /// <summary>
        /// Encrypts outgoing and decrypts incoming version 8 frames. It exists only after a verify
        /// reached state 4, and while it is null no encrypted request can be sent.
        /// </summary>
        private SecureChannel _channel;
        /// <summary>
        /// Endpoint from the last discovery. Refresh and Resume reuse it to reconnect without a new
        /// discovery, and SetAddress clears it so the old device is never reconnected.
        /// </summary>
        private string _host;
        private ushort _port;
        private bool _disposed;
        /// <summary>
        /// Stops BeginVerify from starting a second verify or setup on the same connection when
        /// several status changes arrive. ResetPairingState clears it, and Resume clears it
        /// directly to force a retry.
        /// </summary>
        private bool _verifyStarted;
        private bool _pairingRequired;
        private bool _awaitingInput;
        /// <summary>
        /// These three flags step HandleEncryptedFrame through its probe, info and app-list
        /// requests, one per decrypted frame. CloseSocket clears all three so a new connection
        /// starts the sequence again.
        /// </summary>
        private bool _probeSent;
        private bool _infoRequested;
        private bool _listRequested;
        /// <summary>
        /// Count of valid bytes at the start of _buffer that have not yet formed a complete frame.
        /// </summary>
        private int _bufferLength;
        /// <summary>
        /// Last id handed out by NextSequence; 0 means no id has been used yet on this connection.
        /// </summary>
        private int _sequence;
        /// <summary>
        /// Sequence id of the newest app-list request. Only a reply carrying this id reloads the
        /// list, and 0 means no list request is outstanding.
        /// </summary>
        private int _listRequestId;
        /// <summary>
        /// Random value sent in the first encrypted request after verify. CloseSocket sets it back
        /// to 0.
        /// </summary>
        private ulong _sessionToken;
        /// <summary>
        /// True while an asynchronous receive is posted, so BeginReceive does not post a second one
        /// on top of it.
        /// </summary>
        private bool _receivePending;
        /// <summary>
        /// Stops StartPairSetup from resending its opening frame. ResetPairingState clears it on
        /// every reconnect.
        /// </summary>
        private bool _pairingStarted;
        /// <summary>
        /// _challengeReceived, _pinSubmitted and _challenge together hold the device's raw
        /// challenge payload until SubmitPin answers it once. A new challenge replaces the payload
        /// and allows a fresh PIN.
        /// </summary>
        private bool _challengeReceived;
        private bool _pinSubmitted;
        private byte[] _challenge;
        /// <summary>
        /// Built by SubmitPin from the PIN and the challenge. HandlePairingProof checks the
        /// device's proof against its SessionProof, and its SessionKey seeds the signed exchange.
        /// </summary>
        private PairingSession _pairingSession;
        /// <summary>
        /// Created by SendPairingExchange. HandlePairingComplete reads the peer and client keys
        /// from it to build the credentials it stores.
        /// </summary>
        private SignedSession _signedSession;

        /// <summary>
        /// Public callback fields, invoked directly without any lock. Exceptions from StateChanged
        /// and FilterChanged reach whichever method raised them. ListLoaded runs inside a catch
        /// that logs failures, and MessageReceived runs inside HandleMessage's catch.
        /// </summary>
        public Action StateChanged;
        public Action ListLoaded;
        public Action<string, string> MessageReceived;
        public Action FilterChanged;
        /// <summary>
        /// Receives every formatted log line. The constructor points it at Logging.Write, and
        /// setting it to null silences all logging.
        /// </summary>
        public LogHandler LogSink;

        private bool _isConnected;
        private bool _isReady;
        private bool _isSessionOpen;
        private bool _hasService;
        /// <summary>
        /// Set once EnsureVolumeSession has sent its start request. CloseSocket clears it, so each
        /// new connection starts a new volume session before the first fade.
        /// </summary>
        private bool _volumeSessionStarted;
        /// <summary>
        /// Stopwatch timestamp taken just before the volume session start request. FadeVolume
        /// measures the elapsed nanoseconds it sends from this point.
        /// </summary>
        private long _volumeSessionStart;

        /// <summary>
        /// Lock held by Connect, StartPairing, Unpair and OnServiceFound around their state
        /// changes.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Reassembly buffer of 32768 bytes. It never grows: AppendToBuffer empties it when an
        /// incoming chunk would not fit.
        /// </summary>
        private readonly byte[] _buffer = new byte[32768];
        /// <summary>
        /// _items keeps the device's list order for index-based access. The two dictionaries below
        /// map names and ids, ignoring case, to the first item seen with that key.
        /// </summary>
        private readonly List<DeviceInfo> _items = new List<DeviceInfo>();
        private readonly Dictionary<string, DeviceInfo> _itemsByName = new Dictionary<string, DeviceInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DeviceInfo> _itemsById = new Dictionary<string, DeviceInfo>(StringComparer.OrdinalIgnoreCase);
        private string _address = TextTable.De();
        private string _filter = string.Empty;
        private string _status = TextTable.Dz();
        /// <summary>
        /// Maps the sequence id of a LaunchUri request to the text that MessageReceived reports
        /// when the reply with that id arrives.
        /// </summary>
        private readonly Dictionary<int, string> _pendingLaunches = new Dictionary<int, string>();
        /// <summary>
        /// Maps a request's sequence id to the waiter that SendRequest blocks on until
        /// HandleMessage delivers the matching reply.
        /// </summary>
        private readonly Dictionary<int, PendingRequest> _pendingRequests = new Dictionary<int, PendingRequest>();

        /// <summary>
        /// Defaults used by Fade: level 950 down to 20 in 8 steps with 12 ms between steps. One
        /// fade therefore sends 9 updates and sleeps 8 × 12 = 96 ms in total.
        /// </summary>
        public int FadeStart = 950;
        public int FadeEnd = 20;
        public int FadeSteps = 8;
        public int FadeDelay = 12;

        /// <summary>
        /// Gets the host of the discovered device.
        /// </summary>
        public string Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Gets a value indicating whether the TCP connection is up.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            private set { _isConnected = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the encrypted channel is established.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
            private set { _isReady = value; }
        }

        /// <summary>
        /// Gets a value indicating whether encrypted data has been received on the session.
        /// </summary>
        public bool IsSessionOpen
        {
            get { return _isSessionOpen; }
            private set { _isSessionOpen = value; }
        }

        /// <summary>
        /// Gets a value indicating whether a device service has been discovered.
        /// </summary>
        public bool HasService
        {
            get { return _hasService; }
            private set { _hasService = value; }
        }

        /// <summary>
        /// Gets the address used for discovery and the pairing store.
        /// </summary>
        public string DeviceAddress
        {
            get { return _address; }
        }

        /// <summary>
        /// Gets a value indicating whether pairing is required.
        /// </summary>
        public bool IsPairingRequired
        {
            get { return _pairingRequired; }
        }

        /// <summary>
        /// Gets a value indicating whether the driver is waiting for PIN input or a pairing step.
        /// </summary>
        public bool IsAwaitingInput
        {
            get { return _awaitingInput; }
        }

        /// <summary>
        /// Gets the current status text.
        /// </summary>
        public string StatusText
        {
            get { return _status; }
        }

        /// <summary>
        /// Gets the current filter text.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// Gets the number of listed apps.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether a pairing challenge is ready for PIN entry.
        /// </summary>
        public bool IsAwaitingPin
        {
            // True only between a valid challenge arriving and a PIN being sent for it. The
            // 400-byte minimum is the same length check SubmitPin makes before parsing the
            // challenge.
            get { return IsSocketConnected() && _challengeReceived && _challenge != null && _challenge.Length >= 400 && !_pinSubmitted; }
        }

        /// <summary>
        /// Gets the names of the listed apps.
        /// </summary>
        public List<string> AppNames
        {
            get
            {
                // Builds a new list on each read, so a caller that changes the result does not
                // touch _items.
                List<string> result = new List<string>();

                for (int i = 0; i < _items.Count; i++)
                {
                    result.Add(_items[i].Name);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the name of a listed app.
        /// </summary>
        /// <param name="index">Zero-based app index.</param>
        /// <returns>App name or empty string.</returns>
        public string GetName(int index)
        {
            // An out-of-range index returns an empty string rather than throwing, so callers can
            // ask for indexes past the end of the list.
            if (index < 0 || index >= _items.Count)
            {
                return string.Empty;
            }

            return _items[index].Name ?? string.Empty;
        }

        /// <summary>
        /// Gets the identifier of a listed app.
        /// </summary>
        /// <param name="index">Zero-based app index.</param>
        /// <returns>App identifier or empty string.</returns>
        public string GetId(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                return string.Empty;
            }

            return _items[index].Id ?? string.Empty;
        }

        /// <summary>
        /// Gets the description of a listed app.
        /// </summary>
        /// <param name="index">Zero-based app index.</param>
        /// <returns>App description.</returns>
        public string GetDescription(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                // Out-of-range indexes and items without a description get TextTable.DZ(), the
                // same value GetAppDescription returns for ids it does not know.
                return TextTable.DZ();
            }

            return _items[index].Description ?? TextTable.DZ();
        }

        /// <summary>
        /// Creates the client and loads stored pairing credentials.
        /// </summary>
        public AppleTvClient()
        {
            // Loads the store for the initial address. No discovery or connection starts until
            // Connect, SetAddress or Resume is called.
            LogSink = Logging.Write;
            _store = new PairingStore(PairingStore.BuildStorePath(_address));
            _store.Logger = ForwardStoreLog;
            _store.Load();
        }

        /// <summary>
        /// Changes the device address and restarts discovery.
        /// </summary>
        /// <param name="address">The new address.</param>
        public void SetAddress(string address)
        {
            // Null or empty input falls back to TextTable.De(), which is also the value _address
            // starts with.
            string value = string.IsNullOrEmpty(address) ? TextTable.De() : address.Trim();
            LogFormat(TextTable.dA(), value);
            // Tears down in order: pairing progress, then the socket, then the browser. Errors
            // from disposing the browser are swallowed, so the switch always goes on to Connect.
            ResetPairingState();
            Disconnect();
            try
            {
                if (_browser != null)
                {
                    _browser.Dispose();
                    _browser = null;
                }
            }
            catch
            {
            }
            _address = value;
            // The service found for the previous address is forgotten, so StartPairing, Refresh and
            // Resume wait for discovery of the new device instead of reconnecting to the old one.
            HasService = false;
            _host = null;
            _port = 0;
            // Connect loads the store for the new address and starts a fresh browser for it.
            Connect(_address);
        }

        /// <summary>
        /// Loads pairing credentials and starts discovery for the given address.
        /// </summary>
        /// <param name="address">The address to discover.</param>
        public void Connect(string address)
        {
            lock (_sync)
            {
                // A disposed client only logs and returns, so late calls after Dispose do not
                // restart discovery.
                if (_disposed)
                {
                    Log(TextTable.da());
                    return;
                }
                // A null or empty address keeps the current one, so Connect(null) reruns discovery
                // for the same device.
                if (!string.IsNullOrEmpty(address))
                {
                    _address = address.Trim();
                }
                // A new store replaces the old one on every call, so the loaded credentials always
                // belong to the address being discovered.
                _store = new PairingStore(PairingStore.BuildStorePath(_address));
                _store.Logger = ForwardConnectLog;
                _store.Load();
                // Stored credentials decide the starting mode. When present, connecting leads to a
                // verify; when absent, _pairingRequired is set and connecting leads to pair setup.
                if (_store.HasCredentials)
                {
                    _status = TextTable.dB();
                    _pairingRequired = false;
                    LogFormat(TextTable.db(), _store.FilePath);
                }
                else
                {
                    _status = TextTable.dC();
                    _pairingRequired = true;
                    LogFormat(TextTable.dc(), _store.FilePath);
                }
                LogFormat(TextTable.dD(), _address);
                // The app list is emptied because it belonged to the previous device or session.
                _items.Clear();
                _itemsByName.Clear();
                _itemsById.Clear();
                if (_browser != null)
                {
                    _browser.Dispose();
                    _browser = null;
                }
                // OnServiceFound runs when the browser reports a service, and it opens the TCP
                // connection.
                _browser = new MdnsBrowser();
                _browser.Logger = Log;
                _browser.AddServiceFoundHandler(OnServiceFound);
                _browser.Start(_address);
            }
            // Raised only after the lock has been released.
            RaiseStateChanged();
        }

        /// <summary>
        /// Starts pairing with the device.
        /// </summary>
        public void StartPairing()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }
                // The flags change before any network step, so IsAwaitingInput is already true
                // while a reconnect is still pending.
                _awaitingInput = true;
                _pairingRequired = false;
                _status = TextTable.dd();
            }
            LogFormat(TextTable.dE(), IsSocketConnected());
            // Without a socket, the method only reconnects. Once connected, OnSocketStatusChange
            // runs BeginVerify, which starts pair setup when no credentials are stored. Without a
            // known host and port it only logs.
            if (!IsSocketConnected())
            {
                if (!string.IsNullOrEmpty(_host) && _port > 0)
                {
                    Log(TextTable.de());
                    ConnectTo(_host, _port);
                }
                else
                {
                    Log(TextTable.dF());
                }
                RaiseStateChanged();
                return;
            }
            // With a socket up, the opening pair-setup frame is sent now. Further calls send
            // nothing while _pairingStarted stays set.
            StartPairSetup();
            RaiseStateChanged();
        }

        /// <summary>
        /// Submits the PIN shown by the device.
        /// </summary>
        /// <param name="pin">The PIN.</param>
        public void SubmitPin(string pin)
        {
            // Whitespace-only input trims to empty and is rejected in the same way as null.
            pin = string.IsNullOrEmpty(pin) ? string.Empty : pin.Trim();
            if (string.IsNullOrEmpty(pin))
            {
                Log(TextTable.df());
                _status = TextTable.dG();
                RaiseStateChanged();
                return;
            }
            // A PIN is sent at most once per challenge. HandlePairingChallenge clears
            // _pinSubmitted when a new challenge arrives.
            if (_pinSubmitted)
            {
                Log(TextTable.dg());
                return;
            }
            if (_challenge == null)
            {
                Log(TextTable.dH());
                _status = TextTable.dh();
                RaiseStateChanged();
                return;
            }
            // A challenge shorter than 400 bytes is refused before any parsing is tried.
            if (_challenge.Length < 400)
            {
                LogFormat(TextTable.dI(), _challenge.Length);
                _status = TextTable.di();
                RaiseStateChanged();
                return;
            }
            if (!IsSocketConnected())
            {
                Log(TextTable.dJ());
                _status = TextTable.dj();
                RaiseStateChanged();
                return;
            }
            try
            {
                Log(TextTable.dK());
                // The raw challenge payload is decoded and parsed again here, since only the bytes
                // were kept when it arrived.
                Dictionary<byte, byte[]> fields = TlvCodec.Parse(PayloadCodec.DecodePayload(_challenge));
                byte[] state;
                // The challenge must carry state 2 in field 6, a non-empty salt in field 2 and a
                // non-empty public key in field 3. Each missing part sets its own status text.
                if (!fields.TryGetValue(6, out state) || state == null || state.Length == 0 || state[0] != 2)
                {
                    Log(TextTable.dk());
                    _status = TextTable.dL();
                    RaiseStateChanged();
                    return;
                }
                byte[] salt;
                if (!fields.TryGetValue(2, out salt) || salt == null || salt.Length == 0)
                {
                    Log(TextTable.dl());
                    _status = TextTable.dM();
                    RaiseStateChanged();
                    return;
                }
                byte[] publicKey;
                if (!fields.TryGetValue(3, out publicKey) || publicKey == null || publicKey.Length == 0)
                {
                    Log(TextTable.dm());
                    _status = TextTable.dN();
                    RaiseStateChanged();
                    return;
                }
                LogFormat(TextTable.dn(), salt.Length, publicKey.Length);
                // The session derives this side's public key and proof from the PIN, the salt and
                // the device key. The reply frame sends them with state 3.
                _pairingSession = PairingSession.Create(pin, salt, publicKey);
                byte[] frameData = PayloadCodec.EncodeFinalFrame(TlvCodec.Serialize(new TlvEntry[]
                {
                    new TlvEntry(6, new byte[] { 3 }),
                    new TlvEntry(3, _pairingSession.PublicKey),
                    new TlvEntry(4, _pairingSession.ClientProof)
                }));
                LogFormat(TextTable.dO(), _pairingSession.PublicKey.Length, _pairingSession.ClientProof.Length, frameData.Length);
                // The send result is only logged. The flags change whatever the result, so a
                // second SubmitPin is refused until a new challenge arrives, and IsAwaitingPin
                // turns false.
                SocketErrorCodes result = _client.SendData(frameData, frameData.Length);
                _pinSubmitted = true;
                _challengeReceived = false;
                _awaitingInput = true;
                _status = TextTable.@do();
                LogFormat(TextTable.dP(), result);
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                _status = TextTable.dp();
                LogFormat(TextTable.dQ(), ex.ToString());
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Deletes stored credentials and marks pairing as required.
        /// </summary>
        public void Unpair()
        {
            lock (_sync)
            {
                // Deleting credentials does not close the socket. The next verify, after a
                // reconnect or Resume, finds no credentials and switches to pair setup.
                if (_store != null)
                {
                    _store.DeleteStore();
                }
                ResetPairingState();
                IsReady = false;
                IsSessionOpen = false;
                _awaitingInput = false;
                _pairingRequired = true;
                _status = TextTable.dq();
            }
            Log(TextTable.dR());
            RaiseStateChanged();
        }

        /// <summary>
        /// Launches the listed app at the given index.
        /// </summary>
        /// <param name="index">Zero-based app index.</param>
        public void SelectItem(int index)
        {
            // An out-of-range index is logged with the current count and otherwise ignored.
            if (index < 0 || index >= _items.Count)
            {
                LogFormat(TextTable.dr(), index, _items.Count);
                return;
            }
            DeviceInfo item = _items[index];
            LogFormat(TextTable.dS(), index, item.Name, item.Id);
            LaunchApp(item.Name, item.Id);
        }

        /// <summary>
        /// Launches the app with the given identifier.
        /// </summary>
        /// <param name="id">The app identifier.</param>
        public void SelectById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                Log(TextTable.ds());
                return;
            }
            DeviceInfo item;
            // An id that is not in the list is still launched, with the id itself used as the
            // display name in logs.
            string name = _itemsById.TryGetValue(id, out item) ? item.Name : id;
            LaunchApp(name, id);
        }

        private void LaunchApp(string name, string id)
        {
            // Launches need an open session. A request made before the first frame decrypts is
            // logged and dropped, not queued.
            if (!IsSessionOpen || _channel == null)
            {
                LogFormat(TextTable.dT(), name);
                return;
            }
            if (string.IsNullOrEmpty(id))
            {
                LogFormat(TextTable.dt(), name);
                return;
            }
            try
            {
                // The sequence id is not recorded, so any reply is handled only by the general
                // message path in HandleMessage.
                int sequence = NextSequence();
                byte[] payload = PayloadCodec.EncodeStringRequest(sequence, id);
                LogFormat(TextTable.dU(), name, id, sequence);
                SendEncrypted(TextTable.du() + name, payload);
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.dV(), name, ex.ToString());
            }
        }

        /// <summary>
        /// Opens a link on the device.
        /// </summary>
        /// <param name="uri">The absolute link.</param>
        /// <param name="name">Optional app name.</param>
        public void LaunchUri(string uri, string name = null)
        {
            if (!IsSessionOpen || _channel == null)
            {
                Log(TextTable.dv());
                return;
            }
            Uri parsed;
            // Accepts only absolute, non-file links of at most 4096 characters that also contain
            // TextTable.n(). Anything else is rejected before a sequence id is used.
            if (string.IsNullOrWhiteSpace(uri) || uri.Length > 4096 || !Uri.TryCreate(uri, UriKind.Absolute, out parsed) || !uri.Contains(TextTable.n()) || parsed.IsFile)
            {
                Log(TextTable.dW());
                return;
            }
            try
            {
                int sequence = NextSequence();
                byte[] payload = PayloadCodec.EncodeNamedStringRequest(sequence, uri, name);
                lock (_pendingLaunches)
                {
                    // The table is capped by emptying it once it holds more than 200 entries.
                    // Launches still waiting then lose the link between their reply and
                    // MessageReceived.
                    if (_pendingLaunches.Count > 200)
                    {
                        _pendingLaunches.Clear();
                    }
                    // Stores the link alone, or the link joined to the name with TextTable.N().
                    // HandleMessage passes this text to MessageReceived.
                    _pendingLaunches[sequence] = name == null ? uri : uri + TextTable.N() + name;
                }
                SendEncrypted(TextTable.dw(), payload);
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.dX(), ex.Message);
            }
        }

        /// <summary>
        /// Blocks the calling thread until HandleMessage sees a reply with the same sequence id, or
        /// until timeout milliseconds pass. A timeout returns null.
        /// </summary>
        private Dictionary<string, object> SendRequest(string command, Dictionary<string, object> payload, int timeout)
        {
            int sequence = NextSequence();
            PendingRequest pending = new PendingRequest();
            bool signaled;
            lock (_pendingRequests)
            {
                // Emptying the table past 50 entries abandons those waiters: their calls time out
                // and return null.
                if (_pendingRequests.Count > 50)
                {
                    _pendingRequests.Clear();
                }
                // The waiter is registered before the request is sent, so a fast reply cannot
                // arrive before anything is waiting for it.
                _pendingRequests[sequence] = pending;
            }
            SendEncrypted(command, PayloadCodec.EncodeMessage(command, 2, sequence, payload));
            signaled = pending.Signal.WaitOne(timeout);
            bool removed;
            lock (_pendingRequests)
            {
                removed = _pendingRequests.Remove(sequence);
            }
            // The event is released unless the receive callback took the entry and may still set it.
            if (signaled || removed)
            {
                pending.Signal.Dispose();
            }
            if (!signaled)
            {
                return null;
            }
            return pending.Response;
        }

        /// <summary>
        /// BuildArchive uses this for each text object in its object table.
        /// </summary>
        private static PackCodec.OrderedMap BuildTextEntry(string text)
        {
            return new PackCodec.OrderedMap()
                .Put(TextTable.dx(), text)
                .Put(TextTable.dY(), new List<object> { text, TextTable.dy() });
        }

        /// <summary>
        /// Builds an archive whose object table is indexed by the ObjectRef numbers. Slot 0 holds
        /// TextTable.dZ(), slot 1 the root map, and slots 2 to 7 the remaining maps, text and
        /// token. Each reference stays correct only while this Add order is kept.
        /// </summary>
        private static byte[] BuildArchive(byte[] data, string text)
        {
            List<object> objects = new List<object> { TextTable.dZ() };
            if (text == null)
            {
                // Clear variant: the root map references slots 7, 5, 2 and 4, slot 3 is a text
                // entry and slot 4 an empty string.
                objects.Add(new PackCodec.OrderedMap()
                    .Put(TextTable.dz(), new PackCodec.ObjectRef(7))
                    .Put(TextTable.EA(), new PackCodec.ObjectRef(5))
                    .Put(TextTable.Ea(), new PackCodec.ObjectRef(2))
                    .Put(TextTable.EB(), new PackCodec.ObjectRef(4)));
                objects.Add(new PackCodec.OrderedMap().Put(TextTable.dz(), new PackCodec.ObjectRef(3)));
                objects.Add(BuildTextEntry(TextTable.Eb()));
                objects.Add(string.Empty);
            }
            else
            {
                // Insert variant: the root map references slots 2, 7 and 5 only, slot 3 is the
                // text to enter and slot 4 a text entry.
                objects.Add(new PackCodec.OrderedMap()
                    .Put(TextTable.Ea(), new PackCodec.ObjectRef(2))
                    .Put(TextTable.dz(), new PackCodec.ObjectRef(7))
                    .Put(TextTable.EA(), new PackCodec.ObjectRef(5)));
                objects.Add(new PackCodec.OrderedMap()
                    .Put(TextTable.EC(), new PackCodec.ObjectRef(3))
                    .Put(TextTable.dz(), new PackCodec.ObjectRef(4)));
                objects.Add(text);
                objects.Add(BuildTextEntry(TextTable.Eb()));
            }
            // Slot 5 carries the token bytes under TextTable.Ec() and points at slot 6. Slots 6
            // and 7 are the same in both variants.
            objects.Add(new PackCodec.OrderedMap().Put(TextTable.Ec(), data).Put(TextTable.dz(), new PackCodec.ObjectRef(6)));
            objects.Add(BuildTextEntry(TextTable.ED()));
            objects.Add(BuildTextEntry(TextTable.Ed()));
            // The top-level map names object 1 as the root and carries the object table under
            // TextTable.Eg().
            return PackCodec.Serialize(new PackCodec.OrderedMap()
                .Put(TextTable.EE(), 100000)
                .Put(TextTable.Ee(), TextTable.EF())
                .Put(TextTable.Ef(), new PackCodec.OrderedMap().Put(TextTable.EG(), new PackCodec.ObjectRef(1)))
                .Put(TextTable.Eg(), objects));
        }

        /// <summary>
        /// Enters text into the active text field on the device.
        /// </summary>
        /// <param name="text">The text to enter.</param>
        /// <param name="clearFirst">True to clear the field first.</param>
        /// <param name="result">Result description.</param>
        /// <returns>True when the text was sent.</returns>
        public bool TryEnterText(string text, bool clearFirst, out string result)
        {
            result = string.Empty;
            // Text entry needs an open session and a channel. Without them the result text
            // explains the refusal and nothing is sent.
            if (!IsSessionOpen || _channel == null)
            {
                result = TextTable.EH();
                return false;
            }
            try
            {
                // The reply to the first request is ignored and may time out after 1500 ms. Only
                // the second request, waited up to 4000 ms, supplies the archive.
                SendRequest(TextTable.Eh(), new Dictionary<string, object>(), 1500);
                Dictionary<string, object> response = SendRequest(TextTable.EI(), new Dictionary<string, object>(), 4000);
                if (response == null)
                {
                    result = TextTable.Ei();
                    return false;
                }
                object content;
                // The archive bytes sit under TextTable.Ej() inside the reply's TextTable.EJ()
                // map. A missing map or a value that is not bytes ends with a failure result.
                Dictionary<string, object> contentMap = response.TryGetValue(TextTable.EJ(), out content) ? content as Dictionary<string, object> : null;
                object data = null;
                if (contentMap != null)
                {
                    contentMap.TryGetValue(TextTable.Ej(), out data);
                }
                byte[] archive = data as byte[];
                if (archive == null)
                {
                    result = TextTable.EK();
                    return false;
                }
                object root = PackCodec.Deserialize(archive);
                // The token is found by path. It may be the bytes themselves or a map that wraps
                // them under TextTable.Ec(), the key BuildArchive writes the token back under.
                object entry = PackCodec.Lookup(root, new string[] { TextTable.Ek() });
                Dictionary<string, object> entryMap = entry as Dictionary<string, object>;
                if (entryMap != null)
                {
                    entryMap.TryGetValue(TextTable.Ec(), out entry);
                }
                byte[] token = entry as byte[];
                if (token == null)
                {
                    result = TextTable.EL() + archive.Length.ToString() + TextTable.El();
                    return false;
                }
                // The current field text is read only to report its length in the result. A
                // missing value counts as empty.
                string current = PackCodec.Lookup(root, new string[] { TextTable.EM(), TextTable.Em(), TextTable.EN() }) as string ?? string.Empty;
                // The clear message goes out before the new text, so clearFirst with text replaces
                // the field, and clearFirst with null or empty text only empties it.
                if (clearFirst)
                {
                    Dictionary<string, object> clearPayload = new Dictionary<string, object>();
                    clearPayload.Add(TextTable.En(), 1);
                    clearPayload.Add(TextTable.Ej(), BuildArchive(token, null));
                    SendEncrypted(TextTable.EO(), PayloadCodec.EncodeMessage(TextTable.Eo(), 1, NextSequence(), clearPayload));
                }
                if (!string.IsNullOrEmpty(text))
                {
                    Dictionary<string, object> textPayload = new Dictionary<string, object>();
                    textPayload.Add(TextTable.En(), 1);
                    textPayload.Add(TextTable.Ej(), BuildArchive(token, text));
                    SendEncrypted(TextTable.EP(), PayloadCodec.EncodeMessage(TextTable.Eo(), 1, NextSequence(), textPayload));
                }
                // True means both messages were handed to the socket. No reply to them is awaited.
                result = TextTable.Ep() + (text ?? string.Empty).Length.ToString() + TextTable.EQ() + (clearFirst ? TextTable.Eq() : string.Empty) + TextTable.ER() + current.Length.ToString() + TextTable.Er();
                return true;
            }
            catch (Exception ex)
            {
                result = TextTable.ES() + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a single key press or release.
        /// </summary>
        /// <param name="command">The key.</param>
        /// <param name="action">Press or release.</param>
        public void SendHidAction(CleanAppleTV.HidCommand command, CleanAppleTV.HidAction action)
        {
            // Three checks run in order: open session, existing channel, live socket. Each failure
            // logs which one blocked the key, and nothing is sent.
            if (!IsSessionOpen)
            {
                LogFormat(TextTable.Es(), action, command, _status);
                return;
            }
            if (_channel == null)
            {
                LogFormat(TextTable.ET(), action, command);
                return;
            }
            if (!IsSocketConnected())
            {
                LogFormat(TextTable.Et(), action, command);
                return;
            }
            try
            {
                // The key's enum value is sent as the numeric code, so renumbering HidCommand
                // changes what the device receives.
                int code = (int)command;
                bool pressed = action == CleanAppleTV.HidAction.Press;
                int sequence = NextSequence();
                byte[] payload = PayloadCodec.EncodeKeyRequest(sequence, code, pressed);
                LogFormat(TextTable.EU(), action, command, code, sequence);
                SendEncrypted(TextTable.Eu() + action.ToString() + TextTable.Bl() + command.ToString(), payload);
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.EV(), action, command, ex.ToString());
            }
        }

        /// <summary>
        /// Presses and releases a key.
        /// </summary>
        /// <param name="command">The key.</param>
        public void PressKey(CleanAppleTV.HidCommand command)
        {
            // Press and release go out back-to-back with no delay. If the session is not open,
            // both calls only log.
            SendHidAction(command, CleanAppleTV.HidAction.Press);
            SendHidAction(command, CleanAppleTV.HidAction.Release);
        }

        private void EnsureVolumeSession()
        {
            // Runs once per connection. The first fade sends the start request and may wait up to
            // 2500 ms for a reply.
            if (_volumeSessionStarted)
            {
                return;
            }
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add(TextTable.Ev(), 1000d);
            request.Add(TextTable.EW(), 0);
            request.Add(TextTable.Ew(), 1000d);
            // The timestamp is taken before sending, so FadeVolume counts elapsed time from the
            // start request.
            _volumeSessionStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Dictionary<string, object> response = SendRequest(TextTable.EX(), request, 2500);
            LogFormat(TextTable.Ex(), response == null ? TextTable.EY() : Describe(response));
            // Set even when the reply timed out, so later fades do not resend the start request.
            _volumeSessionStarted = true;
        }

        /// <summary>
        /// Fades the volume with the configured start, end, steps and delay.
        /// </summary>
        public bool Fade()
        {
            return FadeVolume(FadeStart, FadeEnd, FadeSteps, FadeDelay);
        }

        /// <summary>
        /// Fades the volume from one level to another.
        /// </summary>
        public bool FadeVolume(int from, int to, int steps, int delay)
        {
            // Returns false without sending anything unless the session, channel and socket are
            // all up.
            if (!IsSessionOpen || _channel == null || !IsSocketConnected())
            {
                return false;
            }
            // Two steps is the minimum, which always gives a distinct first update (phase 1) and
            // last update (phase 4); 0 or 1 step becomes 2.
            if (steps < 2)
            {
                steps = 2;
            }
            try
            {
                EnsureVolumeSession();
                // Runs on the caller's thread and blocks it for about steps × delay milliseconds,
                // plus the possible 2500 ms wait on the first fade of a connection.
                for (int step = 0; step <= steps; step++)
                {
                    // Phase is 1 for the first update, 4 for the last and 3 for all updates in
                    // between.
                    int phase = step == 0 ? 1 : step == steps ? 4 : 3;
                    // Integer division truncates toward zero. From 950 to 20 in 8 steps gives 950,
                    // 834, 718 and so on, reaching exactly 20 at step 8.
                    int level = from + (to - from) * step / steps;
                    // Stopwatch ticks become nanoseconds. Decimal arithmetic holds ticks ×
                    // 1,000,000,000 without overflowing long.
                    ulong elapsed = (ulong)((System.Diagnostics.Stopwatch.GetTimestamp() - _volumeSessionStart) * 1000000000m / System.Diagnostics.Stopwatch.Frequency);
                    byte[] payload = PayloadCodec.EncodeSessionRequest(NextSequence(), elapsed, 500, level, phase);
                    SendEncrypted(TextTable.Ey(), payload);
                    // No sleep follows the last update, so the method returns as soon as it is
                    // sent.
                    if (step < steps && delay > 0)
                    {
                        Thread.Sleep(delay);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.EZ(), ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Requests the app list again.
        /// </summary>
        public void ReloadAppList()
        {
            // Sends a new list request. The list itself changes later, when HandleMessage sees the
            // reply with the matching id.
            RequestAppList();
            RaiseStateChanged();
        }

        /// <summary>
        /// Launches the first app whose name matches or contains the given text.
        /// </summary>
        /// <param name="name">Name or part of a name.</param>
        public void SelectByPartialName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log(TextTable.Ez());
                return;
            }
            string search = name.Trim();
            DeviceInfo match;
            // An exact name match, ignoring case, wins. Otherwise the first name in the
            // dictionary's enumeration order that contains the text is used.
            if (!_itemsByName.TryGetValue(search, out match))
            {
                match = null;
                foreach (KeyValuePair<string, DeviceInfo> entry in _itemsByName)
                {
                    if (entry.Key.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        match = entry.Value;
                        break;
                    }
                }
            }
            if (match == null)
            {
                // When nothing matches, the search text and list size are logged and nothing is
                // sent.
                LogFormat(TextTable.eA(), name, _items.Count);
                return;
            }
            LaunchApp(match.Name, match.Id);
        }

        /// <summary>
        /// Signals that the filter was reset.
        /// </summary>
        public void ResetFilter()
        {
            // Only raises FilterChanged; _filter keeps its current value.
            Log(TextTable.ea());
            RaiseFilterChanged();
        }

        /// <summary>
        /// Sets the filter text.
        /// </summary>
        /// <param name="filter">The filter text.</param>
        public void SetFilter(string filter)
        {
            // Null is stored as empty. The filter is stored and announced here but is not applied
            // to _items.
            _filter = filter ?? string.Empty;
            LogFormat(TextTable.eB(), _filter);
            RaiseFilterChanged();
        }

        /// <summary>
        /// Drops the connection and reconnects or restarts discovery.
        /// </summary>
        public void Refresh()
        {
            Log(TextTable.eb());
            // The connection is always torn down first. It reconnects straight away when a service
            // is known, and otherwise restarts discovery on the existing browser, if there is one.
            ResetPairingState();
            Disconnect();
            if (HasService && !string.IsNullOrEmpty(_host) && _port > 0)
            {
                ConnectTo(_host, _port);
                return;
            }
            if (_browser != null)
            {
                _browser.Start(_address);
            }
        }

        public void Dispose()
        {
            // Disposing the shared Placeholder only logs and leaves it working.
            if (ReferenceEquals(this, Placeholder))
            {
                Log(TextTable.eC());
                return;
            }
            if (_disposed)
            {
                return;
            }
            // The flag is set first, so OnServiceFound and Connect, which both check it, stop
            // acting on this client.
            _disposed = true;
            Disconnect();
            if (_browser != null)
            {
                _browser.Dispose();
                _browser = null;
            }
            IsConnected = false;
            IsReady = false;
            IsSessionOpen = false;
            HasService = false;
            _awaitingInput = false;
            _pairingRequired = false;
            _status = TextTable.ec();
        }

        /// <summary>
        /// Continues from the current state: requests the list, verifies, reconnects or rediscovers.
        /// </summary>
        public void Resume()
        {
            if (_disposed)
            {
                return;
            }
            // Checks the furthest stage reached first: open session, then live socket, then known
            // service, and finally a new discovery.
            if (IsSessionOpen)
            {
                Log(TextTable.eD());
                // With a session open, only a list request that has not yet been sent on this
                // connection goes out.
                if (!_listRequested)
                {
                    Log(TextTable.ed());
                    _listRequested = true;
                    RequestAppList();
                }
                return;
            }
            if (IsSocketConnected())
            {
                Log(TextTable.eE());
                // Clearing _verifyStarted forces a fresh verify, or pair setup, on the existing
                // socket.
                _verifyStarted = false;
                BeginVerify();
                return;
            }
            if (HasService && !string.IsNullOrEmpty(_host) && _port > 0)
            {
                LogFormat(TextTable.ee(), _host, _port);
                ConnectTo(_host, _port);
                return;
            }
            Log(TextTable.eF());
            Connect(_address);
        }

        private int NextSequence()
        {
            // Sequence ids cycle through 1..int.MaxValue and never yield 0, because HandleMessage
            // treats id 0 as "no id" and _listRequestId uses 0 for "no list request". At the top,
            // int.MaxValue % int.MaxValue + 1 = 1, so the counter wraps without overflowing.
            // CloseSocket resets it to 0, so the first id on each connection is 1.
            // Callers on user threads and the receive callback take ids at the same time, so the
            // step is made atomically.
            int current, next;
            do
            {
                current = _sequence;
                next = current % int.MaxValue + 1;
            }
            while (Interlocked.CompareExchange(ref _sequence, next, current) != current);
            return next;
        }

        /// <summary>
        /// The first encrypted message after verify. It is encrypted with version 8 directly, not
        /// through SendEncrypted, and carries a random token from 1 to int.MaxValue - 1.
        /// </summary>
        private void SendInitialRequest()
        {
            try
            {
                if (_channel == null)
                {
                    Log(TextTable.ef());
                    return;
                }
                if (!IsSocketConnected())
                {
                    Log(TextTable.eG());
                    return;
                }
                int sequence = NextSequence();
                Random random = new Random();
                _sessionToken = (ulong)random.Next(1, int.MaxValue);
                byte[] payload = PayloadCodec.EncodeTimedRequest(sequence, _sessionToken);
                byte[] encrypted = _channel.Encrypt(8, payload);
                LogFormat(TextTable.eg(), sequence, _sessionToken, payload.Length, encrypted.Length);
                SocketErrorCodes result = _client.SendData(encrypted, encrypted.Length);
                _status = TextTable.eH();
                LogFormat(TextTable.eh(), result);
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                _status = TextTable.eI();
                LogFormat(TextTable.ei(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private void OnServiceFound(object sender, ServiceFoundEventArgs args)
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }
                // A repeat announcement of the same host and port with a live socket is ignored.
                // Anything else reconnects, including a repeat whose socket has dropped.
                bool sameService = HasService && string.Equals(_host, args.Address, StringComparison.OrdinalIgnoreCase) && _port == args.Port;
                HasService = true;
                _host = args.Address;
                _port = args.Port;
                LogFormat(TextTable.eJ(), args.Name, args.Address, args.Port);
                // Raised while _sync is held, so StateChanged handlers run inside this lock here.
                RaiseStateChanged();
                if (sameService && IsSocketConnected())
                {
                    Log(TextTable.ej());
                    return;
                }
                if (sameService)
                {
                    Log(TextTable.eK());
                }
                ConnectTo(args.Address, args.Port);
            }
        }

        private void ConnectTo(string host, ushort port)
        {
            try
            {
                // Pairing progress is cleared once here, so CloseSocket is told not to clear it
                // again. The result of the connect arrives later through OnSocketStatusChange.
                ResetPairingState();
                CloseSocket(false);
                LogFormat(TextTable.ek(), host, port);
                // IPAddress.Parse needs a literal address. A host name throws and ends in the
                // catch below, which marks the client disconnected.
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(host), port);
                _client = new TCPClient(endPoint, 2000);
                _client.SocketStatusChange += OnSocketStatusChange;
                // A failed ConnectToServer is only logged. The flags stay as CloseSocket left
                // them.
                SocketErrorCodes result = _client.ConnectToServer();
                if (result != SocketErrorCodes.SOCKET_OK)
                {
                    LogFormat(TextTable.eL(), result);
                }
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.el(), ex.ToString());
                IsConnected = false;
                IsReady = false;
                IsSessionOpen = false;
                _status = TextTable.eM();
                RaiseStateChanged();
            }
        }

        private void RequestAppList()
        {
            try
            {
                if (!IsSessionOpen || _channel == null)
                {
                    Log(TextTable.em());
                    return;
                }
                int sequence = NextSequence();
                // The id is recorded before sending so HandleMessage can recognise the reply. A
                // newer request overwrites it, so replies to older list requests no longer reload
                // the list.
                _listRequestId = sequence;
                byte[] payload = PayloadCodec.EncodeEmptyRequest(sequence);
                LogFormat(TextTable.eN(), sequence);
                SendEncrypted(TextTable.en(), payload);
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.eO(), ex.ToString());
            }
        }

        private void Disconnect()
        {
            // Closes the socket and also clears pairing progress, unlike the CloseSocket(false)
            // call in ConnectTo.
            CloseSocket(true);
        }

        /// <summary>
        /// Resets every per-connection field. After it, sequence ids restart at 1, there is no
        /// channel, and the probe, info and list steps begin again on the next session.
        /// </summary>
        private void CloseSocket(bool resetPairing)
        {
            try
            {
                if (_client != null)
                {
                    // The handler is removed before disconnecting, so this disconnect does not run
                    // OnSocketStatusChange for the old client.
                    _client.SocketStatusChange -= OnSocketStatusChange;
                    if (_client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
                    {
                        _client.DisconnectFromServer();
                    }
                    _client.Dispose();
                    _client = null;
                }
            }
            catch
            {
            }
            IsConnected = false;
            IsReady = false;
            IsSessionOpen = false;
            _keyExchange = null;
            _channel = null;
            _sequence = 0;
            _sessionToken = 0;
            _probeSent = false;
            _infoRequested = false;
            _volumeSessionStarted = false;
            _listRequested = false;
            _listRequestId = 0;
            _receivePending = false;
            _bufferLength = 0;
            if (resetPairing)
            {
                ResetPairingState();
            }
        }

        private void OnSocketStatusChange(TCPClient client, SocketStatus status)
        {
            // Connected is computed from the client's own status rather than the 'status'
            // argument. Any status change, connected or not, drops IsReady and IsSessionOpen until
            // verify and the first decrypted frame set them again.
            bool connected = client != null && client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED;
            IsConnected = connected;
            IsReady = false;
            IsSessionOpen = false;
            LogFormat(TextTable.eo(), _address, status, connected);
            if (connected)
            {
                // Receiving starts before verify, so the reply to the first verify or setup frame
                // is read.
                BeginReceive();
                BeginVerify();
            }
            else
            {
                _status = TextTable.eP();
                // When the connection is lost, pairing progress is cleared, so a reconnect starts
                // the challenge over.
                ResetPairingState();
            }
            RaiseStateChanged();
        }

        private void BeginVerify()
        {
            if (_verifyStarted)
            {
                return;
            }
            _verifyStarted = true;
            if (_store == null)
            {
                _status = TextTable.ep();
                _pairingRequired = true;
                Log(TextTable.eQ());
                return;
            }
            // Reloaded here so credentials saved by HandlePairingComplete, or deleted by Unpair,
            // take effect on the next verify.
            _store.Load();
            if (!_store.HasCredentials)
            {
                IsReady = false;
                IsSessionOpen = false;
                _pairingRequired = true;
                _awaitingInput = false;
                _status = TextTable.eq();
                Log(TextTable.eR());
                // If a challenge is already held, the PIN prompt for it is kept rather than
                // starting pair setup again.
                if (_challengeReceived && _challenge != null)
                {
                    Log(TextTable.er());
                    return;
                }
                Log(TextTable.eS());
                StartPairSetup();
                return;
            }
            _pairingRequired = false;
            _awaitingInput = false;
            _status = TextTable.es();
            Log(TextTable.eT());
            StartPairVerify();
        }

        private void StartPairVerify()
        {
            IsReady = false;
            IsSessionOpen = false;
            if (_store == null || !_store.HasCredentials)
            {
                _pairingRequired = true;
                _status = TextTable.et();
                Log(TextTable.eU());
                return;
            }
            if (!IsSocketConnected())
            {
                _status = TextTable.eu();
                Log(TextTable.eV());
                return;
            }
            try
            {
                // Each verify starts a fresh key exchange from the stored credentials. Replies in
                // version 6 frames go to HandleVerifyFrame.
                _keyExchange = new KeyExchangeSession(_store.Credentials);
                byte[] hello = _keyExchange.BuildHello();
                byte[] frameData = PayloadCodec.EncodeDataFrame(hello);
                LogFormat(TextTable.ev(), hello.Length, frameData.Length);
                SocketErrorCodes result = _client.SendData(frameData, frameData.Length);
                _status = TextTable.eW();
                LogFormat(TextTable.ew(), result);
                BeginReceive();
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                _status = TextTable.eX();
                LogFormat(TextTable.ex(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private void StartPairSetup()
        {
            try
            {
                if (_client == null || !IsSocketConnected())
                {
                    Log(TextTable.eY());
                    return;
                }
                if (_pairingStarted)
                {
                    Log(TextTable.ey());
                    return;
                }
                // The opening frame comes from Frame.LoadDefaultFrame. Version 4 replies go
                // through HandleFrame, and their state 2 goes to HandlePairingChallenge.
                byte[] frameData = Frame.LoadDefaultFrame();
                LogFormat(TextTable.eZ(), Frame.ToHex(frameData));
                SocketErrorCodes result = _client.SendData(frameData, frameData.Length);
                // Set after sending, whatever the result, so no resend happens until
                // ResetPairingState clears the flag.
                _pairingStarted = true;
                _awaitingInput = true;
                _status = TextTable.ez();
                LogFormat(TextTable.FA(), result);
                BeginReceive();
            }
            catch (Exception ex)
            {
                _status = TextTable.Fa();
                LogFormat(TextTable.FB(), ex.ToString());
            }
        }

        private void BeginReceive()
        {
            try
            {
                if (_client == null || !IsSocketConnected())
                {
                    _receivePending = false;
                    Log(TextTable.Fb());
                    return;
                }
                if (_receivePending)
                {
                    return;
                }
                _receivePending = true;
                SocketErrorCodes result = _client.ReceiveDataAsync(OnDataReceived);
                // SOCKET_OPERATION_PENDING counts as success, because the data arrives later
                // through OnDataReceived.
                if (result != SocketErrorCodes.SOCKET_OK && result != SocketErrorCodes.SOCKET_OPERATION_PENDING)
                {
                    _receivePending = false;
                    LogFormat(TextTable.FC(), result);
                }
            }
            catch (Exception ex)
            {
                _receivePending = false;
                LogFormat(TextTable.Fc(), ex.ToString());
            }
        }

        private void OnDataReceived(TCPClient client, int length)
        {
            // Cleared first so a new receive can be posted. The early paths call BeginReceive, and
            // the finally calls it again. That second call returns at once when the first one
            // already posted.
            _receivePending = false;
            try
            {
                if (client == null || length <= 0)
                {
                    BeginReceive();
                    return;
                }
                if (client.IncomingDataBuffer == null)
                {
                    Log(TextTable.FD());
                    BeginReceive();
                    return;
                }
                // Data is copied into the reassembly buffer before parsing, since one received
                // chunk may hold part of a frame or several frames.
                AppendToBuffer(client.IncomingDataBuffer, length);
                ProcessBuffer();
                return;
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.Fd(), ex.ToString());
                return;
            }
            finally
            {
                BeginReceive();
            }
        }

        private void AppendToBuffer(byte[] data, int length)
        {
            if (data == null || length <= 0)
            {
                return;
            }
            // On overflow the buffered bytes are dropped and the new chunk starts a fresh buffer.
            // Any partly received frame is lost with them.
            if (_bufferLength + length > _buffer.Length)
            {
                Log(TextTable.FE());
                _bufferLength = 0;
            }
            // A single chunk larger than the buffer is cut to 32768 bytes.
            if (length > _buffer.Length)
            {
                length = _buffer.Length;
            }
            Array.Copy(data, 0, _buffer, _bufferLength, length);
            _bufferLength += length;
        }

        private void ProcessBuffer()
        {
            // Parses as many complete frames as the buffer holds. Fewer than 4 buffered bytes wait
            // for more data.
            while (_bufferLength >= 4)
            {
                Frame frame;
                int consumed;
                // A failed parse may still report bytes to skip. Those are dropped, and the rest
                // waits for the next chunk.
                if (!Frame.TryParse(_buffer, _bufferLength, out frame, out consumed))
                {
                    if (consumed > 0)
                    {
                        ConsumeBuffer(consumed);
                    }
                    return;
                }
                // Bytes are consumed before handling, so HandleFrame, which may send further
                // frames, runs with the buffer already advanced.
                ConsumeBuffer(consumed);
                HandleFrame(frame);
            }
        }

        private void ConsumeBuffer(int count)
        {
            if (count <= 0)
            {
                return;
            }
            if (count >= _bufferLength)
            {
                _bufferLength = 0;
                return;
            }
            // Shifts the remaining bytes to the front. With 100 buffered and 40 consumed, bytes
            // 40..99 move to 0..59 and the length becomes 60.
            Array.Copy(_buffer, count, _buffer, 0, _bufferLength - count);
            _bufferLength -= count;
        }

        private void HandleVerifyFrame(Frame frame)
        {
            try
            {
                Dictionary<byte, byte[]> fields;
                byte state;
                if (!TryDecodeTlv(frame.Payload, out fields, out state))
                {
                    Log(TextTable.Fe());
                    return;
                }
                byte[] error;
                // A non-empty error field 7 ends the verify with the code in the status text. Only
                // after that are states 2 and 4 checked.
                if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
                {
                    LogFormat(TextTable.FF(), state, error[0]);
                    _status = TextTable.Ff() + error[0].ToString();
                    RaiseStateChanged();
                    return;
                }
                // State 2: the key exchange turns the device's fields into this side's response,
                // which is sent in an ack frame.
                if (state == 2)
                {
                    if (_keyExchange == null)
                    {
                        Log(TextTable.FG());
                        _status = TextTable.Fg();
                        RaiseStateChanged();
                        return;
                    }
                    Log(TextTable.FH());
                    byte[] response = _keyExchange.ProcessResponse(fields);
                    byte[] frameData = PayloadCodec.EncodeAckFrame(response);
                    LogFormat(TextTable.Fh(), response.Length, frameData.Length);
                    SocketErrorCodes result = _client.SendData(frameData, frameData.Length);
                    _status = TextTable.FI();
                    LogFormat(TextTable.Fi(), result);
                    RaiseStateChanged();
                    return;
                }
                if (state == 4)
                {
                    if (_keyExchange == null)
                    {
                        Log(TextTable.FJ());
                        _status = TextTable.Fj();
                        RaiseStateChanged();
                        return;
                    }
                    // The channel is created only after CheckFinalReply has processed the final fields.
                    // IsReady turns true here, but IsSessionOpen stays false until an encrypted
                    // frame decrypts.
                    _keyExchange.CheckFinalReply(fields);
                    IsReady = true;
                    IsSessionOpen = false;
                    _channel = new SecureChannel(_keyExchange.SharedSecret);
                    _pairingRequired = false;
                    _awaitingInput = false;
                    _status = TextTable.FK();
                    Log(TextTable.Fk());
                    Log(TextTable.FL());
                    // The initial request goes out at once, so a reply to it can arrive as the
                    // first decrypted frame.
                    SendInitialRequest();
                    RaiseStateChanged();
                    return;
                }
                // Any other verify state is only logged.
                LogFormat(TextTable.Fl(), state);
            }
            catch (Exception ex)
            {
                _status = TextTable.FM();
                LogFormat(TextTable.Fm(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private void HandleFrame(Frame frame)
        {
            if (frame == null)
            {
                return;
            }
            // Dispatch by frame version: 8 is encrypted traffic, 6 is verify and 4 is pair setup.
            // Any other version is dropped without a log line.
            if (frame.Version == 8)
            {
                HandleEncryptedFrame(frame);
                return;
            }
            if (frame.Version == 6)
            {
                HandleVerifyFrame(frame);
                return;
            }
            if (frame.Version != 4)
            {
                return;
            }
            Dictionary<byte, byte[]> fields;
            byte state;
            if (!TryDecodeTlv(frame.Payload, out fields, out state))
            {
                Log(TextTable.FN());
                return;
            }
            // Pair-setup states: 2 is the challenge, 4 the proof and 6 completion. Other states
            // are reported only when they carry an error field.
            if (state == 2)
            {
                HandlePairingChallenge(frame.Payload, fields);
                return;
            }
            if (state == 4)
            {
                HandlePairingProof(fields);
                return;
            }
            if (state == 6)
            {
                HandlePairingComplete(fields);
                return;
            }
            byte[] error;
            if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
            {
                LogFormat(TextTable.Fn(), state, error[0]);
                _status = TextTable.FO() + error[0].ToString();
                RaiseStateChanged();
                return;
            }
            LogFormat(TextTable.Fo(), state);
        }

        private void HandlePairingChallenge(byte[] payload, Dictionary<byte, byte[]> fields)
        {
            byte[] salt;
            if (!fields.TryGetValue(2, out salt) || salt == null || salt.Length == 0)
            {
                LogFormat(TextTable.FP(), payload == null ? 0 : payload.Length);
                _status = TextTable.Fp();
                RaiseStateChanged();
                return;
            }
            byte[] publicKey;
            if (!fields.TryGetValue(3, out publicKey) || publicKey == null || publicKey.Length == 0)
            {
                LogFormat(TextTable.FQ(), payload == null ? 0 : payload.Length);
                _status = TextTable.Fq();
                RaiseStateChanged();
                return;
            }
            // Needs a 16-byte salt and a public key of at least 300 bytes. Anything smaller is
            // rejected before the challenge is stored.
            if (salt.Length != 16 || publicKey.Length < 300)
            {
                LogFormat(TextTable.FR(), salt.Length, publicKey.Length, payload == null ? 0 : payload.Length);
                _status = TextTable.Fr();
                RaiseStateChanged();
                return;
            }
            // The raw payload is kept so SubmitPin can decode it again. A new challenge drops any
            // earlier pairing session and allows a new PIN.
            _challenge = payload;
            _pairingSession = null;
            _challengeReceived = true;
            _pinSubmitted = false;
            _status = TextTable.FS();
            _awaitingInput = true;
            Log(TextTable.Fs());
            LogFormat(TextTable.FT(), salt.Length, publicKey.Length);
            Log(TextTable.Ft());
            LogFormat(TextTable.FU(), payload == null ? 0 : payload.Length);
            RaiseStateChanged();
        }

        private bool TryDecodeTlv(byte[] payload, out Dictionary<byte, byte[]> fields, out byte state)
        {
            // Returns false both on decode errors and when field 6 is missing or empty. The state
            // is the first byte of field 6.
            fields = null;
            state = 0;
            try
            {
                byte[] decoded = PayloadCodec.DecodePayload(payload);
                fields = TlvCodec.Parse(decoded);
                byte[] stateValue;
                if (!fields.TryGetValue(6, out stateValue) || stateValue == null || stateValue.Length == 0)
                {
                    return false;
                }
                state = stateValue[0];
                return true;
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.Fu(), ex.Message);
                return false;
            }
        }

        private void HandlePairingProof(Dictionary<byte, byte[]> fields)
        {
            Log(TextTable.FV());
            byte[] error;
            if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
            {
                LogFormat(TextTable.Fv(), error[0]);
                _status = TextTable.FW() + error[0].ToString();
                RaiseStateChanged();
                return;
            }
            byte[] proof;
            if (!fields.TryGetValue(4, out proof))
            {
                Log(TextTable.Fw());
                _status = TextTable.FX();
                RaiseStateChanged();
                return;
            }
            if (_pairingSession == null)
            {
                Log(TextTable.Fx());
                _status = TextTable.FY();
                RaiseStateChanged();
                return;
            }
            // The device's proof must equal the session's SessionProof byte for byte. The
            // comparison takes the same time whichever byte differs.
            if (!ConstantTimeEquals(proof, _pairingSession.SessionProof))
            {
                Log(TextTable.Fy());
                _status = TextTable.FZ();
                RaiseStateChanged();
                return;
            }
            Log(TextTable.Fz());
            _status = TextTable.fA();
            _awaitingInput = true;
            IsReady = false;
            IsSessionOpen = false;
            // A matching proof moves on to the signed exchange. Its state 6 reply is handled by
            // HandlePairingComplete.
            SendPairingExchange();
            RaiseStateChanged();
        }

        private void SendPairingExchange()
        {
            try
            {
                if (_pairingSession == null)
                {
                    Log(TextTable.fa());
                    _status = TextTable.fB();
                    RaiseStateChanged();
                    return;
                }
                if (!IsSocketConnected())
                {
                    Log(TextTable.fb());
                    _status = TextTable.fC();
                    RaiseStateChanged();
                    return;
                }
                // The signed session is keyed from the pairing session's SessionKey, and its
                // initiation goes out in a final frame.
                _signedSession = new SignedSession(_pairingSession.SessionKey);
                byte[] initiation = _signedSession.BuildInitiation();
                byte[] frameData = PayloadCodec.EncodeFinalFrame(initiation);
                LogFormat(TextTable.fc(), initiation.Length, frameData.Length);
                SocketErrorCodes result = _client.SendData(frameData, frameData.Length);
                _status = TextTable.fD();
                _awaitingInput = true;
                LogFormat(TextTable.fd(), result);
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                _status = TextTable.fE();
                LogFormat(TextTable.fe(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private void HandlePairingComplete(Dictionary<byte, byte[]> fields)
        {
            try
            {
                Log(TextTable.fF());
                byte[] error;
                if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
                {
                    LogFormat(TextTable.ff(), error[0]);
                    _status = TextTable.fG() + error[0].ToString();
                    RaiseStateChanged();
                    return;
                }
                if (_signedSession == null)
                {
                    Log(TextTable.fg());
                    _status = TextTable.fH();
                    RaiseStateChanged();
                    return;
                }
                // Credentials are saved only after the final response has been processed. If
                // ProcessResponse throws, nothing is written. The connection is not verified here:
                // IsReady and IsSessionOpen stay false until a later verify.
                _signedSession.ProcessResponse(fields);
                // If no store exists, one is created for the current address.
                if (_store == null)
                {
                    _store = new PairingStore(PairingStore.BuildStorePath(_address));
                    _store.Logger = ForwardSaveLog;
                }
                PairingCredentials credentials = new PairingCredentials();
                // Credentials are saved under the current address, the same value BuildStorePath
                // is given. The next verify for this address therefore finds them.
                credentials.Identifier = _address;
                credentials.DeviceId = _signedSession.PeerName;
                credentials.DeviceKey = _signedSession.PeerKey;
                credentials.ClientId = _signedSession.ClientId;
                credentials.PublicKey = _signedSession.PublicKey;
                credentials.PrivateKey = _signedSession.PrivateKey;
                _store.Save(credentials);
                _pairingRequired = false;
                _awaitingInput = false;
                _status = TextTable.fh();
                IsReady = false;
                IsSessionOpen = false;
                Log(TextTable.fI());
                Log(TextTable.fi());
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                _status = TextTable.fJ();
                LogFormat(TextTable.fj(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private bool IsSocketConnected()
        {
            try
            {
                // Any exception while reading the status counts as disconnected.
                return _client != null && _client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED;
            }
            catch
            {
                return false;
            }
        }

        private void HandleEncryptedFrame(Frame frame)
        {
            try
            {
                if (_channel == null)
                {
                    Log(TextTable.fK());
                    return;
                }
                // The first frame that decrypts is what marks the session open. IsSessionOpen
                // becomes true only here and never on key exchange alone, so commands that need
                // IsSessionOpen wait for real traffic from the device.
                byte[] plain = _channel.Decrypt(frame.Version, frame.Payload);
                // The message is handled before the session flags are set, so a reply that
                // completes a waiting request is delivered even on the first frame.
                HandleMessage(plain);
                IsReady = true;
                IsSessionOpen = true;
                _status = TextTable.fk();
                // The first three decrypted frames each send the next setup request in turn:
                // probe, then info, then the app list. Later frames only raise StateChanged.
                if (!_probeSent)
                {
                    _probeSent = true;
                    byte[] probe = PayloadCodec.EncodeProbeRequest(NextSequence());
                    SendEncrypted(TextTable.fL(), probe);
                    RaiseStateChanged();
                    return;
                }
                if (_probeSent && !_infoRequested)
                {
                    _infoRequested = true;
                    byte[] info = PayloadCodec.EncodeInfoRequest(NextSequence());
                    SendEncrypted(TextTable.fl(), info);
                    RaiseStateChanged();
                    return;
                }
                if (_probeSent && _infoRequested && !_listRequested)
                {
                    _listRequested = true;
                    RequestAppList();
                    RaiseStateChanged();
                    return;
                }
                RaiseStateChanged();
            }
            catch (Exception ex)
            {
                // A frame that fails to decrypt or to be handled clears IsSessionOpen. Commands
                // are then refused until another frame decrypts.
                IsSessionOpen = false;
                _status = TextTable.fM();
                LogFormat(TextTable.fm(), ex.ToString());
                RaiseStateChanged();
            }
        }

        private void HandleMessage(byte[] data)
        {
            try
            {
                Dictionary<string, object> message = PayloadCodec.DecodeValue(data) as Dictionary<string, object>;
                if (message == null)
                {
                    return;
                }
                // An id that is missing or fails to convert stays 0.
                int id = 0;
                try
                {
                    if (message.ContainsKey(TextTable.fN()) && message[TextTable.fN()] != null)
                    {
                        id = Convert.ToInt32(message[TextTable.fN()]);
                    }
                }
                catch
                {
                    id = 0;
                }
                PendingRequest pending = null;
                // Lookup and removal happen together under the lock, so either this path or
                // SendRequest's timeout path removes the entry, never both.
                lock (_pendingRequests)
                {
                    if (_pendingRequests.TryGetValue(id, out pending))
                    {
                        _pendingRequests.Remove(id);
                    }
                }
                if (pending != null)
                {
                    pending.Response = message;
                    pending.Signal.Set();
                }
                string launch = null;
                lock (_pendingLaunches)
                {
                    if (_pendingLaunches.TryGetValue(id, out launch))
                    {
                        _pendingLaunches.Remove(id);
                    }
                }
                // Only replies to LaunchUri requests reach MessageReceived, with the stored link
                // text and a flattened description of the reply.
                Action<string, string> handler = MessageReceived;
                if (launch != null && handler != null)
                {
                    handler(launch, Describe(message));
                }
                object content;
                if (message.TryGetValue(TextTable.EJ(), out content))
                {
                    Dictionary<string, object> contentMap = content as Dictionary<string, object>;
                    // Only the reply to the newest list request replaces the list. Other messages
                    // carrying a content map are ignored here.
                    if (contentMap != null && _listRequestId != 0 && id == _listRequestId)
                    {
                        LoadAppList(contentMap);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFormat(TextTable.fn(), ex.Message);
            }
        }

        private static string Describe(Dictionary<string, object> message)
        {
            // Flattens a message into key and value text, recursing into nested maps and skipping
            // the TextTable.fN() and TextTable.fO() keys. The parts are joined with
            // TextTable.Bl().
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> entry in message)
            {
                if (entry.Key != TextTable.fN() && entry.Key != TextTable.fO())
                {
                    Dictionary<string, object> nested = entry.Value as Dictionary<string, object>;
                    parts.Add(entry.Key + TextTable.fo() + (nested != null ? TextTable.fP() + Describe(nested) + TextTable.fp() : Convert.ToString(entry.Value)));
                }
            }
            return string.Join(TextTable.Bl(), parts.ToArray());
        }

        private void LoadAppList(Dictionary<string, object> apps)
        {
            if (apps == null)
            {
                Log(TextTable.fQ());
                return;
            }
            // The old list is cleared before parsing, so a reply with no usable entries leaves the
            // list empty.
            _items.Clear();
            _itemsByName.Clear();
            _itemsById.Clear();
            foreach (KeyValuePair<string, object> entry in apps)
            {
                // Each key is an app id. Its value is either the name itself or a map whose name
                // comes from the first of four keys present with a non-null value.
                string id = entry.Key;
                string name = null;
                string text = entry.Value as string;
                if (text != null)
                {
                    name = text;
                }
                else
                {
                    Dictionary<string, object> details = entry.Value as Dictionary<string, object>;
                    if (details != null)
                    {
                        object value;
                        if (details.TryGetValue(TextTable.fq(), out value) && value != null)
                        {
                            name = value.ToString();
                        }
                        else if (details.TryGetValue(TextTable.fR(), out value) && value != null)
                        {
                            name = value.ToString();
                        }
                        else if (details.TryGetValue(TextTable.fr(), out value) && value != null)
                        {
                            name = value.ToString();
                        }
                        else if (details.TryGetValue(TextTable.fS(), out value) && value != null)
                        {
                            name = value.ToString();
                        }
                    }
                }
                // Entries without a name or id are skipped. For duplicate names or ids, the
                // lookups keep the first entry, but every entry still goes into _items.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(id))
                {
                    DeviceInfo item = new DeviceInfo();
                    item.Name = name;
                    item.Id = id;
                    item.Description = GetAppDescription(id, name);
                    _items.Add(item);
                    if (!_itemsByName.ContainsKey(name))
                    {
                        _itemsByName.Add(name, item);
                    }
                    if (!_itemsById.ContainsKey(id))
                    {
                        _itemsById.Add(id, item);
                    }
                }
            }
            LogFormat(TextTable.fs(), _items.Count);
            Action handler = ListLoaded;
            if (handler != null)
            {
                try
                {
                    handler();
                }
                catch (Exception ex)
                {
                    LogFormat(TextTable.fT(), ex.Message);
                }
            }
            RaiseStateChanged();
        }

        private void ResetPairingState()
        {
            _challenge = null;
            _pairingSession = null;
            _challengeReceived = false;
            _pinSubmitted = false;
            _pairingStarted = false;
            _verifyStarted = false;
            // Also drops buffered bytes and the receive-pending flag, so the next BeginReceive
            // posts a new receive.
            _bufferLength = 0;
            _receivePending = false;
        }

        private void SendEncrypted(string label, byte[] payload)
        {
            if (_channel == null)
            {
                LogFormat(TextTable.ft(), label);
                return;
            }
            if (!IsSocketConnected())
            {
                LogFormat(TextTable.fU(), label);
                return;
            }
            // Every encrypted send uses version 8, the version HandleFrame routes to decryption.
            // The send result is only logged.
            byte[] encrypted = _channel.Encrypt(8, payload);
            LogFormat(TextTable.fu(), label, payload == null ? 0 : payload.Length, encrypted.Length);
            SocketErrorCodes result = _client.SendData(encrypted, encrypted.Length);
            LogFormat(TextTable.fV(), label, result);
        }

        private static bool ConstantTimeEquals(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                return false;
            }
            if (left.Length != right.Length)
            {
                return false;
            }
            // ORs the XOR of every byte pair, so the loop always runs the full length, and any
            // differing byte leaves a nonzero result.
            int difference = 0;
            for (int i = 0; i < left.Length; i++)
            {
                difference |= left[i] ^ right[i];
            }
            return difference == 0;
        }

        private static string GetAppDescription(string id, string name)
        {
            // Known app ids get fixed descriptions by exact, case-sensitive comparison. Unknown
            // ids get TextTable.DZ().
            if (id == TextTable.CX())
            {
                return TextTable.fv();
            }
            if (id == TextTable.cA())
            {
                return TextTable.fW();
            }
            if (id == TextTable.cE())
            {
                return TextTable.fw();
            }
            if (id == TextTable.CZ() || id == TextTable.CY())
            {
                return TextTable.fX();
            }
            if (id == TextTable.cC())
            {
                return TextTable.fx();
            }
            if (id == TextTable.cB())
            {
                return TextTable.fY();
            }
            if (id == TextTable.cg())
            {
                return TextTable.fy();
            }
            if (id == TextTable.cj())
            {
                return TextTable.fZ();
            }
            if (id == TextTable.aK())
            {
                return TextTable.fz();
            }
            return TextTable.DZ();
        }

        private void RaiseStateChanged()
        {
            // The delegate is copied to a local before the null check, so the check and the call
            // use the same handler.
            Action handler = StateChanged;
            if (handler != null)
            {
                handler();
            }
        }

        private void RaiseFilterChanged()
        {
            Action handler = FilterChanged;
            if (handler != null)
            {
                handler();
            }
        }

        private void LogFormat(string format, params object[] args)
        {
            LogHandler handler = LogSink;
            if (handler != null)
            {
                // Each line is prefixed with the current address between TextTable.GA() and
                // TextTable.Ga().
                handler(TextTable.GA() + _address + TextTable.Ga() + string.Format(format, args));
            }
        }

        private void Log(string message)
        {
            LogHandler handler = LogSink;
            if (handler != null)
            {
                handler(TextTable.GA() + _address + TextTable.Ga() + message);
            }
        }

        // Shared default instance; Dispose refuses to tear it down.
        public static readonly AppleTvClient Placeholder = new AppleTvClient();

        /// <summary>
        /// Forwards pairing store messages from construction to the log.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void ForwardStoreLog(string message)
        {
            // The three forwarders all write through Log, so store messages carry the same address
            // prefix as the client's own lines.
            Log(message);
        }

        /// <summary>
        /// Forwards pairing store messages from connecting to the log.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void ForwardConnectLog(string message)
        {
            Log(message);
        }

        /// <summary>
        /// Forwards pairing store messages from saving credentials to the log.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void ForwardSaveLog(string message)
        {
            Log(message);
        }

        /// <summary>
        /// One waiter per SendRequest call: HandleMessage fills Response first and then sets
        /// Signal, so the woken caller reads a filled reply.
        /// </summary>
        private sealed class PendingRequest
        {
            public Dictionary<string, object> Response;
            public readonly ManualResetEvent Signal = new ManualResetEvent(false);
        }
    }
}
