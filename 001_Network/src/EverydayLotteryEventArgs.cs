/*
 * Carries a lottery prize amount plus its text. Unlike the key-based entries, GetText returns Text
 * itself, or an empty string when Text is null. Type is fixed to Chips and kept out of the XML.
 */
using System;
using System.Xml.Serialization;

// Feed entry: the prize of the everyday lottery, with the text to show.
public class EverydayLotteryEventArgs : AmountEventArgs
{
    public EverydayLotteryEventArgs()
    {
    }

    public EverydayLotteryEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Text) : base(_Offline, _Date, _EventID, _Amount)
    {
        Text = _Text;
    }

    public string Text { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Chips; }
    }

    protected override string TitleKey
    {
        get { return "NOTIFICATION_EVERYDAY_LOTTERY"; }
    }

    protected override string GetText()
    {
        return Text ?? string.Empty;
    }
}
