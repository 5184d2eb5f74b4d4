// Stand-in for the game server: one client's TCP link (frames, AES-128-ECB with the secret, optional Z0 zlib compression).
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
    public class Connection
    {
        private readonly Server m_Server;
        private readonly TcpClient m_Client;
        private readonly NetworkStream m_Stream;
        private readonly Aes m_Aes;
        private readonly object m_SendLock = new object();
        private volatile bool m_Closed;

        public Account Account { get; set; }
        public string Remote { get; private set; }

        public Connection(Server _Server, TcpClient _Client)
        {
            m_Server = _Server;
            m_Client = _Client;
            m_Client.NoDelay = true;
            m_Stream = _Client.GetStream();
            Remote = _Client.Client.RemoteEndPoint.ToString();
            m_Aes = Aes.Create();
            m_Aes.Key = MakeKey(_Server.Secret);
        }

        // The first 16 UTF-8 bytes of the secret, zero-padded, as NetState builds it.
        public static byte[] MakeKey(string _Secret)
        {
            byte[] key = new byte[16];
            byte[] bytes = Encoding.UTF8.GetBytes(_Secret ?? string.Empty);
            Array.Copy(bytes, key, Math.Min(bytes.Length, 16));
            return key;
        }

        public void Start()
        {
            Thread thread = new Thread(ReadLoop) { IsBackground = true, Name = "GameServer " + Remote };
            thread.Start();
        }

        private void ReadLoop()
        {
            try
            {
                while (!m_Closed)
                {
                    // Client frames: one length byte, or 0xFF and a 4-byte big-endian length.
                    int length = m_Stream.ReadByte();
                    if (length < 0)
                        break;
                    if (length == 0xFF)
                    {
                        byte[] head = ReadExactly(4);
                        length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    }
                    byte[] cipher = ReadExactly(length);
                    string text;
                    lock (m_Aes)
                        text = Encoding.UTF8.GetString(m_Aes.DecryptEcb(cipher, PaddingMode.PKCS7));
                    m_Server.Dispatch(this, new Command(text));
                }
            }
            catch (Exception e)
            {
                if (!m_Closed && !(e is IOException) && !(e is ObjectDisposedException))
                    m_Server.Log("connection " + Remote + ": " + e.Message);
            }
            Close();
        }

        private byte[] ReadExactly(int _Count)
        {
            byte[] buffer = new byte[_Count];
            m_Stream.ReadExactly(buffer, 0, _Count);
            return buffer;
        }

        // Server frames: a 4-byte big-endian length, then AES of the XML (or of "Z0" + zlib of it when large).
        public void Send(XElement _Document)
        {
            if (m_Closed)
                return;
            byte[] plain = Encoding.UTF8.GetBytes(_Document.ToString(SaveOptions.DisableFormatting));
            if (m_Server.CompressAbove > 0 && plain.Length > m_Server.CompressAbove)
                plain = Compress(plain);
            byte[] cipher;
            lock (m_Aes)
                cipher = m_Aes.EncryptEcb(plain, PaddingMode.PKCS7);
            byte[] frame = new byte[cipher.Length + 4];
            frame[0] = (byte)(cipher.Length >> 24);
            frame[1] = (byte)(cipher.Length >> 16);
            frame[2] = (byte)(cipher.Length >> 8);
            frame[3] = (byte)cipher.Length;
            Buffer.BlockCopy(cipher, 0, frame, 4, cipher.Length);
            try
            {
                lock (m_SendLock)
                    m_Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                Close();
            }
        }

        private static byte[] Compress(byte[] _Plain)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte(0x5A);
            output.WriteByte(0x30);
            using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
                zlib.Write(_Plain, 0, _Plain.Length);
            return output.ToArray();
        }

        // The reply to a request: <R><R ID CODE="OK"/><P>payload</P></R>. Commands without -x get none.
        public void Reply(Command _Command, params object[] _Payload)
        {
            if (_Command.IsRequest)
                Send(Xml.Reply(_Command.ID, "OK", null, null, _Payload));
        }

        public void Error(Command _Command, string _Message, string _ErrorID = null, params object[] _Payload)
        {
            if (_Command.IsRequest)
                Send(Xml.Reply(_Command.ID, "ERROR", _Message, _ErrorID, _Payload));
        }

        public void Push(string _Notify, params object[] _Payload)
        {
            Send(Xml.Push(_Notify, 0, _Payload));
        }

        public void Close()
        {
            if (m_Closed)
                return;
            m_Closed = true;
            try { m_Client.Close(); } catch (Exception) { }
            m_Server.OnClosed(this);
        }

        public bool Closed { get { return m_Closed; } }
    }
}
