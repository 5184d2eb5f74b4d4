/*
 * Fetches all of the player's message threads and passes them to m_Success, or the error text to
 * m_Failed. An empty success delegate makes the packet a request with an ID. ResponseParser
 * converts each MSGTHREAD node through ParseAllMessageThreads, and ResponseHandler delivers the
 * array once the packet is resolved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetMessageThreads : Packet
    {
        MessageThread[] m_Threads = null;
        private Action<MessageThread[]> m_Success = null;
        private Action<string> m_Failed = null;

        public GetMessageThreads(Action<MessageThread[]> _Success, Action<string> _Failed)
            : base("GETMESSAGETHREADS", delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        /// <summary>
        /// Null input gives an empty array. Otherwise each node becomes one thread, in the order
        /// the nodes are enumerated.
        /// </summary>
        public static MessageThread[] ParseAllMessageThreads(IEnumerable<XElement> _Threads)
        {
            List<MessageThread> threads = new List<MessageThread>();
            if (_Threads != null)
            {
                foreach (XElement node in _Threads)
                {
                    threads.Add(NetUtils.ParseMessageThread(node));
                }
            }

            return threads.ToArray();
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement rElement = _Packet.SelectSingleElement("/R/R");
                if (rElement != null)
                {
                    XAttribute code = rElement.Attribute("CODE");
                    if (code != null)
                    {
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = rElement.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            // The threads are parsed before IsOK is set, so a parse exception
                            // leaves the request failed with the generic text.
                            m_Threads = ParseAllMessageThreads(_Packet.SelectElements("/R/P/MSGTHREADS/MSGTHREAD"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETMESSAGETHREADS response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Threads);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
