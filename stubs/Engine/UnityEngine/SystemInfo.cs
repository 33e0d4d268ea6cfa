// Stand-in for the Unity engine (UnityEngine.SystemInfo, SystemLanguage, RuntimePlatform), written from the project's callers.
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // One device per data folder: the same folder gives the same id, another player's folder another id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = System.IO.Path.GetFullPath(EngineHost.DataPath);
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static string deviceModel
        {
            get { return "StandIn Phone"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 7.0 / API-24"; }
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        Japanese = 22,
        Korean = 23,
        Thai = 36,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }
}
