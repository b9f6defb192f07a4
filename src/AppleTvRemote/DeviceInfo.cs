namespace AppleTvRemote {
    /// <summary>
    /// Plain holder for a listed app's name, id and description; no checks are applied.
    /// </summary>
    internal sealed class DeviceInfo {
        public string Name;

        public string Id;

        public string Description;
    }
}
