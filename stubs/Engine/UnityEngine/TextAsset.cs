// Stand-in for the Unity engine (UnityEngine.TextAsset), written from the project's callers.
using System.Text;

namespace UnityEngine
{
    // A file under the Resources folder: its text (UTF-8, byte order mark dropped).
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset()
            : this(new byte[0])
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text
        {
            get
            {
                int start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
