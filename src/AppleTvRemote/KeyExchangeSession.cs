using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Resources;

namespace AppleTvRemote
{
	/// <summary>
	/// Session check handshake: X25519 key agreement with the device, verification of its signature
	/// with stored credentials, and a signed, encrypted reply.
	/// </summary>
	internal sealed class KeyExchangeSession
	{
		private readonly PairingCredentials identity;

		private readonly X25519PrivateKeyParameters ephemeralPrivateKey;

		private readonly byte[] ephemeralPublicKey;

		private byte[] devicePublicKey;

		private byte[] sharedSecret;

		private byte[] sessionKey;

		public byte[] PublicKey
		{
			get { return ephemeralPublicKey; }
		}

		/// <summary>
		/// Hands out a copy so callers cannot alter the stored secret; null until ProcessResponse
		/// reaches the key agreement.
		/// </summary>
		public byte[] SharedSecret
		{
			get
			{
				if (sharedSecret == null)
				{
					return null;
				}
				byte[] array = new byte[sharedSecret.Length];
				Array.Copy(sharedSecret, array, array.Length);
				return array;
			}
		}

		public KeyExchangeSession(PairingCredentials _identity)
		{
			if (_identity == null)
			{
				throw new ArgumentNullException(TextTable.GM());
			}
			// PrivateKey is our Ed25519 private key and DeviceKey the device's public key, so both
			// must be present before a session starts.
			if (_identity.PrivateKey == null || _identity.PrivateKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gP());
			}
			if (_identity.DeviceKey == null || _identity.DeviceKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gp());
			}
			identity = _identity;
			SecureRandom random = new SecureRandom();
			// A new ephemeral key per instance; reusing an instance for a second hello would reuse
			// this key.
			ephemeralPrivateKey = new X25519PrivateKeyParameters(random);
			X25519PublicKeyParameters x25519PublicKeyParameters = ephemeralPrivateKey.GeneratePublicKey();
			ephemeralPublicKey = x25519PublicKeyParameters.GetEncoded();
		}

		public byte[] BuildHello()
		{
			// State 1 opens the exchange; the device answers with state 2.
			return TlvCodec.Serialize(new TlvEntry[2]
			{
				new TlvEntry((byte)6, new byte[1] { 1 }),
				new TlvEntry((byte)3, ephemeralPublicKey)
			});
		}

		public byte[] ProcessResponse(Dictionary<byte, byte[]> chunk)
		{
			if (chunk == null)
			{
				throw new ApplicationException(TextTable.gQ());
			}
			byte[] value;
			if (!chunk.TryGetValue((byte)6, out value) || value == null || value.Length == 0 || value[0] != 2)
			{
				throw new ApplicationException(TextTable.gq());
			}
			byte[] value2;
			// Tag 7 carries a device error code; only its first byte is reported.
			if (chunk.TryGetValue((byte)7, out value2) && value2 != null && value2.Length != 0)
			{
				throw new ApplicationException(TextTable.gR() + value2[0].ToString());
			}
			// TryGetValue writes devicePublicKey directly, so a failed lookup still overwrites the
			// field before the throw.
			if (!chunk.TryGetValue((byte)3, out devicePublicKey) || devicePublicKey == null || devicePublicKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gr());
			}
			byte[] value3;
			if (!chunk.TryGetValue((byte)5, out value3) || value3 == null || value3.Length == 0)
			{
				throw new ApplicationException(TextTable.gS());
			}
			X25519PublicKeyParameters publicKey = new X25519PublicKeyParameters(devicePublicKey, 0);
			sharedSecret = new byte[32];
			// The shared secret must exist before anything is decrypted, since the session key is
			// derived from it.
			ephemeralPrivateKey.GenerateSecret(publicKey, sharedSecret, 0);
			sessionKey = KeyDerivation.DeriveKey(sharedSecret, TextTable.gs(), TextTable.gT(), 32);
			Dictionary<byte, byte[]> dictionary = TlvCodec.Parse(Decrypt(sessionKey, BuildNonce(TextTable.gt()), value3));
			byte[] value4;
			if (!dictionary.TryGetValue((byte)1, out value4) || value4 == null || value4.Length == 0)
			{
				throw new ApplicationException(TextTable.gU());
			}
			byte[] value5;
			if (!dictionary.TryGetValue((byte)10, out value5) || value5 == null || value5.Length == 0)
			{
				throw new ApplicationException(TextTable.gu());
			}
			string successfulMode;
			// The device's signature is accepted in any of several byte orders; the first order
			// that verifies wins.
			if (!VerifyDeviceSignature(value4, value5, out successfulMode))
			{
				// The failure message reports key and signature lengths, never key bytes.
				throw new ApplicationException(TextTable.gV() + System.Text.Encoding.UTF8.GetString(value4) + TextTable.gv() + identity.DeviceId + TextTable.gW() + ((devicePublicKey != null) ? devicePublicKey.Length : 0) + TextTable.gw() + ((ephemeralPublicKey != null) ? ephemeralPublicKey.Length : 0) + TextTable.gX() + ((value5 != null) ? value5.Length : 0));
			}
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(identity.ClientId);
			// Our signature covers our public key, our client id and the device key, in that
			// order.
			byte[] msg = Concat(new byte[3][]
			{
				ephemeralPublicKey,
				bytes,
				devicePublicKey
			});
			byte[] array = Sign(msg);
			byte[] m = TlvCodec.Serialize(new TlvEntry[2]
			{
				new TlvEntry((byte)1, bytes),
				new TlvEntry((byte)10, array)
			});
			// Same session key as the decryption above but a different nonce string, so the two
			// directions never share a keystream.
			byte[] data = Encrypt(sessionKey, BuildNonce(TextTable.gx()), m);
			// State 3 carries our proof; CheckFinalReply then expects state 4.
			return TlvCodec.Serialize(new TlvEntry[2]
			{
				new TlvEntry((byte)6, new byte[1] { 3 }),
				new TlvEntry((byte)5, data)
			});
		}

		private bool VerifyDeviceSignature(byte[] deviceIdentifier, byte[] deviceSignature, out string successfulMode)
		{
			successfulMode = string.Empty;
			// A null device id becomes empty bytes, so the last two orders then reduce to just the
			// two keys.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(identity.DeviceId ?? string.Empty);
			if (TryMode(TextTable.gY(), Concat(new byte[3][]
			{
				devicePublicKey,
				deviceIdentifier,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gy(), Concat(new byte[3][]
			{
				devicePublicKey,
				ephemeralPublicKey,
				deviceIdentifier
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gZ(), Concat(new byte[3][]
			{
				deviceIdentifier,
				devicePublicKey,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gz(), Concat(new byte[3][]
			{
				deviceIdentifier,
				ephemeralPublicKey,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.HA(), Concat(new byte[3][]
			{
				ephemeralPublicKey,
				devicePublicKey,
				deviceIdentifier
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.Ha(), Concat(new byte[3][]
			{
				ephemeralPublicKey,
				deviceIdentifier,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.HB(), Concat(new byte[3][]
			{
				devicePublicKey,
				bytes,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.Hb(), Concat(new byte[3][]
			{
				ephemeralPublicKey,
				bytes,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			return false;
		}

		private bool TryMode(string mode, byte[] msg, byte[] signature, out string successfulMode)
		{
			if (Verify(msg, signature))
			{
				successfulMode = mode;
				return true;
			}
			successfulMode = string.Empty;
			return false;
		}

		/// <summary>
		/// Checks the final reply: an error tag wins over the state check, and anything but state 4
		/// fails.
		/// </summary>
		public void CheckFinalReply(Dictionary<byte, byte[]> chunk)
		{
			if (chunk == null)
			{
				throw new ApplicationException(TextTable.HC());
			}
			byte[] value;
			if (chunk.TryGetValue((byte)7, out value) && value != null && value.Length != 0)
			{
				throw new ApplicationException(TextTable.Hc() + value[0].ToString());
			}
			byte[] value2;
			if (!chunk.TryGetValue((byte)6, out value2) || value2 == null || value2.Length == 0 || value2[0] != 4)
			{
				throw new ApplicationException(TextTable.HD());
			}
		}

		private bool Verify(byte[] msg, byte[] signature)
		{
			// The device signature must verify under the stored DeviceKey, not the key sent in
			// this exchange.
			Ed25519PublicKeyParameters key = new Ed25519PublicKeyParameters(identity.DeviceKey, 0);
			Ed25519Signer ed25519Signer = new Ed25519Signer();
			ed25519Signer.Init(false, key);
			ed25519Signer.BlockUpdate(msg, 0, msg.Length);
			return ed25519Signer.VerifySignature(signature);
		}

		private byte[] Sign(byte[] msg)
		{
			Ed25519PrivateKeyParameters key = new Ed25519PrivateKeyParameters(identity.PrivateKey, 0);
			Ed25519Signer ed25519Signer = new Ed25519Signer();
			ed25519Signer.Init(true, key);
			ed25519Signer.BlockUpdate(msg, 0, msg.Length);
			return ed25519Signer.GenerateSignature();
		}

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
			if (ciphertextAndTag == null || ciphertextAndTag.Length < 16)
			{
				throw new ApplicationException(TextTable.gf());
			}
			int num = ciphertextAndTag.Length - 16;
			byte[] array = new byte[num];
			byte[] array2 = new byte[16];
			Array.Copy(ciphertextAndTag, 0, array, 0, num);
			Array.Copy(ciphertextAndTag, num, array2, 0, 16);
			byte[] expected = ComputeTag(DerivePolyKey(key, nonce), new byte[0], array);
			if (!ConstantTimeEquals(array2, expected))
			{
				throw new ApplicationException(TextTable.gG());
			}
			return ChaChaCrypt(key, nonce, array);
		}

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
