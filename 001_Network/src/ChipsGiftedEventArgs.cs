using System;
using System.Xml.Serialization;

// Feed entry: chips another player sent to this player.
public class ChipsGiftedEventArgs : ServerEventArgs
{
    // Parameterless constructor for XML deserialization.
    public ChipsGiftedEventArgs()
    {
    }

    public ChipsGiftedEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID)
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
