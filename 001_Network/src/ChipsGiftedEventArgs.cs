/*
 * Reuses the AmountEventArgs views with gifted-chips title and text keys, reports its type as
 * Chips, and stores a Comment that the inherited views do not read.
 */
using System;
using System.Xml.Serialization;

// Feed entry: chips another player sent to this player.
public class ChipsGiftedEventArgs : AmountEventArgs
{
    /// <summary>
    /// XmlSerializer builds objects through a public parameterless constructor.
    /// </summary>
    public ChipsGiftedEventArgs()
    {
    }

    public ChipsGiftedEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID, _Amount)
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
        get { return "NOTIFICATION_CHIPS_GIFTED"; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_CHIPS_GIFTED"; }
    }
}
