using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Resources;

namespace AppleTvRemote
{
	/// <summary>
	/// Client side of the setup handshake: makes a fresh Ed25519 key pair per instance, sends name
	/// and public key signed and encrypted under keys derived from the identity bytes, then checks
	/// the peer's signed reply.
	/// </summary>
	internal sealed class SignedSession
	{
		private readonly byte[] identity;

		private readonly string name;

		private readonly byte[] privateKey;

		private readonly byte[] publicKey;

		private string deviceName;

		private byte[] devicePublicKey;

		public string ClientId
		{
			get { return name; }
		}

		public byte[] PrivateKey
		{
			get { return privateKey; }
		}

		public byte[] PublicKey
		{
			get { return publicKey; }
		}

		public string PeerName
		{
			get { return deviceName; }
			private set { deviceName = value; }
		}

		public byte[] PeerKey
		{
			get { return devicePublicKey; }
			private set { devicePublicKey = value; }
		}

		public SignedSession(byte[] _identity)
		{
			// Every key this class derives comes from identity, so an empty value is rejected here
			// rather than yielding keys from empty input.
			if (_identity == null || _identity.Length == 0)
			{
				throw new ApplicationException(TextTable.gg());
			}
			identity = _identity;
			// A new random identifier per instance; it is both the name sent in the initiation and
			// the ClientId exposed to callers.
			name = Guid.NewGuid().ToString(TextTable.gH()).ToUpperInvariant();
			Ed25519KeyPairGenerator ed25519KeyPairGenerator = new Ed25519KeyPairGenerator();
			ed25519KeyPairGenerator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
			AsymmetricCipherKeyPair asymmetricCipherKeyPair = ed25519KeyPairGenerator.GenerateKeyPair();
			Ed25519PrivateKeyParameters ed25519PrivateKeyParameters = (Ed25519PrivateKeyParameters)asymmetricCipherKeyPair.Private;
			Ed25519PublicKeyParameters ed25519PublicKeyParameters = (Ed25519PublicKeyParameters)asymmetricCipherKeyPair.Public;
			// Encoded Ed25519 keys are 32 bytes each; Sign and Verify read them back from offset
			// 0.
			privateKey = ed25519PrivateKeyParameters.GetEncoded();
			publicKey = ed25519PublicKeyParameters.GetEncoded();
		}

		public byte[] BuildInitiation()
		{
			// This derived value is only mixed into the signed bytes and never sent, so the peer
			// can verify the signature only if it derives the same value from the same identity.
			byte[] key = KeyDerivation.DeriveKey(identity, TextTable.gh(), TextTable.gI(), 32);
			byte[] array = System.Text.Encoding.UTF8.GetBytes(name);
			// Signed order is derived value, name, public key; the peer must concatenate in
			// exactly this order.
			byte[] message = Sign(Concat(new byte[3][]
			{
				key,
				array,
				publicKey
			}), privateKey);
			byte[] m = TlvCodec.Serialize(new TlvEntry[3]
			{
				new TlvEntry((byte)1, array),
				new TlvEntry((byte)3, publicKey),
				new TlvEntry((byte)10, message)
			});
			// Encryption key and nonce string here must match what the peer uses to decrypt;
			// ProcessResponse reuses the same key with a different nonce string.
			byte[] data = Encrypt(KeyDerivation.DeriveKey(identity, TextTable.gi(), TextTable.gJ(), 32), BuildNonce(TextTable.gj()), m);
			// Outer message carries state byte 5 and the encrypted body; the reply is expected to
			// carry state 6.
			return TlvCodec.Serialize(new TlvEntry[2]
			{
				new TlvEntry((byte)6, new byte[1] { 5 }),
				new TlvEntry((byte)5, data)
			});
		}

		public bool ProcessResponse(Dictionary<byte, byte[]> chunk)
		{
			if (chunk == null)
			{
				throw new ApplicationException(TextTable.gK());
			}
			byte[] value;
			// A missing, empty or wrong state byte aborts before any decryption is tried.
			if (!chunk.TryGetValue((byte)6, out value) || value == null || value.Length == 0 || value[0] != 6)
			{
				throw new ApplicationException(TextTable.gk());
			}
			byte[] value2;
			if (!chunk.TryGetValue((byte)5, out value2) || value2 == null || value2.Length == 0)
			{
				throw new ApplicationException(TextTable.gL());
			}
			// Decrypt throws on a bad tag, so nothing below runs on tampered or wrongly keyed
			// data.
			Dictionary<byte, byte[]> dictionary = TlvCodec.Parse(Decrypt(KeyDerivation.DeriveKey(identity, TextTable.gi(), TextTable.gJ(), 32), BuildNonce(TextTable.gl()), value2));
			byte[] value3;
			if (!dictionary.TryGetValue((byte)1, out value3) || value3 == null || value3.Length == 0)
			{
				throw new ApplicationException(TextTable.gM());
			}
			byte[] value4;
			if (!dictionary.TryGetValue((byte)3, out value4) || value4 == null || value4.Length == 0)
			{
				throw new ApplicationException(TextTable.gm());
			}
			byte[] value5;
			if (!dictionary.TryGetValue((byte)10, out value5) || value5 == null || value5.Length == 0)
			{
				throw new ApplicationException(TextTable.gN());
			}
			// The signature is checked against the peer's own key from the same message, with a
			// separately derived value in front, so it proves knowledge of identity rather than a
			// prior key.
			byte[] msg = Concat(new byte[3][]
			{
				KeyDerivation.DeriveKey(identity, TextTable.gn(), TextTable.gO(), 32),
				value3,
				value4
			});
			if (!Verify(value4, msg, value5))
			{
				throw new ApplicationException(TextTable.go());
			}
			// Peer fields are set only after the signature passes; on any failure they keep
			// earlier values.
			PeerName = System.Text.Encoding.UTF8.GetString(value3);
			PeerKey = value4;
			return true;
		}

		private static bool Verify(byte[] verificationKey, byte[] msg, byte[] signature)
		{
			Ed25519PublicKeyParameters key = new Ed25519PublicKeyParameters(verificationKey, 0);
			Ed25519Signer ed25519Signer = new Ed25519Signer();
			ed25519Signer.Init(false, key);
			ed25519Signer.BlockUpdate(msg, 0, msg.Length);
			return ed25519Signer.VerifySignature(signature);
		}

		private static byte[] Sign(byte[] msg, byte[] privateKey)
		{
			Ed25519PrivateKeyParameters key = new Ed25519PrivateKeyParameters(privateKey, 0);
			Ed25519Signer ed25519Signer = new Ed25519Signer();
			ed25519Signer.Init(true, key);
			ed25519Signer.BlockUpdate(msg, 0, msg.Length);
			return ed25519Signer.GenerateSignature();
		}

		/// <summary>
		/// ChaCha20-Poly1305 style: the Poly1305 key comes from keystream block 0, the data is
		/// encrypted from block 1, and the 16-byte tag is appended.
		/// </summary>
		private static byte[] Encrypt(byte[] key, byte[] nonce, byte[] plaintext)
		{
			if (plaintext == null)
			{
				plaintext = new byte[0];
			}
			byte[] aeadKey = DerivePolyKey(key, nonce);
			byte[] array = ChaChaCrypt(key, nonce, plaintext);
			byte[] array2 = ComputeTag(aeadKey, new byte[0], array);
			byte[] array3 = new byte[array.Length + array2.Length];
			Array.Copy(array, 0, array3, 0, array.Length);
			Array.Copy(array2, 0, array3, array.Length, array2.Length);
			return array3;
		}

		private static byte[] Decrypt(byte[] key, byte[] nonce, byte[] ciphertextAndTag)
		{
			// Anything shorter than a tag cannot be valid; exactly 16 bytes decrypts to an empty
			// array.
			if (ciphertextAndTag == null || ciphertextAndTag.Length < 16)
			{
				throw new ApplicationException(TextTable.gf());
			}
			int num = ciphertextAndTag.Length - 16;
			byte[] array = new byte[num];
			byte[] array2 = new byte[16];
			Array.Copy(ciphertextAndTag, 0, array, 0, num);
			Array.Copy(ciphertextAndTag, num, array2, 0, 16);
			// The tag is checked over the ciphertext before decrypting, so unauthenticated
			// plaintext is never returned.
			byte[] expected = ComputeTag(DerivePolyKey(key, nonce), new byte[0], array);
			if (!ConstantTimeEquals(array2, expected))
			{
				throw new ApplicationException(TextTable.gG());
			}
			return ChaChaCrypt(key, nonce, array);
		}

		/// <summary>
		/// The first 32 bytes of keystream block 0 serve as the one-time Poly1305 key.
		/// </summary>
		private static byte[] DerivePolyKey(byte[] key, byte[] nonce)
		{
			ChaCha7539Engine chaCha7539Engine = new ChaCha7539Engine();
			chaCha7539Engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
			byte[] in0 = new byte[64];
			byte[] array = new byte[64];
			chaCha7539Engine.ProcessBytes(in0, 0, in0.Length, array, 0);
			byte[] array2 = new byte[32];
			Array.Copy(array, 0, array2, 0, 32);
			return array2;
		}

		private static byte[] ChaChaCrypt(byte[] key, byte[] nonce, byte[] data)
		{
			ChaCha7539Engine chaCha7539Engine = new ChaCha7539Engine();
			chaCha7539Engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
			byte[] in0 = new byte[64];
			byte[] buffer = new byte[64];
			// Discards block 0, which DerivePolyKey used, so data encryption starts at block 1 and
			// never reuses the MAC key stream.
			chaCha7539Engine.ProcessBytes(in0, 0, in0.Length, buffer, 0);
			byte[] array = new byte[data.Length];
			if (data.Length != 0)
			{
				chaCha7539Engine.ProcessBytes(data, 0, data.Length, array, 0);
			}
			return array;
		}

		private static byte[] ComputeTag(byte[] key, byte[] aad, byte[] ciphertext)
		{
			if (aad == null)
			{
				aad = new byte[0];
			}
			if (ciphertext == null)
			{
				ciphertext = new byte[0];
			}
			Poly1305 poly1305 = new Poly1305();
			poly1305.Init(new KeyParameter(key));
			// Each part is padded to 16 bytes, then both lengths are appended as little-endian
			// 64-bit values; aad is always empty here, so for 20 bytes of ciphertext the MAC
			// covers 32 padded bytes plus 16 length bytes.
			UpdatePadded(poly1305, aad);
			UpdatePadded(poly1305, ciphertext);
			byte[] array = new byte[16];
			WriteUInt64(array, 0, (ulong)aad.Length);
			WriteUInt64(array, 8, (ulong)ciphertext.Length);
			poly1305.BlockUpdate(array, 0, array.Length);
			byte[] array2 = new byte[16];
			poly1305.DoFinal(array2, 0);
			return array2;
		}

		private static void UpdatePadded(Poly1305 mac, byte[] data)
		{
			if (data != null && data.Length != 0)
			{
				mac.BlockUpdate(data, 0, data.Length);
				int num = data.Length % 16;
				if (num != 0)
				{
					byte[] array = new byte[16 - num];
					mac.BlockUpdate(array, 0, array.Length);
				}
			}
		}

		private static void WriteUInt64(byte[] buffer, int offset, ulong value)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
			buffer[offset + 4] = (byte)(value >> 32);
			buffer[offset + 5] = (byte)(value >> 40);
			buffer[offset + 6] = (byte)(value >> 48);
			buffer[offset + 7] = (byte)(value >> 56);
		}

		/// <summary>
		/// Folds all byte differences together without an early exit, so timing does not reveal
		/// where the tags differ.
		/// </summary>
		private static bool ConstantTimeEquals(byte[] expected, byte[] actual)
		{
			if (expected == null || actual == null || expected.Length != actual.Length)
			{
				return false;
			}
			int num = 0;
			for (int i = 0; i < expected.Length; i++)
			{
				num |= (expected[i] ^ actual[i]);
			}
			return num == 0;
		}

		/// <summary>
		/// The string is right-aligned in 12 zero bytes; a 3-byte string fills positions 9 to 11.
		/// Strings over 12 bytes are cut to their first 12.
		/// </summary>
		private static byte[] BuildNonce(string asciiValue)
		{
			byte[] array = new byte[12];
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(asciiValue);
			int num = array.Length - bytes.Length;
			if (num < 0)
			{
				num = 0;
			}
			Array.Copy(bytes, 0, array, num, Math.Min(bytes.Length, array.Length));
			return array;
		}

		/// <summary>
		/// Null parts are skipped, so a missing array silently shortens the signed message instead
		/// of throwing.
		/// </summary>
		private static byte[] Concat(params byte[][] arrays)
		{
			int num = 0;
			for (int i = 0; i < arrays.Length; i++)
			{
				if (arrays[i] != null)
				{
					num += arrays[i].Length;
				}
			}
			byte[] array = new byte[num];
			int num2 = 0;
			for (int j = 0; j < arrays.Length; j++)
			{
				if (arrays[j] != null)
				{
					Array.Copy(arrays[j], 0, array, num2, arrays[j].Length);
					num2 += arrays[j].Length;
				}
			}
			return array;
		}
	}
}
