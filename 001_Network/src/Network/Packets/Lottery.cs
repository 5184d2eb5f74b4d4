/*
 * Two server requests about lottery tickets: one spends a ticket and reports how many remain, the
 * other fetches the lottery description. Both follow the same flow. ResponseParser reads the CODE
 * attribute of /R/R; on OK it stores the payload and sets IsOK, and on ERROR it copies the
 * server's MSG into ErrorMSG. ResponseHandler later passes the stored value or the error to the
 * caller's callbacks, which are kept in fields while an empty delegate goes to the base
 * constructor.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class UseLotteryTicket : Packet {
        /// <summary>
        /// Filled by ResponseParser on an OK reply and read only by ResponseHandler.
        /// </summary>
        private int m_TicketNum;
        private Action<int> m_Success;
        private Action<string> m_Failed;

        // Success gives the number of tickets left.
        public UseLotteryTicket(Action<int> _Success, Action<string> _Failed)
            : base("USELOTTERYTICKET", delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                // If /R/R is absent, or CODE is neither ERROR nor OK, neither IsOK nor ErrorMSG is
                // touched here.
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            var player = _Packet.SelectSingleElement("/R/P/PLAYER");
                            // 0 is passed as the default argument for when PLAYER has no
                            // LOTTERY_TICKETS attribute.
                            this.m_TicketNum = player.GetIntAttr("LOTTERY_TICKETS", 0);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in USELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }

        public override void ResponseHandler() {
            // Nothing is reported until the packet is resolved; after that exactly one of the two
            // callbacks runs, if it was given.
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_TicketNum);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }

    public class SeeLotteryTicket : Packet {
        private LotteryDesc m_Lottery;
        private Action<LotteryDesc> m_Success;
        private Action<string> m_Failed;

        public SeeLotteryTicket(Action<LotteryDesc> _Success, Action<string> _Failed)
            : base("SEELOTTERYTICKET", delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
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
                            var tick = _Packet.SelectSingleElement("/R/P/LOTTERY");
                            // The LOTTERY element is turned into a LotteryDesc by
                            // NetUtils.ParseLottery, and the handler passes that object on as is.
                            this.m_Lottery = NetUtils.ParseLottery(tick);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in SEELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_Lottery);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }
}
