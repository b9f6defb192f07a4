/*
 * Tests the codecs and cryptography beneath the session by round-tripping data or by rebuilding
 * the expected bytes here with the platform's own primitives. The primitives are BigInteger and
 * SHA-512 for SRP, HKDF for key derivation, and ChaCha20Poly1305 for the secure channel. xUnit
 * creates a new instance for every fact, so the constructor resets the harness before each test.
 * Error cases are checked by exact message, built from TextTable text plus, where the code appends
 * one, the offending value. The helpers Big, Bytes and H convert big-endian unsigned numbers and
 * hash concatenated parts, mirroring how the protocol encodes SRP values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using AppleTvRemote;
using Org.BouncyCastle.Crypto.Parameters;
using Resources;
using Xunit;

namespace CleanAppleTV.Tests
{
    /// <summary>The codecs and cryptography that the session rests on.</summary>
    public class CodecTests
    {
        public CodecTests()
        {
            Harness.NewProcessorRoot();
        }

        /// <summary>
        /// Decodes a whole encoded message and returns the inner dictionary stored under one key of
        /// the top-level dictionary; either cast throws if the message decodes to another shape.
        /// </summary>
        private static Dictionary<string, object> Content(byte[] message)
        {
            return (Dictionary<string, object>)((Dictionary<string, object>)PayloadCodec.DecodeValue(message))[TextTable.EJ()];
        }

        [Fact]
        public void PayloadValuesRoundTripInEveryWidth()
        {
            List<object> longList = Enumerable.Range(0, 16).Select(i => (object)i).ToList();
            // The sizes straddle width boundaries: 39, 200, 300, 70000 and 2^40 need ever wider
            // integers, 40 versus 300 characters and 10, 100 versus 300 bytes land on either side
            // of a one-byte length, and the null and boolean check the fixed markers.
            Dictionary<string, object> content = new Dictionary<string, object>
            {
                { "small", 39 }, { "byte", 200 }, { "short", 300 }, { "int", 70000 }, { "wide", 1UL << 40 },
                { "text", "tv" }, { "text61", new string('a', 40) }, { "text62", new string('b', 300) },
                { "data", new byte[10] }, { "data91", new byte[100] }, { "data92", new byte[300] },
                { "flag", true }, { "none", null }, { "minus", -1L }
            };
            Dictionary<string, object> decoded = Content(PayloadCodec.EncodeMessage("cmd", 2, 7, content));
            // Assert.Equal compares boxed objects with Equals, so the type must survive as well:
            // the first four must come back as int and 1UL << 40 as ulong, not merely as equal
            // numbers.
            Assert.Equal(new object[] { 39, 200, 300, 70000, 1UL << 40, "tv", new string('a', 40), new string('b', 300) },
                new[] { "small", "byte", "short", "int", "wide", "text", "text61", "text62" }.Select(k => decoded[k]));
            Assert.Equal(new[] { 10, 100, 300 }, new[] { "data", "data91", "data92" }.Select(k => ((byte[])decoded[k]).Length));
            Assert.Equal(true, decoded["flag"]);
            Assert.Null(decoded["none"]);
            // The -1L put in must come back as a boxed int -1, since a long would not equal it
            // here.
            Assert.Equal(-1, decoded["minus"]);
            // A sixteen-item list is checked on its own, as a value nested inside the message
            // content.
            Assert.Equal(longList, Content(PayloadCodec.EncodeMessage("cmd", 2, 7, new Dictionary<string, object> { { "list", longList } }))["list"]);
        }

        [Fact]
        public void PayloadBackReferencesAndErrors()
        {
            // The expected list holds "abc" twice though the input is only seven bytes, so the
            // second item must come from a back reference to the first.
            Assert.Equal(new List<object> { "abc", "abc", null }, PayloadCodec.DecodeValue(new byte[] { 0xd3, 0x43, 0x61, 0x62, 0x63, 0xa0, 0xa5 }));
            Assert.Equal(TextTable.HW(), Assert.Throws<ApplicationException>(() => PayloadCodec.DecodeValue(new byte[] { 0x45, 0x61 })).Message);
            // An unknown marker byte is reported with its value as two hex digits, so 0x35 gives
            // the suffix "35".
            Assert.Equal(TextTable.Hw() + "35", Assert.Throws<ApplicationException>(() => PayloadCodec.DecodeValue(new byte[] { 0x35 })).Message);
            Dictionary<string, object> tooBig = Enumerable.Range(0, 15).ToDictionary(i => "k" + i, i => (object)i);
            // Fifteen entries are more than EncodeMessage accepts. A negative number other than -1
            // is refused, while -1 round-trips in the test above.
            Assert.Equal(TextTable.Hu(), Assert.Throws<ApplicationException>(() => PayloadCodec.EncodeMessage("cmd", 2, 1, tooBig)).Message);
            Assert.Equal(TextTable.HU(), Assert.Throws<ApplicationException>(() => PayloadCodec.EncodeMessage("cmd", 2, 1, new Dictionary<string, object> { { "n", -2L } })).Message);
        }

        [Fact]
        public void PayloadFramesCarryTheirTypeLengthAndTlv()
        {
            byte[] tlv = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            foreach (KeyValuePair<byte, byte[]> frame in new Dictionary<byte, byte[]>
            {
                { 4, PayloadCodec.EncodeFinalFrame(tlv) }, { 5, PayloadCodec.EncodeDataFrame(tlv) }, { 6, PayloadCodec.EncodeAckFrame(tlv) }
            })
            {
                Assert.Equal(frame.Key, frame.Value[0]);
                // Byte 0 is the frame type passed in (4, 5 or 6), and bytes 1 to 3 hold the
                // big-endian length of everything after the four-byte header.
                Assert.Equal(frame.Value.Length - 4, (frame.Value[1] << 16) | (frame.Value[2] << 8) | frame.Value[3]);
                Assert.Equal(tlv, PayloadCodec.DecodePayload(frame.Value.Skip(4).ToArray()));
            }
            // Eight zero bytes are not a payload DecodePayload recognises.
            Assert.Equal(TextTable.HQ(), Assert.Throws<ApplicationException>(() => PayloadCodec.DecodePayload(new byte[8])).Message);
        }

        [Fact]
        public void TlvSplitsLongValuesAndJoinsThemAgain()
        {
            byte[] value = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            // A 300-byte value cannot fit one length byte, so it is written as two entries with
            // the same tag: 255 bytes, then 45. The first header sits at 0, and the next at 2 +
            // 255 = 257.
            byte[] data = TlvCodec.Serialize(new TlvEntry(3, value), new TlvEntry(6, null));
            Assert.Equal(new byte[] { 3, 255 }, data.Take(2));
            Assert.Equal(new byte[] { 3, 45 }, data.Skip(257).Take(2));
            // The trailing lone byte 9 is too short for a tag-and-length header and is dropped, so
            // only tags 3 and 6 remain; the two chunks of tag 3 are joined again, and the null
            // value of tag 6 parses as empty.
            Dictionary<byte, byte[]> parsed = TlvCodec.Parse(data.Concat(new byte[] { 9 }).ToArray());
            Assert.Equal(value, parsed[3]);
            Assert.Empty(parsed[6]);
            Assert.Equal(2, parsed.Count);
            // Tag 1 declares five bytes but only one follows, so parsing fails.
            Assert.Equal(TextTable.He(), Assert.Throws<ApplicationException>(() => TlvCodec.Parse(new byte[] { 1, 5, 0 })).Message);
        }

        private static BigInteger Big(byte[] bytes)
        {
            // Unsigned and big-endian, the form the SRP values travel in.
            return new BigInteger(bytes, true, true);
        }

        private static byte[] Bytes(BigInteger value, int length = 0)
        {
            byte[] bytes = value.ToByteArray(true, true);
            // With a length, the value is left-padded with zeros to that many bytes; length 0
            // keeps the minimal encoding.
            return length == 0 ? bytes : new byte[length - bytes.Length].Concat(bytes).ToArray();
        }

        private static byte[] H(params byte[][] parts)
        {
            return SHA512.HashData(parts.SelectMany(p => p).ToArray());
        }

        [Fact]
        public void SrpProofsMatchAnIndependentServerComputation()
        {
            // Plays the SRP server with its own arithmetic. The prime comes from TextTable as hex
            // with generator 5, and x hashes the salt with the hash of a TextTable text joined to
            // PIN 1234. The verifier is v = g^x mod n, and the public B is k*v + g^b mod n.
            BigInteger n = Big(Convert.FromHexString(TextTable.Hj())), g = 5;
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            BigInteger x = Big(H(salt, H(Encoding.UTF8.GetBytes(TextTable.Hh() + "1234"))));
            BigInteger v = BigInteger.ModPow(g, x, n), b = Big(RandomNumberGenerator.GetBytes(32));
            // Padding to 384 bytes, the width of the 3072-bit group, applies only when hashing k
            // and u. The key, M1 and the session proof hash the minimal encodings.
            BigInteger k = Big(H(Bytes(n, 384), Bytes(g, 384)));
            BigInteger publicB = (k * v + BigInteger.ModPow(g, b, n)) % n;

            PairingSession session = PairingSession.Create("1234", salt, Bytes(publicB));
            BigInteger publicA = Big(session.PublicKey);
            BigInteger u = Big(H(Bytes(publicA, 384), Bytes(publicB, 384)));
            // Server-side secret: S = (A * v^u)^b mod n, and the session key is SHA-512 of S.
            byte[] key = H(Bytes(BigInteger.ModPow(publicA * BigInteger.ModPow(v, u, n) % n, b, n)));
            byte[] groupHash = H(Bytes(n)).Zip(H(Bytes(g)), (p, q) => (byte)(p ^ q)).ToArray();
            // M1 hashes H(n) XOR H(g), the hash of a TextTable text, the salt, A, B and the key.
            // The session proof then hashes A, M1 and the key.
            byte[] m1 = H(groupHash, H(Encoding.UTF8.GetBytes(TextTable.HI())), salt, Bytes(publicA), Bytes(publicB), key);
            Assert.Equal(key, session.SessionKey);
            Assert.Equal(m1, session.ClientProof);
            Assert.Equal(H(Bytes(publicA), m1, key), session.SessionProof);
            // A different PIN changes x and so the proof.
            Assert.NotEqual(m1, PairingSession.Create("4321", salt, Bytes(publicB)).ClientProof);

            // A public B equal to n is refused, as is an empty PIN.
            Assert.Equal(TextTable.Hg(), Assert.Throws<ApplicationException>(() => PairingSession.Create("1234", salt, Bytes(n))).Message);
            Assert.Equal(TextTable.HF(), Assert.Throws<ApplicationException>(() => PairingSession.Create("", salt, Bytes(publicB))).Message);
        }

        [Fact]
        public void KeyDerivationIsHkdfSha512()
        {
            byte[] secret = RandomNumberGenerator.GetBytes(32);
            // String salt and info are taken as UTF-8 bytes. A null salt derives the same key as
            // an empty salt.
            Assert.Equal(HKDF.DeriveKey(HashAlgorithmName.SHA512, secret, 100, Encoding.UTF8.GetBytes("salt"), Encoding.UTF8.GetBytes("info")),
                KeyDerivation.DeriveKey(secret, "salt", "info", 100));
            Assert.Equal(HKDF.DeriveKey(HashAlgorithmName.SHA512, secret, 32, new byte[0], Encoding.UTF8.GetBytes("info")),
                KeyDerivation.DeriveKeyBytes(secret, null, Encoding.UTF8.GetBytes("info"), 32));
        }

        private static Dictionary<byte, byte[]> Fields(params object[] pairs)
        {
            Dictionary<byte, byte[]> fields = new Dictionary<byte, byte[]>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Arguments alternate tag and value; tags may be given as int and are converted to
                // byte.
                fields[Convert.ToByte(pairs[i])] = (byte[])pairs[i + 1];
            }
            return fields;
        }

        [Fact]
        public void SignedAndVerifyExchangesReportTheDevicesErrorsAndBadStates()
        {
            Ed25519PrivateKeyParameters own = new Ed25519PrivateKeyParameters(new Org.BouncyCastle.Security.SecureRandom());
            KeyExchangeSession verify = new KeyExchangeSession(new PairingCredentials
            {
                PrivateKey = own.GetEncoded(), DeviceKey = own.GeneratePublicKey().GetEncoded(), ClientId = "me", DeviceId = "tv"
            });
            // When tag 7 is present, its byte is appended to the error message, here 5 and later
            // 3. A tag 6 value of 1 is refused by ProcessResponse. For CheckFinalReply, tag 6 of 4
            // without tag 7 passes, and 3 is refused.
            Assert.Equal(TextTable.gR() + "5", Assert.Throws<ApplicationException>(() => verify.ProcessResponse(Fields(6, new byte[] { 2 }, 7, new byte[] { 5 }))).Message);
            Assert.Equal(TextTable.gq(), Assert.Throws<ApplicationException>(() => verify.ProcessResponse(Fields(6, new byte[] { 1 }))).Message);
            Assert.Equal(TextTable.Hc() + "3", Assert.Throws<ApplicationException>(() => verify.CheckFinalReply(Fields(6, new byte[] { 4 }, 7, new byte[] { 3 }))).Message);
            Assert.Equal(TextTable.HD(), Assert.Throws<ApplicationException>(() => verify.CheckFinalReply(Fields(6, new byte[] { 3 }))).Message);
            verify.CheckFinalReply(Fields(6, new byte[] { 4 }));

            SignedSession setup = new SignedSession(RandomNumberGenerator.GetBytes(64));
            // Tag 6 of 5 is refused, and tag 6 of 6 with a 20-byte tag 5 value is refused.
            Assert.Equal(TextTable.gk(), Assert.Throws<ApplicationException>(() => setup.ProcessResponse(Fields(6, new byte[] { 5 }))).Message);
            Assert.Equal(TextTable.gG(), Assert.Throws<ApplicationException>(() => setup.ProcessResponse(Fields(6, new byte[] { 6 }, 5, new byte[20]))).Message);
        }

        private static byte[] ServerFrame(byte[] secret, ulong counter, byte[] plain)
        {
            // Builds a frame as the device would send it, under the key derived with
            // "ServerEncrypt-main". The four-byte header (type 8, then the length of cipher plus
            // 16-byte tag) is only authenticated, not returned. Decrypt must therefore rebuild it
            // from the type and length, and a wrong type breaks the tag.
            byte[] key = HKDF.DeriveKey(HashAlgorithmName.SHA512, secret, 32, new byte[0], Encoding.UTF8.GetBytes("ServerEncrypt-main"));
            byte[] header = { 8, 0, 0, (byte)(plain.Length + 16) };
            byte[] nonce = new byte[12];
            // The 64-bit counter's bytes fill the start of the twelve-byte nonce; the rest stay
            // zero.
            BitConverter.GetBytes(counter).CopyTo(nonce, 0);
            byte[] cipher = new byte[plain.Length], tag = new byte[16];
            new ChaCha20Poly1305(key).Encrypt(nonce, plain, cipher, tag, header);
            return cipher.Concat(tag).ToArray();
        }

        [Fact]
        public void SecureChannelCountsEachWayAndRefusesBadTags()
        {
            byte[] secret = RandomNumberGenerator.GetBytes(32);
            SecureChannel channel = new SecureChannel(secret);
            byte[] first = channel.Encrypt(8, Encoding.UTF8.GetBytes("hi"));
            byte[] second = channel.Encrypt(8, Encoding.UTF8.GetBytes("hi"));
            byte[] key = HKDF.DeriveKey(HashAlgorithmName.SHA512, secret, 32, new byte[0], Encoding.UTF8.GetBytes("ClientEncrypt-main"));
            byte[] plain = new byte[2];
            // The second encrypted frame uses counter 1, so its nonce starts with byte 1. The
            // frame is header (4 bytes), cipher (2) and tag (16), and the header is the associated
            // data.
            new ChaCha20Poly1305(key).Decrypt(new byte[12].Select((b, i) => i == 0 ? (byte)1 : b).ToArray(), second.Skip(4).Take(2).ToArray(), second.Skip(6).ToArray(), plain, second.Take(4).ToArray());
            Assert.Equal("hi", Encoding.UTF8.GetString(plain));
            // 18 = two bytes of text + 16 of tag.
            Assert.Equal(new byte[] { 8, 0, 0, 18 }, first.Take(4));

            byte[] reply0 = ServerFrame(secret, 0, new byte[] { 1 }), reply1 = ServerFrame(secret, 1, new byte[] { 2 });
            // The receive counter starts at 0, so reply1 fails first, and a type of 9 alters the
            // authenticated header. These failures leave the counter at 0, so reply0 and then
            // reply1 succeed, and replaying reply0 at counter 2 fails.
            Assert.Throws<Org.BouncyCastle.Crypto.InvalidCipherTextException>(() => channel.Decrypt(8, reply1));
            Assert.Throws<Org.BouncyCastle.Crypto.InvalidCipherTextException>(() => channel.Decrypt(9, reply0));
            Assert.Equal(new byte[] { 1 }, channel.Decrypt(8, reply0));
            Assert.Equal(new byte[] { 2 }, channel.Decrypt(8, reply1));
            Assert.Throws<Org.BouncyCastle.Crypto.InvalidCipherTextException>(() => channel.Decrypt(8, reply0));
        }

        [Fact]
        public void FramesWaitForTheirWholePayloadAndSplitWhenJoined()
        {
            Frame frame;
            int consumed;
            // Two frames back to back: type 4 with length 2 (six bytes) and type 8 with length 1
            // (five bytes).
            byte[] joined = { 4, 0, 0, 2, 7, 7, 8, 0, 0, 1, 9 };
            // Three bytes miss the four-byte header, and five bytes miss the second payload byte.
            // An incomplete frame reports 0 consumed.
            Assert.False(Frame.TryParse(joined, 3, out frame, out consumed));
            Assert.False(Frame.TryParse(joined, 5, out frame, out consumed));
            Assert.Equal(0, consumed);
            // Given every byte, only the first frame is taken, consuming 4 + 2 = 6; the rest waits
            // for the next call.
            Assert.True(Frame.TryParse(joined, joined.Length, out frame, out consumed));
            Assert.Equal(6, consumed);
            Assert.Equal(new byte[] { 7, 7 }, frame.Payload);
            Assert.True(Frame.TryParse(joined.Skip(6).ToArray(), 5, out frame, out consumed));
            // The leading byte of the second frame, 8, comes back as Version.
            Assert.Equal(8, frame.Version);

            byte[] start = Frame.LoadDefaultFrame();
            Assert.Equal(3, start[0]);
            // The default frame is type 3, and its body unwraps through PayloadCodec and then
            // TlvCodec into tags 0 and 6, each holding one byte.
            Dictionary<byte, byte[]> fields = TlvCodec.Parse(PayloadCodec.DecodePayload(start.Skip(4).ToArray()));
            Assert.Equal(new byte[] { 0 }, fields[0]);
            Assert.Equal(new byte[] { 1 }, fields[6]);
        }

        [Fact]
        public void PackCodecRoundTripsAndLooksUpThroughReferences()
        {
            byte[] token = { 1, 2, 3 };
            // ObjectRef indexes this list, and object 1 also refers to itself under "loop". Lookup
            // from root follows ref 1, "first" to 2, "second" to 3. Object 3 is a list, so "third"
            // is found in the map inside it.
            List<object> objects = new List<object>
            {
                "null",
                new PackCodec.OrderedMap().Put("first", new PackCodec.ObjectRef(2)).Put("loop", new PackCodec.ObjectRef(1)),
                new PackCodec.OrderedMap().Put("second", new PackCodec.ObjectRef(3)).Put("token", token),
                new List<object> { 5, new PackCodec.OrderedMap().Put("third", "found") }
            };
            object root = PackCodec.Deserialize(PackCodec.Serialize(new PackCodec.OrderedMap()
                .Put("version", 100000).Put("top", new PackCodec.OrderedMap().Put("root", new PackCodec.ObjectRef(1))).Put("objects", objects)));
            Dictionary<string, object> map = (Dictionary<string, object>)root;
            // An int goes in but a long comes out, and an ObjectRef is returned as a reference
            // with its index rather than resolved.
            Assert.Equal(100000L, map["version"]);
            Assert.Equal(1, ((PackCodec.ObjectRef)((Dictionary<string, object>)map["top"])["root"]).Index);
            Assert.Equal("found", PackCodec.Lookup(root, new[] { "first", "second", "third" }));
            Assert.Equal(token, PackCodec.Lookup(root, new[] { "token" }));
            // A key absent along the path gives null rather than throwing.
            Assert.Null(PackCodec.Lookup(root, new[] { "first", "missing" }));

            // BuildArchive is invoked by name through the harness. The archive it returns is read
            // back with two TextTable keys, which yield the text and the token passed in.
            object archive = PackCodec.Deserialize((byte[])Harness.Call(typeof(AppleTvClient), "BuildArchive", token, "typed"));
            Assert.Equal("typed", PackCodec.Lookup(archive, new[] { TextTable.EC() }));
            Assert.Equal(token, PackCodec.Lookup(archive, new[] { TextTable.Ec() }));
        }
    }
}
