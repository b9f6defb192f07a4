/*
 * Derives keys with an HKDF-style scheme over HMAC-SHA512. Extract condenses the shared input
 * under the salt into a pseudo-random key, and Expand stretches that key with the info bytes to
 * the requested length. DeriveKey takes salt and info as UTF-8 strings and DeriveKeyBytes takes
 * them as raw bytes; both treat a null salt or info as empty.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Resources;

namespace AppleTvRemote
{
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
			byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(salt ?? string.Empty);
			byte[] infoBytes = System.Text.Encoding.UTF8.GetBytes(info ?? string.Empty);
			// The salt keys the HMAC and the shared input is the hashed message, so swapping the
			// two arguments gives a different key.
			return Expand(Extract(saltBytes, sharedInput), infoBytes, length);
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
			// A null or empty salt is replaced with a fixed 64-byte key, so HMACSHA512 still gets
			// a key.
			if (key == null || key.Length == 0)
			{
				key = new byte[64];
			}
			using (HMACSHA512 hmac = new HMACSHA512(key))
			{
				return hmac.ComputeHash(message);
			}
		}

		private static byte[] Expand(byte[] pseudoRandomKey, byte[] info, int length)
		{
			List<byte> output = new List<byte>();
			byte[] block = new byte[0];
			byte counter = 1;
			// Each round yields 64 bytes; 32 bytes take one round. The counter is a byte, so past
			// 255 rounds it wraps and repeats blocks.
			while (output.Count < length)
			{
				// Each round hashes the previous block, then info, then the counter byte; the
				// first round has no previous block.
				List<byte> input = new List<byte>();
				if (block.Length != 0)
				{
					input.AddRange(block);
				}
				if (info != null && info.Length != 0)
				{
					input.AddRange(info);
				}
				input.Add(counter);
				using (HMACSHA512 hmac = new HMACSHA512(pseudoRandomKey))
				{
					block = hmac.ComputeHash(input.ToArray());
				}
				output.AddRange(block);
				counter++;
			}
			// The last round usually overshoots: for length 100, two rounds give 128 bytes and
			// only the first 100 are copied.
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = output[i];
			}
			return result;
		}
	}
}
