/*
 * Plain holder for pairing identifiers, key bytes and a timestamp, filled by PairingStore.Load and
 * written by Save.
 */
namespace AppleTvRemote {
    internal sealed class PairingCredentials {
        public string Identifier;

        public string DeviceId;

        public byte[] DeviceKey;

        public string ClientId;

        public byte[] PublicKey;

        public byte[] PrivateKey;

        public string Timestamp;
    }
}
