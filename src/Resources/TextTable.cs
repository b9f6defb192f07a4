/*
 * Serves a fixed set of 375 strings from one UTF-8 byte buffer, decoding each one on first request
 * and keeping it for later requests. Every public accessor reads its own slot in Cache. When that
 * slot is still null, the accessor calls DecodeString with a fixed slot number, byte offset and
 * byte length. DecodeString turns that slice of EncodedBytes into a string, stores it in the slot
 * and returns it. The slices sit end to end in declaration order, so each offset equals the
 * previous offset plus the previous length, from 0 up to byte 6324. EncodedBytes and Cache are
 * shared by all accessors and are declared without initializers, so both must be assigned before
 * any accessor runs.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Resources
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    partial class TextTable
    {
        /// <summary>
        /// Holds the UTF-8 bytes of every entry back to back, with no separators or length
        /// prefixes. An entry's bounds exist only as the offset and length literals in its
        /// accessor. The field is declared without an initializer, so it must be assigned before
        /// the first accessor call. It must reach at least byte 6324, the end of the last slice
        /// (6267 + 57), or the accessors near the end fail when they first decode.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// One slot per accessor, filled lazily. A null slot means the entry has not been decoded
        /// yet, and a non-null slot is returned as is without touching EncodedBytes. Slot numbers
        /// run from 0 to 374, so the array needs a length of at least 375, or the first read of a
        /// higher slot throws IndexOutOfRangeException. Replacing the array, or setting slots back
        /// to null, makes the affected accessors decode again on their next call.
        /// </summary>
        internal static string[] Cache;
        /// <summary>
        /// Decodes one slice, stores it in the cache and returns it; no other method here writes to
        /// Cache. The three arguments are independent: the slot written is index, not a slot worked
        /// out from offset, so each accessor must pass its own slot number, or its text lands in
        /// another accessor's slot. Offset and length count bytes, not characters, so a slice that
        /// contains multi-byte UTF-8 sequences gives a string shorter than length.
        /// </summary>
        static string DecodeString(int index, int offset, int length)
        {
            // Encoding.UTF8 decodes with replacement, so a slice whose bounds cut through a
            // multi-byte sequence, or that holds invalid bytes, yields U+FFFD characters rather
            // than an exception. An offset plus length that runs past the end of EncodedBytes
            // makes GetString throw ArgumentOutOfRangeException, and a null buffer throws
            // ArgumentNullException, in both cases before anything is stored.
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            // Storing before returning is what makes later calls cheap: from now on the accessor's
            // ?? test sees a non-null slot and skips decoding. Without this line every call would
            // decode again and hand back a fresh string instance each time. When two threads reach
            // an empty slot together, each decodes and writes, and the later write replaces the
            // earlier one with an equal string.
            Cache[index] = value;
            // The caller receives the same reference that was just stored, so the first call and
            // every later cached call return one instance.
            return value;
        }public static string A()
        {
            // Pattern for every accessor below: read the slot, and fall through to DecodeString
            // only when it is null. Slot 0 covers bytes 0 to 13 (offset 0, length 14), and the
            // next entry starts at 0 + 14 = 14.
            return Cache[0] ?? DecodeString(0, 0, 14);
        }public static string a()
        {
            // Names differ only by case, so A and a are separate methods with separate slots, 0
            // and 1. Offset 14 continues exactly where A ended, and its 21 bytes end at 35, the
            // offset that B passes.
            return Cache[1] ?? DecodeString(1, 14, 21);
        }public static string B()
        {
            // Slot numbers follow declaration order, one per accessor, alternating an upper-case
            // and a lower-case name: B is 2, b is 3, C is 4. Because slot and position stay in
            // step, any accessor's slot can be read off from its place in the list.
            return Cache[2] ?? DecodeString(2, 35, 10);
        }public static string b()
        {
            return Cache[3] ?? DecodeString(3, 45, 15);
        }public static string C()
        {
            // A 2-byte slice like this one (bytes 60 and 61) decodes to two characters when both
            // bytes are single-byte UTF-8, or to one character when together they form one
            // two-byte sequence.
            return Cache[4] ?? DecodeString(4, 60, 2);
        }public static string c()
        {
            return Cache[5] ?? DecodeString(5, 62, 2);
        }public static string D()
        {
            return Cache[6] ?? DecodeString(6, 64, 4);
        }public static string d()
        {
            // Worked check of the chaining rule: 68 + 34 = 102, which is the offset E passes
            // below, so no byte between the two entries is skipped or shared.
            return Cache[7] ?? DecodeString(7, 68, 34);
        }public static string E()
        {
            return Cache[8] ?? DecodeString(8, 102, 23);
        }public static string e()
        {
            return Cache[9] ?? DecodeString(9, 125, 12);
        }public static string F()
        {
            // F reads bytes 137 and 138. Because the length is a byte count, the returned string
            // holds at most 2 characters and may hold fewer.
            return Cache[10] ?? DecodeString(10, 137, 2);
        }public static string f()
        {
            return Cache[11] ?? DecodeString(11, 139, 26);
        }public static string G()
        {
            return Cache[12] ?? DecodeString(12, 165, 17);
        }public static string g()
        {
            return Cache[13] ?? DecodeString(13, 182, 27);
        }public static string H()
        {
            return Cache[14] ?? DecodeString(14, 209, 5);
        }public static string h()
        {
            return Cache[15] ?? DecodeString(15, 214, 9);
        }public static string I()
        {
            // A longer slice costs more only on the first call. Once slot 16 is filled, this
            // method does a single array read however long its 55 bytes were.
            return Cache[16] ?? DecodeString(16, 223, 55);
        }public static string i()
        {
            return Cache[17] ?? DecodeString(17, 278, 14);
        }public static string J()
        {
            return Cache[18] ?? DecodeString(18, 292, 55);
        }public static string j()
        {
            return Cache[19] ?? DecodeString(19, 347, 9);
        }public static string K()
        {
            // K and k both have length 60 but keep separate slots and separate byte ranges, 356 to
            // 415 and 416 to 475. Matching sizes never make two entries share a slot.
            return Cache[20] ?? DecodeString(20, 356, 60);
        }public static string k()
        {
            return Cache[21] ?? DecodeString(21, 416, 60);
        }public static string L()
        {
            return Cache[22] ?? DecodeString(22, 476, 54);
        }public static string l()
        {
            return Cache[23] ?? DecodeString(23, 530, 18);
        }public static string M()
        {
            return Cache[24] ?? DecodeString(24, 548, 4);
        }public static string m()
        {
            return Cache[25] ?? DecodeString(25, 552, 7);
        }public static string N()
        {
            return Cache[26] ?? DecodeString(26, 559, 4);
        }public static string n()
        {
            return Cache[27] ?? DecodeString(27, 563, 3);
        }public static string O()
        {
            // Slot 28 spans bytes 566 to 639. Changing this length would move the end of the slice
            // but not the start of o, which passes its own literal offset 640. Any change to one
            // entry's size therefore means updating every later offset by hand.
            return Cache[28] ?? DecodeString(28, 566, 74);
        }public static string o()
        {
            return Cache[29] ?? DecodeString(29, 640, 39);
        }public static string P()
        {
            return Cache[30] ?? DecodeString(30, 679, 43);
        }public static string p()
        {
            // Bytes 722 to 791, 70 of them; Q starts at 792 = 722 + 70.
            return Cache[31] ?? DecodeString(31, 722, 70);
        }public static string Q()
        {
            return Cache[32] ?? DecodeString(32, 792, 11);
        }public static string q()
        {
            return Cache[33] ?? DecodeString(33, 803, 2);
        }public static string R()
        {
            return Cache[34] ?? DecodeString(34, 805, 34);
        }public static string r()
        {
            // At 76 bytes this is one of the longer slices. Whatever its size, the text from
            // GetString is stored and returned without trimming or any other change.
            return Cache[35] ?? DecodeString(35, 839, 76);
        }public static string S()
        {
            return Cache[36] ?? DecodeString(36, 915, 48);
        }public static string s()
        {
            return Cache[37] ?? DecodeString(37, 963, 3);
        }public static string T()
        {
            return Cache[38] ?? DecodeString(38, 966, 28);
        }public static string t()
        {
            return Cache[39] ?? DecodeString(39, 994, 7);
        }public static string U()
        {
            return Cache[40] ?? DecodeString(40, 1001, 15);
        }public static string u()
        {
            return Cache[41] ?? DecodeString(41, 1016, 20);
        }public static string V()
        {
            return Cache[42] ?? DecodeString(42, 1036, 46);
        }public static string v()
        {
            return Cache[43] ?? DecodeString(43, 1082, 47);
        }public static string W()
        {
            return Cache[44] ?? DecodeString(44, 1129, 11);
        }public static string w()
        {
            return Cache[45] ?? DecodeString(45, 1140, 10);
        }public static string X()
        {
            return Cache[46] ?? DecodeString(46, 1150, 10);
        }public static string x()
        {
            return Cache[47] ?? DecodeString(47, 1160, 20);
        }public static string Y()
        {
            // A 1-byte slice. If that byte is ASCII, the result is a one-character string. If it
            // is a lone byte of a multi-byte sequence, the result is the replacement character.
            return Cache[48] ?? DecodeString(48, 1180, 1);
        }public static string y()
        {
            return Cache[49] ?? DecodeString(49, 1181, 40);
        }public static string Z()
        {
            return Cache[50] ?? DecodeString(50, 1221, 9);
        }public static string z()
        {
            // Slot 51 ends the single-letter names (26 upper-case plus 26 lower-case). The
            // accessors after it use two-letter names, starting with aA at slot 52 and byte 1267,
            // which is 1230 + 37.
            return Cache[51] ?? DecodeString(51, 1230, 37);
        }public static string aA()
        {
            return Cache[52] ?? DecodeString(52, 1267, 9);
        }public static string aa()
        {
            return Cache[53] ?? DecodeString(53, 1276, 13);
        }public static string aB()
        {
            return Cache[54] ?? DecodeString(54, 1289, 7);
        }public static string ab()
        {
            // Same 74-byte length as O, but a separate range, 1296 to 1369, and a separate slot,
            // 55.
            return Cache[55] ?? DecodeString(55, 1296, 74);
        }public static string aC()
        {
            return Cache[56] ?? DecodeString(56, 1370, 24);
        }public static string ac()
        {
            return Cache[57] ?? DecodeString(57, 1394, 8);
        }public static string aD()
        {
            return Cache[58] ?? DecodeString(58, 1402, 34);
        }public static string ad()
        {
            return Cache[59] ?? DecodeString(59, 1436, 9);
        }public static string aE()
        {
            return Cache[60] ?? DecodeString(60, 1445, 35);
        }public static string ae()
        {
            return Cache[61] ?? DecodeString(61, 1480, 23);
        }public static string aF()
        {
            return Cache[62] ?? DecodeString(62, 1503, 17);
        }public static string af()
        {
            return Cache[63] ?? DecodeString(63, 1520, 7);
        }public static string aG()
        {
            return Cache[64] ?? DecodeString(64, 1527, 13);
        }public static string ag()
        {
            return Cache[65] ?? DecodeString(65, 1540, 7);
        }public static string aH()
        {
            return Cache[66] ?? DecodeString(66, 1547, 10);
        }public static string ah()
        {
            return Cache[67] ?? DecodeString(67, 1557, 8);
        }public static string aI()
        {
            return Cache[68] ?? DecodeString(68, 1565, 9);
        }public static string ai()
        {
            return Cache[69] ?? DecodeString(69, 1574, 13);
        }public static string aJ()
        {
            return Cache[70] ?? DecodeString(70, 1587, 4);
        }public static string aj()
        {
            return Cache[71] ?? DecodeString(71, 1591, 30);
        }public static string aK()
        {
            return Cache[72] ?? DecodeString(72, 1621, 21);
        }public static string ak()
        {
            return Cache[73] ?? DecodeString(73, 1642, 9);
        }public static string aL()
        {
            return Cache[74] ?? DecodeString(74, 1651, 9);
        }public static string al()
        {
            // Slot 75 is a single byte at offset 1660; aM then begins at 1661.
            return Cache[75] ?? DecodeString(75, 1660, 1);
        }public static string aM()
        {
            return Cache[76] ?? DecodeString(76, 1661, 17);
        }public static string am()
        {
            return Cache[77] ?? DecodeString(77, 1678, 22);
        }public static string aN()
        {
            return Cache[78] ?? DecodeString(78, 1700, 27);
        }public static string an()
        {
            return Cache[79] ?? DecodeString(79, 1727, 1);
        }public static string aO()
        {
            return Cache[80] ?? DecodeString(80, 1728, 7);
        }public static string ao()
        {
            return Cache[81] ?? DecodeString(81, 1735, 14);
        }public static string aP()
        {
            return Cache[82] ?? DecodeString(82, 1749, 10);
        }public static string ap()
        {
            return Cache[83] ?? DecodeString(83, 1759, 18);
        }public static string aQ()
        {
            return Cache[84] ?? DecodeString(84, 1777, 5);
        }public static string aq()
        {
            return Cache[85] ?? DecodeString(85, 1782, 3);
        }public static string aR()
        {
            return Cache[86] ?? DecodeString(86, 1785, 4);
        }public static string ar()
        {
            return Cache[87] ?? DecodeString(87, 1789, 4);
        }public static string aS()
        {
            return Cache[88] ?? DecodeString(88, 1793, 4);
        }public static string @as()
        {
            // The @ prefix is needed because as is a C# keyword. Callers write @as(), and the
            // method's name is as. It uses slot 89 like any other entry.
            return Cache[89] ?? DecodeString(89, 1797, 5);
        }public static string aT()
        {
            return Cache[90] ?? DecodeString(90, 1802, 10);
        }public static string at()
        {
            return Cache[91] ?? DecodeString(91, 1812, 12);
        }public static string aU()
        {
            // Slot 92 holds an 84-byte slice, bytes 1824 to 1907. The cost of decoding it is paid
            // only on the first call that finds the slot empty.
            return Cache[92] ?? DecodeString(92, 1824, 84);
        }public static string au()
        {
            return Cache[93] ?? DecodeString(93, 1908, 19);
        }public static string aV()
        {
            return Cache[94] ?? DecodeString(94, 1927, 41);
        }public static string av()
        {
            return Cache[95] ?? DecodeString(95, 1968, 6);
        }public static string aW()
        {
            return Cache[96] ?? DecodeString(96, 1974, 5);
        }public static string aw()
        {
            return Cache[97] ?? DecodeString(97, 1979, 1);
        }public static string aX()
        {
            return Cache[98] ?? DecodeString(98, 1980, 29);
        }public static string ax()
        {
            return Cache[99] ?? DecodeString(99, 2009, 19);
        }public static string aY()
        {
            // A 52-byte slice at 2028. As with every accessor, a call made while Cache is still
            // null fails with NullReferenceException at the slot read, before any decoding starts.
            return Cache[100] ?? DecodeString(100, 2028, 52);
        }public static string ay()
        {
            return Cache[101] ?? DecodeString(101, 2080, 35);
        }public static string aZ()
        {
            return Cache[102] ?? DecodeString(102, 2115, 3);
        }public static string az()
        {
            return Cache[103] ?? DecodeString(103, 2118, 8);
        }public static string BA()
        {
            // Names beginning with upper-case B start here. The same upper/lower pairing
            // continues, so BA is slot 104 and Ba is 105.
            return Cache[104] ?? DecodeString(104, 2126, 22);
        }public static string Ba()
        {
            return Cache[105] ?? DecodeString(105, 2148, 35);
        }public static string BB()
        {
            // Five consecutive 4-byte slices start here, at 2183, 2187, 2191, 2195 and 2199. Each
            // offset is the previous one plus 4, the chaining rule with a constant step.
            return Cache[106] ?? DecodeString(106, 2183, 4);
        }public static string Bb()
        {
            return Cache[107] ?? DecodeString(107, 2187, 4);
        }public static string BC()
        {
            return Cache[108] ?? DecodeString(108, 2191, 4);
        }public static string Bc()
        {
            return Cache[109] ?? DecodeString(109, 2195, 4);
        }public static string BD()
        {
            return Cache[110] ?? DecodeString(110, 2199, 4);
        }public static string Bd()
        {
            return Cache[111] ?? DecodeString(111, 2203, 5);
        }public static string BE()
        {
            return Cache[112] ?? DecodeString(112, 2208, 5);
        }public static string Be()
        {
            return Cache[113] ?? DecodeString(113, 2213, 6);
        }public static string BF()
        {
            return Cache[114] ?? DecodeString(114, 2219, 6);
        }public static string Bf()
        {
            return Cache[115] ?? DecodeString(115, 2225, 6);
        }public static string BG()
        {
            return Cache[116] ?? DecodeString(116, 2231, 7);
        }public static string Bg()
        {
            return Cache[117] ?? DecodeString(117, 2238, 3);
        }public static string BH()
        {
            return Cache[118] ?? DecodeString(118, 2241, 22);
        }public static string Bh()
        {
            return Cache[119] ?? DecodeString(119, 2263, 6);
        }public static string BI()
        {
            return Cache[120] ?? DecodeString(120, 2269, 17);
        }public static string Bi()
        {
            return Cache[121] ?? DecodeString(121, 2286, 5);
        }public static string BJ()
        {
            return Cache[122] ?? DecodeString(122, 2291, 7);
        }public static string Bj()
        {
            return Cache[123] ?? DecodeString(123, 2298, 3);
        }public static string BK()
        {
            return Cache[124] ?? DecodeString(124, 2301, 24);
        }public static string Bk()
        {
            return Cache[125] ?? DecodeString(125, 2325, 33);
        }public static string BL()
        {
            return Cache[126] ?? DecodeString(126, 2358, 3);
        }public static string Bl()
        {
            // A single byte at 2361. Bl, Bn and BS are all one-byte entries and differ only in
            // slot and offset.
            return Cache[127] ?? DecodeString(127, 2361, 1);
        }public static string BM()
        {
            return Cache[128] ?? DecodeString(128, 2362, 25);
        }public static string Bm()
        {
            return Cache[129] ?? DecodeString(129, 2387, 8);
        }public static string BN()
        {
            return Cache[130] ?? DecodeString(130, 2395, 8);
        }public static string Bn()
        {
            return Cache[131] ?? DecodeString(131, 2403, 1);
        }public static string BO()
        {
            return Cache[132] ?? DecodeString(132, 2404, 18);
        }public static string Bo()
        {
            return Cache[133] ?? DecodeString(133, 2422, 10);
        }public static string BP()
        {
            return Cache[134] ?? DecodeString(134, 2432, 22);
        }public static string Bp()
        {
            return Cache[135] ?? DecodeString(135, 2454, 13);
        }public static string BQ()
        {
            return Cache[136] ?? DecodeString(136, 2467, 8);
        }public static string Bq()
        {
            return Cache[137] ?? DecodeString(137, 2475, 22);
        }public static string BR()
        {
            return Cache[138] ?? DecodeString(138, 2497, 35);
        }public static string Br()
        {
            return Cache[139] ?? DecodeString(139, 2532, 7);
        }public static string BS()
        {
            return Cache[140] ?? DecodeString(140, 2539, 1);
        }public static string Bs()
        {
            return Cache[141] ?? DecodeString(141, 2540, 10);
        }public static string BT()
        {
            return Cache[142] ?? DecodeString(142, 2550, 16);
        }public static string Bt()
        {
            return Cache[143] ?? DecodeString(143, 2566, 8);
        }public static string BU()
        {
            return Cache[144] ?? DecodeString(144, 2574, 7);
        }public static string Bu()
        {
            return Cache[145] ?? DecodeString(145, 2581, 9);
        }public static string BV()
        {
            return Cache[146] ?? DecodeString(146, 2590, 7);
        }public static string Bv()
        {
            return Cache[147] ?? DecodeString(147, 2597, 27);
        }public static string BW()
        {
            return Cache[148] ?? DecodeString(148, 2624, 42);
        }public static string Bw()
        {
            return Cache[149] ?? DecodeString(149, 2666, 39);
        }public static string BX()
        {
            return Cache[150] ?? DecodeString(150, 2705, 2);
        }public static string Bx()
        {
            return Cache[151] ?? DecodeString(151, 2707, 7);
        }public static string BY()
        {
            // The longest slice in the table: 93 bytes from 2714 to 2806. BY's string therefore
            // has at most 93 characters, fewer if it contains multi-byte sequences.
            return Cache[152] ?? DecodeString(152, 2714, 93);
        }public static string By()
        {
            return Cache[153] ?? DecodeString(153, 2807, 22);
        }public static string BZ()
        {
            return Cache[154] ?? DecodeString(154, 2829, 35);
        }public static string Bz()
        {
            return Cache[155] ?? DecodeString(155, 2864, 3);
        }public static string bA()
        {
            // Lower-case b names start at slot 156, after the upper-case B names end with Bz at
            // 155. The byte run continues at 2867 = 2864 + 3.
            return Cache[156] ?? DecodeString(156, 2867, 26);
        }public static string ba()
        {
            return Cache[157] ?? DecodeString(157, 2893, 17);
        }public static string bB()
        {
            return Cache[158] ?? DecodeString(158, 2910, 10);
        }public static string bb()
        {
            return Cache[159] ?? DecodeString(159, 2920, 11);
        }public static string bC()
        {
            return Cache[160] ?? DecodeString(160, 2931, 5);
        }public static string bc()
        {
            return Cache[161] ?? DecodeString(161, 2936, 49);
        }public static string bD()
        {
            return Cache[162] ?? DecodeString(162, 2985, 36);
        }public static string bd()
        {
            return Cache[163] ?? DecodeString(163, 3021, 12);
        }public static string bE()
        {
            return Cache[164] ?? DecodeString(164, 3033, 10);
        }public static string be()
        {
            return Cache[165] ?? DecodeString(165, 3043, 8);
        }public static string bF()
        {
            return Cache[166] ?? DecodeString(166, 3051, 19);
        }public static string bf()
        {
            return Cache[167] ?? DecodeString(167, 3070, 4);
        }public static string bG()
        {
            return Cache[168] ?? DecodeString(168, 3074, 5);
        }public static string bg()
        {
            return Cache[169] ?? DecodeString(169, 3079, 7);
        }public static string bH()
        {
            return Cache[170] ?? DecodeString(170, 3086, 9);
        }public static string bh()
        {
            return Cache[171] ?? DecodeString(171, 3095, 9);
        }public static string bI()
        {
            return Cache[172] ?? DecodeString(172, 3104, 6);
        }public static string bi()
        {
            return Cache[173] ?? DecodeString(173, 3110, 10);
        }public static string bJ()
        {
            return Cache[174] ?? DecodeString(174, 3120, 20);
        }public static string bj()
        {
            return Cache[175] ?? DecodeString(175, 3140, 33);
        }public static string bK()
        {
            return Cache[176] ?? DecodeString(176, 3173, 22);
        }public static string bk()
        {
            return Cache[177] ?? DecodeString(177, 3195, 6);
        }public static string bL()
        {
            return Cache[178] ?? DecodeString(178, 3201, 4);
        }public static string bl()
        {
            return Cache[179] ?? DecodeString(179, 3205, 32);
        }public static string bM()
        {
            return Cache[180] ?? DecodeString(180, 3237, 16);
        }public static string bm()
        {
            return Cache[181] ?? DecodeString(181, 3253, 15);
        }public static string bN()
        {
            return Cache[182] ?? DecodeString(182, 3268, 51);
        }public static string bn()
        {
            return Cache[183] ?? DecodeString(183, 3319, 2);
        }public static string bO()
        {
            return Cache[184] ?? DecodeString(184, 3321, 4);
        }public static string bo()
        {
            return Cache[185] ?? DecodeString(185, 3325, 4);
        }public static string bP()
        {
            return Cache[186] ?? DecodeString(186, 3329, 5);
        }public static string bp()
        {
            return Cache[187] ?? DecodeString(187, 3334, 49);
        }public static string bQ()
        {
            return Cache[188] ?? DecodeString(188, 3383, 36);
        }public static string bq()
        {
            return Cache[189] ?? DecodeString(189, 3419, 28);
        }public static string bR()
        {
            return Cache[190] ?? DecodeString(190, 3447, 16);
        }public static string br()
        {
            // A one-byte entry at 3463 in slot 191; bS picks up at 3464.
            return Cache[191] ?? DecodeString(191, 3463, 1);
        }public static string bS()
        {
            return Cache[192] ?? DecodeString(192, 3464, 27);
        }public static string bs()
        {
            return Cache[193] ?? DecodeString(193, 3491, 7);
        }public static string bT()
        {
            return Cache[194] ?? DecodeString(194, 3498, 11);
        }public static string bt()
        {
            return Cache[195] ?? DecodeString(195, 3509, 16);
        }public static string bU()
        {
            return Cache[196] ?? DecodeString(196, 3525, 46);
        }public static string bu()
        {
            return Cache[197] ?? DecodeString(197, 3571, 10);
        }public static string bV()
        {
            return Cache[198] ?? DecodeString(198, 3581, 15);
        }public static string bv()
        {
            return Cache[199] ?? DecodeString(199, 3596, 4);
        }public static string bW()
        {
            return Cache[200] ?? DecodeString(200, 3600, 4);
        }public static string bw()
        {
            return Cache[201] ?? DecodeString(201, 3604, 9);
        }public static string bX()
        {
            return Cache[202] ?? DecodeString(202, 3613, 4);
        }public static string bx()
        {
            return Cache[203] ?? DecodeString(203, 3617, 6);
        }public static string bY()
        {
            return Cache[204] ?? DecodeString(204, 3623, 5);
        }public static string by()
        {
            return Cache[205] ?? DecodeString(205, 3628, 6);
        }public static string bZ()
        {
            return Cache[206] ?? DecodeString(206, 3634, 8);
        }public static string bz()
        {
            return Cache[207] ?? DecodeString(207, 3642, 12);
        }public static string CA()
        {
            // The C names start at slot 208 and offset 3654.
            return Cache[208] ?? DecodeString(208, 3654, 11);
        }public static string Ca()
        {
            return Cache[209] ?? DecodeString(209, 3665, 14);
        }public static string CB()
        {
            return Cache[210] ?? DecodeString(210, 3679, 10);
        }public static string Cb()
        {
            return Cache[211] ?? DecodeString(211, 3689, 14);
        }public static string CC()
        {
            return Cache[212] ?? DecodeString(212, 3703, 7);
        }public static string Cc()
        {
            return Cache[213] ?? DecodeString(213, 3710, 10);
        }public static string CD()
        {
            return Cache[214] ?? DecodeString(214, 3720, 13);
        }public static string Cd()
        {
            return Cache[215] ?? DecodeString(215, 3733, 17);
        }public static string CE()
        {
            return Cache[216] ?? DecodeString(216, 3750, 8);
        }public static string Ce()
        {
            return Cache[217] ?? DecodeString(217, 3758, 11);
        }public static string CF()
        {
            return Cache[218] ?? DecodeString(218, 3769, 8);
        }public static string Cf()
        {
            return Cache[219] ?? DecodeString(219, 3777, 15);
        }public static string CG()
        {
            return Cache[220] ?? DecodeString(220, 3792, 42);
        }public static string Cg()
        {
            return Cache[221] ?? DecodeString(221, 3834, 3);
        }public static string CH()
        {
            return Cache[222] ?? DecodeString(222, 3837, 4);
        }public static string Ch()
        {
            return Cache[223] ?? DecodeString(223, 3841, 1);
        }public static string CI()
        {
            // 84 bytes from 3842. Once the slot is filled, a later call returns the stored string
            // even if EncodedBytes has since been changed, because only the slot is read after the
            // first decode.
            return Cache[224] ?? DecodeString(224, 3842, 84);
        }public static string Ci()
        {
            return Cache[225] ?? DecodeString(225, 3926, 23);
        }public static string CJ()
        {
            return Cache[226] ?? DecodeString(226, 3949, 3);
        }public static string Cj()
        {
            return Cache[227] ?? DecodeString(227, 3952, 5);
        }public static string CK()
        {
            return Cache[228] ?? DecodeString(228, 3957, 3);
        }public static string Ck()
        {
            // 85 bytes, 3960 to 4044, the second longest slice after BY; CL follows at 4045.
            return Cache[229] ?? DecodeString(229, 3960, 85);
        }public static string CL()
        {
            return Cache[230] ?? DecodeString(230, 4045, 20);
        }public static string Cl()
        {
            return Cache[231] ?? DecodeString(231, 4065, 3);
        }public static string CM()
        {
            return Cache[232] ?? DecodeString(232, 4068, 3);
        }public static string Cm()
        {
            return Cache[233] ?? DecodeString(233, 4071, 3);
        }public static string CN()
        {
            return Cache[234] ?? DecodeString(234, 4074, 3);
        }public static string Cn()
        {
            return Cache[235] ?? DecodeString(235, 4077, 7);
        }public static string CO()
        {
            return Cache[236] ?? DecodeString(236, 4084, 14);
        }public static string Co()
        {
            return Cache[237] ?? DecodeString(237, 4098, 4);
        }public static string CP()
        {
            return Cache[238] ?? DecodeString(238, 4102, 2);
        }public static string Cp()
        {
            return Cache[239] ?? DecodeString(239, 4104, 3);
        }public static string CQ()
        {
            // CP, CQ and Cq are 2-byte slices at 4102, 4107 and 4109. Each still needs its own
            // slot, because the cache is indexed by accessor, not by content.
            return Cache[240] ?? DecodeString(240, 4107, 2);
        }public static string Cq()
        {
            return Cache[241] ?? DecodeString(241, 4109, 2);
        }public static string CR()
        {
            return Cache[242] ?? DecodeString(242, 4111, 3);
        }public static string Cr()
        {
            return Cache[243] ?? DecodeString(243, 4114, 3);
        }public static string CS()
        {
            return Cache[244] ?? DecodeString(244, 4117, 8);
        }public static string Cs()
        {
            return Cache[245] ?? DecodeString(245, 4125, 46);
        }public static string CT()
        {
            return Cache[246] ?? DecodeString(246, 4171, 28);
        }public static string Ct()
        {
            return Cache[247] ?? DecodeString(247, 4199, 29);
        }public static string CU()
        {
            return Cache[248] ?? DecodeString(248, 4228, 2);
        }public static string Cu()
        {
            return Cache[249] ?? DecodeString(249, 4230, 14);
        }public static string CV()
        {
            return Cache[250] ?? DecodeString(250, 4244, 2);
        }public static string Cv()
        {
            return Cache[251] ?? DecodeString(251, 4246, 32);
        }public static string CW()
        {
            return Cache[252] ?? DecodeString(252, 4278, 45);
        }public static string Cw()
        {
            return Cache[253] ?? DecodeString(253, 4323, 3);
        }public static string CX()
        {
            return Cache[254] ?? DecodeString(254, 4326, 10);
        }public static string Cx()
        {
            return Cache[255] ?? DecodeString(255, 4336, 15);
        }public static string CY()
        {
            // 31 bytes at 4351. After the first call fills slot 256, repeated calls return the
            // identical reference, so comparing two results of CY by reference succeeds.
            return Cache[256] ?? DecodeString(256, 4351, 31);
        }public static string Cy()
        {
            return Cache[257] ?? DecodeString(257, 4382, 17);
        }public static string CZ()
        {
            return Cache[258] ?? DecodeString(258, 4399, 22);
        }public static string Cz()
        {
            return Cache[259] ?? DecodeString(259, 4421, 15);
        }public static string cA()
        {
            // Lower-case c names start at slot 260 and byte 4436.
            return Cache[260] ?? DecodeString(260, 4436, 21);
        }public static string ca()
        {
            return Cache[261] ?? DecodeString(261, 4457, 18);
        }public static string cB()
        {
            return Cache[262] ?? DecodeString(262, 4475, 21);
        }public static string cb()
        {
            return Cache[263] ?? DecodeString(263, 4496, 18);
        }public static string cC()
        {
            return Cache[264] ?? DecodeString(264, 4514, 19);
        }public static string cc()
        {
            return Cache[265] ?? DecodeString(265, 4533, 15);
        }public static string cD()
        {
            return Cache[266] ?? DecodeString(266, 4548, 13);
        }public static string cd()
        {
            return Cache[267] ?? DecodeString(267, 4561, 12);
        }public static string cE()
        {
            return Cache[268] ?? DecodeString(268, 4573, 16);
        }public static string ce()
        {
            return Cache[269] ?? DecodeString(269, 4589, 12);
        }public static string cF()
        {
            return Cache[270] ?? DecodeString(270, 4601, 15);
        }public static string cf()
        {
            return Cache[271] ?? DecodeString(271, 4616, 14);
        }public static string cG()
        {
            return Cache[272] ?? DecodeString(272, 4630, 14);
        }public static string cg()
        {
            return Cache[273] ?? DecodeString(273, 4644, 21);
        }public static string cH()
        {
            return Cache[274] ?? DecodeString(274, 4665, 15);
        }public static string ch()
        {
            return Cache[275] ?? DecodeString(275, 4680, 21);
        }public static string cI()
        {
            return Cache[276] ?? DecodeString(276, 4701, 11);
        }public static string ci()
        {
            return Cache[277] ?? DecodeString(277, 4712, 14);
        }public static string cJ()
        {
            return Cache[278] ?? DecodeString(278, 4726, 11);
        }public static string cj()
        {
            return Cache[279] ?? DecodeString(279, 4737, 9);
        }public static string cK()
        {
            return Cache[280] ?? DecodeString(280, 4746, 14);
        }public static string ck()
        {
            return Cache[281] ?? DecodeString(281, 4760, 14);
        }public static string cL()
        {
            return Cache[282] ?? DecodeString(282, 4774, 15);
        }public static string cl()
        {
            return Cache[283] ?? DecodeString(283, 4789, 23);
        }public static string cM()
        {
            return Cache[284] ?? DecodeString(284, 4812, 11);
        }public static string cm()
        {
            return Cache[285] ?? DecodeString(285, 4823, 17);
        }public static string cN()
        {
            return Cache[286] ?? DecodeString(286, 4840, 13);
        }public static string cn()
        {
            return Cache[287] ?? DecodeString(287, 4853, 18);
        }public static string cO()
        {
            return Cache[288] ?? DecodeString(288, 4871, 15);
        }public static string co()
        {
            return Cache[289] ?? DecodeString(289, 4886, 18);
        }public static string cP()
        {
            return Cache[290] ?? DecodeString(290, 4904, 16);
        }public static string cp()
        {
            return Cache[291] ?? DecodeString(291, 4920, 17);
        }public static string cQ()
        {
            return Cache[292] ?? DecodeString(292, 4937, 15);
        }public static string cq()
        {
            return Cache[293] ?? DecodeString(293, 4952, 18);
        }public static string cR()
        {
            return Cache[294] ?? DecodeString(294, 4970, 14);
        }public static string cr()
        {
            return Cache[295] ?? DecodeString(295, 4984, 18);
        }public static string cS()
        {
            return Cache[296] ?? DecodeString(296, 5002, 16);
        }public static string cs()
        {
            return Cache[297] ?? DecodeString(297, 5018, 14);
        }public static string cT()
        {
            return Cache[298] ?? DecodeString(298, 5032, 12);
        }public static string ct()
        {
            return Cache[299] ?? DecodeString(299, 5044, 16);
        }public static string cU()
        {
            return Cache[300] ?? DecodeString(300, 5060, 14);
        }public static string cu()
        {
            return Cache[301] ?? DecodeString(301, 5074, 20);
        }public static string cV()
        {
            return Cache[302] ?? DecodeString(302, 5094, 16);
        }public static string cv()
        {
            return Cache[303] ?? DecodeString(303, 5110, 18);
        }public static string cW()
        {
            return Cache[304] ?? DecodeString(304, 5128, 14);
        }public static string cw()
        {
            return Cache[305] ?? DecodeString(305, 5142, 23);
        }public static string cX()
        {
            return Cache[306] ?? DecodeString(306, 5165, 17);
        }public static string cx()
        {
            return Cache[307] ?? DecodeString(307, 5182, 20);
        }public static string cY()
        {
            return Cache[308] ?? DecodeString(308, 5202, 16);
        }public static string cy()
        {
            return Cache[309] ?? DecodeString(309, 5218, 7);
        }public static string cZ()
        {
            return Cache[310] ?? DecodeString(310, 5225, 14);
        }public static string cz()
        {
            return Cache[311] ?? DecodeString(311, 5239, 10);
        }public static string DA()
        {
            // The upper-case D names start at slot 312 and byte 5249.
            return Cache[312] ?? DecodeString(312, 5249, 7);
        }public static string Da()
        {
            return Cache[313] ?? DecodeString(313, 5256, 11);
        }public static string DB()
        {
            return Cache[314] ?? DecodeString(314, 5267, 18);
        }public static string Db()
        {
            return Cache[315] ?? DecodeString(315, 5285, 12);
        }public static string DC()
        {
            return Cache[316] ?? DecodeString(316, 5297, 7);
        }public static string Dc()
        {
            return Cache[317] ?? DecodeString(317, 5304, 11);
        }public static string DD()
        {
            return Cache[318] ?? DecodeString(318, 5315, 7);
        }public static string Dd()
        {
            return Cache[319] ?? DecodeString(319, 5322, 4);
        }public static string DE()
        {
            return Cache[320] ?? DecodeString(320, 5326, 4);
        }public static string De()
        {
            return Cache[321] ?? DecodeString(321, 5330, 8);
        }public static string DF()
        {
            return Cache[322] ?? DecodeString(322, 5338, 7);
        }public static string Df()
        {
            return Cache[323] ?? DecodeString(323, 5345, 3);
        }public static string DG()
        {
            return Cache[324] ?? DecodeString(324, 5348, 7);
        }public static string Dg()
        {
            return Cache[325] ?? DecodeString(325, 5355, 10);
        }public static string DH()
        {
            return Cache[326] ?? DecodeString(326, 5365, 6);
        }public static string Dh()
        {
            return Cache[327] ?? DecodeString(327, 5371, 7);
        }public static string DI()
        {
            return Cache[328] ?? DecodeString(328, 5378, 3);
        }public static string Di()
        {
            return Cache[329] ?? DecodeString(329, 5381, 5);
        }public static string DJ()
        {
            return Cache[330] ?? DecodeString(330, 5386, 11);
        }public static string Dj()
        {
            return Cache[331] ?? DecodeString(331, 5397, 7);
        }public static string DK()
        {
            return Cache[332] ?? DecodeString(332, 5404, 8);
        }public static string Dk()
        {
            return Cache[333] ?? DecodeString(333, 5412, 7);
        }public static string DL()
        {
            return Cache[334] ?? DecodeString(334, 5419, 6);
        }public static string Dl()
        {
            return Cache[335] ?? DecodeString(335, 5425, 8);
        }public static string DM()
        {
            return Cache[336] ?? DecodeString(336, 5433, 4);
        }public static string Dm()
        {
            return Cache[337] ?? DecodeString(337, 5437, 6);
        }public static string DN()
        {
            return Cache[338] ?? DecodeString(338, 5443, 9);
        }public static string Dn()
        {
            return Cache[339] ?? DecodeString(339, 5452, 6);
        }public static string DO()
        {
            return Cache[340] ?? DecodeString(340, 5458, 9);
        }public static string Do()
        {
            return Cache[341] ?? DecodeString(341, 5467, 8);
        }public static string DP()
        {
            return Cache[342] ?? DecodeString(342, 5475, 8);
        }public static string Dp()
        {
            return Cache[343] ?? DecodeString(343, 5483, 11);
        }public static string DQ()
        {
            return Cache[344] ?? DecodeString(344, 5494, 8);
        }public static string Dq()
        {
            return Cache[345] ?? DecodeString(345, 5502, 12);
        }public static string DR()
        {
            return Cache[346] ?? DecodeString(346, 5514, 7);
        }public static string Dr()
        {
            return Cache[347] ?? DecodeString(347, 5521, 11);
        }public static string DS()
        {
            return Cache[348] ?? DecodeString(348, 5532, 5);
        }public static string Ds()
        {
            return Cache[349] ?? DecodeString(349, 5537, 9);
        }public static string DT()
        {
            return Cache[350] ?? DecodeString(350, 5546, 8);
        }public static string Dt()
        {
            return Cache[351] ?? DecodeString(351, 5554, 12);
        }public static string DU()
        {
            return Cache[352] ?? DecodeString(352, 5566, 4);
        }public static string Du()
        {
            return Cache[353] ?? DecodeString(353, 5570, 8);
        }public static string DV()
        {
            return Cache[354] ?? DecodeString(354, 5578, 7);
        }public static string Dv()
        {
            return Cache[355] ?? DecodeString(355, 5585, 11);
        }public static string DW()
        {
            // 47 bytes starting at 5596; Dw picks up at 5643 = 5596 + 47.
            return Cache[356] ?? DecodeString(356, 5596, 47);
        }public static string Dw()
        {
            return Cache[357] ?? DecodeString(357, 5643, 18);
        }public static string DX()
        {
            return Cache[358] ?? DecodeString(358, 5661, 55);
        }public static string Dx()
        {
            // 60 bytes from 5716 to 5775, the longest slice among the upper-case D names, which
            // run from slot 312 to 363.
            return Cache[359] ?? DecodeString(359, 5716, 60);
        }public static string DY()
        {
            return Cache[360] ?? DecodeString(360, 5776, 17);
        }public static string Dy()
        {
            return Cache[361] ?? DecodeString(361, 5793, 54);
        }public static string DZ()
        {
            return Cache[362] ?? DecodeString(362, 5847, 11);
        }public static string Dz()
        {
            return Cache[363] ?? DecodeString(363, 5858, 11);
        }public static string dA()
        {
            // Lower-case d names start at slot 364 and byte 5869. This 59-byte slice ends at 5927,
            // just before da.
            return Cache[364] ?? DecodeString(364, 5869, 59);
        }public static string da()
        {
            return Cache[365] ?? DecodeString(365, 5928, 44);
        }public static string dB()
        {
            return Cache[366] ?? DecodeString(366, 5972, 31);
        }public static string db()
        {
            return Cache[367] ?? DecodeString(367, 6003, 39);
        }public static string dC()
        {
            return Cache[368] ?? DecodeString(368, 6042, 28);
        }public static string dc()
        {
            return Cache[369] ?? DecodeString(369, 6070, 42);
        }public static string dD()
        {
            return Cache[370] ?? DecodeString(370, 6112, 34);
        }public static string dd()
        {
            return Cache[371] ?? DecodeString(371, 6146, 22);
        }public static string dE()
        {
            return Cache[372] ?? DecodeString(372, 6168, 42);
        }public static string de()
        {
            // de and dF are both 57 bytes long and close the table. The slice for de ends at 6266,
            // directly before the one for dF.
            return Cache[373] ?? DecodeString(373, 6210, 57);
        }public static string dF()
        {
            // The last entry: slot 374 and bytes 6267 to 6323. Cache therefore needs at least 375
            // slots and EncodedBytes at least 6324 bytes. An entry after it would take slot 375
            // and offset 6324, and both arrays would have to grow to hold it.
            return Cache[374] ?? DecodeString(374, 6267, 57);
        }
    }
}
