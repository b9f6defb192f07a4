/*
 * Runs the verify phase of a pairing with a device already described by PairingCredentials. The
 * constructor makes a fresh X25519 key pair, and BuildHello sends its public half as state 1.
 * ProcessResponse takes the state 2 reply, computes the shared secret, derives a session key
 * through KeyDerivation, decrypts and checks the device's signed identity, and returns our
 * encrypted, signed proof as state 3. CheckFinalReply then accepts only state 4. Messages are TLV
 * records through TlvCodec, and encryption is a ChaCha20 and Poly1305 construction built from
 * BouncyCastle primitives.
 */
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
	internal sealed class KeyExchangeSession
	{
		/// <summary>
		/// Supplies our Ed25519 signing key, our client id, the stored device id and the stored
		/// device key used to check the device's signature.
		/// </summary>
		private readonly PairingCredentials identity;

		private readonly X25519PrivateKeyParameters ephemeralPrivateKey;

		private readonly byte[] ephemeralPublicKey;

		/// <summary>
		/// Filled from tag 3 of the state 2 reply inside ProcessResponse; null until then.
		/// </summary>
		private byte[] devicePublicKey;

		/// <summary>
		/// The 32-byte X25519 result; set in ProcessResponse and the input to the session key.
		/// </summary>
		private byte[] sharedSecret;

		/// <summary>
		/// Encrypts in both directions, the device's message and our proof, with a separate nonce
		/// string for each.
		/// </summary>
		private byte[] sessionKey;

		public byte[] PublicKey
		{
			get { return ephemeralPublicKey; }
		}

		/// <summary>
		/// Hands out a copy, so callers cannot alter the stored secret; it returns null until
		/// ProcessResponse has computed it.
		/// </summary>
		public byte[] SharedSecret
		{
			get
			{
				if (sharedSecret == null)
				{
					return null;
				}
				byte[] copy = new byte[sharedSecret.Length];
				Array.Copy(sharedSecret, copy, copy.Length);
				return copy;
			}
		}

		public KeyExchangeSession(PairingCredentials credentials)
		{
			if (credentials == null)
			{
				throw new ArgumentNullException(TextTable.GM());
			}
			// PrivateKey is our Ed25519 private key and DeviceKey the device's public key, so both
			// must be present before a session starts.
			if (credentials.PrivateKey == null || credentials.PrivateKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gP());
			}
			if (credentials.DeviceKey == null || credentials.DeviceKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gp());
			}
			identity = credentials;
			// A new ephemeral key is made for each instance, so every session has its own public
			// key and shared secret.
			SecureRandom random = new SecureRandom();
			ephemeralPrivateKey = new X25519PrivateKeyParameters(random);
			ephemeralPublicKey = ephemeralPrivateKey.GeneratePublicKey().GetEncoded();
		}

		/// <summary>
		/// State 1 carries tag 3 with our ephemeral public key; the result depends only on that
		/// key, so repeated calls give the same bytes.
		/// </summary>
		public byte[] BuildHello()
		{
			return TlvCodec.Serialize(new TlvEntry[]
			{
				new TlvEntry(6, new byte[] { 1 }),
				new TlvEntry(3, ephemeralPublicKey)
			});
		}

		/// <summary>
		/// Handles the reply to the hello. It needs state 2, tag 3 with the device's X25519 key and
		/// tag 5 with encrypted data, and it throws on the first missing or bad field.
		/// </summary>
		public byte[] ProcessResponse(Dictionary<byte, byte[]> fields)
		{
			if (fields == null)
			{
				throw new ApplicationException(TextTable.gQ());
			}
			byte[] state;
			if (!fields.TryGetValue(6, out state) || state == null || state.Length == 0 || state[0] != 2)
			{
				throw new ApplicationException(TextTable.gq());
			}
			byte[] error;
			// The state is checked before the error tag here, so a reply with a wrong state fails
			// on the state even if it also carries an error code.
			if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
			{
				throw new ApplicationException(TextTable.gR() + error[0].ToString());
			}
			if (!fields.TryGetValue(3, out devicePublicKey) || devicePublicKey == null || devicePublicKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gr());
			}
			byte[] encryptedData;
			if (!fields.TryGetValue(5, out encryptedData) || encryptedData == null || encryptedData.Length == 0)
			{
				throw new ApplicationException(TextTable.gS());
			}
			X25519PublicKeyParameters devicePublicKeyParameters = new X25519PublicKeyParameters(devicePublicKey, 0);
			sharedSecret = new byte[32];
			ephemeralPrivateKey.GenerateSecret(devicePublicKeyParameters, sharedSecret, 0);
			// The 32-byte length matches the ChaCha20 key size used by Encrypt and Decrypt.
			sessionKey = KeyDerivation.DeriveKey(sharedSecret, TextTable.gs(), TextTable.gT(), 32);
			// Decrypt checks the Poly1305 tag before decrypting, so tampered or wrongly keyed data
			// throws instead of handing garbage to TlvCodec.
			Dictionary<byte, byte[]> decryptedFields = TlvCodec.Parse(Decrypt(sessionKey, BuildNonce(TextTable.gt()), encryptedData));
			byte[] deviceIdentifier;
			if (!decryptedFields.TryGetValue(1, out deviceIdentifier) || deviceIdentifier == null || deviceIdentifier.Length == 0)
			{
				throw new ApplicationException(TextTable.gU());
			}
			byte[] deviceSignature;
			if (!decryptedFields.TryGetValue(10, out deviceSignature) || deviceSignature == null || deviceSignature.Length == 0)
			{
				throw new ApplicationException(TextTable.gu());
			}
			string successfulMode;
			// The signature must verify under one of the byte orders that VerifyDeviceSignature
			// tries. The failure message reports key and signature lengths so the caller can see
			// which input had an unexpected size.
			if (!VerifyDeviceSignature(deviceIdentifier, deviceSignature, out successfulMode))
			{
				throw new ApplicationException(TextTable.gV() + System.Text.Encoding.UTF8.GetString(deviceIdentifier) + TextTable.gv() + identity.DeviceId + TextTable.gW() + ((devicePublicKey != null) ? devicePublicKey.Length : 0) + TextTable.gw() + ((ephemeralPublicKey != null) ? ephemeralPublicKey.Length : 0) + TextTable.gX() + ((deviceSignature != null) ? deviceSignature.Length : 0));
			}
			// The same UTF-8 bytes go into the signed message and into tag 1 of the proof, so the
			// two match byte for byte.
			byte[] clientId = System.Text.Encoding.UTF8.GetBytes(identity.ClientId);
			// Our signature covers our public key, our client id and the device key, in that
			// order.
			byte[] msg = Concat(new byte[][]
			{
				ephemeralPublicKey,
				clientId,
				devicePublicKey
			});
			byte[] signature = Sign(msg);
			byte[] proof = TlvCodec.Serialize(new TlvEntry[]
			{
				new TlvEntry(1, clientId),
				new TlvEntry(10, signature)
			});
			// Encrypted under the same session key as the device's message, with its own nonce
			// string built by BuildNonce.
			byte[] encryptedProof = Encrypt(sessionKey, BuildNonce(TextTable.gx()), proof);
			// State 3 carries our proof; CheckFinalReply then expects state 4.
			return TlvCodec.Serialize(new TlvEntry[]
			{
				new TlvEntry(6, new byte[] { 3 }),
				new TlvEntry(5, encryptedProof)
			});
		}

		/// <summary>
		/// Tries eight byte orders of the device key, an identifier and our ephemeral key, and
		/// returns true at the first one that verifies. The first six use the identifier from the
		/// decrypted message and the last two use the stored DeviceId. The matching order's label
		/// goes to successfulMode, which stays empty when none match.
		/// </summary>
		private bool VerifyDeviceSignature(byte[] deviceIdentifier, byte[] deviceSignature, out string successfulMode)
		{
			successfulMode = string.Empty;
			// A null device id becomes empty bytes, so the last two orders then reduce to just the
			// two keys.
			byte[] deviceId = System.Text.Encoding.UTF8.GetBytes(identity.DeviceId ?? string.Empty);
			if (TryMode(TextTable.gY(), Concat(new byte[][]
			{
				devicePublicKey,
				deviceIdentifier,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gy(), Concat(new byte[][]
			{
				devicePublicKey,
				ephemeralPublicKey,
				deviceIdentifier
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gZ(), Concat(new byte[][]
			{
				deviceIdentifier,
				devicePublicKey,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.gz(), Concat(new byte[][]
			{
				deviceIdentifier,
				ephemeralPublicKey,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.HA(), Concat(new byte[][]
			{
				ephemeralPublicKey,
				devicePublicKey,
				deviceIdentifier
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.Ha(), Concat(new byte[][]
			{
				ephemeralPublicKey,
				deviceIdentifier,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.HB(), Concat(new byte[][]
			{
				devicePublicKey,
				deviceId,
				ephemeralPublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			if (TryMode(TextTable.Hb(), Concat(new byte[][]
			{
				ephemeralPublicKey,
				deviceId,
				devicePublicKey
			}), deviceSignature, out successfulMode))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The out value follows the Verify result: the mode label on success, empty otherwise.
		/// </summary>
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
		/// Checks the device's answer to our proof. An error in tag 7 is checked first, then the
		/// state must be 4; nothing is returned, and any failure throws.
		/// </summary>
		public void CheckFinalReply(Dictionary<byte, byte[]> fields)
		{
			if (fields == null)
			{
				throw new ApplicationException(TextTable.HC());
			}
			byte[] error;
			if (fields.TryGetValue(7, out error) && error != null && error.Length != 0)
			{
				throw new ApplicationException(TextTable.Hc() + error[0].ToString());
			}
			byte[] state;
			if (!fields.TryGetValue(6, out state) || state == null || state.Length == 0 || state[0] != 4)
			{
				throw new ApplicationException(TextTable.HD());
			}
		}

		private bool Verify(byte[] msg, byte[] signature)
		{
			// The device signature must verify under the stored DeviceKey, not the key sent in
			// this exchange.
			Ed25519PublicKeyParameters key = new Ed25519PublicKeyParameters(identity.DeviceKey, 0);
			Ed25519Signer signer = new Ed25519Signer();
			signer.Init(false, key);
			signer.BlockUpdate(msg, 0, msg.Length);
			return signer.VerifySignature(signature);
		}

		/// <summary>
		/// Signs with the long-term Ed25519 key from the credentials, not with the ephemeral X25519
		/// key.
		/// </summary>
		private byte[] Sign(byte[] msg)
		{
			Ed25519PrivateKeyParameters key = new Ed25519PrivateKeyParameters(identity.PrivateKey, 0);
			Ed25519Signer signer = new Ed25519Signer();
			signer.Init(true, key);
			signer.BlockUpdate(msg, 0, msg.Length);
			return signer.GenerateSignature();
		}

		/// <summary>
		/// The output is the ciphertext followed by a 16-byte Poly1305 tag, with no associated
		/// data; a 40-byte proof becomes 56 bytes.
		/// </summary>
		private static byte[] Encrypt(byte[] key, byte[] nonce, byte[] plaintext)
		{
			if (plaintext == null)
			{
				plaintext = new byte[0];
			}
			byte[] aeadKey = DerivePolyKey(key, nonce);
			byte[] ciphertext = ChaChaCrypt(key, nonce, plaintext);
			byte[] tag = ComputeTag(aeadKey, new byte[0], ciphertext);
			byte[] output = new byte[ciphertext.Length + tag.Length];
			Array.Copy(ciphertext, 0, output, 0, ciphertext.Length);
			Array.Copy(tag, 0, output, ciphertext.Length, tag.Length);
			return output;
		}

		private static byte[] Decrypt(byte[] key, byte[] nonce, byte[] ciphertextAndTag)
		{
			// Fewer than 16 bytes cannot hold a tag; exactly 16 bytes decrypts to an empty
			// payload.
			if (ciphertextAndTag == null || ciphertextAndTag.Length < 16)
			{
				throw new ApplicationException(TextTable.gf());
			}
			int ciphertextLength = ciphertextAndTag.Length - 16;
			byte[] ciphertext = new byte[ciphertextLength];
			byte[] tag = new byte[16];
			Array.Copy(ciphertextAndTag, 0, ciphertext, 0, ciphertextLength);
			Array.Copy(ciphertextAndTag, ciphertextLength, tag, 0, 16);
			// The tag is recomputed from the ciphertext alone and compared before any decryption
			// happens.
			byte[] expected = ComputeTag(DerivePolyKey(key, nonce), new byte[0], ciphertext);
			if (!ConstantTimeEquals(tag, expected))
			{
				throw new ApplicationException(TextTable.gG());
			}
			return ChaChaCrypt(key, nonce, ciphertext);
		}

		/// <summary>
		/// The one-time Poly1305 key is the first 32 bytes of keystream block 0 for this key and
		/// nonce.
		/// </summary>
		private static byte[] DerivePolyKey(byte[] key, byte[] nonce)
		{
			ChaCha7539Engine engine = new ChaCha7539Engine();
			engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
			byte[] zeros = new byte[64];
			byte[] keystream = new byte[64];
			engine.ProcessBytes(zeros, 0, zeros.Length, keystream, 0);
			byte[] polyKey = new byte[32];
			Array.Copy(keystream, 0, polyKey, 0, 32);
			return polyKey;
		}

		private static byte[] ChaChaCrypt(byte[] key, byte[] nonce, byte[] data)
		{
			ChaCha7539Engine engine = new ChaCha7539Engine();
			engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
			byte[] zeros = new byte[64];
			byte[] buffer = new byte[64];
			// Block 0 is consumed here, so the data is encrypted from block 1 on and stays apart
			// from the keystream that produced the Poly1305 key.
			engine.ProcessBytes(zeros, 0, zeros.Length, buffer, 0);
			byte[] output = new byte[data.Length];
			if (data.Length != 0)
			{
				engine.ProcessBytes(data, 0, data.Length, output, 0);
			}
			return output;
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
			Poly1305 mac = new Poly1305();
			mac.Init(new KeyParameter(key));
			// Each part is padded to a 16-byte multiple, then both lengths follow as 64-bit
			// values. A 40-byte ciphertext gets 8 pad bytes, then aad length 0 and ciphertext
			// length 40; an empty aad adds nothing.
			UpdatePadded(mac, aad);
			UpdatePadded(mac, ciphertext);
			byte[] lengths = new byte[16];
			WriteUInt64(lengths, 0, (ulong)aad.Length);
			WriteUInt64(lengths, 8, (ulong)ciphertext.Length);
			mac.BlockUpdate(lengths, 0, lengths.Length);
			byte[] tag = new byte[16];
			mac.DoFinal(tag, 0);
			return tag;
		}

		private static void UpdatePadded(Poly1305 mac, byte[] data)
		{
			if (data != null && data.Length != 0)
			{
				mac.BlockUpdate(data, 0, data.Length);
				int remainder = data.Length % 16;
				if (remainder != 0)
				{
					byte[] padding = new byte[16 - remainder];
					mac.BlockUpdate(padding, 0, padding.Length);
				}
			}
		}

		/// <summary>
		/// Little-endian: the value 40 becomes the byte 0x28 followed by seven zero bytes.
		/// </summary>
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
		/// OR-ing the XOR of every byte pair makes the loop time independent of where the bytes
		/// differ; only the length check returns early.
		/// </summary>
		private static bool ConstantTimeEquals(byte[] expected, byte[] actual)
		{
			if (expected == null || actual == null || expected.Length != actual.Length)
			{
				return false;
			}
			int difference = 0;
			for (int i = 0; i < expected.Length; i++)
			{
				difference |= (expected[i] ^ actual[i]);
			}
			return difference == 0;
		}

		/// <summary>
		/// Right-aligns the UTF-8 bytes in a 12-byte array, so 8 bytes land at offsets 4 to 11. A
		/// string longer than 12 bytes keeps only its first 12.
		/// </summary>
		private static byte[] BuildNonce(string asciiValue)
		{
			byte[] nonce = new byte[12];
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(asciiValue);
			int offset = nonce.Length - bytes.Length;
			if (offset < 0)
			{
				offset = 0;
			}
			Array.Copy(bytes, 0, nonce, offset, Math.Min(bytes.Length, nonce.Length));
			return nonce;
		}

		/// <summary>
		/// Joins the arrays in order and skips null entries, so a missing part shortens the message
		/// rather than throwing.
		/// </summary>
		private static byte[] Concat(params byte[][] arrays)
		{
			int total = 0;
			for (int i = 0; i < arrays.Length; i++)
			{
				if (arrays[i] != null)
				{
					total += arrays[i].Length;
				}
			}
			byte[] output = new byte[total];
			int offset = 0;
			for (int j = 0; j < arrays.Length; j++)
			{
				if (arrays[j] != null)
				{
					Array.Copy(arrays[j], 0, output, offset, arrays[j].Length);
					offset += arrays[j].Length;
				}
			}
			return output;
		}
	}
}
