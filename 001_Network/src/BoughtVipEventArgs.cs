/*
 * Feed entry for a bought VIP status. It keeps a free-text comment and reports itself as an Other
 * event with the purchase title, the VIP-box text key and the VIP flag set, all fixed by the
 * class.
 */
using System;
using System.Xml.Serialization;

// Feed entry: VIP status bought; Amount is the number of days.
public class BoughtVipEventArgs : AmountEventArgs
{
    // Parameterless constructor for XML deserialization.
    public BoughtVipEventArgs()
    {
    }

    public BoughtVipEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID, _Amount)
    {
        Comment = _Comment;
    }

    public string Comment { get; set; }

    /// <summary>
    /// Type is fixed by the class, so it is not written to the XML.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Other; }
    }

    protected override string TitleKey
    {
        get { return "NOTIFICATION_PURCHASE"; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_BOUGHT_VIP"; }
    }

    protected override bool Vip
    {
        get { return true; }
    }
}
