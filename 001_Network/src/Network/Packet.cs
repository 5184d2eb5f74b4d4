using System;
using System.Xml.Linq;

namespace Network
{
    /// <summary>
    /// Base for every server command. A request carries a " -x&lt;ID&gt;" suffix so its reply can
    /// be matched back to this object.
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// Shared by all packets and bumped without locking, so IDs are unique only while packets
        /// are built on one thread.
        /// </summary>
        private static int UniqueID = 0;

        public string Data { get; protected set; }
        public int ID { get; set; }

        public bool IsRequest { get; private set; }

        public bool Resend { get; set; }
        /// <summary>
        /// ResponseHandler fires no callback until this is set to true.
        /// </summary>
        public bool Resolved { get; set; }
        private double m_SendTime = -1;
        public Action Success { get; private set; }
        public Action Failed { get; private set; }
        public Action Cancel { get; set; }

        protected bool IsOK { get; set; }
        protected string ErrorMSG { get; set; }

        public double SendTime
        {
            get { return m_SendTime; }
            set { m_SendTime = value; }
        }

        public Packet()
        {
        }

        public Packet(string _Command, bool _Resend)
        {
            Data = _Command;
            Resend = _Resend;
        }

        /// <summary>
        /// A packet counts as a request only if it has a Success or a Fail callback. Only requests
        /// get an ID and the " -x" suffix, so the first request built gets " -x0", the next " -x1".
        /// </summary>
        public Packet(string _Command, Action _Success = null, Action _Fail = null, Action _Cancel = null, bool _Resend = true)
        {
            Data = _Command;
            Resend = _Resend;
            Cancel = _Cancel;

            IsRequest = _Success != null || _Fail != null;

            if (IsRequest)
            {
                ID = UniqueID++;
                Data += " -x" + ID;
            }

            Success = _Success;
            Failed = _Fail;
        }

        /// <summary>
        /// Reads CODE from the /R/R node. With no /R/R node, IsOK stays false and ErrorMSG stays
        /// null, so the reply counts as failed with no message.
        /// </summary>
        virtual public void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement rElement = _Packet.SelectSingleElement("/R/R");
                if (rElement != null)
                {
                    XAttribute code = rElement.Attribute("CODE");
                    if (code != null)
                    {
                        // Any CODE other than "OK" counts as failure. Only "ERROR" also loads a
                        // MSG text.
                        IsOK = code.Value == "OK";
                        if (code.Value == "ERROR")
                            ErrorMSG = rElement.GetStrAttr("MSG");
                    }
                    else
                        throw new Exception("Error in packet response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                // A malformed reply is logged and turned into localized error text rather than
                // thrown to the caller.
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        /// <summary>
        /// Calls Success or Failed at most once per call, and only after the packet is marked
        /// Resolved.
        /// </summary>
        virtual public void ResponseHandler()
        {
            if (!Resolved)
                return;

            if (IsOK)
            {
                if (Success != null)
                    Success();
            }
            else
            {
                if (Failed != null)
                    Failed();
            }
        }

        public virtual void OnSendPacket() { }
    }

}
