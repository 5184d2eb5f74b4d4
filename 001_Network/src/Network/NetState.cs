/*
 * Owns one TCP connection to the game server. It connects asynchronously and sends each packet as
 * AES-encrypted UTF-8 behind a length prefix. Incoming frames carry a 4-byte big-endian length;
 * each one is decrypted, decompressed if marked, parsed as XML and handed to GameClient.instance
 * on the socket's callback thread. Status moves from Connecting to Running to Disconnect or
 * CantConnect. A clock shared by all instances advances only while Running.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using print = Print;
using System.Security.Cryptography;

namespace Network
{
    public class NetState
    {
        /// <summary>
        /// GameClient tears the connection down on any value other than Running, except Connecting,
        /// which it waits through.
        /// </summary>
        public enum Status
        {
            Invalid,
            CantConnect,
            Disconnect,
            Connecting,
            Running
        }

        /// <summary>
        /// Static, so shared by every instance. Time counts seconds spent Running since this type
        /// was first used; paused spans are removed by moving m_LaunchTime forward.
        /// </summary>
        private static double m_LaunchTime;
        private static double m_PauseTime;

        static NetState()
        {
            m_LaunchTime = Utility.GetUnixTimeStamp();
            m_PauseTime = m_LaunchTime;
        }

        private Socket m_Socket;
        /// <summary>
        /// Number of bytes at the start of m_RecvBuffer that hold data not yet parsed.
        /// </summary>
        private int m_RecvOffset;
        /// <summary>
        /// Keeps partial frames between reads. It grows by doubling when a frame is larger, and it
        /// never shrinks.
        /// </summary>
        private byte[] m_RecvBuffer = new byte[65536];
        private byte[] m_NetData;

        private AsyncCallback m_OnReceive;
        private Status m_LastStatusValue;

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The current status.
        /// </value>
        private Status CurrentStatus
        {
            get { return m_LastStatusValue; }
            // Leaving Running records the pause time; entering Running shifts m_LaunchTime by the
            // time spent paused. For example, launch 100, pause at 150 and resume at 170 moves
            // launch to 120, so Time reads 50 at both moments.
            set
            {
                if (value != CurrentStatus)
                {
                    if (CurrentStatus == Status.Running)
                    {
                        if (value != Status.Running)
                        {
                            m_PauseTime = Utility.GetUnixTimeStamp();
                        }
                    }
                    else if (value == Status.Running)
                    {
                        m_LaunchTime += Utility.GetUnixTimeStamp() - m_PauseTime;
                    }

                    m_LastStatusValue = value;
                }
            }
        }

        public double Time
        {
            get { return CurrentStatus == Status.Running ? Utility.GetUnixTimeStamp() - m_LaunchTime : m_PauseTime - m_LaunchTime; }
        }

        public Status State
        {
            get { return CurrentStatus; }
        }

        public Socket Socket
        {
            get { return m_Socket; }
        }

        private string m_Secret;

        /// <summary>
        /// Held while receives are started, so they don't overlap on the socket.
        /// </summary>
        private object m_AsyncLock = new object();

        /// <summary>
        /// DateTime ticks; GameClient compares these with the current time to decide when to ping
        /// and when to drop the link.
        /// </summary>
        private long m_LastSendedTime;

        public long LastSendedTime
        {
            get { return m_LastSendedTime; }
        }

        private long m_LastReceivedTime;

        public long LastReceivedTime
        {
            get { return m_LastReceivedTime; }
        }

        /// <summary>
        /// The state is Connecting on return unless socket setup threw.
        /// </summary>
        public NetState(string _Host, int _Port, string _Secret)
        {
            BeginConnect(_Host, _Port, _Secret);
        }

        /// <summary>
        /// Returns false without sending if the socket is gone, the state isn't Running or the
        /// packet is empty. A socket found disconnected, or a BeginSend that throws, also disposes
        /// this state, which GameClient notices on its next frame.
        /// </summary>
        public bool Send(Packet _p)
        {
            if (m_Socket == null)
            {
                print.LogError("Send Error: m_Socket == null");
                return false;
            }

            if (CurrentStatus != Status.Running)
            {
                print.LogError("Send Error: m_Status != Status.Running");
                return false;
            }

            if (!m_Socket.Connected)
            {
                print.LogError("Send Error: m_Socket is not connected");
                Dispose();
                return false;
            }

            if (_p.Data == null || _p.Data.Length == 0)
            {
                print.LogError("Send Error: packet is null or empty");
                return false;
            }

            // Stamped before encryption so CheckPackagesTimeout measures from here on the shared
            // clock.
            _p.SendTime = this.Time;

            var rm = new RijndaelManaged();
            rm.Mode = CipherMode.ECB;
            rm.Padding = PaddingMode.PKCS7;
            rm.KeySize = 128;
            rm.BlockSize = 128;

            // The key is the secret's first 16 UTF-8 bytes, padded with zeros; a 5-byte secret
            // gives those 5 bytes followed by 11 zeros. The same bytes serve as the IV.
            byte[] key = Encoding.UTF8.GetBytes(m_Secret);
            byte[] key16 = new byte[16];
            int keyLength = key.Length;

            if (keyLength > key16.Length)
            {
                keyLength = key16.Length;
            }

            Array.Copy(key, key16, keyLength);

            rm.Key = key16;
            rm.IV = key16;

            var encryptor = rm.CreateEncryptor();

            byte[] plain_text = Encoding.UTF8.GetBytes(_p.Data);
            byte[] cipher_text = encryptor.TransformFinalBlock(plain_text, 0, plain_text.Length);

            byte[] buffer = null;

            // Ciphertext of up to 240 bytes gets a single length byte. Longer ciphertext gets the
            // marker 255 and then a 4-byte big-endian length; 320 bytes gives 255, 0, 0, 1, 64.
            if (cipher_text.Length <= 240)
            {
                buffer = new byte[cipher_text.Length + 1];
                buffer[0] = (byte)cipher_text.Length;

                Buffer.BlockCopy(cipher_text, 0, buffer, 1, cipher_text.Length);
            }
            else
            {
                buffer = new byte[cipher_text.Length + 5];
                buffer[0] = 255;
                buffer[1] = (byte)(cipher_text.Length >> 24);
                buffer[2] = (byte)(cipher_text.Length >> 16);
                buffer[3] = (byte)(cipher_text.Length >> 8);
                buffer[4] = (byte)(cipher_text.Length);

                Buffer.BlockCopy(cipher_text, 0, buffer, 5, cipher_text.Length);
            }

            if (buffer != null)
            {
                try
                {
                    // No completion callback is passed, so Send returns as soon as the send has
                    // started.
                    m_Socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, null, m_Socket);
                }
                catch (Exception ex)
                {
                    print.LogError("[GameClient] Send error " + ex.Message);
                    Dispose();
                    return false;
                }
            }

            m_LastSendedTime = DateTime.Now.Ticks;

            if (print.Enabled)
            {
                print.Log(_p.Data);
            }

            return true;
        }

        public void Dispose()
        {
            Dispose(Status.Disconnect);
        }

        /// <summary>
        /// Does nothing once the socket is gone, so the first status set (such as CantConnect)
        /// stays. Shutdown on a socket that never connected throws SocketException, which is
        /// ignored here.
        /// </summary>
        private void Dispose(Status _Status)
        {
            if (m_Socket == null)
            {
                return;
            }

            CurrentStatus = _Status;

            try
            {
                m_Socket.Shutdown(SocketShutdown.Both);
                m_Socket.Close();
            }
            catch (SocketException)
            {
            }

            m_Socket = null;
            m_OnReceive = null;
        }

        public class Data
        {
            public long Tick;
            public XDocument Document;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the connect attempt ends. Success switches to Running
        /// and starts the receive chain; a failure or an exception ends in CantConnect.
        /// </summary>
        private void OnConnect(IAsyncResult _asyncResult)
        {
            Socket s = _asyncResult.AsyncState as Socket;

            try
            {
                if (s.Connected)
                {
                    s.EndConnect(_asyncResult);
                    CurrentStatus = Status.Running;

                    lock (m_AsyncLock)
                    {
                        m_Socket = s;
                        // The first read starts at offset 0; DataReceive posts each later read
                        // after completing the previous one.
                        m_Socket.BeginReceive(m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, m_OnReceive, m_Socket);
                    }
                }
                else
                {
                    print.LogError("[GameClient] Cant connect to server");
                    Dispose(Status.CantConnect);
                }
            }
            catch (Exception e)
            {
                print.LogError("[GameClient] OnConnect: " + e.Message);
                Dispose(Status.CantConnect);
            }
        }

        /// <summary>
        /// Blocking counterpart to the OnReceive chain. It reads after any partial frame already
        /// buffered, parses, and disposes on a zero read or an error.
        /// </summary>
        private void IOThreadStart()
        {
            while (true)
            {
                if (CurrentStatus != Status.Running)
                {
                    return;
                }

                try
                {
                    int byteCount = 0;

                    lock (m_AsyncLock)
                    {
                        byteCount = m_Socket.Receive(m_RecvBuffer, m_RecvOffset, m_RecvBuffer.Length - m_RecvOffset, SocketFlags.None);
                    }

                    if (byteCount > 0)
                    {
                        ParseRecvedData(byteCount);
                    }
                    else
                    {
                        print.LogError("[NetState] byteCount <= 0!");
                        Dispose();
                        break;
                    }

                    m_LastReceivedTime = DateTime.Now.Ticks;
                }
                catch (Exception ex)
                {
                    print.LogError("[NetState] recv exception: " + ex.Message);
                    Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Finishes the pending read and passes the byte count on; any failure becomes a count of
        /// zero, which DataReceive treats as a closed link.
        /// </summary>
        private void OnReceive(IAsyncResult _asyncResult)
        {
            Socket s = _asyncResult.AsyncState as Socket;
            int byteCount = 0;
            try
            {
                byteCount = s != null ? s.EndReceive(_asyncResult) : 0;
            }
            catch (Exception)
            {
                // A socket closed under a pending receive ends it like a lost link.
            }

            DataReceive(s, byteCount);
        }

        /// <summary>
        /// Completions that arrive after dispose are ignored. Otherwise it parses what arrived and
        /// posts the next read after any partial frame kept at the buffer start, so only one read
        /// is outstanding at a time.
        /// </summary>
        private void DataReceive(Socket _s, int _byteCount)
        {
            if (CurrentStatus != Status.Running)
            {
                return;
            }

            try
            {
                if (_byteCount > 0)
                {
                    ParseRecvedData(_byteCount);

                    lock (m_AsyncLock)
                    {
                        try
                        {
                            // Offset and free space are read after parsing, because
                            // ParseRecvedData may have moved data or grown the buffer.
                            m_Socket.BeginReceive(m_RecvBuffer, m_RecvOffset, (m_RecvBuffer.Length - m_RecvOffset), SocketFlags.None, m_OnReceive,
                                m_Socket);
                        }
                        catch (Exception ex)
                        {
                            print.LogError("[GameClient] " + ex.Message);
                            Dispose();
                        }
                    }
                }
                else
                {
                    print.LogError("[GameClient] byteCount <= 0");
                    Dispose();
                }

                m_LastReceivedTime = DateTime.Now.Ticks;
            }
            catch (Exception ex)
            {
                print.LogError("[GameClient] " + ex.Message);
                Dispose();
            }
        }

        /// <summary>
        /// Stores the secret and starts a non-blocking connect that OnConnect completes. Both
        /// activity stamps start now, so GameClient's ping and drop timers count from the connect
        /// attempt.
        /// </summary>
        private void BeginConnect(string _Host, int _Port, string _Secret)
        {
            try
            {
                this.m_Secret = _Secret;

                m_OnReceive = OnReceive;
                m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Connecting is set first: on a fast link OnConnect may already have set Running.
                CurrentStatus = Status.Connecting;
                m_Socket.BeginConnect(_Host, _Port, OnConnect, m_Socket);

                m_LastSendedTime = DateTime.Now.Ticks;
                m_LastReceivedTime = DateTime.Now.Ticks;
            }
            catch (Exception e)
            {
                print.LogError("[GameClient] " + e.Message);
                // Dispose then replaces Invalid with Disconnect if the socket was already created;
                // Invalid stays only when socket creation itself threw.
                CurrentStatus = Status.Invalid;
                Dispose();
            }
        }

        /// <summary>
        /// Doubles the capacity until the frame fits, keeping the m_RecvOffset bytes already read.
        /// A 100,000-byte frame needs 100,004 bytes, so 65,536 grows to 131,072.
        /// </summary>
        private void ResizeBuffer(int _expectedLength)
        {
            int new_size = m_RecvBuffer.Length;
            while (new_size < _expectedLength) new_size = new_size << 1;

            var new_buffer = new byte[new_size];
            Array.Copy(m_RecvBuffer, new_buffer, m_RecvOffset);
            m_RecvBuffer = new_buffer;
            print.LogError("[Net state] Recv buffer resized to " + new_size);
        }

        /// <summary>
        /// Adds the new bytes to the count, then takes out each complete frame: a 4-byte big-endian
        /// length followed by that many encrypted bytes. Each frame is decrypted with the same key
        /// scheme as Send, decompressed if marked, loaded as XML and dispatched. A partial frame
        /// stays buffered for the next read.
        /// </summary>
        void ParseRecvedData(int _byteCount)
        {
            m_RecvOffset += _byteCount;

            while (true)
            {
                if (m_RecvOffset < 4)
                {
                    break;
                }

                // For example, bytes 0, 0, 1, 0 give 256, so the whole frame needs 260 bytes in
                // the buffer.
                int remainingData = (m_RecvBuffer[0] << 24) | (m_RecvBuffer[1] << 16) | (m_RecvBuffer[2] << 8) | m_RecvBuffer[3];

                // Grown before the completeness check so the next read has room for the rest of
                // the frame.
                if ((remainingData + 4) > m_RecvBuffer.Length)
                {
                    ResizeBuffer(remainingData + 4);
                }

                if (m_RecvOffset < (remainingData + 4))
                {
                    break;
                }

                var rm = new RijndaelManaged();
                rm.Mode = CipherMode.ECB;
                rm.Padding = PaddingMode.PKCS7;
                rm.KeySize = 128;
                rm.BlockSize = 128;

                byte[] key = Encoding.UTF8.GetBytes(m_Secret);
                byte[] key16 = new byte[16];
                int keyLength = key.Length;

                if (keyLength > key16.Length)
                {
                    keyLength = key16.Length;
                }

                Array.Copy(key, key16, keyLength);

                rm.Key = key16;
                rm.IV = key16;

                byte[] data = rm.CreateDecryptor().TransformFinalBlock(m_RecvBuffer, 4, remainingData);

                // These two leading bytes mark a compressed body; they are stripped before
                // Decompress.
                if (data[0] == 0x5A && data[1] == 0x30)
                {
                    data = Compressor.Decompress(data, 2, data.Length - 2);
                }

                bool isLoaded = false;

                using (MemoryStream inputStream = new MemoryStream(data))
                {
                    try
                    {
                        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                        // Characters outside XML's allowed set don't stop the load.
                        xmlReaderSettings.CheckCharacters = false;
                        XmlReader reader = XmlReader.Create(inputStream, xmlReaderSettings);
                        XDocument document = XDocument.Load(reader);
                        isLoaded = true;

                        if (print.Enabled)
                        {
                            print.Log(document.ToString());
                        }

                        // Both calls run on the socket thread; GameClient only flags requests or
                        // queues handlers here.
                        if (!GameClient.instance.ProcessPacket(document))
                        {
                            GameClient.instance.ProcessEvent(document, DateTime.Now.Ticks);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors from parsing or dispatch are logged with the decoded text and
                        // every inner exception, and the loop goes on to the next frame.
                        print.LogError(string.Format("Error parsing xml document: {0}", Encoding.UTF8.GetString(data)));
                        Exception innerException = e;

                        while (innerException != null)
                        {
                            print.LogException(innerException);
                            innerException = innerException.InnerException;
                        }
                    }
                }

                if (!isLoaded)
                {
                    print.LogError("The document couldn't be loaded");
                }

                // The frame is dropped whether or not it loaded, and any bytes after it move to
                // the front.
                m_RecvOffset -= remainingData + 4;

                if (m_RecvOffset > 0)
                {
                    Array.Copy(m_RecvBuffer, remainingData + 4, m_RecvBuffer, 0, m_RecvOffset);
                }
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8, deletes every character the pattern matches and encodes the
        /// rest back to bytes.
        /// </summary>
        private byte[] ValidatePlainText(byte[] _source)
        {
            String invalidXMLChars = @"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]";

            string plainText = Encoding.UTF8.GetString(_source, 0, _source.Length);
            string validPlainText;

            if (string.IsNullOrEmpty(plainText))
            {
                validPlainText = string.Empty;
            }
            
            var regSurrogates = new System.Text.RegularExpressions.Regex(invalidXMLChars);
            validPlainText = regSurrogates.Replace(plainText, string.Empty);

            return Encoding.UTF8.GetBytes(validPlainText);
        }
    }
}
