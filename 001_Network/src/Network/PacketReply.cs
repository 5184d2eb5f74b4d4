/*
 * Wraps a reply element so its fields are read through dynamic member access. Each member read
 * returns a new PacketReply that either holds an attribute's text or wraps a child element, so
 * reply.a.b walks child elements and the final conversion decides the type. Conversions never
 * throw: absent or unparsable text gives 0, false or null.
 */
using System;
using System.Dynamic;
using System.Globalization;
using System.Xml.Linq;

namespace Network
{
    // The reply of a PacketType packet, read with dynamic: reply.name is the attribute "name" of the payload element
    // (converting to int, long, ulong, double, bool or string where it is used) or else its child element "name".
    // A missing name reads as 0, false or null.
    public class PacketReply : DynamicObject
    {
        public XElement Element { get; private set; }
        /// <summary>
        /// Attribute text; null for a wrapper around an element or for a missing member.
        /// </summary>
        private string m_Value;

        public PacketReply(XElement _Element)
        {
            Element = _Element;
        }

        private PacketReply(string _Value)
        {
            m_Value = _Value;
        }

        public override bool TryGetMember(GetMemberBinder _Binder, out object _Result)
        {
            // An attribute wins over a child element of the same name; a value wrapper has no
            // Element, so every member read on it comes back missing.
            XAttribute attribute = Element != null ? Element.Attribute(_Binder.Name) : null;
            if (attribute != null)
            {
                _Result = new PacketReply(attribute.Value);
                return true;
            }
            XElement child = Element != null ? Element.Element(_Binder.Name) : null;
            // Always returns true, so a missing member never raises a binder error; converting an
            // element wrapper to string gives null, not its inner text.
            _Result = child != null ? new PacketReply(child) : new PacketReply((string)null);
            return true;
        }

        public static implicit operator string(PacketReply _Reply) { return _Reply == null ? null : _Reply.m_Value; }

        /// <summary>
        /// Goes through double and truncates: "12.7" gives 12.
        /// </summary>
        public static implicit operator int(PacketReply _Reply) { return (int)ToDouble(_Reply); }

        public static implicit operator long(PacketReply _Reply) { return (long)ToDouble(_Reply); }

        public static implicit operator ulong(PacketReply _Reply)
        {
            ulong value;
            // Integer style only, so "12.7" gives 0 here while the int conversion gives 12.
            return _Reply != null && ulong.TryParse(_Reply.m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static implicit operator double(PacketReply _Reply) { return ToDouble(_Reply); }

        public static implicit operator bool(PacketReply _Reply)
        {
            if (_Reply == null || string.IsNullOrEmpty(_Reply.m_Value))
                return false;
            // Only "1" or "true" in any case is true; "0", "yes" and other text are false.
            return _Reply.m_Value == "1" || _Reply.m_Value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static double ToDouble(PacketReply _Reply)
        {
            double value;
            return _Reply != null && double.TryParse(_Reply.m_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
