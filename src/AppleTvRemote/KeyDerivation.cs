using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Resources;

namespace AppleTvRemote
{
	/// <summary>
	/// HKDF-style extract then expand with HMAC-SHA512.
	/// </summary>
	internal static class KeyDerivation
	{
		public static byte[] DeriveKey(byte[] sharedInput, string salt, string info, int length)
		{
			if (sharedInput == null)
			{
				throw new ArgumentNullException(TextTable.Hd());
			}
			if (length <= 0)
			{
				throw new ArgumentOutOfRangeException(TextTable.HE());
			}
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(salt ?? string.Empty);
			byte[] bytes2 = System.Text.Encoding.UTF8.GetBytes(info ?? string.Empty);
			return Expand(Extract(bytes, sharedInput), bytes2, length);
		}

		public static byte[] DeriveKeyBytes(byte[] sharedInput, byte[] salt, byte[] info, int length)
		{
			if (sharedInput == null)
			{
				throw new ArgumentNullException(TextTable.Hd());
			}
			if (length <= 0)
			{
				throw new ArgumentOutOfRangeException(TextTable.HE());
			}
			return Expand(Extract(salt ?? new byte[0], sharedInput), info ?? new byte[0], length);
		}

		private static byte[] Extract(byte[] key, byte[] message)
		{
			// An empty salt becomes 64 zero bytes, the HMAC-SHA512 block size.
			if (key == null || key.Length == 0)
			{
				key = new byte[64];
			}
			using (HMACSHA512 hMACSHA = new HMACSHA512(key))
			{
				return hMACSHA.ComputeHash(message);
			}
		}

		private static byte[] Expand(byte[] pseudoRandomKey, byte[] info, int length)
		{
			List<byte> list = new List<byte>();
			byte[] array = new byte[0];
			byte b = 1;
			// Each round yields 64 bytes; 32 bytes take one round. Counter b is a byte, so past
			// 255 rounds it wraps and repeats blocks.
			while (list.Count < length)
			{
				List<byte> list2 = new List<byte>();
				if (array.Length != 0)
				{
					list2.AddRange(array);
				}
				if (info != null && info.Length != 0)
				{
					list2.AddRange(info);
				}
				list2.Add(b);
				using (HMACSHA512 hMACSHA = new HMACSHA512(pseudoRandomKey))
				{
					array = hMACSHA.ComputeHash(list2.ToArray());
				}
				list.AddRange(array);
				b++;
			}
			byte[] array2 = new byte[length];
			for (int i = 0; i < length; i++)
			{
				array2[i] = list[i];
			}
			return array2;
		}
	}
}
