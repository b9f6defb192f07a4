using System;
using System.Collections.Generic;
using Resources;

namespace AppleTvRemote
{
	internal static class TlvCodec
	{
		public static Dictionary<byte, byte[]> Parse(byte[] data)
		{
			Dictionary<byte, List<byte>> dictionary = new Dictionary<byte, List<byte>>();
			if (data == null)
			{
				return new Dictionary<byte, byte[]>();
			}
			int num = 0;
			// A trailing single byte is ignored; a declared length past the end throws.
			while (num + 2 <= data.Length)
			{
				byte b = data[num++];
				int num2 = data[num++];
				if (num + num2 > data.Length)
				{
					throw new ApplicationException(TextTable.He());
				}
				// Repeated tags are joined in order, which reverses Serialize's splitting of long
				// values.
				if (!dictionary.TryGetValue(b, out var value))
				{
					value = new List<byte>();
					dictionary[b] = value;
				}
				for (int i = 0; i < num2; i++)
				{
					value.Add(data[num + i]);
				}
				num += num2;
			}
			Dictionary<byte, byte[]> dictionary2 = new Dictionary<byte, byte[]>();
			foreach (KeyValuePair<byte, List<byte>> item in dictionary)
			{
				dictionary2[item.Key] = item.Value.ToArray();
			}
			return dictionary2;
		}

		public static byte[] Serialize(params TlvEntry[] entries)
		{
			List<byte> list = new List<byte>();
			if (entries == null)
			{
				return list.ToArray();
			}
			for (int i = 0; i < entries.Length; i++)
			{
				TlvEntry tlvEntry = entries[i];
				if (tlvEntry == null)
				{
					continue;
				}
				byte[] array = tlvEntry.Value ?? new byte[0];
				int num = 0;
				// An empty value still emits tag and zero length so the tag is present on parse.
				if (array.Length == 0)
				{
					list.Add(tlvEntry.Tag);
					list.Add(0);
					continue;
				}
				while (num < array.Length)
				{
					int num2 = array.Length - num;
					// Lengths are one byte, so values are split into 255-byte pieces under the
					// same tag; 300 bytes become 255 plus 45.
					if (num2 > 255)
					{
						num2 = 255;
					}
					list.Add(tlvEntry.Tag);
					list.Add((byte)num2);
					for (int j = 0; j < num2; j++)
					{
						list.Add(array[num + j]);
					}
					num += num2;
				}
			}
			return list.ToArray();
		}
	}
}
