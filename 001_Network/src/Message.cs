// The game's private message (one entry of a MessageThread); also stored in the event history inside MessageReceiveEventArgs.
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

public class Message
{
    public const ulong INVALID_ID = 0;

    // Protocol texts of the support conversation (sent and recognised as plain message text).
    public const string SUPPORT_INTERNAL_LINK = "[LINK]";
    public const string SUPPORT_PROBLEM_SOLVED_QUESTION = "[SOLVED?]";
    public const string SUPPORT_PROBLEM_SOLVED_YES = "[SOLVED:YES]";
    public const string SUPPORT_PROBLEM_SOLVED_NO = "[SOLVED:NO]";
    public const string SUPPORT_RATE_ANSWER_STARTS_WITH = "[RATE]";

    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public Message()
    {
        ID = INVALID_ID;
        ThreadID = INVALID_ID;
        Date = DateTime.Now;
    }

    public ulong ID { get; set; }

    public ulong ThreadID { get; set; }

    // Sender.
    public ulong PlayerID { get; set; }

    public string Text { get; set; }

    public DateTime Date { get; set; }

    public bool Deleted { get; set; }

    // Raised when a newer copy from the server changed this message (e.g. it was deleted).
    public event Action Updated;

    // MSG @ID @THREADID(optional) @PID @DATE(seconds since 1970 UTC) @VALUE(text) @DELETED(optional)
    public static Message Parse(XElement _Node)
    {
        if (_Node == null)
            throw new Exception("Error in XML-response format: Node MSG not found");

        return new Message
        {
            ID = _Node.GetULongAttr("ID"),
            ThreadID = _Node.GetULongAttr("THREADID", INVALID_ID),
            PlayerID = _Node.GetULongAttr("PID"),
            Text = _Node.GetStrAttr("VALUE", string.Empty),
            Date = ParseDate(_Node, "DATE"),
            Deleted = _Node.GetBoolAttr("DELETED", false)
        };
    }

    // Server times are seconds since 1970 UTC; shown in local time. A missing attribute gives now.
    internal static DateTime ParseDate(XElement _Node, string _Name)
    {
        if (_Node.Attribute(_Name) == null)
            return DateTime.Now;
        return UNIX_EPOCH.AddSeconds(_Node.GetLongAttr(_Name)).ToLocalTime();
    }

    // Takes the server's text and deleted flag; true (and Updated raised) if anything changed.
    internal bool Update(Message _Newer)
    {
        if (Text == _Newer.Text && Deleted == _Newer.Deleted)
            return false;
        Text = _Newer.Text;
        Deleted = _Newer.Deleted;
        if (Updated != null)
            Updated();
        return true;
    }
}
