/*
 * Computes the client side of an SRP exchange with SHA-512, a 384-byte modulus and generator 5,
 * from a PIN and the server's salt and public key. Create does all the work in one call and
 * returns an object holding the client public key A, the client proof M, the proof expected back
 * from the server, and the hashed shared secret. Byte conversions are big-endian.
 * BytesToBigInteger reads unsigned bytes. One BigToBytes overload writes the minimal form and the
 * other left-pads to 384 bytes, and padding changes each hash.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Resources;

namespace AppleTvRemote
{
    internal sealed class PairingSession
    {
        private byte[] publicKey; // client public key
        private byte[] clientProof; // client proof
        private byte[] sessionProof; // session proof
        private byte[] sessionKey; // shared secret

        /// <summary>
        /// N is parsed once during type initialisation, so a parse failure surfaces as a
        /// TypeInitializationException on first use.
        /// </summary>
        private static readonly BigInteger Prime = BytesToBigInteger(ParseHex(TextTable.Hj())); // N
        private static readonly BigInteger Generator = new BigInteger(5); // g

        /// <summary>
        /// Width that N, g, A and B are padded to for k and u; a wider value throws in BigToBytes.
        /// </summary>
        private const int KeyLength = 384;
        private const string Username = "Pair-Setup";

        public byte[] PublicKey
        {
            get { return publicKey; }
            private set { publicKey = value; }
        }

        public byte[] ClientProof
        {
            get { return clientProof; }
            private set { clientProof = value; }
        }

        public byte[] SessionProof
        {
            get { return sessionProof; }
            private set { sessionProof = value; }
        }

        public byte[] SessionKey
        {
            get { return sessionKey; }
            private set { sessionKey = value; }
        }

        private PairingSession() { }

        public static PairingSession Create(string pin, byte[] salt, byte[] serverKey)
        {
            if (string.IsNullOrEmpty(pin)) throw new ApplicationException(TextTable.HF());
            if (salt == null || salt.Length == 0) throw new ApplicationException(TextTable.Hf());
            if (serverKey == null || serverKey.Length == 0) throw new ApplicationException(TextTable.HG());

            BigInteger B = BytesToBigInteger(serverKey);
            // A server key that is zero modulo N is refused before any secret is computed.
            if (Mod(B, Prime) == BigInteger.Zero) throw new ApplicationException(TextTable.Hg());

            BigInteger a = RandomBigInt();
            BigInteger A = BigInteger.ModPow(Generator, a, Prime);
            byte[] pubA = BigToBytes(A, KeyLength);
            byte[] pubB = BigToBytes(B, KeyLength);

            // k = H(pad(N) | pad(g)) and u = H(pad(A) | pad(B)), with every operand left-padded to
            // 384 bytes.
            BigInteger k = ToBig(new[] { BigToBytes(Prime, KeyLength), BigToBytes(Generator, KeyLength) });
            BigInteger u = ToBig(new[] { pubA, pubB });

            // x = H(salt | H(prefix + pin)), where the prefix comes from the text table; v = g^x
            // mod N.
            BigInteger x = ToBig(salt, pin);
            BigInteger v = BigInteger.ModPow(Generator, x, Prime);
            // B - k*v is often negative, so Mod lifts S into [0, N). The exponent a + u*x is left
            // unreduced.
            BigInteger S = Mod(B - k * v, Prime);
            BigInteger exp = a + u * x;
            BigInteger K = BigInteger.ModPow(S, exp, Prime);

            // K is hashed in minimal form without padding, giving the 64-byte session key.
            byte[] session = Hash(new[] { BigToBytes(K) });

            byte[] proofM = ComputeProof(A, B, salt, session);
            // Both proofs use unpadded A and B, unlike k and u.
            byte[] proofM2 = Hash(new[] { BigToBytes(A), proofM, session });

            return new PairingSession
            {
                PublicKey = pubA,
                ClientProof = proofM,
                SessionProof = proofM2,
                SessionKey = session
            };
        }

        private static byte[] BigToBytes(BigInteger value)
        {
            if (value < BigInteger.Zero) throw new ApplicationException(TextTable.HH());
            byte[] bytes = value.ToByteArray();
            int length = bytes.Length;
            while (length > 1 && bytes[length - 1] == 0) length--;
            byte[] output = new byte[length];
            for (int i = 0; i < length; i++) output[i] = bytes[length - 1 - i];
            return output;
        }

        private static BigInteger RandomBigInt()
        {
            // The 32 bytes are read as unsigned, so a lies in [1, 2^256); only an all-zero draw is
            // retried.
            byte[] rand = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                BigInteger value;
                do
                {
                    rng.GetBytes(rand);
                    value = BytesToBigInteger(rand);
                } while (value <= 0);

                return value;
            }
        }

        private static BigInteger ToBig(byte[] salt, string pin)
        {
            byte[] user = Encoding.UTF8.GetBytes(TextTable.Hh() + pin);
            byte[] inner = Hash(new[] { user });
            return ToBig(new[] { salt, inner });
        }

        private static byte[] ComputeProof(BigInteger A, BigInteger B, byte[] salt, byte[] key)
        {
            byte[] h1 = Hash(new[] { BigToBytes(Prime) });
            byte[] h2 = Hash(new[] { BigToBytes(Generator) });
            byte[] user = Hash(new[] { Encoding.UTF8.GetBytes(TextTable.HI()) });
            byte[] xor = new byte[h1.Length];
            for (int i = 0; i < h1.Length; i++) xor[i] = (byte)(h1[i] ^ h2[i]);

            return Hash(new[]
            {
                xor,
                user,
                salt,
                BigToBytes(A),
                BigToBytes(B),
                key
            });
        }

        private static BigInteger ToBig(params byte[][] parts) => BytesToBigInteger(Hash(parts));

        private static byte[] Hash(params byte[][] parts)
        {
            using (var sha512 = new SHA512Managed())
            {
                var buffer = new List<byte>();
                for (int i = 0; i < parts.Length; i++)
                {
                    // Null parts are skipped, and there is no separator between parts, so the hash
                    // covers the plain concatenation.
                    if (parts[i] == null) continue;
                    buffer.AddRange(parts[i]);
                }

                return sha512.ComputeHash(buffer.ToArray());
            }
        }

        private static BigInteger Mod(BigInteger value, BigInteger modulus)
        {
            BigInteger result = value % modulus;
            // Example: in C#, -3 % 7 is -3; adding 7 gives 4.
            if (result < BigInteger.Zero) result += modulus;
            return result;
        }

        private static BigInteger BytesToBigInteger(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return BigInteger.Zero;
            byte[] positive = new byte[bytes.Length + 1];
            for (int i = 0; i < bytes.Length; i++) positive[i] = bytes[bytes.Length - 1 - i];
            // The extra zero high byte keeps the value non-negative, so {0x80} reads as 128, not
            // -128.
            positive[positive.Length - 1] = 0;
            return new BigInteger(positive);
        }

        private static byte[] BigToBytes(BigInteger value, int length)
        {
            if (value < BigInteger.Zero) throw new ApplicationException(TextTable.HH());
            byte[] bytes = value.ToByteArray();
            int size = bytes.Length - 1;
            while (size > 0 && bytes[size] == 0) size--;
            int used = size + 1;
            if (used > length) throw new ApplicationException(TextTable.Hi());
            byte[] output = new byte[length];
            // Example with length 4: 128 becomes {0x00, 0x00, 0x00, 0x80}.
            for (int i = 0; i < used; i++) output[length - 1 - i] = bytes[i];
            return output;
        }

        private static byte[] ParseHex(string hex)
        {
            hex = hex.Replace(TextTable.Bl(), string.Empty).Replace(TextTable.HJ(), string.Empty).Replace(TextTable.Bn(), string.Empty).Replace(TextTable.al(), string.Empty);
            // After the separators are removed, an odd final character is ignored by the integer
            // division.
            byte[] output = new byte[hex.Length / 2];
            for (int i = 0; i < output.Length; i++) output[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return output;
        }
    }
}
