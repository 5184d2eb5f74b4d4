using System;
using System.Xml.Serialization;

// Feed entry: chips for friends who came by this player's invitation.
public class InviteBonusEventArgs : ServerEventArgs
{
    // Parameterless constructor for XML deserialization.
    public InviteBonusEventArgs()
    {
    }

    public InviteBonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID)
    {
        Amount = _Amount;
        Comment = _Comment;
    }

    public long Amount { get; set; }

    public string Comment { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }
}
