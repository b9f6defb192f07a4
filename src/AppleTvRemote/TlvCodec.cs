/*
 * Encodes and decodes records made of a tag byte, a one-byte length and the value. Serialize
 * splits a value longer than 255 bytes into consecutive records with the same tag, and Parse joins
 * every record of a tag back together in arrival order. A 300-byte value therefore travels as 255
 * plus 45 bytes and comes back whole.
 */
using System;
using System.Collections.Generic;
using Resources;

namespace AppleTvRemote
{
	internal static class TlvCodec
	{
		public static Dictionary<byte, byte[]> Parse(byte[] data)
		{
			Dictionary<byte, List<byte>> pieces = new Dictionary<byte, List<byte>>();
			if (data == null)
			{
				return new Dictionary<byte, byte[]>();
			}
			int offset = 0;
			// A single trailing byte with no length byte is silently ignored; a length that runs
			// past the end throws.
			while (offset + 2 <= data.Length)
			{
				byte tag = data[offset++];
				int length = data[offset++];
				if (offset + length > data.Length)
				{
					throw new ApplicationException(TextTable.He());
				}
				// A repeated tag appends to the earlier value, even when the records are not
				// adjacent.
				if (!pieces.TryGetValue(tag, out var bytes))
				{
					bytes = new List<byte>();
					pieces[tag] = bytes;
				}
				for (int i = 0; i < length; i++)
				{
					bytes.Add(data[offset + i]);
				}
				offset += length;
			}
			Dictionary<byte, byte[]> result = new Dictionary<byte, byte[]>();
			foreach (KeyValuePair<byte, List<byte>> entry in pieces)
			{
				result[entry.Key] = entry.Value.ToArray();
			}
			return result;
		}

		public static byte[] Serialize(params TlvEntry[] entries)
		{
			List<byte> output = new List<byte>();
			if (entries == null)
			{
				return output.ToArray();
			}
			for (int i = 0; i < entries.Length; i++)
			{
				TlvEntry entry = entries[i];
				if (entry == null)
				{
					continue;
				}
				byte[] value = entry.Value ?? new byte[0];
				int offset = 0;
				// An empty value still emits its tag and a zero length.
				if (value.Length == 0)
				{
					output.Add(entry.Tag);
					output.Add(0);
					continue;
				}
				while (offset < value.Length)
				{
					int length = value.Length - offset;
					if (length > 255)
					{
						length = 255;
					}
					output.Add(entry.Tag);
					output.Add((byte)length);
					for (int j = 0; j < length; j++)
					{
						output.Add(value[offset + j]);
					}
					offset += length;
				}
			}
			return output.ToArray();
		}
	}
}
