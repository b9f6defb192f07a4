// Stand-in for an Apple TV, on loopback only: it answers the driver's mDNS query and speaks the
// Companion protocol with the project's own codecs (pair-setup with a PIN it prints, pair-verify
// with the credentials it keeps, the encrypted session) and replies to what the driver sends,
// printing what it receives. Not a rebuilt Apple TV: only what lets the driver's code run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using AppleTvRemote;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Resources;

namespace StandIns
{
    public sealed class AppleTvStandIn : IDisposable
    {
        private static readonly BigInteger Prime = BigInteger.Parse("0" + TextTable.Hj(), System.Globalization.NumberStyles.HexNumber);
        private static readonly BigInteger Generator = new BigInteger(5);

        private readonly string name;
        private readonly IPAddress address;
        private readonly Action<string> print;
        /// <summary>
        /// Each instance makes a new Ed25519 identity key and a new random identifier. Pairings are
        /// kept only in the in-memory pairedClients. A driver paired with an earlier run therefore
        /// fails pair-verify and must pair again, unlike a real Apple TV, which keeps its identity
        /// and pairings across restarts.
        /// </summary>
        private readonly Ed25519PrivateKeyParameters longTermKey = new Ed25519PrivateKeyParameters(new SecureRandom());
        private readonly string identifier = "standin-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Dictionary<string, byte[]> pairedClients = new Dictionary<string, byte[]>();
        private readonly byte[] keyboardToken = RandomNumberGenerator.GetBytes(16);
        private UdpClient mdns;
        private TcpListener listener;
        private volatile bool running;

        /// <summary>The apps the stand-in reports, bundle id to name.</summary>
        public readonly Dictionary<string, object> Apps = new Dictionary<string, object>
        {
            { "com.netflix.Netflix", "Netflix" },
            { "com.google.ios.youtube", "YouTube" },
            { "com.example.weather", "Weather" }
        };

        public AppleTvStandIn(string name, string address, Action<string> print)
        {
            this.name = name;
            this.address = IPAddress.Parse(address);
            this.print = print;
        }

        /// <summary>The PIN of the last pair-setup, shown as the device would.</summary>
        public string Pin { get; private set; }

        public int Port { get; private set; }

        /// <summary>The text in the device's text field.</summary>
        public string Text { get; private set; }

        public void Start()
        {
            running = true;
            listener = new TcpListener(address, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            mdns = new UdpClient(AddressFamily.InterNetwork);
            mdns.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // The mDNS socket binds to the given address itself and joins no multicast group. It
            // hears only queries sent to that address, unlike a real responder, which listens on
            // the mDNS group 224.0.0.251.
            mdns.Client.Bind(new IPEndPoint(address, 5353));
            new Thread(AnswerQueries) { IsBackground = true }.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
            print("Apple TV stand-in '" + name + "' on " + address + ", Companion port " + Port);
        }

        public void Dispose()
        {
            running = false;
            mdns.Dispose();
            listener.Stop();
        }

        private void AnswerQueries()
        {
            while (running)
            {
                try
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = mdns.Receive(ref sender);
                    string service = TextTable.GD();
                    // Questions are not parsed. Any query with the response bit of its flags clear
                    // whose bytes contain the service name gets the whole answer, sent straight to
                    // the sender's endpoint. A real responder answers only the questions it reads.
                    if (query.Length > 12 && (query[2] & 0x80) == 0 && Encoding.UTF8.GetString(query).Contains(service))
                    {
                        byte[] answer = BuildAnswer(service);
                        mdns.Send(answer, answer.Length, sender);
                        print("mDNS: answered " + sender);
                    }
                }
                catch (Exception ex)
                {
                    if (running) print("mDNS: " + ex.Message);
                }
            }
        }

        /// <summary>PTR to the instance, its SRV and TXT, and the target's A record.</summary>
        private byte[] BuildAnswer(string service)
        {
            string instance = name + TextTable.GF();
            string target = "appletv-standin.local";
            List<byte> packet = new List<byte> { 0, 0, 0x84, 0, 0, 0, 0, 1, 0, 0, 0, 3 };
            AddRecord(packet, service, 12, Name(instance));
            List<byte> srv = new List<byte> { 0, 0, 0, 0, (byte)(Port >> 8), (byte)Port };
            srv.AddRange(Name(target));
            AddRecord(packet, instance, 33, srv.ToArray());
            // The TXT record carries only this one fixed key. A real device advertises more keys
            // here.
            byte[] txt = Encoding.UTF8.GetBytes("model=StandIn");
            AddRecord(packet, instance, 16, new[] { (byte)txt.Length }.Concat(txt).ToArray());
            AddRecord(packet, target, 1, address.GetAddressBytes());
            return packet.ToArray();
        }

        private static void AddRecord(List<byte> packet, string owner, int type, byte[] data)
        {
            packet.AddRange(Name(owner));
            packet.AddRange(new byte[] { 0, (byte)type, 0, 1, 0, 0, 0, 120, (byte)(data.Length >> 8), (byte)data.Length });
            packet.AddRange(data);
        }

        private static byte[] Name(string name)
        {
            List<byte> bytes = new List<byte>();
            foreach (string label in name.Split('.'))
            {
                byte[] text = Encoding.UTF8.GetBytes(label);
                bytes.Add((byte)text.Length);
                bytes.AddRange(text);
            }
            bytes.Add(0);
            return bytes.ToArray();
        }

        private void AcceptClients()
        {
            while (running)
            {
                try
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
                catch (Exception ex)
                {
                    if (running) print("Companion: " + ex.Message);
                }
            }
        }

        /// <summary>One connection's state: the pairing in progress and the session keys.</summary>
        private sealed class Connection
        {
            public NetworkStream Stream;
            public byte[] Salt;
            public BigInteger Verifier;
            public BigInteger PrivateB;
            public BigInteger PublicB;
            public byte[] SetupKey;
            public X25519PrivateKeyParameters VerifyKey;
            public byte[] ClientVerifyKey;
            public byte[] SharedSecret;
            public byte[] SendKey;
            public byte[] ReceiveKey;
            public ulong SendCounter;
            public ulong ReceiveCounter;
        }

        private void Serve(TcpClient client)
        {
            Connection connection = new Connection { Stream = client.GetStream() };
            print("Companion: driver connected");
            try
            {
                byte[] header = new byte[4];
                while (running)
                {
                    connection.Stream.ReadExactly(header, 0, 4);
                    byte[] payload = new byte[(header[1] << 16) | (header[2] << 8) | header[3]];
                    connection.Stream.ReadExactly(payload, 0, payload.Length);
                    Handle(connection, header, payload);
                }
            }
            catch (Exception ex)
            {
                print("Companion: connection closed (" + ex.Message + ")");
            }
            finally
            {
                client.Dispose();
            }
        }

        private void Handle(Connection connection, byte[] header, byte[] payload)
        {
            if (header[0] == 8)
            {
                HandleMessage(connection, Seal(false, connection.ReceiveKey, CounterNonce(connection.ReceiveCounter++), header, payload));
                return;
            }
            Dictionary<byte, byte[]> fields = TlvCodec.Parse(PayloadCodec.DecodePayload(payload));
            byte state = fields.ContainsKey(6) ? fields[6][0] : (byte)0;
            if (header[0] == 3)
            {
                StartPairSetup(connection);
            }
            else if (header[0] == 4 && state == 3)
            {
                CheckPinProof(connection, fields);
            }
            else if (header[0] == 4 && state == 5)
            {
                ExchangeLongTermKeys(connection, fields);
            }
            else if (header[0] == 5)
            {
                StartPairVerify(connection, fields);
            }
            else if (header[0] == 6 && state == 3)
            {
                FinishPairVerify(connection, fields);
            }
            else
            {
                print("Companion: frame type " + header[0] + " state " + state + " ignored");
            }
        }

        private void Send(Connection connection, byte[] frame)
        {
            connection.Stream.Write(frame, 0, frame.Length);
        }

        private static byte[] Tlv(params TlvEntry[] entries)
        {
            return TlvCodec.Serialize(entries);
        }

        private void StartPairSetup(Connection connection)
        {
            Pin = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
            print("Pair-setup: PIN " + Pin);
            connection.Salt = RandomNumberGenerator.GetBytes(16);
            BigInteger x = ToBig(Hash(connection.Salt, Hash(Encoding.UTF8.GetBytes(TextTable.Hh() + Pin))));
            connection.Verifier = BigInteger.ModPow(Generator, x, Prime);
            connection.PrivateB = ToBig(RandomNumberGenerator.GetBytes(32));
            BigInteger k = ToBig(Hash(Pad(Prime), Pad(Generator)));
            connection.PublicB = (k * connection.Verifier + BigInteger.ModPow(Generator, connection.PrivateB, Prime)) % Prime;
            Send(connection, PayloadCodec.EncodeFinalFrame(Tlv(new TlvEntry(6, new byte[] { 2 }), new TlvEntry(2, connection.Salt), new TlvEntry(3, Pad(connection.PublicB)))));
        }

        private void CheckPinProof(Connection connection, Dictionary<byte, byte[]> fields)
        {
            BigInteger publicA = ToBig(fields[3]);
            BigInteger u = ToBig(Hash(Pad(publicA), Pad(connection.PublicB)));
            BigInteger secret = BigInteger.ModPow(publicA * BigInteger.ModPow(connection.Verifier, u, Prime) % Prime, connection.PrivateB, Prime);
            byte[] key = Hash(Bytes(secret));
            byte[] groupHash = Hash(Bytes(Prime));
            byte[] generatorHash = Hash(Bytes(Generator));
            for (int i = 0; i < groupHash.Length; i++)
            {
                groupHash[i] ^= generatorHash[i];
            }
            byte[] expected = Hash(groupHash, Hash(Encoding.UTF8.GetBytes(TextTable.HI())), connection.Salt, Bytes(publicA), Bytes(connection.PublicB), key);
            if (!expected.SequenceEqual(fields[4]))
            {
                print("Pair-setup: wrong PIN");
                Send(connection, PayloadCodec.EncodeFinalFrame(Tlv(new TlvEntry(6, new byte[] { 4 }), new TlvEntry(7, new byte[] { 2 }))));
                return;
            }
            connection.SetupKey = key;
            print("Pair-setup: PIN proof accepted");
            Send(connection, PayloadCodec.EncodeFinalFrame(Tlv(new TlvEntry(6, new byte[] { 4 }), new TlvEntry(4, Hash(Bytes(publicA), fields[4], key)))));
        }

        private void ExchangeLongTermKeys(Connection connection, Dictionary<byte, byte[]> fields)
        {
            byte[] key = KeyDerivation.DeriveKey(connection.SetupKey, TextTable.gi(), TextTable.gJ(), 32);
            Dictionary<byte, byte[]> inner = TlvCodec.Parse(Seal(false, key, TextNonce(TextTable.gj()), new byte[0], fields[5]));
            byte[] signed = Concat(KeyDerivation.DeriveKey(connection.SetupKey, TextTable.gh(), TextTable.gI(), 32), inner[1], inner[3]);
            if (!Verify(inner[3], signed, inner[10]))
            {
                print("Pair-setup: driver's signature refused");
                Send(connection, PayloadCodec.EncodeFinalFrame(Tlv(new TlvEntry(6, new byte[] { 6 }), new TlvEntry(7, new byte[] { 2 }))));
                return;
            }
            string clientName = Encoding.UTF8.GetString(inner[1]);
            lock (pairedClients)
            {
                pairedClients[clientName] = inner[3];
            }
            byte[] id = Encoding.UTF8.GetBytes(identifier);
            byte[] publicKey = longTermKey.GeneratePublicKey().GetEncoded();
            byte[] signature = Sign(Concat(KeyDerivation.DeriveKey(connection.SetupKey, TextTable.gn(), TextTable.gO(), 32), id, publicKey));
            byte[] reply = Seal(true, key, TextNonce(TextTable.gl()), new byte[0], Tlv(new TlvEntry(1, id), new TlvEntry(3, publicKey), new TlvEntry(10, signature)));
            print("Pair-setup: paired with " + clientName);
            Send(connection, PayloadCodec.EncodeFinalFrame(Tlv(new TlvEntry(6, new byte[] { 6 }), new TlvEntry(5, reply))));
        }

        private void StartPairVerify(Connection connection, Dictionary<byte, byte[]> fields)
        {
            connection.VerifyKey = new X25519PrivateKeyParameters(new SecureRandom());
            connection.ClientVerifyKey = fields[3];
            connection.SharedSecret = new byte[32];
            connection.VerifyKey.GenerateSecret(new X25519PublicKeyParameters(fields[3], 0), connection.SharedSecret, 0);
            byte[] ownKey = connection.VerifyKey.GeneratePublicKey().GetEncoded();
            byte[] id = Encoding.UTF8.GetBytes(identifier);
            byte[] signature = Sign(Concat(ownKey, id, fields[3]));
            byte[] key = KeyDerivation.DeriveKey(connection.SharedSecret, TextTable.gs(), TextTable.gT(), 32);
            byte[] encrypted = Seal(true, key, TextNonce(TextTable.gt()), new byte[0], Tlv(new TlvEntry(1, id), new TlvEntry(10, signature)));
            print("Pair-verify: started");
            Send(connection, PayloadCodec.EncodeAckFrame(Tlv(new TlvEntry(6, new byte[] { 2 }), new TlvEntry(3, ownKey), new TlvEntry(5, encrypted))));
        }

        private void FinishPairVerify(Connection connection, Dictionary<byte, byte[]> fields)
        {
            byte[] key = KeyDerivation.DeriveKey(connection.SharedSecret, TextTable.gs(), TextTable.gT(), 32);
            Dictionary<byte, byte[]> inner = TlvCodec.Parse(Seal(false, key, TextNonce(TextTable.gx()), new byte[0], fields[5]));
            string clientName = Encoding.UTF8.GetString(inner[1]);
            byte[] clientKey;
            lock (pairedClients)
            {
                pairedClients.TryGetValue(clientName, out clientKey);
            }
            byte[] ownKey = connection.VerifyKey.GeneratePublicKey().GetEncoded();
            if (clientKey == null || !Verify(clientKey, Concat(connection.ClientVerifyKey, inner[1], ownKey), inner[10]))
            {
                print("Pair-verify: unknown driver " + clientName);
                Send(connection, PayloadCodec.EncodeAckFrame(Tlv(new TlvEntry(6, new byte[] { 4 }), new TlvEntry(7, new byte[] { 2 }))));
                return;
            }
            connection.SendKey = KeyDerivation.DeriveKeyBytes(connection.SharedSecret, null, Encoding.UTF8.GetBytes("ServerEncrypt-main"), 32);
            connection.ReceiveKey = KeyDerivation.DeriveKeyBytes(connection.SharedSecret, null, Encoding.UTF8.GetBytes("ClientEncrypt-main"), 32);
            print("Pair-verify: session open with " + clientName);
            Send(connection, PayloadCodec.EncodeAckFrame(Tlv(new TlvEntry(6, new byte[] { 4 }))));
        }

        private void HandleMessage(Connection connection, byte[] plain)
        {
            Dictionary<string, object> message;
            try
            {
                message = (Dictionary<string, object>)PayloadCodec.DecodeValue(plain);
            }
            catch (ApplicationException ex)
            {
                print("Session: a message PayloadCodec does not decode (" + ex.Message + ")");
                return;
            }
            string command = message[TextTable.HK()] as string;
            int id = Convert.ToInt32(message[TextTable.fN()]);
            Dictionary<string, object> content = message[TextTable.EJ()] as Dictionary<string, object> ?? new Dictionary<string, object>();
            // Most commands get an empty content in their reply. Only the app list, which is the
            // fixed Apps dictionary, and the text-entry state carry data. A real device answers,
            // for example, the info request with its own details.
            Dictionary<string, object> reply = new Dictionary<string, object>();
            string seen;
            if (command == TextTable.fL()) seen = "probe";
            else if (command == TextTable.fl()) seen = "info request";
            else if (command == TextTable.HR()) seen = "session start";
            else if (command == TextTable.en())
            {
                seen = "app list request";
                reply = Apps;
            }
            else if (command == TextTable.Hk())
            {
                int code = Convert.ToInt32(content[TextTable.Hk()]);
                seen = "key " + code + (Convert.ToInt32(content[TextTable.HL()]) == 1 ? " press" : " release")
                    + (code == 13 ? " (wake)" : code == 12 ? " (sleep)" : string.Empty);
            }
            else if (command == TextTable.Hx() && content.ContainsKey(TextTable.Hy())) seen = "open link " + content[TextTable.Hy()];
            else if (command == TextTable.Hx()) seen = "launch app " + content[TextTable.HY()];
            else if (command == TextTable.EX()) seen = "volume session start";
            else if (command == TextTable.HO()) seen = "volume level " + content[TextTable.HN()] + " phase " + content[TextTable.Hn()];
            else if (command == TextTable.Eh()) seen = "text-entry session start";
            else if (command == TextTable.EI())
            {
                seen = "text-entry state request";
                reply = new Dictionary<string, object> { { TextTable.Ej(), TextState() } };
            }
            else if (command == TextTable.Eo()) seen = ReadTextInput(content[TextTable.Ej()] as byte[]);
            else seen = "command " + command;
            print("Session: " + seen);
            if (Convert.ToInt32(message[TextTable.fO()]) == 2)
            {
                byte[] answer = PayloadCodec.EncodeMessage(command, 3, id, reply);
                byte[] frameHeader = { 8, (byte)((answer.Length + 16) >> 16), (byte)((answer.Length + 16) >> 8), (byte)(answer.Length + 16) };
                Send(connection, frameHeader.Concat(Seal(true, connection.SendKey, CounterNonce(connection.SendCounter++), frameHeader, answer)).ToArray());
            }
        }

        /// <summary>The text field's state as a keyed archive: the keyboard token and the text.</summary>
        private byte[] TextState()
        {
            List<object> objects = new List<object>
            {
                TextTable.dZ(),
                new PackCodec.OrderedMap().Put(TextTable.Ek(), new PackCodec.ObjectRef(2)).Put(TextTable.EM(), new PackCodec.ObjectRef(3)),
                new PackCodec.OrderedMap().Put(TextTable.Ec(), keyboardToken),
                new PackCodec.OrderedMap().Put(TextTable.Em(), new PackCodec.ObjectRef(4)),
                new PackCodec.OrderedMap().Put(TextTable.EN(), Text ?? string.Empty)
            };
            return PackCodec.Serialize(new PackCodec.OrderedMap()
                .Put(TextTable.EE(), 100000)
                .Put(TextTable.Ee(), TextTable.EF())
                .Put(TextTable.Ef(), new PackCodec.OrderedMap().Put(TextTable.EG(), new PackCodec.ObjectRef(1)))
                .Put(TextTable.Eg(), objects));
        }

        private string ReadTextInput(byte[] archive)
        {
            object root = PackCodec.Deserialize(archive);
            byte[] token = PackCodec.Lookup(root, new[] { TextTable.Ec() }) as byte[];
            if (token == null || !token.SequenceEqual(keyboardToken))
            {
                return "text input with an unknown keyboard token";
            }
            string text = PackCodec.Lookup(root, new[] { TextTable.EC() }) as string;
            Text = text ?? string.Empty;
            return text == null ? "text cleared" : "text entered '" + text + "'";
        }

        private static byte[] Seal(bool encrypt, byte[] key, byte[] nonce, byte[] associated, byte[] input)
        {
            Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305 cipher = new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), 128, nonce, associated));
            byte[] output = new byte[cipher.GetOutputSize(input.Length)];
            cipher.DoFinal(output, cipher.ProcessBytes(input, 0, input.Length, output, 0));
            return output;
        }

        private static byte[] CounterNonce(ulong counter)
        {
            byte[] nonce = new byte[12];
            BitConverter.GetBytes(counter).CopyTo(nonce, 0);
            return nonce;
        }

        private static byte[] TextNonce(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            byte[] nonce = new byte[12];
            Array.Copy(bytes, 0, nonce, 12 - Math.Min(12, bytes.Length), Math.Min(12, bytes.Length));
            return nonce;
        }

        private byte[] Sign(byte[] message)
        {
            Ed25519Signer signer = new Ed25519Signer();
            signer.Init(true, longTermKey);
            signer.BlockUpdate(message, 0, message.Length);
            return signer.GenerateSignature();
        }

        private static bool Verify(byte[] publicKey, byte[] message, byte[] signature)
        {
            Ed25519Signer signer = new Ed25519Signer();
            signer.Init(false, new Ed25519PublicKeyParameters(publicKey, 0));
            signer.BlockUpdate(message, 0, message.Length);
            return signer.VerifySignature(signature);
        }

        private static byte[] Hash(params byte[][] parts)
        {
            return SHA512.HashData(Concat(parts));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        private static BigInteger ToBig(byte[] bytes)
        {
            return new BigInteger(bytes, isUnsigned: true, isBigEndian: true);
        }

        private static byte[] Bytes(BigInteger value)
        {
            return value.ToByteArray(isUnsigned: true, isBigEndian: true);
        }

        private static byte[] Pad(BigInteger value)
        {
            byte[] bytes = Bytes(value);
            byte[] padded = new byte[384];
            bytes.CopyTo(padded, 384 - bytes.Length);
            return padded;
        }
    }
}
