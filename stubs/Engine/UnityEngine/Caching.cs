// Stand-in for the Unity engine (UnityEngine.Caching), written from the project's callers.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    // The asset bundle cache of WWW.LoadFromCacheOrDownload: one file per url and version in the
    // folder UnityCache under the data folder (EngineHost.DataPath). A version is cached when its file
    // is there. Nothing is evicted.
    public static class Caching
    {
        private const string FolderName = "UnityCache";
        private static long m_MaximumAvailableDiskSpace = 4L * 1024 * 1024 * 1024;

        static Caching()
        {
            EngineHost.OnReset += Reset;
        }

        public static bool ready
        {
            get { return true; }
        }

        public static long maximumAvailableDiskSpace
        {
            get { return m_MaximumAvailableDiskSpace; }
            set { m_MaximumAvailableDiskSpace = value; }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(FilePath(url, version));
        }

        // True when the version is cached.
        public static bool MarkAsUsed(string url, int version)
        {
            return IsVersionCached(url, version);
        }

        // Deletes every cached bundle.
        public static bool CleanCache()
        {
            string folder = Folder;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            return true;
        }

        private static void Reset()
        {
            m_MaximumAvailableDiskSpace = 4L * 1024 * 1024 * 1024;
        }

        private static string Folder
        {
            get { return Path.Combine(EngineHost.DataPath, FolderName); }
        }

        // <file name of the url>_<hash of the url>_<version>
        internal static string FilePath(string url, int version)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(url));
            StringBuilder name = new StringBuilder();
            foreach (char c in Path.GetFileName(url.Split('?')[0]))
            {
                name.Append(char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' ? c : '_');
            }
            name.Append('_');
            for (int i = 0; i < 6; i++)
            {
                name.Append(hash[i].ToString("x2"));
            }
            name.Append('_').Append(version);
            return Path.Combine(Folder, name.ToString());
        }

        // Written whole or not at all.
        internal static void Store(string file, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + ".part";
            File.WriteAllBytes(temp, data);
            File.Move(temp, file, true);
        }
    }
}
