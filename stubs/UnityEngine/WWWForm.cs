// Stand-in for the Unity engine's WWWForm: builds a url-encoded body, or multipart/form-data once binary data is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each field as one entry in four parallel lists that share an index; headers and data
    /// both follow the multipart flag that the first AddBinaryData sets, so read them only after
    /// the last field is added; text fields keep their text/plain type only in multipart output.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        private bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            m_Names.Add(fieldName);
            m_Values.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Hashtable headers
        {
            get
            {
                var result = new Hashtable();
                result["Content-Type"] = m_Multipart
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!m_Multipart)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return ms.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    Write(ms, "--" + m_Boundary + "\r\n");
                    if (m_FileNames[i] == null)
                        Write(ms, "Content-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"\r\n\r\n");
                    else
                        Write(ms, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"; filename=\"" + m_FileNames[i] + "\"\r\nContent-Type: " + m_Types[i] + "\r\n\r\n");
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        private static void Write(Stream _Stream, string _Text)
        {
            byte[] b = Encoding.UTF8.GetBytes(_Text);
            _Stream.Write(b, 0, b.Length);
        }
    }
}
