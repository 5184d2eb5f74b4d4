using System;
using System.Xml.Serialization;

// Feed entry: the prize of the everyday lottery, with the text to show.
public class EverydayLotteryEventArgs : ServerEventArgs
{
    // Parameterless constructor for XML deserialization.
    public EverydayLotteryEventArgs()
    {
    }

    public EverydayLotteryEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Text) : base(_Offline, _Date, _EventID)
    {
        Amount = _Amount;
        Text = _Text;
    }

    public long Amount { get; set; }

    public string Text { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }
}
