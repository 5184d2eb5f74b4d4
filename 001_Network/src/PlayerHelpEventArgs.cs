using System;
using System.Xml.Serialization;

// Feed entry: chips given to a player who ran out of money.
public class PlayerHelpEventArgs : AmountEventArgs
{
    // Parameterless constructor for XML deserialization.
    public PlayerHelpEventArgs()
    {
    }

    public PlayerHelpEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID, _Amount)
    {
        Comment = _Comment;
    }

    public string Comment { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_PLAYER_HELP"; }
    }
}
