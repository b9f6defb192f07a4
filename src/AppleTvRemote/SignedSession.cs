/*
 * Runs a signed exchange keyed by a session key from the caller. The constructor creates a random
 * client name and a fresh Ed25519 key pair. BuildInitiation sends state 5 with an encrypted,
 * signed record of that name and public key. ProcessResponse checks the state 6 reply, decrypts
 * it, verifies the peer's signature with the key the peer sent, and records PeerName and PeerKey.
 * Every key used comes from KeyDerivation over the same session key with different salt and info
 * strings. The ChaCha20 and Poly1305 helpers match those in KeyExchangeSession.
 */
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
	internal sealed class SignedSession
	{
		/// <summary>
		/// Input keying material for every DeriveKey call; the constructor stores the caller's
		/// array as given.
		/// </summary>
		private readonly byte[] identity;

		private readonly string name;

		/// <summary>
		/// The raw Ed25519 private key bytes, exposed unchanged through PrivateKey.
		/// </summary>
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

		/// <summary>
		/// Set only after ProcessResponse passes every check; null before that.
		/// </summary>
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

		public SignedSession(byte[] sessionKey)
		{
			if (sessionKey == null || sessionKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gg());
			}
			identity = sessionKey;
			// A new random identifier per instance; it is both the name sent in the initiation and
			// the ClientId exposed to callers.
			name = Guid.NewGuid().ToString(TextTable.gH()).ToUpperInvariant();
			Ed25519KeyPairGenerator generator = new Ed25519KeyPairGenerator();
			generator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
			AsymmetricCipherKeyPair keyPair = generator.GenerateKeyPair();
			privateKey = ((Ed25519PrivateKeyParameters)keyPair.Private).GetEncoded();
			publicKey = ((Ed25519PublicKeyParameters)keyPair.Public).GetEncoded();
		}

		public byte[] BuildInitiation()
		{
			// This derived value is signed but never sent, so a verifier has to rebuild it from
			// the same session key before the signature can match.
			byte[] derived = KeyDerivation.DeriveKey(identity, TextTable.gh(), TextTable.gI(), 32);
			byte[] clientId = System.Text.Encoding.UTF8.GetBytes(name);
			byte[] signature = Sign(Concat(new byte[][]
			{
				derived,
				clientId,
				publicKey
			}), privateKey);
			// The inner record holds tag 1 with the name, tag 3 with the public key and tag 10
			// with a signature over the derived value, the name and the public key.
			byte[] inner = TlvCodec.Serialize(new TlvEntry[]
			{
				new TlvEntry(1, clientId),
				new TlvEntry(3, publicKey),
				new TlvEntry(10, signature)
			});
			// The encryption key uses a second salt and info pair; ProcessResponse derives the
			// same key to decrypt the reply, under its own nonce string.
			byte[] encrypted = Encrypt(KeyDerivation.DeriveKey(identity, TextTable.gi(), TextTable.gJ(), 32), BuildNonce(TextTable.gj()), inner);
			return TlvCodec.Serialize(new TlvEntry[]
			{
				new TlvEntry(6, new byte[] { 5 }),
				new TlvEntry(5, encrypted)
			});
		}

		/// <summary>
		/// Expects state 6 with tag 5. It returns true on success and throws on every failure, so
		/// it never returns false.
		/// </summary>
		public bool ProcessResponse(Dictionary<byte, byte[]> fields)
		{
			if (fields == null)
			{
				throw new ApplicationException(TextTable.gK());
			}
			byte[] state;
			if (!fields.TryGetValue(6, out state) || state == null || state.Length == 0 || state[0] != 6)
			{
				throw new ApplicationException(TextTable.gk());
			}
			byte[] encrypted;
			if (!fields.TryGetValue(5, out encrypted) || encrypted == null || encrypted.Length == 0)
			{
				throw new ApplicationException(TextTable.gL());
			}
			Dictionary<byte, byte[]> decryptedFields = TlvCodec.Parse(Decrypt(KeyDerivation.DeriveKey(identity, TextTable.gi(), TextTable.gJ(), 32), BuildNonce(TextTable.gl()), encrypted));
			byte[] peerName;
			if (!decryptedFields.TryGetValue(1, out peerName) || peerName == null || peerName.Length == 0)
			{
				throw new ApplicationException(TextTable.gM());
			}
			byte[] peerKey;
			if (!decryptedFields.TryGetValue(3, out peerKey) || peerKey == null || peerKey.Length == 0)
			{
				throw new ApplicationException(TextTable.gm());
			}
			byte[] signature;
			if (!decryptedFields.TryGetValue(10, out signature) || signature == null || signature.Length == 0)
			{
				throw new ApplicationException(TextTable.gN());
			}
			// The peer's signature covers a value derived with a third salt and info pair, then
			// its name, then its key; any other order fails Verify.
			byte[] msg = Concat(new byte[][]
			{
				KeyDerivation.DeriveKey(identity, TextTable.gn(), TextTable.gO(), 32),
				peerName,
				peerKey
			});
			// The key checked against is the peerKey from the same decrypted record, so no stored
			// device key is involved here.
			if (!Verify(peerKey, msg, signature))
			{
				throw new ApplicationException(TextTable.go());
			}
			// State changes only after every check has passed, so after an exception PeerName and
			// PeerKey keep their earlier values.
			PeerName = System.Text.Encoding.UTF8.GetString(peerName);
			PeerKey = peerKey;
			return true;
		}

		private static bool Verify(byte[] verificationKey, byte[] msg, byte[] signature)
		{
			Ed25519PublicKeyParameters key = new Ed25519PublicKeyParameters(verificationKey, 0);
			Ed25519Signer signer = new Ed25519Signer();
			signer.Init(false, key);
			signer.BlockUpdate(msg, 0, msg.Length);
			return signer.VerifySignature(signature);
		}

		private static byte[] Sign(byte[] msg, byte[] privateKey)
		{
			Ed25519PrivateKeyParameters key = new Ed25519PrivateKeyParameters(privateKey, 0);
			Ed25519Signer signer = new Ed25519Signer();
			signer.Init(true, key);
			signer.BlockUpdate(msg, 0, msg.Length);
			return signer.GenerateSignature();
		}

		/// <summary>
		/// Output is the ciphertext plus a 16-byte tag: a 100-byte record becomes 116 bytes.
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
			// Inputs shorter than 16 bytes lack a tag and are rejected before any key work.
			if (ciphertextAndTag == null || ciphertextAndTag.Length < 16)
			{
				throw new ApplicationException(TextTable.gf());
			}
			int ciphertextLength = ciphertextAndTag.Length - 16;
			byte[] ciphertext = new byte[ciphertextLength];
			byte[] tag = new byte[16];
			Array.Copy(ciphertextAndTag, 0, ciphertext, 0, ciphertextLength);
			Array.Copy(ciphertextAndTag, ciphertextLength, tag, 0, 16);
			// Authentication comes first; ChaChaCrypt runs only after the tags match.
			byte[] expected = ComputeTag(DerivePolyKey(key, nonce), new byte[0], ciphertext);
			if (!ConstantTimeEquals(tag, expected))
			{
				throw new ApplicationException(TextTable.gG());
			}
			return ChaChaCrypt(key, nonce, ciphertext);
		}

		/// <summary>
		/// The Poly1305 key is the first half of the keystream block at counter 0.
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
			// Skips block 0 so the data starts at block 1 and never uses the Poly1305 key's
			// keystream.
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
			// For a 100-byte ciphertext the MAC sees 100 bytes, 12 pad bytes, then 16 length bytes
			// holding 0 and 100.
			Poly1305 mac = new Poly1305();
			mac.Init(new KeyParameter(key));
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
				// A remainder of 0 adds no padding; a 20-byte input gets 12 pad bytes.
				int remainder = data.Length % 16;
				if (remainder != 0)
				{
					byte[] padding = new byte[16 - remainder];
					mac.BlockUpdate(padding, 0, padding.Length);
				}
			}
		}

		/// <summary>
		/// Writes the least significant byte first, as the length block in ComputeTag needs.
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
		/// The running OR of XOR differences keeps the timing independent of the position of the
		/// first mismatch.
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
		/// Right-aligns the string's bytes in 12 bytes; a 4-byte string fills offsets 8 to 11.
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
		/// Null parts are skipped, so the result length is the sum of the non-null lengths.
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
