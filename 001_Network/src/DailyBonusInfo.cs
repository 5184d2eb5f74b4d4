// The game's daily-bonus marathon state (login CODE/DAILY_BONUS, SEEDAILYBONUS, CLAIMDAILYBONUS).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class DailyBonusInfo
{
    /// <summary>
    /// One parsed DAY card. Adv cards are listed but never count as previous, current or next.
    /// </summary>
    private struct Day
    {
        public int Number;
        public string Id;
        public string Type;
        public string Caption;
        public bool Adv;
    }

    private readonly List<Day> m_Days = new List<Day>();
    /// <summary>
    /// The absolute local time when the next day opens, fixed once at parse time so that LeftTime
    /// counts down without a new reply. For example, LEFT_TIME 3600 parsed at 12:00 gives 13:00.
    /// </summary>
    private readonly DateTime m_NextTime;

    // DAILY_BONUS @DAY(current streak day, from 1) @CLAIMED(today's bonus taken) @LEFT_TIME(seconds until the next
    // day can be claimed), DAY @NUMBER @ID @TYPE @CAPTION @ADV(optional) per card.
    public DailyBonusInfo(XElement _Node)
    {
        if (_Node == null)
            throw new Exception("Error in XML-response format: Node DAILY_BONUS not found");

        CurrentDay = _Node.GetIntAttr("DAY");
        Claimed = _Node.GetBoolAttr("CLAIMED", false);
        // A missing LEFT_TIME gives 0, so the next day counts as open right away.
        m_NextTime = DateTime.Now.AddSeconds(_Node.GetDoubleAttr("LEFT_TIME", 0));
        foreach (XElement t_Node in _Node.SelectElements("DAY"))
        {
            m_Days.Add(new Day
            {
                Number = t_Node.GetIntAttr("NUMBER"),
                Id = t_Node.GetStrAttr("ID", string.Empty),
                Type = t_Node.GetStrAttr("TYPE", string.Empty),
                Caption = t_Node.GetStrAttr("CAPTION", string.Empty),
                Adv = t_Node.GetBoolAttr("ADV", false)
            });
        }
    }

    public int CurrentDay { get; private set; }

    public bool Claimed { get; private set; }

    // Seconds from now until the next day's bonus is available.
    public double LeftTime
    {
        // Past the stored time the difference is negative and is clamped to 0.
        get { return Math.Max(0.0, (m_NextTime - DateTime.Now).TotalSeconds); }
    }

    // The cards as of now.
    public MarathonBonusItem[] Items
    {
        // The list is rebuilt on every read, so each item's LeftTime is current at the time of the
        // call.
        get
        {
            List<MarathonBonusItem> t_Items = new List<MarathonBonusItem>();
            foreach (Day t_Day in m_Days)
            {
                // Example with CurrentDay 3: when unclaimed, days 1 and 2 are previous and day 3
                // is current. When claimed, days 1 to 3 are previous and day 4 is next, so day 4
                // gets the countdown. Every other card gets 0.
                bool t_Previous = !t_Day.Adv && (t_Day.Number < CurrentDay || (t_Day.Number == CurrentDay && Claimed));
                bool t_Current = !t_Day.Adv && t_Day.Number == CurrentDay && !Claimed;
                bool t_Next = !t_Day.Adv && Claimed && t_Day.Number == CurrentDay + 1;
                t_Items.Add(new MarathonBonusItem
                {
                    Id = t_Day.Id,
                    DayNumber = t_Day.Number,
                    CaptionBig = t_Day.Caption,
                    Type = t_Day.Type,
                    IsAdv = t_Day.Adv,
                    IsCurrent = t_Current,
                    IsPrevious = t_Previous,
                    LeftTime = t_Next ? LeftTime : 0.0
                });
            }
            return t_Items.ToArray();
        }
    }
}
