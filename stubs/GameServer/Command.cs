// Stand-in for the game server: one text command as the client sends it, "VERB -aVALUE -bVALUE ... -x<ID>".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
    public class Command
    {
        public string Line { get; private set; }
        public string Verb { get; private set; }
        // The request id (-x); -1 for a fire-and-forget command, which gets no reply.
        public int ID { get; private set; }
        private readonly Dictionary<char, string> m_Args = new Dictionary<char, string>();

        public bool IsRequest { get { return ID >= 0; } }

        public Command(string _Text)
        {
            Line = _Text;
            ID = -1;
            string[] tokens = _Text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Verb = tokens.Length > 0 ? tokens[0].ToUpperInvariant() : string.Empty;
            char last = '\0';
            for (int i = 1; i < tokens.Length; i++)
            {
                string token = tokens[i];
                if (token.Length >= 2 && token[0] == '-' && char.IsLetter(token[1]))
                {
                    last = token[1];
                    m_Args[last] = token.Substring(2);
                }
                else if (last != '\0')
                    m_Args[last] += " " + token; // an unescaped value with a space in it
            }
            string id;
            int parsed;
            if (m_Args.TryGetValue('x', out id) && int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                ID = parsed;
        }

        public bool Has(char _Flag) { return m_Args.ContainsKey(_Flag); }

        public string Raw(char _Flag, string _Default = "")
        {
            string value;
            return m_Args.TryGetValue(_Flag, out value) ? value : _Default;
        }

        // A value the client escaped with WWW.EscapeURL (space as '+').
        public string Text(char _Flag, string _Default = "")
        {
            string value;
            if (!m_Args.TryGetValue(_Flag, out value))
                return _Default;
            try { return Uri.UnescapeDataString(value.Replace('+', ' ')); }
            catch (Exception) { return value; }
        }

        public long Long(char _Flag, long _Default = 0)
        {
            double value;
            return double.TryParse(Raw(_Flag), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (long)value : _Default;
        }

        public ulong ULong(char _Flag, ulong _Default = 0)
        {
            ulong value;
            return ulong.TryParse(Raw(_Flag), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
        }

        public int Int(char _Flag, int _Default = 0) { return (int)Long(_Flag, _Default); }

        public override string ToString() { return Line; }
    }
}
