// Stand-in for Crestron's file classes (namespace Crestron.SimplSharp.CrestronIO). The processor's
// paths (backslashes, \user\...) map into one folder on this machine, CRESTRON_ROOT. Not Crestron's code.
using System.Text;
using Crestron.SimplSharp;

namespace Crestron.SimplSharp.CrestronIO
{
    internal static class ProcessorPath
    {
        /// <summary>Maps a processor path, absolute or relative, under the root folder.</summary>
        internal static string Map(string path)
        {
            string relative = (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
            return System.IO.Path.Combine(Settings.RootFolder, relative);
        }
    }

    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(ProcessorPath.Map(path));
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(ProcessorPath.Map(path));
        }
    }

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(ProcessorPath.Map(path));
        }

        public static void CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(ProcessorPath.Map(path));
        }
    }

    public sealed class StreamReader : System.IO.StreamReader
    {
        public StreamReader(string path, Encoding encoding)
            : base(ProcessorPath.Map(path), encoding)
        {
        }
    }

    public sealed class StreamWriter : System.IO.StreamWriter
    {
        public StreamWriter(string path, bool append, Encoding encoding)
            : base(ProcessorPath.Map(path), append, encoding)
        {
        }
    }
}
