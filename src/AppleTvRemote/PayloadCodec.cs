/*
 * Encodes request messages and transport frames in a compact binary format in which every value
 * starts with a one-byte marker, and decodes values back from that format. Each request builder
 * fills a four-entry map (command, identifier, a type number, a content map) and passes it to
 * WriteValue. WriteValue dispatches on runtime type to WriteString, WriteBytes, WriteInteger, or
 * to recursive list and map writing. The frame encoders wrap a byte payload in a small map and
 * then prefix a four-byte header through BuildFrame. Decoding runs the other way: DecodeValue
 * walks the markers with ReadValue and keeps a per-call reference table that later markers can
 * point back into, while DecodePayload searches for a fixed byte pattern and reads the byte string
 * that follows it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Resources;

namespace AppleTvRemote
{
    /// <summary>
    /// Holds no static state: every call builds its own buffer or reference table, so calls share
    /// nothing.
    /// </summary>
    internal static class PayloadCodec
    {
        /// <summary>
        /// The content is an empty map, so the encoding starts with 0xe4 for the four top-level
        /// entries and the empty content is written as 0xe0.
        /// </summary>
        public static byte[] EncodeEmptyRequest(int identifier)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.en());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);
            body.Add(TextTable.EJ(), new Dictionary<string, object>());
            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// A press is sent as integer 1 (marker 0x09) and a release as 2 (marker 0x0a). The keyCode
        /// goes through WriteInteger, so codes up to 39 take one byte and larger codes get a width
        /// marker first.
        /// </summary>
        public static byte[] EncodeKeyRequest(int identifier, int keyCode, bool pressed)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.Hk());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);

            var values = new Dictionary<string, object>();
            values.Add(TextTable.HL(), pressed ? 1 : 2);
            values.Add(TextTable.Hk(), keyCode);
            body.Add(TextTable.EJ(), values);

            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// This is the only fixed builder whose type entry is 1 rather than 2. The timestamp is a
        /// ulong written in the narrowest integer width that holds it.
        /// </summary>
        public static byte[] EncodeSessionRequest(int identifier, ulong timestamp, int method, int level, int phase)
        {
            var values = new Dictionary<string, object>();
            values.Add(TextTable.Hl(), timestamp);
            values.Add(TextTable.HM(), 1);
            values.Add(TextTable.Hm(), method);
            values.Add(TextTable.HN(), level);
            values.Add(TextTable.Hn(), phase);

            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.HO());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 1);
            body.Add(TextTable.EJ(), values);

            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// The frame payload is a two-entry map (0xe2): the tlv as a byte string, then a second key
        /// whose value byte 0x0c is integer 4 in WriteInteger's small form (0x08 + 4). It is framed
        /// with opcode 5.
        /// </summary>
        public static byte[] EncodeDataFrame(byte[] tlv)
        {
            List<byte> data = new List<byte>();
            data.Add(0xe2);
            WriteString(data, TextTable.Ho());
            WriteBytes(data, tlv);
            WriteString(data, TextTable.HP());
            data.Add(0x0c);
            return BuildFrame(5, data.ToArray());
        }

        /// <summary>
        /// This is a single-entry map (0xe1) holding only the tlv, framed with opcode 6.
        /// </summary>
        public static byte[] EncodeAckFrame(byte[] tlv)
        {
            return BuildFrame(6, WrapPayload(tlv));
        }

        private static byte[] WrapPayload(byte[] tlv)
        {
            List<byte> data = new List<byte> { 0xe1 };
            WriteString(data, TextTable.Ho());
            WriteBytes(data, tlv);
            return data.ToArray();
        }

        /// <summary>
        /// Built like EncodeDataFrame but with a different second key, the value byte 0x09 (integer
        /// 1) and opcode 4.
        /// </summary>
        public static byte[] EncodeFinalFrame(byte[] tlv)
        {
            List<byte> data = new List<byte>();
            data.Add(0xe2);
            WriteString(data, TextTable.Ho());
            WriteBytes(data, tlv);
            WriteString(data, TextTable.Hq());
            data.Add(0x09);
            return BuildFrame(4, data.ToArray());
        }

        /// <summary>
        /// The header is the opcode followed by the payload length as a 24-bit big-endian number,
        /// unlike the little-endian lengths inside payloads. A 300-byte payload gives the opcode,
        /// then 0x00, 0x01, 0x2c.
        /// </summary>
        private static byte[] BuildFrame(byte opcode, byte[] payload)
        {
            // A null payload yields a bare four-byte header with length zero.
            if (payload == null) payload = new byte[0];
            byte[] packet = new byte[payload.Length + 4];
            packet[0] = opcode;
            packet[1] = (byte)((payload.Length >> 16) & 0xff);
            packet[2] = (byte)((payload.Length >> 8) & 0xff);
            packet[3] = (byte)(payload.Length & 0xff);
            Array.Copy(payload, 0, packet, 4, payload.Length);
            return packet;
        }

        public static byte[] EncodeTimedRequest(int identifier, ulong token)
        {
            var values = new Dictionary<string, object>();
            values.Add(TextTable.Hr(), TextTable.HS());
            values.Add(TextTable.Hs(), token);

            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.HR());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);
            body.Add(TextTable.EJ(), values);

            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        public static byte[] EncodeProbeRequest(int identifier)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.fL());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);
            body.Add(TextTable.EJ(), new Dictionary<string, object>());
            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        public static byte[] EncodeInfoRequest(int identifier)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.fl());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);

            var values = new Dictionary<string, object>();
            values.Add(TextTable.HT(), TextTable.Ht());

            body.Add(TextTable.EJ(), values);
            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// General form of the fixed request builders, where the caller supplies the command and
        /// type. A null content becomes an empty map, so the fourth entry is always written.
        /// </summary>
        public static byte[] EncodeMessage(string command, int type, int identifier, Dictionary<string, object> content)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), command);
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), type);
            body.Add(TextTable.EJ(), content ?? new Dictionary<string, object>());

            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// Each call starts a fresh reference table, so back-references cannot reach values from an
        /// earlier message, and the top-level marker is discarded. Only the first complete value is
        /// read, and any bytes after it are ignored.
        /// </summary>
        public static object DecodeValue(byte[] data)
        {
            if (data == null) throw new ApplicationException(TextTable.Hv());
            int index = 0;
            var references = new List<object>();
            int marker;
            return ReadValue(data, ref index, references, out marker);
        }

        /// <summary>
        /// The name entry is added only when it is given, so the content map has one or two
        /// entries.
        /// </summary>
        public static byte[] EncodeNamedStringRequest(int identifier, string link, string name = null)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.Hx());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);
            var values = new Dictionary<string, object>();
            // A null link is written as the empty string (marker 0x40), not as a null marker.
            values.Add(TextTable.Hy(), link ?? string.Empty);
            if (name != null) values.Add(TextTable.HY(), name);
            body.Add(TextTable.EJ(), values);
            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// Only the listed runtime types are accepted. Other types, such as short, float or
        /// non-generic collections, reach the exception at the end.
        /// </summary>
        private static void WriteValue(List<byte> buffer, object value)
        {
            if (value == null)
            {
                // Null is written as 0x04, which ReadValue reads back as null.
                buffer.Add(0x04);
                return;
            }

            if (value is string)
            {
                WriteString(buffer, (string)value);
                return;
            }

            if (value is byte[])
            {
                WriteBytes(buffer, (byte[])value);
                return;
            }

            if (value is int)
            {
                // The int is widened to ulong, so WriteInteger can choose the narrowest form.
                WriteInteger(buffer, (ulong)(int)value);
                return;
            }

            if (value is long)
            {
                long number = (long)value;
                if (number < 0)
                {
                    // The value -1 has its own one-byte marker, 0x07. Any other negative long is
                    // rejected, because WriteInteger handles only unsigned values.
                    if (number == -1)
                    {
                        buffer.Add(0x07);
                        return;
                    }

                    throw new ApplicationException(TextTable.HU());
                }

                WriteInteger(buffer, (ulong)number);
                return;
            }

            if (value is ulong)
            {
                WriteInteger(buffer, (ulong)value);
                return;
            }

            if (value is bool)
            {
                // True is written as 0x01 and false as 0x02, matching ReadValue.
                buffer.Add((bool)value ? (byte)0x01 : (byte)0x02);
                return;
            }

            if (value is double)
            {
                // Marker 0x36 is followed by the eight IEEE bytes in little-endian order;
                // reversing on big-endian hosts keeps the byte order the same on every machine.
                buffer.Add(0x36);
                byte[] bytes = BitConverter.GetBytes((double)value);
                if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
                buffer.AddRange(bytes);
                return;
            }

            var list = value as List<object>;
            if (list != null)
            {
                // A list of under 15 items puts its count in the marker's low nibble, so 3 items
                // give 0xd3. From 15 items up, 0xdf opens an open-ended list that the trailing
                // 0x03 closes, as ReadValue expects when the nibble is 15.
                if (list.Count >= 0x0f) buffer.Add(0xdf);
                else buffer.Add((byte)(0xd0 + list.Count));
                for (int i = 0; i < list.Count; i++) WriteValue(buffer, list[i]);
                if (list.Count >= 0x0f) buffer.Add(0x03);
                return;
            }

            var map = value as Dictionary<string, object>;
            if (map != null)
            {
                // Maps have no open-ended form here, so 15 or more entries are refused. Otherwise
                // a two-entry map starts with 0xe2 and is followed by key string, value, key
                // string, value.
                if (map.Count >= 0x0f) throw new ApplicationException(TextTable.Hu());
                buffer.Add((byte)(0xe0 + map.Count));
                foreach (var kvp in map)
                {
                    WriteString(buffer, kvp.Key);
                    WriteValue(buffer, kvp.Value);
                }
                return;
            }

            throw new ApplicationException(TextTable.HV() + value.GetType().FullName);
        }

        /// <summary>
        /// Reads one value starting at index and advances index past it. It reports the marker byte
        /// through marker, so an enclosing container can spot the 0x03 end marker and decide
        /// whether the item joins the reference table.
        /// </summary>
        private static object ReadValue(byte[] data, ref int index, List<object> references, out int marker)
        {
            // Running past the end of the data is an error, not an implicit terminator.
            if (index >= data.Length) throw new ApplicationException(TextTable.HW());
            marker = data[index++];
            if (marker == 0x01) return true;
            if (marker == 0x02) return false;
            // Marker 0x03 returns null here; only the enclosing container's check on the marker
            // turns it into an end signal.
            if (marker == 0x03) return null;
            if (marker == 0x04) return null;
            if (marker == 0x07) return -1;
            // Small integers live in the marker itself: 0x08 to 0x2f stand for 0 to 39, so 0x0f
            // reads as 7. This mirrors WriteInteger's first branch.
            if (marker >= 0x08 && marker <= 0x2f) return marker - 0x08;
            if (marker == 0x30)
            {
                EnsureAvailable(data, index, 1);
                return (int)data[index++];
            }

            // Multi-byte integers are little-endian, so 0x31 0x00 0x01 reads as 256.
            if (marker == 0x31)
            {
                EnsureAvailable(data, index, 2);
                int number = data[index] | (data[index + 1] << 8);
                index += 2;
                return number;
            }

            if (marker == 0x32)
            {
                EnsureAvailable(data, index, 4);
                int number = data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24);
                index += 4;
                return number;
            }

            // Eight-byte values come back as ulong, while the narrower forms come back as int.
            // Callers therefore see different boxed types depending on the magnitude that was
            // sent.
            if (marker == 0x33)
            {
                EnsureAvailable(data, index, 8);
                ulong output = data[index] | ((ulong)data[index + 1] << 8) |
                               ((ulong)data[index + 2] << 16) | ((ulong)data[index + 3] << 24) |
                               ((ulong)data[index + 4] << 32) | ((ulong)data[index + 5] << 40) |
                               ((ulong)data[index + 6] << 48) | ((ulong)data[index + 7] << 56);
                index += 8;
                return output;
            }

            // Short strings carry their byte length in the marker: 0x40 to 0x60 cover 0 to 32
            // bytes, so 0x45 is followed by five UTF-8 bytes.
            if (marker >= 0x40 && marker <= 0x60)
            {
                int length = marker - 0x40;
                EnsureAvailable(data, index, length);
                string output = Encoding.UTF8.GetString(data, index, length);
                index += length;
                return output;
            }

            // Longer strings put an explicit little-endian length of one byte (0x61) or two bytes
            // (0x62) before the text.
            if (marker == 0x61)
            {
                EnsureAvailable(data, index, 1);
                int length = data[index++];
                EnsureAvailable(data, index, length);
                string output = Encoding.UTF8.GetString(data, index, length);
                index += length;
                return output;
            }

            if (marker == 0x62)
            {
                EnsureAvailable(data, index, 2);
                int length = data[index] | (data[index + 1] << 8);
                index += 2;
                EnsureAvailable(data, index, length);
                string output = Encoding.UTF8.GetString(data, index, length);
                index += length;
                return output;
            }

            // Byte strings use the same scheme starting at 0x70: lengths 0 to 32 sit in the
            // marker, and 0x91, 0x92 and 0x93 carry 1-, 2- and 4-byte little-endian lengths.
            if (marker >= 0x70 && marker <= 0x90)
            {
                int length = marker - 0x70;
                EnsureAvailable(data, index, length);
                byte[] output = new byte[length];
                Array.Copy(data, index, output, 0, length);
                index += length;
                return output;
            }

            if (marker == 0x91)
            {
                EnsureAvailable(data, index, 1);
                int length = data[index++];
                EnsureAvailable(data, index, length);
                byte[] output = new byte[length];
                Array.Copy(data, index, output, 0, length);
                index += length;
                return output;
            }

            if (marker == 0x92)
            {
                EnsureAvailable(data, index, 2);
                int length = data[index] | (data[index + 1] << 8);
                index += 2;
                EnsureAvailable(data, index, length);
                byte[] output = new byte[length];
                Array.Copy(data, index, output, 0, length);
                index += length;
                return output;
            }

            if (marker == 0x93)
            {
                EnsureAvailable(data, index, 4);
                int length = data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24);
                index += 4;
                EnsureAvailable(data, index, length);
                byte[] output = new byte[length];
                Array.Copy(data, index, output, 0, length);
                index += length;
                return output;
            }

            // For back-references, 0xa0+n returns the n-th entry of the reference table built so
            // far, so 0xa2 gives the third entry, and 0xc1 takes n from the next byte. An index
            // not yet in the table yields null rather than an error.
            if (marker >= 0xa0 && marker <= 0xc0)
            {
                int target = marker - 0xa0;
                if (target >= 0 && target < references.Count) return references[target];
                return null;
            }

            if (marker == 0xc1)
            {
                EnsureAvailable(data, index, 1);
                int target = data[index++];
                if (target >= 0 && target < references.Count) return references[target];
                return null;
            }

            // The low nibble is the item count. A nibble of 15 means open-ended: the count is
            // never decremented, and the loop runs until an item with marker 0x03 appears. A 0x03
            // item inside a counted list also ends the list early.
            if ((marker & 0xf0) == 0xd0)
            {
                var list = new List<object>();
                int count = marker & 0x0f;
                while (count > 0)
                {
                    if (count != 15) count--;
                    int itemMarker;
                    object item = ReadValue(data, ref index, references, out itemMarker);
                    if (itemMarker == 0x03) return list;
                    // Only items whose marker passes IsReferenceable are appended, so reference
                    // numbers count strings, byte strings and multi-byte numbers in the order they
                    // are met. The table is shared through the recursion, so nested containers add
                    // to the same numbering.
                    if (IsReferenceable(itemMarker)) references.Add(item);
                    list.Add(item);
                }

                return list;
            }

            // Maps follow the same count rules as lists but read a key and then a value for each
            // entry. A 0x03 in key position ends the map.
            if ((marker & 0xf0) == 0xe0)
            {
                var map = new Dictionary<string, object>();
                int count = marker & 0x0f;
                while (count > 0)
                {
                    if (count != 15) count--;
                    int keyMarker;
                    object keyValue = ReadValue(data, ref index, references, out keyMarker);
                    if (keyMarker == 0x03) return map;
                    if (IsReferenceable(keyMarker)) references.Add(keyValue);
                    // Keys are converted with ToString, so an integer key becomes its text form
                    // and a null key becomes the empty string. A repeated key overwrites the
                    // earlier value.
                    string key = keyValue == null ? string.Empty : keyValue.ToString();
                    int valueMarker;
                    object item = ReadValue(data, ref index, references, out valueMarker);
                    if (IsReferenceable(valueMarker)) references.Add(item);
                    map[key] = item;
                }

                return map;
            }

            throw new ApplicationException(TextTable.Hw() + marker.ToString(TextTable.gD()));
        }

        /// <summary>
        /// The check is written as index &gt; Length - count rather than index + count &gt; Length,
        /// so a large four-byte length cannot overflow it. A negative count is rejected outright.
        /// </summary>
        private static void EnsureAvailable(byte[] data, int index, int count)
        {
            if (count < 0 || index < 0 || index > data.Length - count) throw new ApplicationException(TextTable.HW());
        }

        /// <summary>
        /// Decides which decoded values join the reference table. Constants, small integers,
        /// reference markers and containers are excluded; strings, byte strings, multi-byte
        /// integers and any other markers are included.
        /// </summary>
        private static bool IsReferenceable(int marker)
        {
            // Marker 0x03 ends a container.
            if (marker == 0x00 || marker == 0x01 || marker == 0x02 || marker == 0x03 || marker == 0x04 || marker == 0x07) return false;
            if (marker >= 0x08 && marker <= 0x2f) return false;
            if (marker >= 0xa0 && marker <= 0xc4) return false;
            if ((marker & 0xf0) == 0xd0 || (marker & 0xf0) == 0xe0) return false;
            return true;
        }

        /// <summary>
        /// Picks the narrowest form: 0 to 39 in the marker byte, otherwise 1, 2, 4 or 8
        /// little-endian bytes after 0x30 to 0x33. For example, 7 becomes 0x0f and 300 becomes 0x31
        /// 0x2c 0x01.
        /// </summary>
        private static void WriteInteger(List<byte> buffer, ulong value)
        {
            if (value <= 39)
            {
                buffer.Add((byte)(0x08 + value));
                return;
            }

            if (value < 0x100)
            {
                buffer.Add(0x30);
                buffer.Add((byte)value);
                return;
            }

            if (value < 0x00010000)
            {
                buffer.Add(0x31);
                buffer.Add((byte)value);
                buffer.Add((byte)(value >> 8));
                return;
            }

            if (value < 0x0000000100000000)
            {
                buffer.Add(0x32);
                buffer.Add((byte)value);
                buffer.Add((byte)(value >> 8));
                buffer.Add((byte)(value >> 16));
                buffer.Add((byte)(value >> 24));
                return;
            }

            buffer.Add(0x33);
            buffer.Add((byte)value);
            buffer.Add((byte)(value >> 8));
            buffer.Add((byte)(value >> 16));
            buffer.Add((byte)(value >> 24));
            buffer.Add((byte)(value >> 32));
            buffer.Add((byte)(value >> 40));
            buffer.Add((byte)(value >> 48));
            buffer.Add((byte)(value >> 56));
        }

        /// <summary>
        /// Null becomes the empty string, and length is counted in UTF-8 bytes, not characters. Up
        /// to 32 bytes fit in the marker (0x40 + length), up to 255 use 0x61 plus one length byte,
        /// and up to 65535 use 0x62 plus a two-byte little-endian length. Anything longer throws.
        /// </summary>
        private static void WriteString(List<byte> buffer, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            if (bytes.Length <= 32)
            {
                buffer.Add((byte)(0x40 + bytes.Length));
                buffer.AddRange(bytes);
                return;
            }

            if (bytes.Length <= 255)
            {
                buffer.Add(0x61);
                buffer.Add((byte)bytes.Length);
                buffer.AddRange(bytes);
                return;
            }

            if (bytes.Length <= 65535)
            {
                buffer.Add(0x62);
                buffer.Add((byte)(bytes.Length & 0xff));
                buffer.Add((byte)((bytes.Length >> 8) & 0xff));
                buffer.AddRange(bytes);
                return;
            }

            throw new ApplicationException(TextTable.HX());
        }

        /// <summary>
        /// Uses the same command as EncodeNamedStringRequest but sends only the HY entry. A null
        /// appId is written as the empty string.
        /// </summary>
        public static byte[] EncodeStringRequest(int identifier, string appId)
        {
            var body = new Dictionary<string, object>();
            body.Add(TextTable.HK(), TextTable.Hx());
            body.Add(TextTable.fN(), identifier);
            body.Add(TextTable.fO(), 2);
            var values = new Dictionary<string, object>();
            values.Add(TextTable.HY(), appId ?? string.Empty);
            body.Add(TextTable.EJ(), values);
            List<byte> buffer = new List<byte>();
            WriteValue(buffer, body);
            return buffer.ToArray();
        }

        /// <summary>
        /// Null becomes an empty byte string (marker 0x70). Up to 31 bytes the length sits in the
        /// marker, up to 255 it follows 0x91, and up to 65535 it follows 0x92 in little-endian
        /// order; longer arrays throw. The 0x93 form that ReadValue accepts is never written.
        /// </summary>
        private static void WriteBytes(List<byte> buffer, byte[] bytes)
        {
            if (bytes == null) bytes = new byte[0];
            if (bytes.Length <= 31) buffer.Add((byte)(0x70 + bytes.Length));
            else if (bytes.Length <= 255)
            {
                buffer.Add(0x91);
                buffer.Add((byte)bytes.Length);
            }
            else if (bytes.Length <= 65535)
            {
                buffer.Add(0x92);
                buffer.Add((byte)(bytes.Length & 0xff));
                buffer.Add((byte)((bytes.Length >> 8) & 0xff));
            }
            else throw new ApplicationException(TextTable.HZ());

            buffer.AddRange(bytes);
        }

        /// <summary>
        /// Reads only a byte-string value at index, with its own bounds checks, and advances index
        /// past it. Any other marker is an error.
        /// </summary>
        private static byte[] ReadBytes(byte[] data, ref int index)
        {
            if (index >= data.Length) throw new ApplicationException(TextTable.Hz());
            int marker = data[index++];
            int length;
            if (marker >= 0x70 && marker <= 0x8f) length = marker - 0x70;
            else if (marker == 0x91)
            {
                if (index >= data.Length) throw new ApplicationException(TextTable.hA());
                length = data[index++];
            }
            else if (marker == 0x92)
            {
                if (index + 1 >= data.Length) throw new ApplicationException(TextTable.ha());
                length = data[index] | (data[index + 1] << 8);
                index += 2;
            }
            else throw new ApplicationException(TextTable.hB() + marker.ToString(TextTable.gD()));
            if (index + length > data.Length) throw new ApplicationException(TextTable.hb());
            byte[] output = new byte[length];
            Array.Copy(data, index, output, 0, length);
            index += length;
            return output;
        }

        /// <summary>
        /// Searches from the start for the first occurrence of a fixed four-byte pattern and
        /// decodes the byte string right after it, ignoring any later matches. The loop bound
        /// requires at least one byte after the pattern, and data without the pattern throws.
        /// </summary>
        public static byte[] DecodePayload(byte[] data)
        {
            if (data == null) throw new ApplicationException(TextTable.Hp());
            for (int i = 0; i + 4 < data.Length; i++)
            {
                if (data[i] != 0x43 || data[i + 1] != 0x5f || data[i + 2] != 0x70 || data[i + 3] != 0x64) continue;
                int index = i + 4;
                return ReadBytes(data, ref index);
            }

            throw new ApplicationException(TextTable.HQ());
        }
    }
}
