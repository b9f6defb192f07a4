using System;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace AppleTvRemote
{
    /// <summary>
    /// The encrypted session after pair-verify: ChaCha20-Poly1305 with one key each way, derived
    /// from the shared secret, a little-endian counter nonce per direction starting at 0, and the
    /// frame header as associated data.
    /// </summary>
    internal sealed class SecureChannel
    {
        private readonly byte[] encryptKey;
        private readonly byte[] decryptKey;
        private ulong encryptCounter;
        private ulong decryptCounter;

        public SecureChannel(byte[] sharedSecret)
        {
            encryptKey = KeyDerivation.DeriveKeyBytes(sharedSecret, null, System.Text.Encoding.UTF8.GetBytes("ClientEncrypt-main"), 32);
            decryptKey = KeyDerivation.DeriveKeyBytes(sharedSecret, null, System.Text.Encoding.UTF8.GetBytes("ServerEncrypt-main"), 32);
        }

        /// <summary>Gives the whole frame to send: header, ciphertext and the 16-byte tag.</summary>
        public byte[] Encrypt(byte version, byte[] plain)
        {
            plain = plain ?? new byte[0];
            byte[] header = Header(version, plain.Length + 16);
            byte[] sealedBytes = Run(true, encryptKey, encryptCounter++, header, plain);
            byte[] frame = new byte[header.Length + sealedBytes.Length];
            Array.Copy(header, frame, header.Length);
            Array.Copy(sealedBytes, 0, frame, header.Length, sealedBytes.Length);
            return frame;
        }

        /// <summary>Gives the plaintext of a received payload; throws when the tag does not match.</summary>
        public byte[] Decrypt(byte version, byte[] payload)
        {
            byte[] plain = Run(false, decryptKey, decryptCounter, Header(version, payload.Length), payload);
            decryptCounter++;
            return plain;
        }

        private static byte[] Header(byte version, int length)
        {
            return new byte[] { version, (byte)(length >> 16), (byte)(length >> 8), (byte)length };
        }

        private static byte[] Run(bool encrypt, byte[] key, ulong counter, byte[] header, byte[] input)
        {
            byte[] nonce = new byte[12];
            for (int i = 0; i < 8; i++)
            {
                nonce[i] = (byte)(counter >> (8 * i));
            }
            ChaCha20Poly1305 cipher = new ChaCha20Poly1305();
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), 128, nonce, header));
            byte[] output = new byte[cipher.GetOutputSize(input.Length)];
            int written = cipher.ProcessBytes(input, 0, input.Length, output, 0);
            cipher.DoFinal(output, written);
            return output;
        }
    }
}
