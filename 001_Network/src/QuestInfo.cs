// The game's daily quest (login DAILY_QUESTS/QUEST, quest_updated push); stored in the event history inside QuestUpdatedEventArgs.
using System;
using System.Xml.Linq;
using UnityEngine;

public class QuestInfo
{
    public QuestInfo()
    {
        Description = string.Empty;
        JumpDestination = string.Empty;
        HaloColor = Color.white;
    }

    public ulong ID { get; set; }

    public bool Done { get; set; }

    public bool Claimed { get; set; }

    // Where "go" leads: POKER_COMMON_DESK, POKER_SO_DESK, POKER_SNG_DESK, PROFILE_WINDOW, SCRATCH_WINDOW,
    // VIDEO_OFFERS_WINDOW or <GAME NAME>_DESK.
    public string JumpDestination { get; set; }

    public string Description { get; set; }

    public long RewardChips { get; set; }

    public int Icon { get; set; }

    public Color HaloColor { get; set; }

    // Takes the state of a newer copy of the same quest.
    public void Update(QuestInfo _Newer)
    {
        if (_Newer == null || _Newer == this)
            return;
        ID = _Newer.ID;
        Done = _Newer.Done;
        Claimed = _Newer.Claimed;
        JumpDestination = _Newer.JumpDestination;
        Description = _Newer.Description;
        RewardChips = _Newer.RewardChips;
        Icon = _Newer.Icon;
        HaloColor = _Newer.HaloColor;
    }

    // QUEST @ID @DONE @CLAIMED @DESTINATION @DESCRIPTION @REWARD @ICON_ID @HALO_COLOR("#RRGGBB[AA]")
    public static QuestInfo Parse(XElement _Node)
    {
        if (_Node == null)
            throw new Exception("Error in XML-response format: Node QUEST not found");

        string t_Halo = _Node.GetStrAttr("HALO_COLOR", string.Empty);
        return new QuestInfo
        {
            ID = _Node.GetULongAttr("ID"),
            Done = _Node.GetBoolAttr("DONE", false),
            Claimed = _Node.GetBoolAttr("CLAIMED", false),
            JumpDestination = _Node.GetStrAttr("DESTINATION", string.Empty),
            Description = _Node.GetStrAttr("DESCRIPTION", string.Empty),
            RewardChips = _Node.GetLongAttr("REWARD", 0),
            Icon = _Node.GetIntAttr("ICON_ID", 0),
            HaloColor = string.IsNullOrEmpty(t_Halo) ? Color.white : Utility.Str2Color(t_Halo)
        };
    }
}
