/*
 * Creates a private poker desk and reports its new ID. GetCommand builds the text from the
 * selection mode, the minimum bet or difficulty, the seat count and the speed, and the base
 * constructor then appends the request ID. ResponseParser reads the desk ID. ResponseHandler
 * passes it to m_Success, or the error text to m_Failed.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class CreatePokerTable : Packet
    {
        private ulong m_DeskId;
        private Action<ulong> m_Success = null;
        private Action<string> m_Failed = null;

        public CreatePokerTable(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed, Action<ulong> _Success, Action<string> _Failed)
            : base(GetCommand(_DeskSelectionType, _Difficulty, _MinBet, _Places, _Speed), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        private static string GetCommand(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed)
        {
            // Example: MinBet selection, bet 10, 6 places and FAST give "CREATEPRIVATEDESK -b10
            // -n6 -s1 ". The trailing space stays, so the appended ID follows two spaces.
            string command = "CREATEPRIVATEDESK ";
            if (_DeskSelectionType == PokerDeskSelectionType.MinBet)
                command += string.Format("-b{0} ", _MinBet);
            if (_DeskSelectionType == PokerDeskSelectionType.Difficulty)
                command += string.Format("-a{0} ", ((PokerTableDifficulty)((int)_Difficulty + 1)).ToString("D"));

            command += string.Format("-n{0} ", _Places);

            // Speeds other than NORMAL and FAST add no -s flag.
            switch (_Speed)
            {
                case PokerSpeedType.NORMAL:
                    command += "-s0 ";
                    break;
                case PokerSpeedType.FAST:
                    command += "-s1 ";
                    break;
            }

            return command;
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
                            XElement deskElement = _Packet.SelectSingleElement("/R/P/DESK");
                            // IsOK is set only once the DESK node is found. Without it, the throw
                            // below ends in the generic invalid-format text and a failure.
                            if (deskElement != null)
                            {
                                IsOK = true;
                                m_DeskId = deskElement.GetULongAttr("ID");
                            }
                            else
                                throw new Exception("Error in CREATEPRIVATEDESK: can't find 'DESK' node");
                        }
                    }
                    else
                        throw new Exception("Error in CREATEPRIVATEDESK: can't find 'CODE' attribute in R node");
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
                    m_Success(m_DeskId);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
