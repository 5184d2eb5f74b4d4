/*
 * Handles a server-assignment message. When the document has /R/R and a /R/P/SERVER node, it
 * returns an action that stores that node's SERVERID string in
 * GameClient.instance.ConnectedServerID once run. Otherwise, or after a logged exception, it
 * returns null.
 */
using System;
using System.Xml.Linq;

namespace Network
{
    public class EventServer : NetEvent
    {
        public Action ParseEvent(long _Time, XContainer _Node)
        {
            try
            {
                var _R2 = _Node.SelectSingleElement("/R/R");
                if (_R2 == null)
                    return null;

                var _Server = _Node.SelectSingleElement("/R/P/SERVER");
                if (_Server != null)
                {
                    var server_id = _Server.GetStrAttr("SERVERID");

                    return () => GameClient.instance.ConnectedServerID = server_id;
                }
            }
            catch (Exception e)
            {
                Print.LogError("EventServer process exception: " + e.Message);
            }

            return null;

        }
    }
}
