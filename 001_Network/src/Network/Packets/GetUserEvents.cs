/*
 * Pulls the player's stored events with GETUSEREVENTS and replays them. ResponseParser keeps the
 * /R/P/EVENTS/EVENT nodes from an OK reply without interpreting them. ResponseHandler later passes
 * each node, with the offline flag from the constructor, to NetUtils.ParseEvent and runs every
 * action it returns, in node order.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetUserEvents : Packet
    {
        #region Properties

        private System.Collections.Generic.IEnumerable<XElement> m_EventsNodes = null;
        private bool m_Offline = false;

        #endregion

        #region Constructor

        // Fetches the events stored on the server for this player; each is raised like a pushed
        // one, flagged offline when _Offline is set.
        public GetUserEvents(bool _Offline)
            : base("GETUSEREVENTS", delegate { }, null, null, true)
        {
            // The base is given an empty delegate and no failure handler, so errors never reach a
            // caller.
            m_Offline = _Offline;
        }

        #endregion

        #region Methods

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement result = _Packet.SelectSingleElement("/R/R");
                if (result != null)
                {
                    XAttribute code = result.Attribute("CODE");
                    if (code != null)
                    {
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = result.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            // Only the node sequence is stored here; turning the nodes into events
                            // waits until ResponseHandler.
                            m_EventsNodes = _Packet.SelectElements("/R/P/EVENTS/EVENT");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GETUSEREVENTS response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        public override void ResponseHandler()
        {
            // Nothing is raised for an unresolved or failed reply, or when no node list was
            // stored.
            if (!Resolved || !IsOK || m_EventsNodes == null)
                return;
            foreach (XElement node in m_EventsNodes)
            {
                Action raise = NetUtils.ParseEvent(m_Offline, node);
                // ParseEvent may return null for a node; that node is skipped and the remaining
                // ones still run.
                if (raise != null)
                    raise();
            }
        }

        #endregion
    }
}
