// Stand-in for the Unity engine's TextAsset: the text and raw bytes of a file loaded through Resources.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(byte[] _Bytes, string _Name)
        {
            m_Bytes = _Bytes ?? new byte[0];
            name = _Name;
        }

        public byte[] bytes { get { return m_Bytes; } }

        // UTF-8 (a BOM is skipped), as Unity decodes text assets.
        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString() { return text; }
    }
}
