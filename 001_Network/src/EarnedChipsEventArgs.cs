/*
 * Carries the earned amount plus a comment. The parameterless constructor and the settable Comment
 * let XmlSerializer rebuild it, while Type is kept out of the XML and is fixed to Chips. Its title
 * and text come from the two keys below.
 */
using System;
using System.Xml.Serialization;

// Feed entry: chips earned (rewards credited by the server).
public class EarnedChipsEventArgs : AmountEventArgs
{
    public EarnedChipsEventArgs()
    {
    }

    public EarnedChipsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID, _Amount)
    {
        Comment = _Comment;
    }

    public string Comment { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }

    protected override string TitleKey
    {
        get { return "NOTIFICATION_CONGRATULATIONS"; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_EARNED_CHIPS"; }
    }
}
