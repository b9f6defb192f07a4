// Stand-in for Crestron's SIMPL# runtime (namespace Crestron.SimplSharp): the processor's error log,
// its console, its timers and its Ethernet settings, running on this machine. Not Crestron's code.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Crestron.SimplSharp
{
    /// <summary>
    /// This machine's values for what the processor would know of itself, from environment
    /// variables: CRESTRON_ROOT (the folder the processor's paths map into), CRESTRON_IP_ADDRESS,
    /// CRESTRON_CONTROL_PORT and CRESTRON_MAC_ADDRESS.
    /// </summary>
    internal static class Settings
    {
        internal static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }

        internal static string RootFolder
        {
            get { return Get("CRESTRON_ROOT", System.IO.Path.Combine(Environment.CurrentDirectory, "processor")); }
        }

        internal static string IpAddress
        {
            get { return Get("CRESTRON_IP_ADDRESS", "127.0.0.1"); }
        }
    }

    /// <summary>The processor's error log: each entry is one line on the console.</summary>
    public static class ErrorLog
    {
        public static void Notice(string message)
        {
            Console.WriteLine("Notice: " + message);
        }

        public static void Error(string message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum ConsoleAccessLevelEnum
    {
        AccessOperator
    }

    public delegate void ConsoleCommandFunction(string parameters);

    /// <summary>
    /// The processor's console. Registered commands are kept by name, so that the host can run a
    /// typed line; what a command answers is printed and handed back to the caller of RunLine.
    /// </summary>
    public static class CrestronConsole
    {
        private static readonly Dictionary<string, ConsoleCommandFunction> Commands =
            new Dictionary<string, ConsoleCommandFunction>(StringComparer.OrdinalIgnoreCase);

        [ThreadStatic]
        private static System.Text.StringBuilder response;

        public static bool AddNewConsoleCommand(ConsoleCommandFunction function, string name, string help,
            ConsoleAccessLevelEnum access, bool allowReplace = true)
        {
            lock (Commands)
            {
                if (function == null || string.IsNullOrWhiteSpace(name) || (Commands.ContainsKey(name) && !allowReplace))
                {
                    return false;
                }
                Commands[name] = function;
                return true;
            }
        }

        public static void ConsoleCommandResponse(string text)
        {
            Console.Write(text);
            if (response != null)
            {
                response.Append(text);
            }
        }

        public static void PrintLine(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Runs a typed line: the first word names the command, the rest is its parameter text.
        /// Returns what the command answered, or null when no command has that name.
        /// </summary>
        public static string RunLine(string line)
        {
            string[] parts = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 2);
            ConsoleCommandFunction function;
            lock (Commands)
            {
                if (!Commands.TryGetValue(parts[0], out function))
                {
                    return null;
                }
            }
            response = new System.Text.StringBuilder();
            try
            {
                function(parts.Length > 1 ? parts[1] : string.Empty);
                return response.ToString();
            }
            finally
            {
                response = null;
            }
        }
    }

    public delegate void CTimerCallbackFunction(object userSpecific);

    /// <summary>A one-shot or repeating timer whose callback runs on a pool thread.</summary>
    public sealed class CTimer : IDisposable
    {
        private readonly Timer timer;
        private long repeatPeriod;

        public CTimer(CTimerCallbackFunction callback, object userSpecific, long dueTime)
            : this(callback, userSpecific, dueTime, Timeout.Infinite)
        {
        }

        public CTimer(CTimerCallbackFunction callback, object userSpecific, long dueTime, long repeatPeriod)
        {
            this.repeatPeriod = repeatPeriod;
            timer = new Timer(state => callback(userSpecific), null, dueTime, repeatPeriod);
        }

        public bool Disposed { get; private set; }

        public void Stop()
        {
            if (!Disposed)
            {
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Reset(long dueTime)
        {
            if (!Disposed)
            {
                timer.Change(dueTime, repeatPeriod);
            }
        }

        public void Dispose()
        {
            Disposed = true;
            timer.Dispose();
        }
    }

    public enum EthernetAdapterType
    {
        EthernetLANAdapter = 1
    }

    /// <summary>The processor's network settings, answered with this machine's settings.</summary>
    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_CURRENT_IP_ADDRESS = 0,
            GET_CURRENT_CONTROL_SERVER_PORT = 1,
            GET_MAC_ADDRESS = 21
        }

        public static short GetAdapterdIdForSpecifiedAdapterType(EthernetAdapterType type)
        {
            return (short)(type == EthernetAdapterType.EthernetLANAdapter ? 0 : -1);
        }

        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapterId)
        {
            if (adapterId != 0)
            {
                return string.Empty;
            }
            switch (parameter)
            {
                case ETHERNET_PARAMETER_TO_GET.GET_CURRENT_IP_ADDRESS:
                    return Settings.IpAddress;
                case ETHERNET_PARAMETER_TO_GET.GET_CURRENT_CONTROL_SERVER_PORT:
                    return Settings.Get("CRESTRON_CONTROL_PORT", "80");
                case ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS:
                    return Settings.Get("CRESTRON_MAC_ADDRESS", MachineMac());
                default:
                    return string.Empty;
            }
        }

        private static string MachineMac()
        {
            foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] address = adapter.GetPhysicalAddress().GetAddressBytes();
                if (address.Length == 6 && Array.Exists(address, b => b != 0))
                {
                    return BitConverter.ToString(address).Replace('-', ':').ToLowerInvariant();
                }
            }
            return "00:00:00:00:00:00";
        }
    }
}
