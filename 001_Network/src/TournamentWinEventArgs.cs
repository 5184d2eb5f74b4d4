/*
 * Feed entry for a tournament prize: the offline flag, date, event id and amount go to
 * AmountEventArgs, and a table may ride along; the title and text are two fixed localisation keys.
 */
using System;
using System.Xml.Serialization;

// Feed entry: a tournament prize. Table is the tournament's table when the server sends one.
public class TournamentWinEventArgs : AmountEventArgs
{
    /// <summary>
    /// XmlSerializer needs this parameterless constructor.
    /// </summary>
    public TournamentWinEventArgs()
    {
    }

    public TournamentWinEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, TableInfo _Table) : base(_Offline, _Date, _EventID, _Amount)
    {
        Table = _Table;
    }

    public TableInfo Table { get; set; }

    public bool HasTable()
    {
        return Table != null;
    }

    /// <summary>
    /// Type is not serialized; every entry reports Other.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Other; }
    }

    protected override string TitleKey
    {
        get { return "NOTIFICATION_CONGRATULATIONS"; }
    }

    protected override string TextKey
    {
        get { return "NOTIFICATION_BOX_TOURNAMENT_WIN"; }
    }
}
