/*
 * Built either empty for XML deserialization or from the event's data, and listed under the Chips
 * event type with its own text key.
 */
using System;
using System.Xml.Serialization;

// Feed entry: chips for friends who came by this player's invitation.
public class InviteBonusEventArgs : AmountEventArgs
{
    public InviteBonusEventArgs()
    {
    }

    public InviteBonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID, _Amount)
    {
        Comment = _Comment;
    }

    public string Comment { get; set; }

    /// <summary>
    /// The type is fixed by the class, so XML serialization skips it.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_INVITE_BONUS"; }
    }
}
