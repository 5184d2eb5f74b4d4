// Stand-in for the game server: builders of the XML frames the client reads (/R/R and /R/P).
using System;
using System.Globalization;
using System.Xml.Linq;

namespace GameServer
{
    public static class Xml
    {
        public static XElement Reply(int _ID, string _Code, string _Message, string _ErrorID, object[] _Payload)
        {
            XElement head = new XElement("R", new XAttribute("ID", _ID), new XAttribute("CODE", _Code));
            if (_Message != null)
                head.Add(new XAttribute("MSG", _Message));
            if (_ErrorID != null)
                head.Add(new XAttribute("ERROR_ID", _ErrorID));
            return new XElement("R", head, new XElement("P", _Payload));
        }

        // A push: <R><R NOTIFY=".." [DESKID=".."]/><P>payload</P></R>.
        public static XElement Push(string _Notify, ulong _DeskID, object[] _Payload)
        {
            XElement head = new XElement("R", new XAttribute("NOTIFY", _Notify));
            if (_DeskID != 0)
                head.Add(new XAttribute("DESKID", _DeskID));
            return new XElement("R", head, new XElement("P", _Payload));
        }

        // Element with attributes from name/value pairs; numbers invariant, bools 1/0, nulls skipped.
        public static XElement El(string _Name, params object[] _Pairs)
        {
            XElement element = new XElement(_Name);
            int i = 0;
            for (; i + 1 < _Pairs.Length && _Pairs[i] is string; i += 2)
                if (_Pairs[i + 1] != null)
                    element.SetAttributeValue((string)_Pairs[i], Format(_Pairs[i + 1]));
            for (; i < _Pairs.Length; i++)
                element.Add(_Pairs[i]);
            return element;
        }

        public static string Format(object _Value)
        {
            if (_Value is bool)
                return (bool)_Value ? "1" : "0";
            IFormattable formattable = _Value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(_Value);
        }

        public static long UnixSeconds(DateTime _Time)
        {
            return (long)(_Time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}
