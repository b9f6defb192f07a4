/*
 * Exercises the rules under the jobs through their entry points, reaching some private members by
 * reflection: mDNS answer parsing, the pairing store's file format, app lookup and CSV splitting,
 * search option checks, and link and box id checks. Test packets are built byte by byte with Name
 * and Record, assembled by Answer, then fed to a browser whose private filter is set first. xUnit
 * builds a fresh instance per test, so the constructor's harness call runs before each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppleTvRemote;
using Resources;
using Xunit;

namespace CleanAppleTV.Tests
{
    /// <summary>The rules the jobs rest on: discovery, the pairing store, the catalog and the command checks.</summary>
    public class RuleTests
    {
        public RuleTests()
        {
            Harness.NewProcessorRoot();
        }

        /// <summary>
        /// Encodes a dotted name in DNS wire form, each label as a length byte and its UTF-8 bytes,
        /// ending with a zero byte; "box.local" gives 3 b o x 5 l o c a l 0, eleven bytes.
        /// </summary>
        private static byte[] Name(string name)
        {
            return name.Split('.').SelectMany(label => new[] { (byte)label.Length }.Concat(Encoding.UTF8.GetBytes(label))).Concat(new byte[] { 0 }).ToArray();
        }

        /// <summary>
        /// Appends type, class 1, a TTL of 120 seconds and a two-byte data length whose high byte
        /// is always zero, so data must stay under 256 bytes.
        /// </summary>
        private static byte[] Record(byte[] owner, int type, byte[] data)
        {
            return owner.Concat(new byte[] { 0, (byte)type, 0, 1, 0, 0, 0, 120, 0, (byte)data.Length }).Concat(data).ToArray();
        }

        /// <summary>An answer whose SRV record names its owner and target through compression pointers.</summary>
        private static byte[] Answer(bool withAddress)
        {
            // Flags 0x84 with one answer, the PTR, and two or three additional records: SRV, TXT
            // and, when asked, A.
            byte[] header = { 0, 0, 0x84, 0, 0, 0, 0, 1, 0, 0, 0, (byte)(withAddress ? 3 : 2) };
            byte[] instance = Name("Den" + TextTable.GF());
            byte[] ptr = Record(Name(TextTable.GD()), 12, instance);
            // The PTR's data is its last bytes, so this is where the instance name starts; the
            // one-byte pointer below only reaches offsets under 256.
            int instanceAt = header.Length + ptr.Length - instance.Length;
            // 0xc0 marks a compression pointer, so the SRV and TXT owners refer back to the
            // instance name.
            byte[] pointer = { 0xc0, (byte)instanceAt };
            // Skips the header, the PTR, the SRV's two-byte owner pointer, its ten fixed bytes and
            // six bytes of priority, weight and port, landing on box.local.
            int targetAt = header.Length + ptr.Length + 2 + 10 + 6;
            // Priority 0, weight 0, port 0x1f90, which is 8080.
            byte[] srv = Record(pointer, 33, new byte[] { 0, 0, 0, 0, 0x1f, 0x90 }.Concat(Name("box.local")).ToArray());
            byte[] txt = Record(pointer, 16, new byte[] { 3, (byte)'a', (byte)'=', (byte)'1', 4, (byte)'f', (byte)'l', (byte)'a', (byte)'g', 2, (byte)'=', (byte)'x' });
            // The A record's owner points at the SRV target, so the parser must follow it to tie
            // box.local to 10.0.0.7.
            byte[] a = withAddress ? Record(new byte[] { 0xc0, (byte)targetAt }, 1, new byte[] { 10, 0, 0, 7 }) : new byte[0];
            return header.Concat(ptr).Concat(srv).Concat(txt).Concat(a).ToArray();
        }

        /// <summary>
        /// Collects every service the found handler reports; ParseResponse gets the packet, the
        /// byte count to read and a source address.
        /// </summary>
        private static List<ServiceFoundEventArgs> Parse(string filter, byte[] packet, int length)
        {
            MdnsBrowser browser = new MdnsBrowser();
            typeof(MdnsBrowser).GetField("filter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(browser, filter);
            List<ServiceFoundEventArgs> found = new List<ServiceFoundEventArgs>();
            browser.AddServiceFoundHandler((sender, args) => found.Add(args));
            Harness.Call(browser, "ParseResponse", packet, length, "192.0.2.9");
            return found;
        }

        [Fact]
        public void MdnsAnswersFollowCompressionReadTxtAndDropTruncatedPackets()
        {
            ServiceFoundEventArgs found = Parse("Den", Answer(true), Answer(true).Length).Single();
            Assert.Equal("Den", found.Name);
            Assert.Equal(8080, found.Port);
            Assert.Equal("10.0.0.7", found.Address);
            // A string without '=' becomes a key with an empty value, and one starting with '='
            // keeps its whole text as the key.
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "flag", "" }, { "=x", "" } }, found.Attributes);
            // Without an A record the address falls back to the packet's source, and an empty
            // filter accepts the instance.
            Assert.Equal("192.0.2.9", Parse("", Answer(false), Answer(false).Length).Single().Address);
            // Reading three bytes fewer cuts the last record short, and then no service is
            // reported at all.
            Assert.Empty(Parse("Den", Answer(true), Answer(true).Length - 3));
            Assert.Empty(Parse("Kitchen", Answer(true), Answer(true).Length));
        }

        [Fact]
        public void StoresKeepCredentialsRejectBrokenFilesAndCarryLegacyFilesOver()
        {
            // The space becomes an underscore and the trailing marks are dropped.
            string path = PairingStore.BuildStorePath("Living Room!!");
            Assert.EndsWith(TextTable.GG() + "Living_Room" + TextTable.Gg(), path);
            PairingStore store = new PairingStore(path);
            store.Save(new PairingCredentials { ClientId = "me", DeviceId = "tv", DeviceKey = new byte[] { 1 }, PublicKey = new byte[] { 2 }, PrivateKey = new byte[] { 3 } });
            PairingStore loaded = new PairingStore(path);
            loaded.Load();
            Assert.True(loaded.HasCredentials);
            Assert.Equal(new byte[] { 3 }, loaded.Credentials.PrivateKey);
            // Timestamp was never set before saving, yet the loaded credentials carry one.
            Assert.False(string.IsNullOrEmpty(loaded.Credentials.Timestamp));

            // These lines still load into a credentials object, but HasCredentials must stay false
            // for it.
            FileStorage.a(path, TextTable.Gn() + "x\n" + TextTable.GO() + "tv\n" + TextTable.GP() + "me\n" + TextTable.Go() + "AQ==\n");
            loaded.Load();
            Assert.NotNull(loaded.Credentials);
            Assert.False(loaded.HasCredentials);
            // A key that is not valid base64 leaves no credentials, not the earlier ones.
            FileStorage.a(path, TextTable.Go() + "not base64!\n");
            loaded.Load();
            Assert.Null(loaded.Credentials);

            // The snapshot path must read back the text given under the DX path.
            FileStorage.a(TextTable.DX(), "legacy");
            Assert.Equal("legacy", FileStorage.B(AppSnapshotStore.SnapshotFilePath));
        }

        [Fact]
        public void CatalogFindsAppsByAnySpellingAndRefusesAmbiguousGroups()
        {
            string uri, description;
            Assert.True(AppLookup.TryLookupApp("netflix", out uri, out description));
            Assert.Equal(TextTable.@is() + "com.netflix.Netflix" + TextTable.iT() + "6866d099-ce15-4602-829f-7cf7c9e77fc3", uri);
            // A bundle identifier with its dots written as hyphens also matches.
            Assert.True(AppLookup.TryLookupApp("com-hbo-hbonow", out uri, out description));
            Assert.StartsWith("HBO Max" + TextTable.CU() + "MAX", description);
            // Punctuation differences between query and description do not block a match.
            Assert.True(AppLookup.TryLookupApp("Paramount+ with Showtime", out uri, out description));
            Assert.StartsWith("Paramount+, with Showtime", description);
            // Max fits more than one entry, so lookup fails and names the MAX group instead of
            // picking one.
            Assert.False(AppLookup.TryLookupApp("Max", out uri, out description));
            Assert.Equal(TextTable.CS() + "MAX" + TextTable.Cs(), description);
            Assert.False(AppLookup.TryLookupApp("Nope", out uri, out description));
            Assert.Equal(TextTable.CT() + "Nope" + TextTable.Ct(), description);
            // Blank input fails with its own message, not the not-found one.
            Assert.False(AppLookup.TryLookupApp(" ", out uri, out description));
            Assert.Equal(TextTable.CG(), description);
        }

        [Fact]
        public void CsvFieldsHonourQuotes()
        {
            Func<string, List<string>> split = line => (List<string>)Harness.Call(typeof(AppLookup), "SplitCsvLine", line);
            // Inside quotes a doubled quote gives one quote and commas are kept.
            Assert.Equal(new[] { "a \"b\", c", "d" }, split("\"a \"\"b\"\", c\",d"));
            Assert.Equal(new[] { "a", "" }, split("a,"));
            // An unclosed quote runs to the end of the line, keeping its comma.
            Assert.Equal(new[] { "a", "b,c" }, split("a,\"b,c"));
        }

        private static string Options(string options, out object plan)
        {
            // SearchPlan is a private nested type built by reflection; ReadSearchOptions fills it
            // and returns null on success, otherwise an error message.
            plan = Activator.CreateInstance(typeof(AppleTvV2Entity).GetNestedType("SearchPlan", System.Reflection.BindingFlags.NonPublic));
            return (string)Harness.Call(typeof(AppleTvV2Entity), "ReadSearchOptions", options, plan);
        }

        [Fact]
        public void SearchOptionsNeedKeysAndCheckEveryValue()
        {
            object plan;
            string keys = TextTable.bf() + "=" + TextTable.bn() + "," + TextTable.bk();
            // Options are semicolon-separated name=value pairs; the first holds a comma-separated
            // key list, and a limit of 0 is accepted.
            Assert.Null(Options(keys + ";" + TextTable.bg() + "=" + TextTable.bL() + ";" + TextTable.bH() + "=0", out plan));
            Assert.Equal(new[] { TextTable.bn(), TextTable.bk() }, (string[])plan.GetType().GetField("Keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plan));
            Assert.False((bool)plan.GetType().GetField("SelectFirst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plan));
            // Without the key list the options are refused even though the other value is valid.
            Assert.Equal(TextTable.bN(), Options(TextTable.bH() + "=0", out plan));
            Assert.Equal(TextTable.bJ() + "20" + TextTable.bj(), Options(TextTable.bf() + "=" + TextTable.bv(), out plan));
            // 30000 is the largest value allowed; 30001 is reported with that limit.
            Assert.Equal(TextTable.bH() + TextTable.bM() + "30000", Options(keys + ";" + TextTable.bH() + "=30001", out plan));
            Assert.Equal(TextTable.bm() + "other", Options(keys + ";other=1", out plan));
            // An entry without '=' is refused by name.
            Assert.Equal(TextTable.be() + "bare" + TextTable.bF(), Options("bare", out plan));
            Assert.Equal(TextTable.bl(), Options(keys + ";" + TextTable.bg() + "=maybe", out plan));
        }

        [Fact]
        public void LinksMustBeHttpsOnAListedHostAndBoxIdsStayOnOneField()
        {
            using (Driver driver = new Driver())
            {
                // Before Configure runs, the link gets its own refusal.
                Assert.Equal(TextTable.BR(), Harness.Call(driver.Entity, "CompanionLink", "https://" + TextTable.bz() + "/x"));
                driver.Configure(TextTable.W, "Den");
                // Plain http, a host that only ends in the listed name, and a path 1100 characters
                // long each get the same rejection.
                foreach (string bad in new[] { "http://" + TextTable.bz() + "/x", "https://evil" + TextTable.bz() + "/x", "https://" + TextTable.bz() + "/" + new string('x', 1100) })
                {
                    Assert.Equal(TextTable.Bq(), Harness.Call(driver.Entity, "CompanionLink", bad));
                }
                Assert.Equal(TextTable.Br(), Harness.Call(driver.Entity, "CompanionLink", "https://tv." + TextTable.CA() + "/x"));
            }
            Func<string, string> boxId = name => (string)Harness.Call(typeof(AppleTvV2Entity), "BoxIdFor", name);
            // Trimmed, '|' turned into '/', and CR and LF each into a space, so the id stays on
            // one field.
            Assert.Equal("a/b  c", boxId(" a|b\r\nc "));
            // Names are cut to 64 characters.
            Assert.Equal(64, boxId(new string('d', 70)).Length);
            Assert.Null(boxId("   "));
        }
    }
}
