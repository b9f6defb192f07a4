/*
 * Exposes a run of parameterless static accessors on the partial TextTable class. Each one returns
 * the string held at one fixed index of the shared Cache store. For indexes 375 through 748, an
 * accessor calls DecodeString with that same index and two more literals when the slot is null.
 * From Hk onward, the accessors read Cache directly with no fallback, so they pass back whatever
 * the slot holds. None of the accessors writes Cache. Across consecutive decoding calls, the
 * second argument always equals the previous call's second plus third argument, so the entries
 * form one running sum that ends at 18375.
 */
namespace Resources {
    internal partial class TextTable {
        /// <summary>
        /// Returns Cache[375] as soon as that slot is non-null. Only a null slot sends the call to
        /// DecodeString(375, 6324, 40). Because ?? tests for null alone, any stored value is handed
        /// back untouched. Whether a later call can skip DecodeString depends on code outside this
        /// accessor filling slot 375.
        /// </summary>
        public static string df() {
            return Cache[375] ?? DecodeString(375, 6324, 40);
        }
        /// <summary>
        /// The 6364 passed here is df's 6324 plus df's 40. That running sum ties each call to the
        /// one before it. Changing any call's third argument therefore means shifting the second
        /// argument of every later call by the same amount.
        /// </summary>
        public static string dG() {
            return Cache[376] ?? DecodeString(376, 6364, 13);
        }
        /// <summary>
        /// Index 377 is written twice, once for Cache and once as DecodeString's first argument.
        /// They are separate literals, so editing only one would make the cached value and the
        /// fallback refer to different slots.
        /// </summary>
        public static string dg() {
            return Cache[377] ?? DecodeString(377, 6377, 74);
        }
        /// <summary>
        /// dH and dh differ only in letter case. C# treats them as distinct identifiers, so these
        /// are two methods reading slots 378 and 379, and a caller must use the exact casing.
        /// </summary>
        public static string dH() {
            return Cache[378] ?? DecodeString(378, 6451, 56);
        }
        /// <summary>
        /// Starts at 6507, which is dH's 6451 plus 56. With 34 it reaches 6541, the value dI passes
        /// next.
        /// </summary>
        public static string dh() {
            return Cache[379] ?? DecodeString(379, 6507, 34);
        }
        /// <summary>
        /// The third argument 67 carries this entry from 6541 to 6608, which is exactly what di
        /// passes below.
        /// </summary>
        public static string dI() {
            return Cache[380] ?? DecodeString(380, 6541, 67);
        }
        public static string di() {
            return Cache[381] ?? DecodeString(381, 6608, 24);
        }
        /// <summary>
        /// Worked chain: 6632 plus 53 gives 6685, the value dj receives. A wrong digit in either
        /// literal shows up as a mismatch against the neighbouring call.
        /// </summary>
        public static string dJ() {
            return Cache[382] ?? DecodeString(382, 6632, 53);
        }
        public static string dj() {
            return Cache[383] ?? DecodeString(383, 6685, 26);
        }
        /// <summary>
        /// Slot 384 follows the same shape: the cache read wins whenever it is non-null, and 6711
        /// plus 47 leads to dk's 6758.
        /// </summary>
        public static string dK() {
            return Cache[384] ?? DecodeString(384, 6711, 47);
        }
        public static string dk() {
            return Cache[385] ?? DecodeString(385, 6758, 46);
        }
        /// <summary>
        /// A short entry: 16 moves the running sum only from 6804 to 6820, where dl picks up.
        /// </summary>
        public static string dL() {
            return Cache[386] ?? DecodeString(386, 6804, 16);
        }
        public static string dl() {
            return Cache[387] ?? DecodeString(387, 6820, 51);
        }
        /// <summary>
        /// The third argument 15 takes 6871 to 6886, the starting value for dm.
        /// </summary>
        public static string dM() {
            return Cache[388] ?? DecodeString(388, 6871, 15);
        }
        public static string dm() {
            return Cache[389] ?? DecodeString(389, 6886, 64);
        }
        public static string dN() {
            return Cache[390] ?? DecodeString(390, 6950, 28);
        }
        public static string dn() {
            return Cache[391] ?? DecodeString(391, 6978, 53);
        }
        public static string dO() {
            // With 85, this is the widest entry up to this point. It spans 7031 to 7116, the value
            // @do receives.
            return Cache[392] ?? DecodeString(392, 7031, 85);
        }
        /// <summary>
        /// The @ prefix lets the keyword do serve as a method name, so callers write
        /// TextTable.@do(). The body behaves like its neighbours, reading slot 393 before falling
        /// back to DecodeString(393, 7116, 35).
        /// </summary>
        public static string @do() {
            return Cache[393] ?? DecodeString(393, 7116, 35);
        }
        public static string dP() {
            return Cache[394] ?? DecodeString(394, 7151, 30);
        }
        public static string dp() {
            return Cache[395] ?? DecodeString(395, 7181, 20);
        }
        /// <summary>
        /// Slot 396 adds 25 to 7201. The result, 7226, is dq's second argument.
        /// </summary>
        public static string dQ() {
            return Cache[396] ?? DecodeString(396, 7201, 25);
        }
        public static string dq() {
            return Cache[397] ?? DecodeString(397, 7226, 15);
        }
        public static string dR() {
            return Cache[398] ?? DecodeString(398, 7241, 28);
        }
        public static string dr() {
            return Cache[399] ?? DecodeString(399, 7269, 64);
        }
        /// <summary>
        /// Index 400 keeps the one-to-one link between accessor and slot: Cache[400] and
        /// DecodeString's first argument carry the same number.
        /// </summary>
        public static string dS() {
            return Cache[400] ?? DecodeString(400, 7333, 37);
        }
        public static string ds() {
            return Cache[401] ?? DecodeString(401, 7370, 35);
        }
        public static string dT() {
            return Cache[402] ?? DecodeString(402, 7405, 74);
        }
        public static string dt() {
            return Cache[403] ?? DecodeString(403, 7479, 52);
        }
        public static string dU() {
            return Cache[404] ?? DecodeString(404, 7531, 41);
        }
        public static string du() {
            // Eleven is added here, moving from 7572 to 7583 for dV.
            return Cache[405] ?? DecodeString(405, 7572, 11);
        }
        public static string dV() {
            return Cache[406] ?? DecodeString(406, 7583, 30);
        }
        public static string dv() {
            return Cache[407] ?? DecodeString(407, 7613, 61);
        }
        public static string dW() {
            return Cache[408] ?? DecodeString(408, 7674, 46);
        }
        public static string dw() {
            return Cache[409] ?? DecodeString(409, 7720, 20);
        }
        public static string dX() {
            return Cache[410] ?? DecodeString(410, 7740, 26);
        }
        public static string dx() {
            // dx adds 10 to 7766. dY then starts at 7776.
            return Cache[411] ?? DecodeString(411, 7766, 10);
        }
        public static string dY() {
            // dY and dy both pass 8. They cover 7776 to 7784 and 7784 to 7792, so equal third
            // arguments give equally spaced second arguments.
            return Cache[412] ?? DecodeString(412, 7776, 8);
        }
        public static string dy() {
            return Cache[413] ?? DecodeString(413, 7784, 8);
        }
        public static string dZ() {
            // Third argument 5 moves the sum from 7792 to 7797, and dz continues from there.
            return Cache[414] ?? DecodeString(414, 7792, 5);
        }
        public static string dz() {
            // dz adds 6, reaching 7803, the value EA receives. The index still rises by one to
            // 416.
            return Cache[415] ?? DecodeString(415, 7797, 6);
        }
        public static string EA() {
            // The decode pattern carries on unchanged at slot 416. 7803 plus 17 gives 7820 for Ea.
            return Cache[416] ?? DecodeString(416, 7803, 17);
        }
        public static string Ea() {
            return Cache[417] ?? DecodeString(417, 7820, 14);
        }
        public static string EB() {
            return Cache[418] ?? DecodeString(418, 7834, 12);
        }
        public static string Eb() {
            return Cache[419] ?? DecodeString(419, 7846, 16);
        }
        public static string EC() {
            return Cache[420] ?? DecodeString(420, 7862, 13);
        }
        public static string Ec() {
            return Cache[421] ?? DecodeString(421, 7875, 12);
        }
        public static string ED() {
            // With 6, this entry takes 7887 to 7893.
            return Cache[422] ?? DecodeString(422, 7887, 6);
        }
        public static string Ed() {
            return Cache[423] ?? DecodeString(423, 7893, 17);
        }
        public static string EE() {
            return Cache[424] ?? DecodeString(424, 7910, 8);
        }
        public static string Ee() {
            return Cache[425] ?? DecodeString(425, 7918, 9);
        }
        public static string EF() {
            return Cache[426] ?? DecodeString(426, 7927, 16);
        }
        public static string Ef() {
            // A four-wide entry: 7943 to 7947.
            return Cache[427] ?? DecodeString(427, 7943, 4);
        }
        public static string EG() {
            return Cache[428] ?? DecodeString(428, 7947, 14);
        }
        public static string Eg() {
            return Cache[429] ?? DecodeString(429, 7961, 8);
        }
        public static string EH() {
            // Thirty-four moves the sum from 7969 to 8003, then Eh adds only 7.
            return Cache[430] ?? DecodeString(430, 7969, 34);
        }
        public static string Eh() {
            return Cache[431] ?? DecodeString(431, 8003, 7);
        }
        public static string EI() {
            return Cache[432] ?? DecodeString(432, 8010, 8);
        }
        public static string Ei() {
            return Cache[433] ?? DecodeString(433, 8018, 49);
        }
        public static string EJ() {
            // One of the narrowest entries so far: 2 moves 8067 to 8069, and Ej continues with 4.
            return Cache[434] ?? DecodeString(434, 8067, 2);
        }
        public static string Ej() {
            return Cache[435] ?? DecodeString(435, 8069, 4);
        }
        public static string EK() {
            return Cache[436] ?? DecodeString(436, 8073, 41);
        }
        public static string Ek() {
            return Cache[437] ?? DecodeString(437, 8114, 11);
        }
        public static string EL() {
            return Cache[438] ?? DecodeString(438, 8125, 46);
        }
        public static string El() {
            return Cache[439] ?? DecodeString(439, 8171, 16);
        }
        public static string EM() {
            return Cache[440] ?? DecodeString(440, 8187, 13);
        }
        public static string Em() {
            return Cache[441] ?? DecodeString(441, 8200, 5);
        }
        public static string EN() {
            return Cache[442] ?? DecodeString(442, 8205, 18);
        }
        public static string En() {
            // Slot 443 passes 4 from 8223. Eo passes 4 again two entries later, from 8237.
            return Cache[443] ?? DecodeString(443, 8223, 4);
        }
        public static string EO() {
            return Cache[444] ?? DecodeString(444, 8227, 10);
        }
        public static string Eo() {
            return Cache[445] ?? DecodeString(445, 8237, 4);
        }
        public static string EP() {
            return Cache[446] ?? DecodeString(446, 8241, 9);
        }
        public static string Ep() {
            return Cache[447] ?? DecodeString(447, 8250, 6);
        }
        public static string EQ() {
            return Cache[448] ?? DecodeString(448, 8256, 11);
        }
        public static string Eq() {
            return Cache[449] ?? DecodeString(449, 8267, 15);
        }
        public static string ER() {
            return Cache[450] ?? DecodeString(450, 8282, 17);
        }
        public static string Er() {
            return Cache[451] ?? DecodeString(451, 8299, 7);
        }
        public static string ES() {
            return Cache[452] ?? DecodeString(452, 8306, 19);
        }
        public static string Es() {
            // Seventy-eight takes this entry from 8325 to 8403, the value ET receives.
            return Cache[453] ?? DecodeString(453, 8325, 78);
        }
        public static string ET() {
            return Cache[454] ?? DecodeString(454, 8403, 54);
        }
        public static string Et() {
            return Cache[455] ?? DecodeString(455, 8457, 46);
        }
        public static string EU() {
            return Cache[456] ?? DecodeString(456, 8503, 42);
        }
        public static string Eu() {
            return Cache[457] ?? DecodeString(457, 8545, 6);
        }
        public static string EV() {
            return Cache[458] ?? DecodeString(458, 8551, 32);
        }
        public static string Ev() {
            return Cache[459] ?? DecodeString(459, 8583, 7);
        }
        public static string EW() {
            // Slot 460 adds 4 to 8590, leaving 8594 for Ew.
            return Cache[460] ?? DecodeString(460, 8590, 4);
        }
        public static string Ew() {
            return Cache[461] ?? DecodeString(461, 8594, 6);
        }
        public static string EX() {
            return Cache[462] ?? DecodeString(462, 8600, 11);
        }
        public static string Ex() {
            return Cache[463] ?? DecodeString(463, 8611, 42);
        }
        public static string EY() {
            return Cache[464] ?? DecodeString(464, 8653, 9);
        }
        public static string Ey() {
            return Cache[465] ?? DecodeString(465, 8662, 13);
        }
        public static string EZ() {
            return Cache[466] ?? DecodeString(466, 8675, 30);
        }
        /// <summary>
        /// Ez is the last of the upper-case E run in slot order. 8705 plus 39 hands 8744 to eA.
        /// </summary>
        public static string Ez() {
            return Cache[467] ?? DecodeString(467, 8705, 39);
        }
        public static string eA() {
            // Slot 468 continues straight on from Ez's 467. The lower-case names change nothing
            // about the lookup or the running sum.
            return Cache[468] ?? DecodeString(468, 8744, 64);
        }
        public static string ea() {
            return Cache[469] ?? DecodeString(469, 8808, 69);
        }
        public static string eB() {
            return Cache[470] ?? DecodeString(470, 8877, 74);
        }
        public static string eb() {
            return Cache[471] ?? DecodeString(471, 8951, 27);
        }
        public static string eC() {
            return Cache[472] ?? DecodeString(472, 8978, 37);
        }
        public static string ec() {
            return Cache[473] ?? DecodeString(473, 9015, 8);
        }
        public static string eD() {
            return Cache[474] ?? DecodeString(474, 9023, 48);
        }
        public static string ed() {
            return Cache[475] ?? DecodeString(475, 9071, 67);
        }
        public static string eE() {
            // With 89, this is the widest entry so far. It spans 9138 to 9227, and ee picks up at
            // 9227.
            return Cache[476] ?? DecodeString(476, 9138, 89);
        }
        public static string ee() {
            return Cache[477] ?? DecodeString(477, 9227, 54);
        }
        public static string eF() {
            return Cache[478] ?? DecodeString(478, 9281, 67);
        }
        public static string ef() {
            return Cache[479] ?? DecodeString(479, 9348, 53);
        }
        public static string eG() {
            return Cache[480] ?? DecodeString(480, 9401, 43);
        }
        public static string eg() {
            return Cache[481] ?? DecodeString(481, 9444, 84);
        }
        public static string eH() {
            return Cache[482] ?? DecodeString(482, 9528, 28);
        }
        public static string eh() {
            return Cache[483] ?? DecodeString(483, 9556, 38);
        }
        public static string eI() {
            return Cache[484] ?? DecodeString(484, 9594, 30);
        }
        public static string ei() {
            return Cache[485] ?? DecodeString(485, 9624, 35);
        }
        public static string eJ() {
            return Cache[486] ?? DecodeString(486, 9659, 34);
        }
        public static string ej() {
            // Eighty-two here, then eK passes 80 from 9775. Two wide entries in a row carry the
            // sum from 9693 to 9855.
            return Cache[487] ?? DecodeString(487, 9693, 82);
        }
        public static string eK() {
            return Cache[488] ?? DecodeString(488, 9775, 80);
        }
        public static string ek() {
            return Cache[489] ?? DecodeString(489, 9855, 34);
        }
        public static string eL() {
            return Cache[490] ?? DecodeString(490, 9889, 33);
        }
        public static string el() {
            return Cache[491] ?? DecodeString(491, 9922, 23);
        }
        public static string eM() {
            return Cache[492] ?? DecodeString(492, 9945, 18);
        }
        public static string em() {
            // Slot 493 adds 68 to 9963, giving 10031 for eN.
            return Cache[493] ?? DecodeString(493, 9963, 68);
        }
        public static string eN() {
            return Cache[494] ?? DecodeString(494, 10031, 37);
        }
        public static string en() {
            return Cache[495] ?? DecodeString(495, 10068, 32);
        }
        public static string eO() {
            return Cache[496] ?? DecodeString(496, 10100, 28);
        }
        public static string eo() {
            return Cache[497] ?? DecodeString(497, 10128, 41);
        }
        public static string eP() {
            return Cache[498] ?? DecodeString(498, 10169, 16);
        }
        public static string ep() {
            return Cache[499] ?? DecodeString(499, 10185, 21);
        }
        public static string eQ() {
            return Cache[500] ?? DecodeString(500, 10206, 54);
        }
        public static string eq() {
            return Cache[501] ?? DecodeString(501, 10260, 16);
        }
        public static string eR() {
            return Cache[502] ?? DecodeString(502, 10276, 61);
        }
        public static string er() {
            return Cache[503] ?? DecodeString(503, 10337, 66);
        }
        public static string eS() {
            // Eighty-one from 10403 ends at 10484, the value es passes.
            return Cache[504] ?? DecodeString(504, 10403, 81);
        }
        public static string es() {
            return Cache[505] ?? DecodeString(505, 10484, 46);
        }
        public static string eT() {
            return Cache[506] ?? DecodeString(506, 10530, 51);
        }
        public static string et() {
            return Cache[507] ?? DecodeString(507, 10581, 36);
        }
        public static string eU() {
            return Cache[508] ?? DecodeString(508, 10617, 57);
        }
        public static string eu() {
            return Cache[509] ?? DecodeString(509, 10674, 38);
        }
        public static string eV() {
            return Cache[510] ?? DecodeString(510, 10712, 49);
        }
        public static string ev() {
            // Slot 511 spans 64: 10761 to 10825.
            return Cache[511] ?? DecodeString(511, 10761, 64);
        }
        public static string eW() {
            return Cache[512] ?? DecodeString(512, 10825, 36);
        }
        public static string ew() {
            return Cache[513] ?? DecodeString(513, 10861, 31);
        }
        public static string eX() {
            return Cache[514] ?? DecodeString(514, 10892, 21);
        }
        public static string ex() {
            return Cache[515] ?? DecodeString(515, 10913, 26);
        }
        public static string eY() {
            return Cache[516] ?? DecodeString(516, 10939, 45);
        }
        public static string ey() {
            return Cache[517] ?? DecodeString(517, 10984, 62);
        }
        public static string eZ() {
            return Cache[518] ?? DecodeString(518, 11046, 41);
        }
        public static string ez() {
            // ez is the last lower-case e accessor. 11087 plus 44 gives FA's 11131.
            return Cache[519] ?? DecodeString(519, 11087, 44);
        }
        public static string FA() {
            // FA reads slot 520. Its second argument 11131 comes from the preceding entry rather
            // than from any formula on the index.
            return Cache[520] ?? DecodeString(520, 11131, 30);
        }
        public static string Fa() {
            return Cache[521] ?? DecodeString(521, 11161, 20);
        }
        public static string FB() {
            return Cache[522] ?? DecodeString(522, 11181, 25);
        }
        public static string Fb() {
            return Cache[523] ?? DecodeString(523, 11206, 54);
        }
        public static string FC() {
            return Cache[524] ?? DecodeString(524, 11260, 34);
        }
        public static string Fc() {
            return Cache[525] ?? DecodeString(525, 11294, 27);
        }
        public static string FD() {
            return Cache[526] ?? DecodeString(526, 11321, 47);
        }
        public static string Fd() {
            return Cache[527] ?? DecodeString(527, 11368, 29);
        }
        public static string FE() {
            return Cache[528] ?? DecodeString(528, 11397, 40);
        }
        public static string Fe() {
            // Fifty-nine moves the sum from 11437 to 11496, the value FF receives.
            return Cache[529] ?? DecodeString(529, 11437, 59);
        }
        public static string FF() {
            return Cache[530] ?? DecodeString(530, 11496, 54);
        }
        public static string Ff() {
            return Cache[531] ?? DecodeString(531, 11550, 18);
        }
        public static string FG() {
            return Cache[532] ?? DecodeString(532, 11568, 48);
        }
        public static string Fg() {
            return Cache[533] ?? DecodeString(533, 11616, 30);
        }
        public static string FH() {
            return Cache[534] ?? DecodeString(534, 11646, 38);
        }
        public static string Fh() {
            return Cache[535] ?? DecodeString(535, 11684, 63);
        }
        public static string FI() {
            return Cache[536] ?? DecodeString(536, 11747, 36);
        }
        public static string Fi() {
            return Cache[537] ?? DecodeString(537, 11783, 31);
        }
        public static string FJ() {
            return Cache[538] ?? DecodeString(538, 11814, 48);
        }
        public static string Fj() {
            return Cache[539] ?? DecodeString(539, 11862, 30);
        }
        public static string FK() {
            return Cache[540] ?? DecodeString(540, 11892, 46);
        }
        public static string Fk() {
            return Cache[541] ?? DecodeString(541, 11938, 46);
        }
        public static string FL() {
            // Eighty-one again, this time from 11984 to 12065.
            return Cache[542] ?? DecodeString(542, 11984, 81);
        }
        public static string Fl() {
            return Cache[543] ?? DecodeString(543, 12065, 47);
        }
        public static string FM() {
            return Cache[544] ?? DecodeString(544, 12112, 18);
        }
        public static string Fm() {
            return Cache[545] ?? DecodeString(545, 12130, 23);
        }
        public static string FN() {
            return Cache[546] ?? DecodeString(546, 12153, 60);
        }
        public static string Fn() {
            return Cache[547] ?? DecodeString(547, 12213, 53);
        }
        public static string FO() {
            return Cache[548] ?? DecodeString(548, 12266, 17);
        }
        public static string Fo() {
            return Cache[549] ?? DecodeString(549, 12283, 46);
        }
        public static string FP() {
            return Cache[550] ?? DecodeString(550, 12329, 58);
        }
        public static string Fp() {
            return Cache[551] ?? DecodeString(551, 12387, 25);
        }
        public static string FQ() {
            // Seventy-one carries 12412 to 12483, where Fq begins.
            return Cache[552] ?? DecodeString(552, 12412, 71);
        }
        public static string Fq() {
            return Cache[553] ?? DecodeString(553, 12483, 38);
        }
        public static string FR() {
            // One hundred seven is the first third argument above one hundred here. It spans 12521
            // to 12628, and Fr starts there.
            return Cache[554] ?? DecodeString(554, 12521, 107);
        }
        public static string Fr() {
            return Cache[555] ?? DecodeString(555, 12628, 30);
        }
        public static string FS() {
            return Cache[556] ?? DecodeString(556, 12658, 34);
        }
        public static string Fs() {
            return Cache[557] ?? DecodeString(557, 12692, 37);
        }
        public static string FT() {
            return Cache[558] ?? DecodeString(558, 12729, 52);
        }
        public static string Ft() {
            return Cache[559] ?? DecodeString(559, 12781, 37);
        }
        public static string FU() {
            return Cache[560] ?? DecodeString(560, 12818, 28);
        }
        public static string Fu() {
            return Cache[561] ?? DecodeString(561, 12846, 35);
        }
        public static string FV() {
            return Cache[562] ?? DecodeString(562, 12881, 37);
        }
        public static string Fv() {
            return Cache[563] ?? DecodeString(563, 12918, 45);
        }
        public static string FW() {
            // A nine-wide entry at slot 564: 12963 to 12972.
            return Cache[564] ?? DecodeString(564, 12963, 9);
        }
        public static string Fw() {
            return Cache[565] ?? DecodeString(565, 12972, 45);
        }
        public static string FX() {
            return Cache[566] ?? DecodeString(566, 13017, 16);
        }
        public static string Fx() {
            return Cache[567] ?? DecodeString(567, 13033, 51);
        }
        public static string FY() {
            return Cache[568] ?? DecodeString(568, 13084, 31);
        }
        public static string Fy() {
            return Cache[569] ?? DecodeString(569, 13115, 56);
        }
        public static string FZ() {
            return Cache[570] ?? DecodeString(570, 13171, 17);
        }
        public static string Fz() {
            return Cache[571] ?? DecodeString(571, 13188, 49);
        }
        public static string fA() {
            return Cache[572] ?? DecodeString(572, 13237, 35);
        }
        public static string fa() {
            return Cache[573] ?? DecodeString(573, 13272, 46);
        }
        public static string fB() {
            return Cache[574] ?? DecodeString(574, 13318, 19);
        }
        public static string fb() {
            return Cache[575] ?? DecodeString(575, 13337, 44);
        }
        public static string fC() {
            return Cache[576] ?? DecodeString(576, 13381, 29);
        }
        public static string fc() {
            return Cache[577] ?? DecodeString(577, 13410, 62);
        }
        public static string fD() {
            return Cache[578] ?? DecodeString(578, 13472, 35);
        }
        public static string fd() {
            return Cache[579] ?? DecodeString(579, 13507, 30);
        }
        public static string fE() {
            return Cache[580] ?? DecodeString(580, 13537, 20);
        }
        public static string fe() {
            return Cache[581] ?? DecodeString(581, 13557, 25);
        }
        public static string fF() {
            return Cache[582] ?? DecodeString(582, 13582, 37);
        }
        public static string ff() {
            return Cache[583] ?? DecodeString(583, 13619, 45);
        }
        public static string fG() {
            // Slot 584 also passes 9, from 13664 to 13673.
            return Cache[584] ?? DecodeString(584, 13664, 9);
        }
        public static string fg() {
            return Cache[585] ?? DecodeString(585, 13673, 53);
        }
        public static string fH() {
            return Cache[586] ?? DecodeString(586, 13726, 30);
        }
        public static string fh() {
            return Cache[587] ?? DecodeString(587, 13756, 36);
        }
        public static string fI() {
            return Cache[588] ?? DecodeString(588, 13792, 50);
        }
        public static string fi() {
            return Cache[589] ?? DecodeString(589, 13842, 49);
        }
        public static string fJ() {
            return Cache[590] ?? DecodeString(590, 13891, 20);
        }
        public static string fj() {
            return Cache[591] ?? DecodeString(591, 13911, 25);
        }
        public static string fK() {
            return Cache[592] ?? DecodeString(592, 13936, 50);
        }
        public static string fk() {
            return Cache[593] ?? DecodeString(593, 13986, 34);
        }
        public static string fL() {
            // Eleven takes 14020 to 14031 for fl.
            return Cache[594] ?? DecodeString(594, 14020, 11);
        }
        public static string fl() {
            return Cache[595] ?? DecodeString(595, 14031, 16);
        }
        public static string fM() {
            return Cache[596] ?? DecodeString(596, 14047, 22);
        }
        public static string fm() {
            return Cache[597] ?? DecodeString(597, 14069, 27);
        }
        public static string fN() {
            // Two moves 14096 to 14098.
            return Cache[598] ?? DecodeString(598, 14096, 2);
        }
        public static string fn() {
            return Cache[599] ?? DecodeString(599, 14098, 24);
        }
        public static string fO() {
            // Again 2, from 14122 to 14124, immediately before three one-wide entries.
            return Cache[600] ?? DecodeString(600, 14122, 2);
        }
        public static string fo() {
            // fo, fP and fp each pass 1, so their second arguments climb 14124, 14125, 14126. fQ
            // then starts at 14127.
            return Cache[601] ?? DecodeString(601, 14124, 1);
        }
        public static string fP() {
            return Cache[602] ?? DecodeString(602, 14125, 1);
        }
        public static string fp() {
            return Cache[603] ?? DecodeString(603, 14126, 1);
        }
        public static string fQ() {
            // After the three single steps, 42 jumps the sum from 14127 to 14169.
            return Cache[604] ?? DecodeString(604, 14127, 42);
        }
        public static string fq() {
            return Cache[605] ?? DecodeString(605, 14169, 4);
        }
        public static string fR() {
            return Cache[606] ?? DecodeString(606, 14173, 13);
        }
        public static string fr() {
            return Cache[607] ?? DecodeString(607, 14186, 11);
        }
        public static string fS() {
            return Cache[608] ?? DecodeString(608, 14197, 19);
        }
        public static string fs() {
            return Cache[609] ?? DecodeString(609, 14216, 28);
        }
        public static string fT() {
            return Cache[610] ?? DecodeString(610, 14244, 35);
        }
        public static string ft() {
            return Cache[611] ?? DecodeString(611, 14279, 44);
        }
        public static string fU() {
            return Cache[612] ?? DecodeString(612, 14323, 34);
        }
        public static string fu() {
            return Cache[613] ?? DecodeString(613, 14357, 54);
        }
        public static string fV() {
            return Cache[614] ?? DecodeString(614, 14411, 28);
        }
        public static string fv() {
            return Cache[615] ?? DecodeString(615, 14439, 11);
        }
        public static string fW() {
            return Cache[616] ?? DecodeString(616, 14450, 14);
        }
        public static string fw() {
            return Cache[617] ?? DecodeString(617, 14464, 8);
        }
        public static string fX() {
            // fX, fx and fy each pass 11: 14472, 14483 and 14508. fY's 14 sits between fx and fy.
            return Cache[618] ?? DecodeString(618, 14472, 11);
        }
        public static string fx() {
            return Cache[619] ?? DecodeString(619, 14483, 11);
        }
        public static string fY() {
            return Cache[620] ?? DecodeString(620, 14494, 14);
        }
        public static string fy() {
            return Cache[621] ?? DecodeString(621, 14508, 11);
        }
        public static string fZ() {
            return Cache[622] ?? DecodeString(622, 14519, 10);
        }
        public static string fz() {
            return Cache[623] ?? DecodeString(623, 14529, 12);
        }
        public static string GA() {
            return Cache[624] ?? DecodeString(624, 14541, 15);
        }
        public static string Ga() {
            // Third argument 3 moves 14556 to 14559 for GB.
            return Cache[625] ?? DecodeString(625, 14556, 3);
        }
        public static string GB() {
            return Cache[626] ?? DecodeString(626, 14559, 34);
        }
        public static string Gb() {
            return Cache[627] ?? DecodeString(627, 14593, 11);
        }
        public static string GC() {
            return Cache[628] ?? DecodeString(628, 14604, 30);
        }
        public static string Gc() {
            return Cache[629] ?? DecodeString(629, 14634, 21);
        }
        public static string GD() {
            return Cache[630] ?? DecodeString(630, 14655, 26);
        }
        public static string Gd() {
            return Cache[631] ?? DecodeString(631, 14681, 22);
        }
        public static string GE() {
            // Sixty-six takes this entry from 14703 to 14769.
            return Cache[632] ?? DecodeString(632, 14703, 66);
        }
        public static string Ge() {
            return Cache[633] ?? DecodeString(633, 14769, 28);
        }
        public static string GF() {
            return Cache[634] ?? DecodeString(634, 14797, 27);
        }
        public static string Gf() {
            // Gf, GG and Gg each pass 8. They cover 14824, 14832 and 14840, so GH starts at 14848.
            return Cache[635] ?? DecodeString(635, 14824, 8);
        }
        public static string GG() {
            return Cache[636] ?? DecodeString(636, 14832, 8);
        }
        public static string Gg() {
            return Cache[637] ?? DecodeString(637, 14840, 8);
        }
        public static string GH() {
            return Cache[638] ?? DecodeString(638, 14848, 23);
        }
        public static string Gh() {
            return Cache[639] ?? DecodeString(639, 14871, 16);
        }
        public static string GI() {
            return Cache[640] ?? DecodeString(640, 14887, 24);
        }
        public static string Gi() {
            return Cache[641] ?? DecodeString(641, 14911, 15);
        }
        public static string GJ() {
            return Cache[642] ?? DecodeString(642, 14926, 23);
        }
        public static string Gj() {
            return Cache[643] ?? DecodeString(643, 14949, 24);
        }
        public static string GK() {
            return Cache[644] ?? DecodeString(644, 14973, 10);
        }
        public static string Gk() {
            return Cache[645] ?? DecodeString(645, 14983, 36);
        }
        public static string GL() {
            return Cache[646] ?? DecodeString(646, 15019, 56);
        }
        public static string Gl() {
            return Cache[647] ?? DecodeString(647, 15075, 29);
        }
        public static string GM() {
            return Cache[648] ?? DecodeString(648, 15104, 11);
        }
        public static string Gm() {
            // A one-wide entry: 15115 to 15116, then GN adds 9.
            return Cache[649] ?? DecodeString(649, 15115, 1);
        }
        public static string GN() {
            return Cache[650] ?? DecodeString(650, 15116, 9);
        }
        public static string Gn() {
            return Cache[651] ?? DecodeString(651, 15125, 12);
        }
        public static string GO() {
            return Cache[652] ?? DecodeString(652, 15137, 17);
        }
        public static string Go() {
            return Cache[653] ?? DecodeString(653, 15154, 25);
        }
        public static string GP() {
            return Cache[654] ?? DecodeString(654, 15179, 16);
        }
        public static string Gp() {
            return Cache[655] ?? DecodeString(655, 15195, 24);
        }
        public static string GQ() {
            return Cache[656] ?? DecodeString(656, 15219, 25);
        }
        public static string Gq() {
            return Cache[657] ?? DecodeString(657, 15244, 11);
        }
        public static string GR() {
            return Cache[658] ?? DecodeString(658, 15255, 33);
        }
        public static string Gr() {
            return Cache[659] ?? DecodeString(659, 15288, 29);
        }
        public static string GS() {
            return Cache[660] ?? DecodeString(660, 15317, 26);
        }
        public static string Gs() {
            return Cache[661] ?? DecodeString(661, 15343, 29);
        }
        public static string GT() {
            return Cache[662] ?? DecodeString(662, 15372, 30);
        }
        public static string Gt() {
            // Gt passes 2 and GU passes 1, so 15402 becomes 15404 and then 15405 for Gu.
            return Cache[663] ?? DecodeString(663, 15402, 2);
        }
        public static string GU() {
            return Cache[664] ?? DecodeString(664, 15404, 1);
        }
        public static string Gu() {
            // Fifty-five takes 15405 to 15460.
            return Cache[665] ?? DecodeString(665, 15405, 55);
        }
        public static string GV() {
            return Cache[666] ?? DecodeString(666, 15460, 31);
        }
        public static string Gv() {
            return Cache[667] ?? DecodeString(667, 15491, 8);
        }
        public static string GW() {
            return Cache[668] ?? DecodeString(668, 15499, 26);
        }
        public static string Gw() {
            return Cache[669] ?? DecodeString(669, 15525, 4);
        }
        public static string GX() {
            return Cache[670] ?? DecodeString(670, 15529, 6);
        }
        public static string Gx() {
            return Cache[671] ?? DecodeString(671, 15535, 19);
        }
        public static string GY() {
            return Cache[672] ?? DecodeString(672, 15554, 26);
        }
        public static string Gy() {
            return Cache[673] ?? DecodeString(673, 15580, 28);
        }
        public static string GZ() {
            return Cache[674] ?? DecodeString(674, 15608, 36);
        }
        public static string Gz() {
            // Two moves 15644 to 15646. Gz is the last upper-case G accessor, and gA continues at
            // 676.
            return Cache[675] ?? DecodeString(675, 15644, 2);
        }
        public static string gA() {
            // Slot 676 follows Gz's 675 directly. 15646 plus 46 gives 15692 for ga.
            return Cache[676] ?? DecodeString(676, 15646, 46);
        }
        public static string ga() {
            return Cache[677] ?? DecodeString(677, 15692, 8);
        }
        public static string gB() {
            return Cache[678] ?? DecodeString(678, 15700, 7);
        }
        public static string gb() {
            return Cache[679] ?? DecodeString(679, 15707, 8);
        }
        public static string gC() {
            return Cache[680] ?? DecodeString(680, 15715, 7);
        }
        public static string gc() {
            // gc and gD each pass 2 and gd passes 1. The sum steps 15722, 15724, 15726, then gE
            // starts at 15727.
            return Cache[681] ?? DecodeString(681, 15722, 2);
        }
        public static string gD() {
            return Cache[682] ?? DecodeString(682, 15724, 2);
        }
        public static string gd() {
            return Cache[683] ?? DecodeString(683, 15726, 1);
        }
        public static string gE() {
            return Cache[684] ?? DecodeString(684, 15727, 37);
        }
        public static string ge() {
            return Cache[685] ?? DecodeString(685, 15764, 18);
        }
        public static string gF() {
            // ge and gF both pass 18, from 15764 and 15782, so gf begins at 15800.
            return Cache[686] ?? DecodeString(686, 15782, 18);
        }
        public static string gf() {
            return Cache[687] ?? DecodeString(687, 15800, 36);
        }
        public static string gG() {
            return Cache[688] ?? DecodeString(688, 15836, 46);
        }
        public static string gg() {
            return Cache[689] ?? DecodeString(689, 15882, 27);
        }
        public static string gH() {
            // A single-step entry: 15909 to 15910.
            return Cache[690] ?? DecodeString(690, 15909, 1);
        }
        public static string gh() {
            return Cache[691] ?? DecodeString(691, 15910, 31);
        }
        public static string gI() {
            return Cache[692] ?? DecodeString(692, 15941, 31);
        }
        public static string gi() {
            return Cache[693] ?? DecodeString(693, 15972, 23);
        }
        public static string gJ() {
            return Cache[694] ?? DecodeString(694, 15995, 23);
        }
        public static string gj() {
            return Cache[695] ?? DecodeString(695, 16018, 8);
        }
        public static string gK() {
            return Cache[696] ?? DecodeString(696, 16026, 16);
        }
        public static string gk() {
            return Cache[697] ?? DecodeString(697, 16042, 23);
        }
        public static string gL() {
            return Cache[698] ?? DecodeString(698, 16065, 26);
        }
        public static string gl() {
            return Cache[699] ?? DecodeString(699, 16091, 8);
        }
        public static string gM() {
            return Cache[700] ?? DecodeString(700, 16099, 39);
        }
        public static string gm() {
            return Cache[701] ?? DecodeString(701, 16138, 31);
        }
        public static string gN() {
            // gN, gn and gO each pass 30: 16169, 16199, 16229. go then starts at 16259.
            return Cache[702] ?? DecodeString(702, 16169, 30);
        }
        public static string gn() {
            return Cache[703] ?? DecodeString(703, 16199, 30);
        }
        public static string gO() {
            return Cache[704] ?? DecodeString(704, 16229, 30);
        }
        public static string go() {
            return Cache[705] ?? DecodeString(705, 16259, 66);
        }
        public static string gP() {
            return Cache[706] ?? DecodeString(706, 16325, 40);
        }
        public static string gp() {
            return Cache[707] ?? DecodeString(707, 16365, 41);
        }
        public static string gQ() {
            return Cache[708] ?? DecodeString(708, 16406, 28);
        }
        public static string gq() {
            return Cache[709] ?? DecodeString(709, 16434, 35);
        }
        public static string gR() {
            return Cache[710] ?? DecodeString(710, 16469, 36);
        }
        public static string gr() {
            // Fifty-three takes 16505 to 16558.
            return Cache[711] ?? DecodeString(711, 16505, 53);
        }
        public static string gS() {
            return Cache[712] ?? DecodeString(712, 16558, 38);
        }
        public static string gs() {
            return Cache[713] ?? DecodeString(713, 16596, 24);
        }
        public static string gT() {
            return Cache[714] ?? DecodeString(714, 16620, 24);
        }
        public static string gt() {
            return Cache[715] ?? DecodeString(715, 16644, 8);
        }
        public static string gU() {
            return Cache[716] ?? DecodeString(716, 16652, 43);
        }
        public static string gu() {
            return Cache[717] ?? DecodeString(717, 16695, 42);
        }
        public static string gV() {
            // Sixty-nine moves 16737 to 16806, the widest g entry.
            return Cache[718] ?? DecodeString(718, 16737, 69);
        }
        public static string gv() {
            return Cache[719] ?? DecodeString(719, 16806, 20);
        }
        public static string gW() {
            return Cache[720] ?? DecodeString(720, 16826, 24);
        }
        public static string gw() {
            return Cache[721] ?? DecodeString(721, 16850, 24);
        }
        public static string gX() {
            return Cache[722] ?? DecodeString(722, 16874, 18);
        }
        public static string gx() {
            return Cache[723] ?? DecodeString(723, 16892, 8);
        }
        public static string gY() {
            // This starts a run of six consecutive entries, gY through Ha, that all pass 47. Their
            // second arguments step 16900, 16947, 16994, 17041, 17088, 17135, and HB begins at
            // 17182.
            return Cache[724] ?? DecodeString(724, 16900, 47);
        }
        public static string gy() {
            return Cache[725] ?? DecodeString(725, 16947, 47);
        }
        public static string gZ() {
            return Cache[726] ?? DecodeString(726, 16994, 47);
        }
        public static string gz() {
            return Cache[727] ?? DecodeString(727, 17041, 47);
        }
        public static string HA() {
            return Cache[728] ?? DecodeString(728, 17088, 47);
        }
        public static string Ha() {
            return Cache[729] ?? DecodeString(729, 17135, 47);
        }
        public static string HB() {
            // HB and Hb both pass 50, at 17182 and 17232, which leaves HC starting at 17282.
            return Cache[730] ?? DecodeString(730, 17182, 50);
        }
        public static string Hb() {
            return Cache[731] ?? DecodeString(731, 17232, 50);
        }
        public static string HC() {
            return Cache[732] ?? DecodeString(732, 17282, 28);
        }
        public static string Hc() {
            return Cache[733] ?? DecodeString(733, 17310, 36);
        }
        public static string HD() {
            return Cache[734] ?? DecodeString(734, 17346, 35);
        }
        public static string Hd() {
            return Cache[735] ?? DecodeString(735, 17381, 16);
        }
        public static string HE() {
            return Cache[736] ?? DecodeString(736, 17397, 12);
        }
        public static string He() {
            return Cache[737] ?? DecodeString(737, 17409, 20);
        }
        public static string HF() {
            return Cache[738] ?? DecodeString(738, 17429, 13);
        }
        public static string Hf() {
            return Cache[739] ?? DecodeString(739, 17442, 20);
        }
        public static string HG() {
            return Cache[740] ?? DecodeString(740, 17462, 33);
        }
        public static string Hg() {
            return Cache[741] ?? DecodeString(741, 17495, 30);
        }
        public static string HH() {
            return Cache[742] ?? DecodeString(742, 17525, 34);
        }
        public static string Hh() {
            return Cache[743] ?? DecodeString(743, 17559, 11);
        }
        public static string HI() {
            return Cache[744] ?? DecodeString(744, 17570, 10);
        }
        public static string Hi() {
            return Cache[745] ?? DecodeString(745, 17580, 24);
        }
        public static string HJ() {
            // One-wide entry at 17604. Hj starts right after, at 17605.
            return Cache[746] ?? DecodeString(746, 17604, 1);
        }
        public static string Hj() {
            // Seven hundred sixty-eight is the largest third argument in the file, many times any
            // other. 17605 plus 768 gives 18373, the value HK passes.
            return Cache[747] ?? DecodeString(747, 17605, 768);
        }
        public static string HK() {
            // Last accessor with a DecodeString fallback. Its 2 carries the running sum from 18373
            // to 18375, and slot 748 is the highest index decoded in this file.
            return Cache[748] ?? DecodeString(748, 18373, 2);
        }
        public static string Hk() {
            // First accessor with no fallback. Whatever Cache[749] holds is returned as is, so a
            // null slot reaches the caller as null instead of being decoded.
            return Cache[749];
        }
        public static string HL() {
            // Slot 750 is read without a null check. A caller that needs a string relies on this
            // slot having been set before the call.
            return Cache[750];
        }
        public static string Hl() {
            return Cache[751];
        }
        public static string HM() {
            // The method only reads Cache. Any non-null result for slot 752 depends on an
            // assignment made somewhere other than this accessor.
            return Cache[752];
        }
        public static string Hm() {
            return Cache[753];
        }
        public static string HN() {
            return Cache[754];
        }
        public static string Hn() {
            return Cache[755];
        }
        public static string HO() {
            return Cache[756];
        }
        public static string Ho() {
            return Cache[757];
        }
        public static string HP() {
            return Cache[758];
        }
        public static string Hp() {
            return Cache[759];
        }
        public static string HQ() {
            // The constant 760 is used directly as the index with no range check. This behaves the
            // same as the decoding accessors, whose indexes also come from literals.
            return Cache[760];
        }
        public static string Hq() {
            return Cache[761];
        }
        public static string HR() {
            return Cache[762];
        }
        public static string Hr() {
            return Cache[763];
        }
        public static string HS() {
            return Cache[764];
        }
        public static string Hs() {
            return Cache[765];
        }
        public static string HT() {
            return Cache[766];
        }
        public static string Ht() {
            return Cache[767];
        }
        public static string HU() {
            // Slot 768 goes through the same plain read as its neighbours. The matching number in
            // Hj above is a third argument, not an index.
            return Cache[768];
        }
        public static string Hu() {
            return Cache[769];
        }
        public static string HV() {
            return Cache[770];
        }
        public static string Hv() {
            return Cache[771];
        }
        public static string HW() {
            return Cache[772];
        }
        public static string Hw() {
            return Cache[773];
        }
        public static string HX() {
            return Cache[774];
        }
        public static string Hx() {
            return Cache[775];
        }
        public static string HY() {
            return Cache[776];
        }
        public static string Hy() {
            return Cache[777];
        }
        public static string HZ() {
            return Cache[778];
        }
        public static string Hz() {
            return Cache[779];
        }
        public static string hA() {
            // The lower-case h accessors keep the plain-read form. Slot 780 has no fallback
            // either.
            return Cache[780];
        }
        public static string ha() {
            return Cache[781];
        }
        public static string hB() {
            return Cache[782];
        }
        public static string hb() {
            return Cache[783];
        }
        public static string hC() {
            return Cache[784];
        }
        public static string hc() {
            return Cache[785];
        }
        public static string hD() {
            return Cache[786];
        }
        public static string hd() {
            return Cache[787];
        }
        public static string hE() {
            return Cache[788];
        }
        public static string he() {
            return Cache[789];
        }
        public static string hF() {
            return Cache[790];
        }
        public static string hf() {
            // hf reads index 791, the highest in this group of plain reads, which began with Hk at
            // 749.
            return Cache[791];
        }
        public static string ii() {
            // ii reads index 901. Like the H and h accessors above, it returns the slot's content
            // as is, null included.
            return Cache[901];
        }
        public static string iJ() {
            return Cache[902];
        }
        public static string ij() {
            return Cache[903];
        }
        public static string iK() {
            return Cache[904];
        }
        public static string ik() {
            return Cache[905];
        }
        public static string iL() {
            return Cache[906];
        }
        public static string il() {
            return Cache[907];
        }
        public static string iM() {
            return Cache[908];
        }
        public static string im() {
            return Cache[909];
        }
        public static string iN() {
            return Cache[910];
        }
        public static string @in() {
            // The @ prefix lets the keyword in serve as a method name, so callers write
            // TextTable.@in(). It reads slot 911 with no fallback.
            return Cache[911];
        }
        public static string iO() {
            return Cache[912];
        }
        public static string io() {
            return Cache[913];
        }
        public static string iP() {
            return Cache[914];
        }
        public static string ip() {
            return Cache[915];
        }
        public static string iQ() {
            return Cache[916];
        }
        public static string iq() {
            return Cache[917];
        }
        public static string iR() {
            return Cache[918];
        }
        public static string ir() {
            return Cache[919];
        }
        public static string iS() {
            return Cache[920];
        }
        public static string @is() {
            // The keyword is is escaped the same way. TextTable.@is() returns Cache[921] directly.
            return Cache[921];
        }
        public static string iT() {
            // iT reads 922, the highest Cache index used in the file. It has no fallback, just
            // like every accessor from Hk onward.
            return Cache[922];
        }
    }
}
