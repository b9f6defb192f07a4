using System;
using System.Text;

namespace AppleTvRemote
{
    /// <summary>
    /// One Companion frame: a type byte, a 3-byte big-endian payload length, then the payload.
    /// </summary>
    internal sealed class Frame
    {
        public byte Version;

        public byte[] Payload;

        /// <summary>
        /// Reads the frame at the start of buffer. False with consumed 0 while the frame is still
        /// incomplete; otherwise consumed is the frame's whole length.
        /// </summary>
        public static bool TryParse(byte[] buffer, int length, out Frame frame, out int consumed)
        {
            frame = null;
            consumed = 0;
            if (buffer == null || length < 4)
            {
                return false;
            }
            int payloadLength = (buffer[1] << 16) | (buffer[2] << 8) | buffer[3];
            if (length - 4 < payloadLength)
            {
                return false;
            }
            byte[] payload = new byte[payloadLength];
            Array.Copy(buffer, 4, payload, 0, payloadLength);
            frame = new Frame { Version = buffer[0], Payload = payload };
            consumed = 4 + payloadLength;
            return true;
        }

        /// <summary>
        /// The pair-setup start frame (type 3): TLV method 0 and state 1 under the same payload
        /// and flag keys as PayloadCodec.EncodeFinalFrame.
        /// </summary>
        public static byte[] LoadDefaultFrame()
        {
            byte[] frame = PayloadCodec.EncodeFinalFrame(TlvCodec.Serialize(new TlvEntry(0, new byte[] { 0 }), new TlvEntry(6, new byte[] { 1 })));
            frame[0] = 3;
            return frame;
        }

        public static string ToHex(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            if (bytes != null)
            {
                foreach (byte b in bytes)
                {
                    builder.Append(b.ToString("x2"));
                }
            }
            return builder.ToString();
        }
    }
}
