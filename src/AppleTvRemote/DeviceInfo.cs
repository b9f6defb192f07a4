namespace AppleTvRemote {
    /// <summary>
    /// Plain holder for a device's name, model and serial; no checks are applied.
    /// </summary>
    internal sealed class DeviceInfo {
        public string Name;

        public string Model;

        public string Serial;
    }
}
