using System.Text;
using Crestron.SimplSharp.CrestronIO;

namespace AppleTvRemote
{
    /// <summary>
    /// Text files in the processor's file system, through CrestronIO.
    /// </summary>
    internal static class FileStorage
    {
        /// <summary>
        /// Gives the path of fileName in directory, creating the directory. A file that exists
        /// only at legacyPath, the older fixed location, is carried over to the new path.
        /// </summary>
        public static string A(string directory, string fileName, string legacyPath)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string path = directory.TrimEnd('\\') + "\\" + fileName;
            if (!string.IsNullOrEmpty(legacyPath) && !File.Exists(path) && File.Exists(legacyPath))
            {
                a(path, B(legacyPath));
            }
            return path;
        }

        /// <summary>Reads the whole file, or gives null when there is none.</summary>
        public static string B(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Writes the text, replacing the file.</summary>
        public static void a(string path, string text)
        {
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                writer.Write(text ?? string.Empty);
            }
        }

        /// <summary>Deletes the file if it exists.</summary>
        public static void b(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
