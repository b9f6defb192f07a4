/*
 * Browses for a network service over multicast DNS. Start binds a UDP server on port 5353, arms an
 * asynchronous receive and sends a PTR query, both at once and from a repeating timer. Each
 * received packet goes through ParseResponse, which collects PTR, SRV, A and TXT records and joins
 * them per service instance. It then applies the filter set by Start and raises ServiceFound.
 * syncRoot guards Start and Stop, while the receive callback and the timer read the server field
 * without it; the last reported name, address and port suppress repeat events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;

namespace AppleTvRemote {
    /// <summary>
    /// Stop must be called, directly or through Dispose, to release the timer and the socket.
    /// </summary>
    internal sealed class MdnsBrowser : IDisposable {
        /// <summary>
        /// Target host and port taken from one SRV record, stored under the instance name that owns
        /// the record.
        /// </summary>
        private sealed class ServiceRecord {
            public ushort Port;

            public string Target;
        }

        private const string ServiceType = "_companion-link._tcp.local";

        private UDPServer server;

        private CTimer timer;

        private bool running;

        private readonly object syncRoot;

        private string filter;

        /// <summary>
        /// lastName, lastAddress and lastPort hold the most recently reported service; a packet
        /// that yields the same three values raises no event.
        /// </summary>
        private string lastName;

        private string lastAddress;

        private ushort lastPort;

        /// <summary>
        /// Starting at MinValue lets the first repeat be logged at once.
        /// </summary>
        private DateTime lastRepeatLog;

        /// <summary>
        /// Optional sink for formatted log lines; when null, Log does nothing.
        /// </summary>
        public Action<string> Logger;

        public event EventHandler<ServiceFoundEventArgs> ServiceFound;

        public MdnsBrowser() {
            this.syncRoot = new object();
            this.lastName = string.Empty;
            this.lastAddress = string.Empty;
            this.lastRepeatLog = DateTime.MinValue;
        }

        /// <summary>
        /// Calling Start again while running only replaces the filter and sends a fresh query,
        /// keeping the socket and timer. A null filter becomes empty, which matches every service.
        /// </summary>
        public void Start(string filter) {
            lock (this.syncRoot) {
                this.filter = filter ?? string.Empty;
                if (this.running) {
                    this.SendQuery();
                    return;
                }
                this.Log(Resources.TextTable.GB(), this.filter);
                this.server = new UDPServer(Resources.TextTable.Gb(), 5353, 4096, EthernetAdapterType.EthernetLANAdapter);
                this.server.EnableUDPServer();
                // Any result other than OK or pending means no receive is armed, so the server is
                // released and Start throws with running still false.
                SocketErrorCodes socketErrorCodes = this.server.ReceiveDataAsync(this.OnDataReceived);
                if (socketErrorCodes != SocketErrorCodes.SOCKET_OK && socketErrorCodes != SocketErrorCodes.SOCKET_OPERATION_PENDING)
                {
                    this.server.Dispose();
                    this.server = null;
                    throw new ApplicationException(Resources.TextTable.GC() + socketErrorCodes.ToString());
                }
                // The first periodic query fires after 1000 ms and then every 30000 ms; an
                // immediate query is also sent below.
                this.timer = new CTimer(this.OnTimer, null, 1000L, 30000L);
                this.running = true;
                this.SendQuery();
            }
        }

        /// <summary>
        /// Each resource is released only if present and its field is then nulled, so a second call
        /// does nothing more.
        /// </summary>
        public void Stop() {
            lock (this.syncRoot) {
                this.running = false;
                if (this.timer != null) {
                    this.timer.Stop();
                    this.timer.Dispose();
                    this.timer = null;
                }
                if (this.server != null) {
                    this.server.DisableUDPServer();
                    this.server.Dispose();
                    this.server = null;
                }
            }
        }

        public void Dispose() {
            this.Stop();
        }

        public void AddServiceFoundHandler(EventHandler<ServiceFoundEventArgs> handler) {
            this.ServiceFound += handler;
        }

        /// <summary>
        /// Timer callback; a send error is logged here instead of escaping the callback.
        /// </summary>
        private void OnTimer(object state) {
            try {
                this.SendQuery();
            }
            catch (Exception ex) {
                this.Log(Resources.TextTable.Gc(), ex.Message);
            }
        }

        /// <summary>
        /// Reads the server field once, so a concurrent Stop cannot null it between the check and
        /// the send; returns silently when stopped.
        /// </summary>
        private void SendQuery() {
            UDPServer udpServer = this.server;
            if (udpServer == null) {
                return;
            }
            // The query carries a single PTR question for the same name that ParseResponse later
            // matches PTR owners against.
            byte[] query = MdnsBrowser.BuildQuery(Resources.TextTable.GD());
            udpServer.SendData(query, query.Length, Resources.TextTable.Gb(), 5353);
        }

        /// <summary>
        /// Parses the packet, then in finally re-arms the next asynchronous receive whether or not
        /// parsing failed. Without that re-arm, listening would end after one packet. Nothing is
        /// re-armed once Stop has cleared server.
        /// </summary>
        private void OnDataReceived(UDPServer udpServer, int length) {
            try {
                if (length > 0) {
                    this.ParseResponse(udpServer.IncomingDataBuffer, length, udpServer.IPAddressLastMessageReceivedFrom);
                }
            }
            catch (Exception ex) {
                this.Log(Resources.TextTable.Gd(), ex.Message);
            }
            finally {
                try {
                    if (this.server != null) {
                        this.server.ReceiveDataAsync(this.OnDataReceived);
                    }
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Walks one DNS message: it reads the header counts, skips the questions, then reads all
        /// answer, authority and additional records in one pass into maps keyed by owner name,
        /// ignoring case. Truncated or overrunning data ends parsing without raising anything.
        /// </summary>
        private void ParseResponse(byte[] data, int length, string sender) {
            if (length < 12) {
                return;
            }
            // Header counts are big-endian at bytes 4, 6, 8 and 10; bytes 0 to 3 (id and flags)
            // are not checked.
            int questionCount = MdnsBrowser.ReadUInt16(data, 4);
            int answerCount = MdnsBrowser.ReadUInt16(data, 6);
            int authorityCount = MdnsBrowser.ReadUInt16(data, 8);
            int additionalCount = MdnsBrowser.ReadUInt16(data, 10);
            int offset = 12;
            for (int j = 0; j < questionCount; j++) {
                MdnsBrowser.ReadName(data, length, ref offset);
                // Skips the 2-byte type and 2-byte class that follow each question name.
                offset += 4;
                if (offset > length) {
                    return;
                }
            }
            Dictionary<string, string> ptrTargets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, ServiceRecord> services = new Dictionary<string, ServiceRecord>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> addresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Dictionary<string, string>> txtRecords = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            int recordCount = answerCount + authorityCount + additionalCount;
            for (int k = 0; k < recordCount && offset < length; k++) {
                string recordName = MdnsBrowser.ReadName(data, length, ref offset);
                if (offset + 10 > length) {
                    return;
                }
                int recordType = MdnsBrowser.ReadUInt16(data, offset);
                offset += 2;
                // The class is read but ignored, then the 4-byte TTL is skipped.
                MdnsBrowser.ReadUInt16(data, offset);
                offset += 2;
                offset += 4;
                int dataLength = MdnsBrowser.ReadUInt16(data, offset);
                offset += 2;
                int dataStart = offset;
                int dataEnd = offset + dataLength;
                // The record data must fit within the received length, otherwise parsing stops.
                if (dataEnd > length) {
                    return;
                }
                // Type 12 is PTR: its data is a possibly compressed name, read with a separate
                // offset so the main cursor moves only through dataEnd.
                if (recordType == 12) {
                    int nameOffset = dataStart;
                    string value = MdnsBrowser.ReadName(data, length, ref nameOffset);
                    ptrTargets[recordName] = value;
                }
                else {
                    // Type 33 is SRV: priority and weight take the first 4 bytes, the port sits at
                    // +4 and the target name starts at +6.
                    if (recordType == 33 && dataLength >= 6) {
                        int targetOffset = dataStart + 6;
                        ServiceRecord record = new ServiceRecord {
                            Port = (ushort)MdnsBrowser.ReadUInt16(data, dataStart + 4),
                            Target = MdnsBrowser.ReadName(data, length, ref targetOffset)
                        };
                        services[recordName] = record;
                    }
                    else {
                        // Type 1 with 4 data bytes is an IPv4 A record, written as four decimal
                        // bytes joined by the BS() separator; bytes C0 A8 01 14 give 192, 168, 1
                        // and 20 in that order.
                        if (recordType == 1 && dataLength == 4) {
                            addresses[recordName] = data[dataStart].ToString() + Resources.TextTable.BS() + data[dataStart + 1].ToString() + Resources.TextTable.BS()
                                         + data[dataStart + 2].ToString()
                                         + Resources.TextTable.BS()
                                         + data[dataStart + 3].ToString();
                        }
                        else {
                            // Type 16 is TXT; all other types are skipped.
                            if (recordType == 16) {
                                txtRecords[recordName] = MdnsBrowser.ParseTxt(data, dataStart, dataLength);
                            }
                        }
                    }
                }
                // Parsing always resumes right after the record data, whatever was read inside it.
                offset = dataEnd;
            }
            // Only PTR records owned by the queried name count. Each points at an instance name,
            // which must also have an SRV record in this same packet.
            foreach (KeyValuePair<string, string> ptr in ptrTargets) {
                if (ptr.Key.Equals(Resources.TextTable.GD(), StringComparison.OrdinalIgnoreCase)) {
                    string instance = ptr.Value;
                    string name = MdnsBrowser.StripServiceSuffix(instance);
                    ServiceRecord record;
                    if (this.MatchesFilter(name, instance) && services.TryGetValue(instance, out record)) {
                        string address;
                        // The address comes from an A record for the SRV target, or from the
                        // packet's sender when the packet has none.
                        if (!addresses.TryGetValue(record.Target, out address)) {
                            address = sender;
                        }
                        Dictionary<string, string> attributes;
                        if (!txtRecords.TryGetValue(instance, out attributes)) {
                            attributes = new Dictionary<string, string>();
                        }
                        // On a repeat of the last reported name, address and port, no event is
                        // raised and a log line is written at most once every five minutes. The
                        // loop then ends, so later PTR entries in this packet are not examined.
                        if (string.Equals(this.lastName, name, StringComparison.OrdinalIgnoreCase) && string.Equals(this.lastAddress, address, StringComparison.OrdinalIgnoreCase) && this.lastPort == record.Port) {
                            if ((DateTime.UtcNow - this.lastRepeatLog).TotalMinutes >= 5.0) {
                                this.Log(Resources.TextTable.GE(), name, address, record.Port);
                                this.lastRepeatLog = DateTime.UtcNow;
                            }
                            break;
                        }
                        // These values become the comparison baseline for later packets.
                        this.lastName = name;
                        this.lastAddress = address;
                        this.lastPort = record.Port;
                        this.Log(Resources.TextTable.Ge(), name, address, record.Port);
                        // The handler is copied to a local before the null check, so a concurrent
                        // unsubscribe cannot null it in between.
                        EventHandler<ServiceFoundEventArgs> eventHandler = this.ServiceFound;
                        if (eventHandler != null) {
                            eventHandler(this, new ServiceFoundEventArgs {
                                Name = name,
                                Address = address,
                                Port = record.Port,
                                Attributes = attributes
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty filter matches every service. Otherwise the stripped name or the full instance
        /// must equal the filter, or the instance must start with the filter followed by the BS()
        /// separator, all ignoring case.
        /// </summary>
        private bool MatchesFilter(string name, string instance) {
            return string.IsNullOrEmpty(this.filter) || name.Equals(this.filter, StringComparison.OrdinalIgnoreCase) || instance.Equals(this.filter, StringComparison.OrdinalIgnoreCase) || instance.StartsWith(this.filter + Resources.TextTable.BS(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes the GF() suffix when present, ignoring case; otherwise returns the instance
        /// unchanged.
        /// </summary>
        private static string StripServiceSuffix(string instance) {
            string suffix = Resources.TextTable.GF();
            if (instance.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) {
                return instance.Substring(0, instance.Length - suffix.Length);
            }
            return instance;
        }

        /// <summary>
        /// Builds a 12-byte header with id and flags zero and a question count of 1. The name
        /// follows, then type 12 (PTR) and class 1.
        /// </summary>
        private static byte[] BuildQuery(string name) {
            List<byte> list = new List<byte>
            {
                0,
                0,
                0,
                0,
                0,
                1,
                0,
                0,
                0,
                0,
                0,
                0
            };
            MdnsBrowser.WriteName(list, name);
            // WriteName already ended the name with a zero byte; these two bytes are the
            // big-endian type 0x000C.
            list.Add(0);
            list.Add(12);
            list.Add(0);
            list.Add(1);
            return list.ToArray();
        }

        /// <summary>
        /// Encodes each dot-separated part as a length byte followed by its UTF-8 bytes, then a
        /// zero terminator; for example, a.bc becomes 1 'a' 2 'b' 'c' 0.
        /// </summary>
        private static void WriteName(List<byte> buffer, string name) {
            string[] labels = name.Split('.');
            for (int i = 0; i < labels.Length; i++) {
                byte[] bytes = Encoding.UTF8.GetBytes(labels[i]);
                buffer.Add((byte)bytes.Length);
                buffer.AddRange(bytes);
            }
            buffer.Add(0);
        }

        /// <summary>
        /// Decodes a possibly compressed name. A byte with both top bits set starts a two-byte
        /// pointer whose low 14 bits give an absolute position, so C0 0C jumps to position 12.
        /// offset advances past the first pointer only, or past the terminating zero when no
        /// pointer occurs. The 32-step limit bounds pointer loops, and a truncated label or pointer
        /// ends the name early with what was already read.
        /// </summary>
        private static string ReadName(byte[] data, int length, ref int offset) {
            StringBuilder builder = new StringBuilder();
            int position = offset;
            bool jumped = false;
            int steps = 0;
            while (position < length && steps++ < 32) {
                int labelLength = data[position++];
                if (labelLength == 0) {
                    break;
                }
                if ((labelLength & 192) == 192) {
                    if (position >= length) {
                        break;
                    }
                    int pointer = ((labelLength & 63) << 8) | data[position++];
                    if (!jumped) {
                        offset = position;
                        jumped = true;
                    }
                    position = pointer;
                }
                else {
                    if (position + labelLength > length) {
                        break;
                    }
                    if (builder.Length > 0) {
                        builder.Append('.');
                    }
                    builder.Append(Encoding.UTF8.GetString(data, position, labelLength));
                    position += labelLength;
                }
            }
            if (!jumped) {
                offset = position;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Big-endian: bytes 0x14 0xE9 give 5353.
        /// </summary>
        private static int ReadUInt16(byte[] data, int offset) {
            return (data[offset] << 8) | data[offset + 1];
        }

        /// <summary>
        /// Reads length-prefixed strings until the data ends; a zero length or an entry that
        /// overruns the data stops parsing. An entry splits at its first '='. An entry with no '=',
        /// or starting with one, is stored whole with an empty value, and later duplicates
        /// overwrite earlier ones.
        /// </summary>
        private static Dictionary<string, string> ParseTxt(byte[] data, int offset, int length) {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            int end = offset + length;
            while (offset < end) {
                int entryLength = data[offset++];
                if (entryLength <= 0 || offset + entryLength > end) {
                    break;
                }
                string entry = Encoding.UTF8.GetString(data, offset, entryLength);
                offset += entryLength;
                int separator = entry.IndexOf('=');
                if (separator > 0) {
                    attributes[entry.Substring(0, separator)] = entry.Substring(separator + 1);
                }
                else {
                    attributes[entry] = string.Empty;
                }
            }
            return attributes;
        }

        /// <summary>
        /// Calls string.Format only when a Logger is set.
        /// </summary>
        private void Log(string format, params object[] args) {
            Action<string> action = this.Logger;
            if (action != null) {
                action(string.Format(format, args));
            }
        }
    }
}
