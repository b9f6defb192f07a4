using System;

namespace AppleTvRemote
{
    /// <summary>
    /// Where the client library's log lines go: the host sets the static Hook, and every
    /// client's LogSink hands its lines to it. Lines written while no hook is set are dropped.
    /// </summary>
    internal static class Logging
    {
        public static Action<string> Hook;

        public static void Write(string message)
        {
            Action<string> hook = Hook;
            if (hook != null)
            {
                hook(message);
            }
        }
    }
}
