namespace Resources {
    internal partial class TextTable {
        /// <summary>
        /// Every accessor here follows one pattern. It first checks the Cache slot with the same
        /// number as the method. Only when that slot is null does DecodeString run, with that same
        /// number, a start position and a length into the packed data. The first argument must
        /// match the Cache index on the same line. If the two drift apart, the accessor checks one
        /// slot but decodes for another.
        /// </summary>
        public static string StringResource375() {
            // The entries sit back to back. This one starts at 6324 and spans 40, so it ends at
            // 6364, which is exactly where entry 376 starts. Every start position below equals the
            // previous start plus the previous length. If one length changes, every later start
            // has to move by the same amount, or those entries will begin in the wrong place.
            return Cache[375] ?? DecodeString(375, 6324, 40);
        }
        /// <summary>
        /// The null check and the decode are not guarded as one step. Two callers that find the
        /// same slot null at the same time will both reach DecodeString.
        /// </summary>
        public static string StringResource376() {
            return Cache[376] ?? DecodeString(376, 6364, 13);
        }
        /// <summary>
        /// A non-null slot is returned as it is, so whatever Cache holds for a number takes
        /// precedence over the packed data for that number.
        /// </summary>
        public static string StringResource377() {
            return Cache[377] ?? DecodeString(377, 6377, 74);
        }
        public static string StringResource378() {
            return Cache[378] ?? DecodeString(378, 6451, 56);
        }
        public static string StringResource379() {
            return Cache[379] ?? DecodeString(379, 6507, 34);
        }
        public static string StringResource380() {
            return Cache[380] ?? DecodeString(380, 6541, 67);
        }
        public static string StringResource381() {
            return Cache[381] ?? DecodeString(381, 6608, 24);
        }
        public static string StringResource382() {
            return Cache[382] ?? DecodeString(382, 6632, 53);
        }
        public static string StringResource383() {
            return Cache[383] ?? DecodeString(383, 6685, 26);
        }
        public static string StringResource384() {
            return Cache[384] ?? DecodeString(384, 6711, 47);
        }
        public static string StringResource385() {
            return Cache[385] ?? DecodeString(385, 6758, 46);
        }
        public static string StringResource386() {
            return Cache[386] ?? DecodeString(386, 6804, 16);
        }
        public static string StringResource387() {
            return Cache[387] ?? DecodeString(387, 6820, 51);
        }
        public static string StringResource388() {
            return Cache[388] ?? DecodeString(388, 6871, 15);
        }
        public static string StringResource389() {
            return Cache[389] ?? DecodeString(389, 6886, 64);
        }
        public static string StringResource390() {
            return Cache[390] ?? DecodeString(390, 6950, 28);
        }
        public static string StringResource391() {
            return Cache[391] ?? DecodeString(391, 6978, 53);
        }
        public static string StringResource392() {
            return Cache[392] ?? DecodeString(392, 7031, 85);
        }
        public static string StringResource393() {
            return Cache[393] ?? DecodeString(393, 7116, 35);
        }
        public static string StringResource394() {
            return Cache[394] ?? DecodeString(394, 7151, 30);
        }
        public static string StringResource395() {
            return Cache[395] ?? DecodeString(395, 7181, 20);
        }
        public static string StringResource396() {
            return Cache[396] ?? DecodeString(396, 7201, 25);
        }
        public static string StringResource397() {
            return Cache[397] ?? DecodeString(397, 7226, 15);
        }
        public static string StringResource398() {
            return Cache[398] ?? DecodeString(398, 7241, 28);
        }
        public static string StringResource399() {
            return Cache[399] ?? DecodeString(399, 7269, 64);
        }
        public static string StringResource400() {
            return Cache[400] ?? DecodeString(400, 7333, 37);
        }
        public static string StringResource401() {
            return Cache[401] ?? DecodeString(401, 7370, 35);
        }
        public static string StringResource402() {
            return Cache[402] ?? DecodeString(402, 7405, 74);
        }
        public static string StringResource403() {
            return Cache[403] ?? DecodeString(403, 7479, 52);
        }
        public static string StringResource404() {
            return Cache[404] ?? DecodeString(404, 7531, 41);
        }
        public static string StringResource405() {
            return Cache[405] ?? DecodeString(405, 7572, 11);
        }
        public static string StringResource406() {
            return Cache[406] ?? DecodeString(406, 7583, 30);
        }
        public static string StringResource407() {
            return Cache[407] ?? DecodeString(407, 7613, 61);
        }
        public static string StringResource408() {
            return Cache[408] ?? DecodeString(408, 7674, 46);
        }
        public static string StringResource409() {
            return Cache[409] ?? DecodeString(409, 7720, 20);
        }
        public static string StringResource410() {
            return Cache[410] ?? DecodeString(410, 7740, 26);
        }
        public static string StringResource411() {
            return Cache[411] ?? DecodeString(411, 7766, 10);
        }
        public static string StringResource412() {
            return Cache[412] ?? DecodeString(412, 7776, 8);
        }
        public static string StringResource413() {
            return Cache[413] ?? DecodeString(413, 7784, 8);
        }
        public static string StringResource414() {
            return Cache[414] ?? DecodeString(414, 7792, 5);
        }
        public static string StringResource415() {
            return Cache[415] ?? DecodeString(415, 7797, 6);
        }
        public static string StringResource416() {
            return Cache[416] ?? DecodeString(416, 7803, 17);
        }
        public static string StringResource417() {
            return Cache[417] ?? DecodeString(417, 7820, 14);
        }
        public static string StringResource418() {
            return Cache[418] ?? DecodeString(418, 7834, 12);
        }
        public static string StringResource419() {
            return Cache[419] ?? DecodeString(419, 7846, 16);
        }
        public static string StringResource420() {
            return Cache[420] ?? DecodeString(420, 7862, 13);
        }
        public static string StringResource421() {
            return Cache[421] ?? DecodeString(421, 7875, 12);
        }
        public static string StringResource422() {
            return Cache[422] ?? DecodeString(422, 7887, 6);
        }
        public static string StringResource423() {
            return Cache[423] ?? DecodeString(423, 7893, 17);
        }
        public static string StringResource424() {
            return Cache[424] ?? DecodeString(424, 7910, 8);
        }
        public static string StringResource425() {
            return Cache[425] ?? DecodeString(425, 7918, 9);
        }
        public static string StringResource426() {
            return Cache[426] ?? DecodeString(426, 7927, 16);
        }
        public static string StringResource427() {
            return Cache[427] ?? DecodeString(427, 7943, 4);
        }
        public static string StringResource428() {
            return Cache[428] ?? DecodeString(428, 7947, 14);
        }
        public static string StringResource429() {
            return Cache[429] ?? DecodeString(429, 7961, 8);
        }
        public static string StringResource430() {
            return Cache[430] ?? DecodeString(430, 7969, 34);
        }
        public static string StringResource431() {
            return Cache[431] ?? DecodeString(431, 8003, 7);
        }
        public static string StringResource432() {
            return Cache[432] ?? DecodeString(432, 8010, 8);
        }
        public static string StringResource433() {
            return Cache[433] ?? DecodeString(433, 8018, 49);
        }
        public static string StringResource434() {
            return Cache[434] ?? DecodeString(434, 8067, 2);
        }
        public static string StringResource435() {
            return Cache[435] ?? DecodeString(435, 8069, 4);
        }
        public static string StringResource436() {
            return Cache[436] ?? DecodeString(436, 8073, 41);
        }
        public static string StringResource437() {
            return Cache[437] ?? DecodeString(437, 8114, 11);
        }
        public static string StringResource438() {
            return Cache[438] ?? DecodeString(438, 8125, 46);
        }
        public static string StringResource439() {
            return Cache[439] ?? DecodeString(439, 8171, 16);
        }
        public static string StringResource440() {
            return Cache[440] ?? DecodeString(440, 8187, 13);
        }
        public static string StringResource441() {
            return Cache[441] ?? DecodeString(441, 8200, 5);
        }
        public static string StringResource442() {
            return Cache[442] ?? DecodeString(442, 8205, 18);
        }
        public static string StringResource443() {
            return Cache[443] ?? DecodeString(443, 8223, 4);
        }
        public static string StringResource444() {
            return Cache[444] ?? DecodeString(444, 8227, 10);
        }
        public static string StringResource445() {
            return Cache[445] ?? DecodeString(445, 8237, 4);
        }
        public static string StringResource446() {
            return Cache[446] ?? DecodeString(446, 8241, 9);
        }
        public static string StringResource447() {
            return Cache[447] ?? DecodeString(447, 8250, 6);
        }
        public static string StringResource448() {
            return Cache[448] ?? DecodeString(448, 8256, 11);
        }
        public static string StringResource449() {
            return Cache[449] ?? DecodeString(449, 8267, 15);
        }
        public static string StringResource450() {
            return Cache[450] ?? DecodeString(450, 8282, 17);
        }
        public static string StringResource451() {
            return Cache[451] ?? DecodeString(451, 8299, 7);
        }
        public static string StringResource452() {
            return Cache[452] ?? DecodeString(452, 8306, 19);
        }
        public static string StringResource453() {
            return Cache[453] ?? DecodeString(453, 8325, 78);
        }
        public static string StringResource454() {
            return Cache[454] ?? DecodeString(454, 8403, 54);
        }
        public static string StringResource455() {
            return Cache[455] ?? DecodeString(455, 8457, 46);
        }
        public static string StringResource456() {
            return Cache[456] ?? DecodeString(456, 8503, 42);
        }
        public static string StringResource457() {
            return Cache[457] ?? DecodeString(457, 8545, 6);
        }
        public static string StringResource458() {
            return Cache[458] ?? DecodeString(458, 8551, 32);
        }
        public static string StringResource459() {
            return Cache[459] ?? DecodeString(459, 8583, 7);
        }
        public static string StringResource460() {
            return Cache[460] ?? DecodeString(460, 8590, 4);
        }
        public static string StringResource461() {
            return Cache[461] ?? DecodeString(461, 8594, 6);
        }
        public static string StringResource462() {
            return Cache[462] ?? DecodeString(462, 8600, 11);
        }
        public static string StringResource463() {
            return Cache[463] ?? DecodeString(463, 8611, 42);
        }
        public static string StringResource464() {
            return Cache[464] ?? DecodeString(464, 8653, 9);
        }
        public static string StringResource465() {
            return Cache[465] ?? DecodeString(465, 8662, 13);
        }
        public static string StringResource466() {
            return Cache[466] ?? DecodeString(466, 8675, 30);
        }
        public static string StringResource467() {
            return Cache[467] ?? DecodeString(467, 8705, 39);
        }
        public static string StringResource468() {
            return Cache[468] ?? DecodeString(468, 8744, 64);
        }
        public static string StringResource469() {
            return Cache[469] ?? DecodeString(469, 8808, 69);
        }
        public static string StringResource470() {
            return Cache[470] ?? DecodeString(470, 8877, 74);
        }
        public static string StringResource471() {
            return Cache[471] ?? DecodeString(471, 8951, 27);
        }
        public static string StringResource472() {
            return Cache[472] ?? DecodeString(472, 8978, 37);
        }
        public static string StringResource473() {
            return Cache[473] ?? DecodeString(473, 9015, 8);
        }
        public static string StringResource474() {
            return Cache[474] ?? DecodeString(474, 9023, 48);
        }
        public static string StringResource475() {
            return Cache[475] ?? DecodeString(475, 9071, 67);
        }
        public static string StringResource476() {
            return Cache[476] ?? DecodeString(476, 9138, 89);
        }
        public static string StringResource477() {
            return Cache[477] ?? DecodeString(477, 9227, 54);
        }
        public static string StringResource478() {
            return Cache[478] ?? DecodeString(478, 9281, 67);
        }
        public static string StringResource479() {
            return Cache[479] ?? DecodeString(479, 9348, 53);
        }
        public static string StringResource480() {
            return Cache[480] ?? DecodeString(480, 9401, 43);
        }
        public static string StringResource481() {
            return Cache[481] ?? DecodeString(481, 9444, 84);
        }
        public static string StringResource482() {
            return Cache[482] ?? DecodeString(482, 9528, 28);
        }
        public static string StringResource483() {
            return Cache[483] ?? DecodeString(483, 9556, 38);
        }
        public static string StringResource484() {
            return Cache[484] ?? DecodeString(484, 9594, 30);
        }
        public static string StringResource485() {
            return Cache[485] ?? DecodeString(485, 9624, 35);
        }
        public static string StringResource486() {
            return Cache[486] ?? DecodeString(486, 9659, 34);
        }
        public static string StringResource487() {
            return Cache[487] ?? DecodeString(487, 9693, 82);
        }
        public static string StringResource488() {
            return Cache[488] ?? DecodeString(488, 9775, 80);
        }
        public static string StringResource489() {
            return Cache[489] ?? DecodeString(489, 9855, 34);
        }
        public static string StringResource490() {
            return Cache[490] ?? DecodeString(490, 9889, 33);
        }
        public static string StringResource491() {
            return Cache[491] ?? DecodeString(491, 9922, 23);
        }
        public static string StringResource492() {
            return Cache[492] ?? DecodeString(492, 9945, 18);
        }
        public static string StringResource493() {
            return Cache[493] ?? DecodeString(493, 9963, 68);
        }
        public static string StringResource494() {
            return Cache[494] ?? DecodeString(494, 10031, 37);
        }
        public static string StringResource495() {
            return Cache[495] ?? DecodeString(495, 10068, 32);
        }
        public static string StringResource496() {
            return Cache[496] ?? DecodeString(496, 10100, 28);
        }
        public static string StringResource497() {
            return Cache[497] ?? DecodeString(497, 10128, 41);
        }
        public static string StringResource498() {
            return Cache[498] ?? DecodeString(498, 10169, 16);
        }
        public static string StringResource499() {
            return Cache[499] ?? DecodeString(499, 10185, 21);
        }
        public static string StringResource500() {
            return Cache[500] ?? DecodeString(500, 10206, 54);
        }
        public static string StringResource501() {
            return Cache[501] ?? DecodeString(501, 10260, 16);
        }
        public static string StringResource502() {
            return Cache[502] ?? DecodeString(502, 10276, 61);
        }
        public static string StringResource503() {
            return Cache[503] ?? DecodeString(503, 10337, 66);
        }
        public static string StringResource504() {
            return Cache[504] ?? DecodeString(504, 10403, 81);
        }
        public static string StringResource505() {
            return Cache[505] ?? DecodeString(505, 10484, 46);
        }
        public static string StringResource506() {
            return Cache[506] ?? DecodeString(506, 10530, 51);
        }
        public static string StringResource507() {
            return Cache[507] ?? DecodeString(507, 10581, 36);
        }
        public static string StringResource508() {
            return Cache[508] ?? DecodeString(508, 10617, 57);
        }
        public static string StringResource509() {
            return Cache[509] ?? DecodeString(509, 10674, 38);
        }
        public static string StringResource510() {
            return Cache[510] ?? DecodeString(510, 10712, 49);
        }
        public static string StringResource511() {
            return Cache[511] ?? DecodeString(511, 10761, 64);
        }
        public static string StringResource512() {
            return Cache[512] ?? DecodeString(512, 10825, 36);
        }
        public static string StringResource513() {
            return Cache[513] ?? DecodeString(513, 10861, 31);
        }
        public static string StringResource514() {
            return Cache[514] ?? DecodeString(514, 10892, 21);
        }
        public static string StringResource515() {
            return Cache[515] ?? DecodeString(515, 10913, 26);
        }
        public static string StringResource516() {
            return Cache[516] ?? DecodeString(516, 10939, 45);
        }
        public static string StringResource517() {
            return Cache[517] ?? DecodeString(517, 10984, 62);
        }
        public static string StringResource518() {
            return Cache[518] ?? DecodeString(518, 11046, 41);
        }
        public static string StringResource519() {
            return Cache[519] ?? DecodeString(519, 11087, 44);
        }
        public static string StringResource520() {
            return Cache[520] ?? DecodeString(520, 11131, 30);
        }
        public static string StringResource521() {
            return Cache[521] ?? DecodeString(521, 11161, 20);
        }
        public static string StringResource522() {
            return Cache[522] ?? DecodeString(522, 11181, 25);
        }
        public static string StringResource523() {
            return Cache[523] ?? DecodeString(523, 11206, 54);
        }
        public static string StringResource524() {
            return Cache[524] ?? DecodeString(524, 11260, 34);
        }
        public static string StringResource525() {
            return Cache[525] ?? DecodeString(525, 11294, 27);
        }
        public static string StringResource526() {
            return Cache[526] ?? DecodeString(526, 11321, 47);
        }
        public static string StringResource527() {
            return Cache[527] ?? DecodeString(527, 11368, 29);
        }
        public static string StringResource528() {
            return Cache[528] ?? DecodeString(528, 11397, 40);
        }
        public static string StringResource529() {
            return Cache[529] ?? DecodeString(529, 11437, 59);
        }
        public static string StringResource530() {
            return Cache[530] ?? DecodeString(530, 11496, 54);
        }
        public static string StringResource531() {
            return Cache[531] ?? DecodeString(531, 11550, 18);
        }
        public static string StringResource532() {
            return Cache[532] ?? DecodeString(532, 11568, 48);
        }
        public static string StringResource533() {
            return Cache[533] ?? DecodeString(533, 11616, 30);
        }
        public static string StringResource534() {
            return Cache[534] ?? DecodeString(534, 11646, 38);
        }
        public static string StringResource535() {
            return Cache[535] ?? DecodeString(535, 11684, 63);
        }
        public static string StringResource536() {
            return Cache[536] ?? DecodeString(536, 11747, 36);
        }
        public static string StringResource537() {
            return Cache[537] ?? DecodeString(537, 11783, 31);
        }
        public static string StringResource538() {
            return Cache[538] ?? DecodeString(538, 11814, 48);
        }
        public static string StringResource539() {
            return Cache[539] ?? DecodeString(539, 11862, 30);
        }
        public static string StringResource540() {
            return Cache[540] ?? DecodeString(540, 11892, 46);
        }
        public static string StringResource541() {
            return Cache[541] ?? DecodeString(541, 11938, 46);
        }
        public static string StringResource542() {
            return Cache[542] ?? DecodeString(542, 11984, 81);
        }
        public static string StringResource543() {
            return Cache[543] ?? DecodeString(543, 12065, 47);
        }
        public static string StringResource544() {
            return Cache[544] ?? DecodeString(544, 12112, 18);
        }
        public static string StringResource545() {
            return Cache[545] ?? DecodeString(545, 12130, 23);
        }
        public static string StringResource546() {
            return Cache[546] ?? DecodeString(546, 12153, 60);
        }
        public static string StringResource547() {
            return Cache[547] ?? DecodeString(547, 12213, 53);
        }
        public static string StringResource548() {
            return Cache[548] ?? DecodeString(548, 12266, 17);
        }
        public static string StringResource549() {
            return Cache[549] ?? DecodeString(549, 12283, 46);
        }
        public static string StringResource550() {
            return Cache[550] ?? DecodeString(550, 12329, 58);
        }
        public static string StringResource551() {
            return Cache[551] ?? DecodeString(551, 12387, 25);
        }
        public static string StringResource552() {
            return Cache[552] ?? DecodeString(552, 12412, 71);
        }
        public static string StringResource553() {
            return Cache[553] ?? DecodeString(553, 12483, 38);
        }
        public static string StringResource554() {
            // Entry 554 is the longest one before 747: 12521 plus 107 gives 12628, which is where
            // entry 555 starts.
            return Cache[554] ?? DecodeString(554, 12521, 107);
        }
        public static string StringResource555() {
            return Cache[555] ?? DecodeString(555, 12628, 30);
        }
        public static string StringResource556() {
            return Cache[556] ?? DecodeString(556, 12658, 34);
        }
        public static string StringResource557() {
            return Cache[557] ?? DecodeString(557, 12692, 37);
        }
        public static string StringResource558() {
            return Cache[558] ?? DecodeString(558, 12729, 52);
        }
        public static string StringResource559() {
            return Cache[559] ?? DecodeString(559, 12781, 37);
        }
        public static string StringResource560() {
            return Cache[560] ?? DecodeString(560, 12818, 28);
        }
        public static string StringResource561() {
            return Cache[561] ?? DecodeString(561, 12846, 35);
        }
        public static string StringResource562() {
            return Cache[562] ?? DecodeString(562, 12881, 37);
        }
        public static string StringResource563() {
            return Cache[563] ?? DecodeString(563, 12918, 45);
        }
        public static string StringResource564() {
            return Cache[564] ?? DecodeString(564, 12963, 9);
        }
        public static string StringResource565() {
            return Cache[565] ?? DecodeString(565, 12972, 45);
        }
        public static string StringResource566() {
            return Cache[566] ?? DecodeString(566, 13017, 16);
        }
        public static string StringResource567() {
            return Cache[567] ?? DecodeString(567, 13033, 51);
        }
        public static string StringResource568() {
            return Cache[568] ?? DecodeString(568, 13084, 31);
        }
        public static string StringResource569() {
            return Cache[569] ?? DecodeString(569, 13115, 56);
        }
        public static string StringResource570() {
            return Cache[570] ?? DecodeString(570, 13171, 17);
        }
        public static string StringResource571() {
            return Cache[571] ?? DecodeString(571, 13188, 49);
        }
        public static string StringResource572() {
            return Cache[572] ?? DecodeString(572, 13237, 35);
        }
        public static string StringResource573() {
            return Cache[573] ?? DecodeString(573, 13272, 46);
        }
        public static string StringResource574() {
            return Cache[574] ?? DecodeString(574, 13318, 19);
        }
        public static string StringResource575() {
            return Cache[575] ?? DecodeString(575, 13337, 44);
        }
        public static string StringResource576() {
            return Cache[576] ?? DecodeString(576, 13381, 29);
        }
        public static string StringResource577() {
            return Cache[577] ?? DecodeString(577, 13410, 62);
        }
        public static string StringResource578() {
            return Cache[578] ?? DecodeString(578, 13472, 35);
        }
        public static string StringResource579() {
            return Cache[579] ?? DecodeString(579, 13507, 30);
        }
        public static string StringResource580() {
            return Cache[580] ?? DecodeString(580, 13537, 20);
        }
        public static string StringResource581() {
            return Cache[581] ?? DecodeString(581, 13557, 25);
        }
        public static string StringResource582() {
            return Cache[582] ?? DecodeString(582, 13582, 37);
        }
        public static string StringResource583() {
            return Cache[583] ?? DecodeString(583, 13619, 45);
        }
        public static string StringResource584() {
            return Cache[584] ?? DecodeString(584, 13664, 9);
        }
        public static string StringResource585() {
            return Cache[585] ?? DecodeString(585, 13673, 53);
        }
        public static string StringResource586() {
            return Cache[586] ?? DecodeString(586, 13726, 30);
        }
        public static string StringResource587() {
            return Cache[587] ?? DecodeString(587, 13756, 36);
        }
        public static string StringResource588() {
            return Cache[588] ?? DecodeString(588, 13792, 50);
        }
        public static string StringResource589() {
            return Cache[589] ?? DecodeString(589, 13842, 49);
        }
        public static string StringResource590() {
            return Cache[590] ?? DecodeString(590, 13891, 20);
        }
        public static string StringResource591() {
            return Cache[591] ?? DecodeString(591, 13911, 25);
        }
        public static string StringResource592() {
            return Cache[592] ?? DecodeString(592, 13936, 50);
        }
        public static string StringResource593() {
            return Cache[593] ?? DecodeString(593, 13986, 34);
        }
        public static string StringResource594() {
            return Cache[594] ?? DecodeString(594, 14020, 11);
        }
        public static string StringResource595() {
            return Cache[595] ?? DecodeString(595, 14031, 16);
        }
        public static string StringResource596() {
            return Cache[596] ?? DecodeString(596, 14047, 22);
        }
        public static string StringResource597() {
            return Cache[597] ?? DecodeString(597, 14069, 27);
        }
        public static string StringResource598() {
            return Cache[598] ?? DecodeString(598, 14096, 2);
        }
        public static string StringResource599() {
            return Cache[599] ?? DecodeString(599, 14098, 24);
        }
        public static string StringResource600() {
            return Cache[600] ?? DecodeString(600, 14122, 2);
        }
        public static string StringResource601() {
            // Entries 601, 602 and 603 each have length 1 and start at 14124, 14125 and 14126.
            // Even a length of 1 moves the next start forward by one.
            return Cache[601] ?? DecodeString(601, 14124, 1);
        }
        public static string StringResource602() {
            return Cache[602] ?? DecodeString(602, 14125, 1);
        }
        public static string StringResource603() {
            return Cache[603] ?? DecodeString(603, 14126, 1);
        }
        public static string StringResource604() {
            return Cache[604] ?? DecodeString(604, 14127, 42);
        }
        public static string StringResource605() {
            return Cache[605] ?? DecodeString(605, 14169, 4);
        }
        public static string StringResource606() {
            return Cache[606] ?? DecodeString(606, 14173, 13);
        }
        public static string StringResource607() {
            return Cache[607] ?? DecodeString(607, 14186, 11);
        }
        public static string StringResource608() {
            return Cache[608] ?? DecodeString(608, 14197, 19);
        }
        public static string StringResource609() {
            return Cache[609] ?? DecodeString(609, 14216, 28);
        }
        public static string StringResource610() {
            return Cache[610] ?? DecodeString(610, 14244, 35);
        }
        public static string StringResource611() {
            return Cache[611] ?? DecodeString(611, 14279, 44);
        }
        public static string StringResource612() {
            return Cache[612] ?? DecodeString(612, 14323, 34);
        }
        public static string StringResource613() {
            return Cache[613] ?? DecodeString(613, 14357, 54);
        }
        public static string StringResource614() {
            return Cache[614] ?? DecodeString(614, 14411, 28);
        }
        public static string StringResource615() {
            return Cache[615] ?? DecodeString(615, 14439, 11);
        }
        public static string StringResource616() {
            return Cache[616] ?? DecodeString(616, 14450, 14);
        }
        public static string StringResource617() {
            return Cache[617] ?? DecodeString(617, 14464, 8);
        }
        public static string StringResource618() {
            return Cache[618] ?? DecodeString(618, 14472, 11);
        }
        public static string StringResource619() {
            return Cache[619] ?? DecodeString(619, 14483, 11);
        }
        public static string StringResource620() {
            return Cache[620] ?? DecodeString(620, 14494, 14);
        }
        public static string StringResource621() {
            return Cache[621] ?? DecodeString(621, 14508, 11);
        }
        public static string StringResource622() {
            return Cache[622] ?? DecodeString(622, 14519, 10);
        }
        public static string StringResource623() {
            return Cache[623] ?? DecodeString(623, 14529, 12);
        }
        public static string StringResource624() {
            return Cache[624] ?? DecodeString(624, 14541, 15);
        }
        public static string StringResource625() {
            return Cache[625] ?? DecodeString(625, 14556, 3);
        }
        public static string StringResource626() {
            return Cache[626] ?? DecodeString(626, 14559, 34);
        }
        public static string StringResource627() {
            return Cache[627] ?? DecodeString(627, 14593, 11);
        }
        public static string StringResource628() {
            return Cache[628] ?? DecodeString(628, 14604, 30);
        }
        public static string StringResource629() {
            return Cache[629] ?? DecodeString(629, 14634, 21);
        }
        public static string StringResource630() {
            return Cache[630] ?? DecodeString(630, 14655, 26);
        }
        public static string StringResource631() {
            return Cache[631] ?? DecodeString(631, 14681, 22);
        }
        public static string StringResource632() {
            return Cache[632] ?? DecodeString(632, 14703, 66);
        }
        public static string StringResource633() {
            return Cache[633] ?? DecodeString(633, 14769, 28);
        }
        public static string StringResource634() {
            return Cache[634] ?? DecodeString(634, 14797, 27);
        }
        public static string StringResource635() {
            return Cache[635] ?? DecodeString(635, 14824, 8);
        }
        public static string StringResource636() {
            return Cache[636] ?? DecodeString(636, 14832, 8);
        }
        public static string StringResource637() {
            return Cache[637] ?? DecodeString(637, 14840, 8);
        }
        public static string StringResource638() {
            return Cache[638] ?? DecodeString(638, 14848, 23);
        }
        public static string StringResource639() {
            return Cache[639] ?? DecodeString(639, 14871, 16);
        }
        public static string StringResource640() {
            return Cache[640] ?? DecodeString(640, 14887, 24);
        }
        public static string StringResource641() {
            return Cache[641] ?? DecodeString(641, 14911, 15);
        }
        public static string StringResource642() {
            return Cache[642] ?? DecodeString(642, 14926, 23);
        }
        public static string StringResource643() {
            return Cache[643] ?? DecodeString(643, 14949, 24);
        }
        public static string StringResource644() {
            return Cache[644] ?? DecodeString(644, 14973, 10);
        }
        public static string StringResource645() {
            return Cache[645] ?? DecodeString(645, 14983, 36);
        }
        public static string StringResource646() {
            return Cache[646] ?? DecodeString(646, 15019, 56);
        }
        public static string StringResource647() {
            return Cache[647] ?? DecodeString(647, 15075, 29);
        }
        public static string StringResource648() {
            return Cache[648] ?? DecodeString(648, 15104, 11);
        }
        public static string StringResource649() {
            return Cache[649] ?? DecodeString(649, 15115, 1);
        }
        public static string StringResource650() {
            return Cache[650] ?? DecodeString(650, 15116, 9);
        }
        public static string StringResource651() {
            return Cache[651] ?? DecodeString(651, 15125, 12);
        }
        public static string StringResource652() {
            return Cache[652] ?? DecodeString(652, 15137, 17);
        }
        public static string StringResource653() {
            return Cache[653] ?? DecodeString(653, 15154, 25);
        }
        public static string StringResource654() {
            return Cache[654] ?? DecodeString(654, 15179, 16);
        }
        public static string StringResource655() {
            return Cache[655] ?? DecodeString(655, 15195, 24);
        }
        public static string StringResource656() {
            return Cache[656] ?? DecodeString(656, 15219, 25);
        }
        public static string StringResource657() {
            return Cache[657] ?? DecodeString(657, 15244, 11);
        }
        public static string StringResource658() {
            return Cache[658] ?? DecodeString(658, 15255, 33);
        }
        public static string StringResource659() {
            return Cache[659] ?? DecodeString(659, 15288, 29);
        }
        public static string StringResource660() {
            return Cache[660] ?? DecodeString(660, 15317, 26);
        }
        public static string StringResource661() {
            return Cache[661] ?? DecodeString(661, 15343, 29);
        }
        public static string StringResource662() {
            return Cache[662] ?? DecodeString(662, 15372, 30);
        }
        public static string StringResource663() {
            return Cache[663] ?? DecodeString(663, 15402, 2);
        }
        public static string StringResource664() {
            return Cache[664] ?? DecodeString(664, 15404, 1);
        }
        public static string StringResource665() {
            return Cache[665] ?? DecodeString(665, 15405, 55);
        }
        public static string StringResource666() {
            return Cache[666] ?? DecodeString(666, 15460, 31);
        }
        public static string StringResource667() {
            return Cache[667] ?? DecodeString(667, 15491, 8);
        }
        public static string StringResource668() {
            return Cache[668] ?? DecodeString(668, 15499, 26);
        }
        public static string StringResource669() {
            return Cache[669] ?? DecodeString(669, 15525, 4);
        }
        public static string StringResource670() {
            return Cache[670] ?? DecodeString(670, 15529, 6);
        }
        public static string StringResource671() {
            return Cache[671] ?? DecodeString(671, 15535, 19);
        }
        public static string StringResource672() {
            return Cache[672] ?? DecodeString(672, 15554, 26);
        }
        public static string StringResource673() {
            return Cache[673] ?? DecodeString(673, 15580, 28);
        }
        public static string StringResource674() {
            return Cache[674] ?? DecodeString(674, 15608, 36);
        }
        public static string StringResource675() {
            return Cache[675] ?? DecodeString(675, 15644, 2);
        }
        public static string StringResource676() {
            return Cache[676] ?? DecodeString(676, 15646, 46);
        }
        public static string StringResource677() {
            return Cache[677] ?? DecodeString(677, 15692, 8);
        }
        public static string StringResource678() {
            return Cache[678] ?? DecodeString(678, 15700, 7);
        }
        public static string StringResource679() {
            return Cache[679] ?? DecodeString(679, 15707, 8);
        }
        public static string StringResource680() {
            return Cache[680] ?? DecodeString(680, 15715, 7);
        }
        public static string StringResource681() {
            return Cache[681] ?? DecodeString(681, 15722, 2);
        }
        public static string StringResource682() {
            return Cache[682] ?? DecodeString(682, 15724, 2);
        }
        public static string StringResource683() {
            return Cache[683] ?? DecodeString(683, 15726, 1);
        }
        public static string StringResource684() {
            return Cache[684] ?? DecodeString(684, 15727, 37);
        }
        public static string StringResource685() {
            return Cache[685] ?? DecodeString(685, 15764, 18);
        }
        public static string StringResource686() {
            return Cache[686] ?? DecodeString(686, 15782, 18);
        }
        public static string StringResource687() {
            return Cache[687] ?? DecodeString(687, 15800, 36);
        }
        public static string StringResource688() {
            return Cache[688] ?? DecodeString(688, 15836, 46);
        }
        public static string StringResource689() {
            return Cache[689] ?? DecodeString(689, 15882, 27);
        }
        public static string StringResource690() {
            return Cache[690] ?? DecodeString(690, 15909, 1);
        }
        public static string StringResource691() {
            return Cache[691] ?? DecodeString(691, 15910, 31);
        }
        public static string StringResource692() {
            return Cache[692] ?? DecodeString(692, 15941, 31);
        }
        public static string StringResource693() {
            return Cache[693] ?? DecodeString(693, 15972, 23);
        }
        public static string StringResource694() {
            return Cache[694] ?? DecodeString(694, 15995, 23);
        }
        public static string StringResource695() {
            return Cache[695] ?? DecodeString(695, 16018, 8);
        }
        public static string StringResource696() {
            return Cache[696] ?? DecodeString(696, 16026, 16);
        }
        public static string StringResource697() {
            return Cache[697] ?? DecodeString(697, 16042, 23);
        }
        public static string StringResource698() {
            return Cache[698] ?? DecodeString(698, 16065, 26);
        }
        public static string StringResource699() {
            return Cache[699] ?? DecodeString(699, 16091, 8);
        }
        public static string StringResource700() {
            return Cache[700] ?? DecodeString(700, 16099, 39);
        }
        public static string StringResource701() {
            return Cache[701] ?? DecodeString(701, 16138, 31);
        }
        public static string StringResource702() {
            return Cache[702] ?? DecodeString(702, 16169, 30);
        }
        public static string StringResource703() {
            return Cache[703] ?? DecodeString(703, 16199, 30);
        }
        public static string StringResource704() {
            return Cache[704] ?? DecodeString(704, 16229, 30);
        }
        public static string StringResource705() {
            return Cache[705] ?? DecodeString(705, 16259, 66);
        }
        public static string StringResource706() {
            return Cache[706] ?? DecodeString(706, 16325, 40);
        }
        public static string StringResource707() {
            return Cache[707] ?? DecodeString(707, 16365, 41);
        }
        public static string StringResource708() {
            return Cache[708] ?? DecodeString(708, 16406, 28);
        }
        public static string StringResource709() {
            return Cache[709] ?? DecodeString(709, 16434, 35);
        }
        public static string StringResource710() {
            return Cache[710] ?? DecodeString(710, 16469, 36);
        }
        public static string StringResource711() {
            return Cache[711] ?? DecodeString(711, 16505, 53);
        }
        public static string StringResource712() {
            return Cache[712] ?? DecodeString(712, 16558, 38);
        }
        public static string StringResource713() {
            return Cache[713] ?? DecodeString(713, 16596, 24);
        }
        public static string StringResource714() {
            return Cache[714] ?? DecodeString(714, 16620, 24);
        }
        public static string StringResource715() {
            return Cache[715] ?? DecodeString(715, 16644, 8);
        }
        public static string StringResource716() {
            return Cache[716] ?? DecodeString(716, 16652, 43);
        }
        public static string StringResource717() {
            return Cache[717] ?? DecodeString(717, 16695, 42);
        }
        public static string StringResource718() {
            return Cache[718] ?? DecodeString(718, 16737, 69);
        }
        public static string StringResource719() {
            return Cache[719] ?? DecodeString(719, 16806, 20);
        }
        public static string StringResource720() {
            return Cache[720] ?? DecodeString(720, 16826, 24);
        }
        public static string StringResource721() {
            return Cache[721] ?? DecodeString(721, 16850, 24);
        }
        public static string StringResource722() {
            return Cache[722] ?? DecodeString(722, 16874, 18);
        }
        public static string StringResource723() {
            return Cache[723] ?? DecodeString(723, 16892, 8);
        }
        public static string StringResource724() {
            return Cache[724] ?? DecodeString(724, 16900, 47);
        }
        public static string StringResource725() {
            // Entries 724 to 729 all have length 47, and 730 and 731 both have length 50. Equal
            // lengths do not mean shared data: each has its own start (16900, 16947, 16994, 17041,
            // 17088, 17135), exactly 47 apart.
            return Cache[725] ?? DecodeString(725, 16947, 47);
        }
        public static string StringResource726() {
            return Cache[726] ?? DecodeString(726, 16994, 47);
        }
        public static string StringResource727() {
            return Cache[727] ?? DecodeString(727, 17041, 47);
        }
        public static string StringResource728() {
            return Cache[728] ?? DecodeString(728, 17088, 47);
        }
        public static string StringResource729() {
            return Cache[729] ?? DecodeString(729, 17135, 47);
        }
        public static string StringResource730() {
            return Cache[730] ?? DecodeString(730, 17182, 50);
        }
        public static string StringResource731() {
            return Cache[731] ?? DecodeString(731, 17232, 50);
        }
        public static string StringResource732() {
            return Cache[732] ?? DecodeString(732, 17282, 28);
        }
        public static string StringResource733() {
            return Cache[733] ?? DecodeString(733, 17310, 36);
        }
        public static string StringResource734() {
            return Cache[734] ?? DecodeString(734, 17346, 35);
        }
        public static string StringResource735() {
            return Cache[735] ?? DecodeString(735, 17381, 16);
        }
        public static string StringResource736() {
            return Cache[736] ?? DecodeString(736, 17397, 12);
        }
        public static string StringResource737() {
            return Cache[737] ?? DecodeString(737, 17409, 20);
        }
        public static string StringResource738() {
            return Cache[738] ?? DecodeString(738, 17429, 13);
        }
        public static string StringResource739() {
            return Cache[739] ?? DecodeString(739, 17442, 20);
        }
        public static string StringResource740() {
            return Cache[740] ?? DecodeString(740, 17462, 33);
        }
        public static string StringResource741() {
            return Cache[741] ?? DecodeString(741, 17495, 30);
        }
        public static string StringResource742() {
            return Cache[742] ?? DecodeString(742, 17525, 34);
        }
        public static string StringResource743() {
            return Cache[743] ?? DecodeString(743, 17559, 11);
        }
        public static string StringResource744() {
            return Cache[744] ?? DecodeString(744, 17570, 10);
        }
        public static string StringResource745() {
            return Cache[745] ?? DecodeString(745, 17580, 24);
        }
        public static string StringResource746() {
            return Cache[746] ?? DecodeString(746, 17604, 1);
        }
        public static string StringResource747() {
            // This is the largest entry in this range, with a length of 768. It runs from 17605 to
            // 18373, where entry 748 begins. That is more than all forty entries from 412 to 451
            // together, which span only 530 (7776 to 8306).
            return Cache[747] ?? DecodeString(747, 17605, 768);
        }
        public static string StringResource748() {
            // This is the last entry. 18373 plus 2 gives 18375, the furthest position that any
            // accessor here reaches. A new entry placed after this one would start at 18375.
            return Cache[748] ?? DecodeString(748, 18373, 2);
        }
    }
}
