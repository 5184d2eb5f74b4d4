/*
 * Packets for private messages. PostMessage builds its command from a player or thread key plus
 * escaped text. It parses the MSGTHREAD element of an OK reply into a MessageThread and, once
 * resolved, hands it or the error to the caller's callbacks. The two remove packets only send a
 * command and register no callbacks.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PostMessage : Packet {
        private MessageThread m_MessageThread;
        private Action<MessageThread> m_Success;
        private Action<string> m_Failed;

        // Exactly one of _PlayerID (a new thread) and _ThreadID is set by the callers.
        public PostMessage(ulong? _PlayerID, ulong? _ThreadID, string _Text, Action<MessageThread> _Success, Action<string> _Failed)
            : base(string.Format("POSTMESSAGE {0} {1}", CreateKey(_PlayerID, _ThreadID), CreateText(_Text)), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        /// <summary>
        /// Each present ID adds its own flag with no separator between them. Player 5 alone gives
        /// "-p5", thread 7 alone gives "-t7", and both give "-p5-t7". With neither, the key is
        /// empty and the command keeps only its spaces.
        /// </summary>
        private static string CreateKey(ulong? _PlayerID, ulong? _ThreadID) {
            string text = string.Empty;
            if (_PlayerID.HasValue) {
                text += string.Format("-p{0}", _PlayerID.Value);
            }
            if (_ThreadID.HasValue) {
                text += string.Format("-t{0}", _ThreadID.Value);
            }
            return text;
        }
        
        private static string CreateText(string _Text) {
            if (string.IsNullOrEmpty(_Text)) {
                return string.Empty;
            }
            return string.Format("-s{0}", UnityEngine.WWW.EscapeURL(_Text));
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            // On OK the MSGTHREAD element is parsed into the MessageThread later
                            // passed to the success callback.
                            this.m_MessageThread = NetUtils.ParseMessageThread(_Packet.SelectSingleElement("/R/P/MSGTHREAD"));
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in POSTMESSAGE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }

        public override void ResponseHandler() {
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_MessageThread);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }

    public class RemoveMessage : Packet {
        /// <summary>
        /// Both remove packets send the ID with the -t flag; they differ only in command name.
        /// </summary>
        public RemoveMessage(ulong _ID)
            : base(string.Format("REMOVEMESSAGE -t{0}", _ID), null, null, null, true)
        {
        }
    }

    public class RemoveMessageThread : Packet {
        public RemoveMessageThread(ulong _ID)
            : base(string.Format("REMOVEMESSAGETHREAD -t{0}", _ID), null, null, null, true)
        {
        }
    }
}
