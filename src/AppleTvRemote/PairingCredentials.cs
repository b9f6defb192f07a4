namespace AppleTvRemote {
    /// <summary>
    /// Byte fields are stored base64-encoded by PairingStore; the string fields are written as-is.
    /// </summary>
    internal sealed class PairingCredentials {
        // Fields
        public string Identifier;

        public string Endpoint;

        public byte[] KeyMaterial;

        public string DisplayName;

        public byte[] Certificate;

        public byte[] Signature;

        public string Timestamp;
    }
}
