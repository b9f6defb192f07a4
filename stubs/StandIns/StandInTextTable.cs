// Stands in for the product's hidden string table (Resources.TextTable), which is not part of this
// code. None of these values is the product's text: every slot holds a token made from its number
// ("s747"), and only where the code itself dictates a slot's form does it get that form, each with
// its reason below.
using System;
using Resources;

namespace StandIns
{
    public static class StandInTextTable
    {
        public const int Slots = 923;

        /// <summary>The loopback address where the Apple TV stand-in answers (APPLETV_STANDIN_ADDRESS).</summary>
        public static string AppleTvAddress
        {
            get { return Setting("APPLETV_STANDIN_ADDRESS", "127.0.0.2"); }
        }

        /// <summary>The refusing licence server's address on this machine (LICENSE_SERVER_PORT).</summary>
        public static string LicenseServerUrl
        {
            get { return "http://127.0.0.1:" + Setting("LICENSE_SERVER_PORT", "46380") + "/"; }
        }

        public static void Fill()
        {
            string[] cache = new string[Slots];
            for (int slot = 0; slot < Slots; slot++)
            {
                cache[slot] = "s" + slot;
            }
            // Compared with upper-cased input: the loopback verbs (aZ, BB, Bb, BC, Bc, BD, Bd, BE,
            // Be, BF, Bf) and the NormalizeKey results in AppLookup (Cg, CH, Ch, CJ, Cj, CK, Cl,
            // CM, Cm, CN, Cn, CO, Co).
            foreach (int slot in new[] { 102, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115,
                221, 222, 223, 226, 227, 228, 231, 232, 233, 234, 235, 236, 237 })
            {
                cache[slot] = "S" + slot;
            }
            // Parsed as hex into the SRP prime: a prime of 3072 bits generated for the stand-in.
            cache[747] = Prime;
            // The address the discovery socket binds and sends to.
            cache[627] = AppleTvAddress;
            // Joined between the four bytes of an A record and parsed as an IPv4 address.
            cache[140] = ".";
            // The payload key that PayloadCodec.DecodePayload finds by its encoded bytes.
            cache[757] = "_pd";
            // A Guid.ToString format.
            cache[690] = "N";
            // The suffix that BaseBundleKey strips as two characters.
            cache[250] = "Q9";
            // The catalog's manifest resource name, as the library's build gives it.
            cache[251] = "CleanAppleTV.AppCatalog.csv";
            // The licence server's address (License reads it from LicenseConfig.B).
            cache[785] = LicenseServerUrl;
            // An int.ToString format, for the marker byte in PayloadCodec's errors.
            cache[682] = "X2";
            // The field separator of the loopback protocol, where BoxIdFor keeps '|' out of box ids.
            cache[97] = "|";
            // The search pattern that lists the bundled icons, whose names the code then checks.
            cache[84] = "*";
            // The screen-id marker of the deep-link console command, which skips four characters.
            cache[26] = "s026";
            // The start of the catalog's launch links, which LaunchUri takes only as absolute
            // links holding slot 27's text.
            cache[921] = "s921:s27/";
            // The line prefixes that PairingStore.Save writes (Gn, GO, Go, GP, Gp, GQ, Gq): the
            // keys that Load reads back (W, Gh, GI, Gi, GJ, Gj, GK) followed by '='.
            int[] keys = { 44, 639, 640, 641, 642, 643, 644 };
            for (int index = 0; index < keys.Length; index++)
            {
                cache[651 + index] = cache[keys[index]] + "=";
            }
            TextTable.Cache = cache;
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }

        private const string Prime =
            "DEC92A8EAEFDB10FA61F18173F05AF4972EA3AA833C6E8D27EC0CE9EB92575CDF72B3AF8D5F10089EEFE173A572CEA5F"
            + "999ECA5806C4E4EDD0547BAAF1715D78B2B04DBB05E6D536CC3F5CD5F0967909967D6EC40531D39A6A0BEBDE41362297"
            + "99CC776980F890CEF0B0E159DECB794A7591BD3573F2AD624BB1AABA690C5882A2C428E704B31369527DFA1581D2C918"
            + "1BC3D481D965732DACA25F5E2D09F3E17259DB6D6A1251A36C2E5893C65683495DABE84D5636A3A5550D0940FAB992FC"
            + "0688EFBB6A0EEF1D2276A3A0E5A58BCBD89B2056DE95FF9A6F14CF382905A997C46FA74ACBF511C09ABD22725E5151BB"
            + "C25460490EA7578BE40138736109144E6719B1A416ABD6FC8E0EBA1B630A5B00B77A73DCE447EE3A9E2D04C817F2C7D8"
            + "CF8258E80FC46DF5995942FBF9BB899FA448814741E3F0621038ABC33EA1A0CA987A50528BF53BA60204905E3D5B209D"
            + "B663749EBD3C3391C885EC88D7AEB9A23DFB5EC744F637D3124C2EDEC510D0D563C3F8F7D44CB71F4858843EA6208D07";
    }
}
