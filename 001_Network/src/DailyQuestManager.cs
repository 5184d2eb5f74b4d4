/*
 * Keeps the client's list of daily quests, counts how many are unfinished or unclaimed, claims
 * rewards through the game client and sends the player to whatever place a quest points at. Init
 * replaces the list. QuestUpdated events from EventSink then add quests with unseen IDs or merge
 * data into the matching entry. Init must therefore run before those events, Quests or
 * GetFullQuestInfo are used, since they read the list without a null check. ClaimReward marks a
 * quest claimed only after the server succeeds, and then raises QuestUpdated, which flows back
 * into this class's own handler.
 */
using System.Linq;

public static class DailyQuestManager
{
    /// <summary>
    /// Null until Init runs; the three counters treat null as an empty list and report 0.
    /// </summary>
    private static System.Collections.Generic.List<QuestInfo> m_CurrentQuests;

    /// <summary>
    /// A static constructor runs once, before the class is first used, so the handler is subscribed
    /// exactly once.
    /// </summary>
    static DailyQuestManager()
    {
        EventSink.QuestUpdated += EventSink_QuestUpdated;
    }

    // ---------------------------------------------------------------------------
    public static int IncompleteQuests
    {
        get { return (m_CurrentQuests == null) ? 0 : System.Linq.Enumerable.Count(m_CurrentQuests, qi => (!qi.Done)); }
    }

    // ---------------------------------------------------------------------------
    public static int UnclaimedQuests
    {
        // Example with three quests (one in progress, one done but unclaimed, one done and
        // claimed): IncompleteQuests gives 1 and UnclaimedQuests gives 1.
        get { return (m_CurrentQuests == null) ? 0 : System.Linq.Enumerable.Count(m_CurrentQuests, qi => (qi.Done && !qi.Claimed)); }
    }

    // ---------------------------------------------------------------------------
    public static int QuestsCount
    {
        get { return (m_CurrentQuests == null) ? 0 : m_CurrentQuests.Count(); }
    }

    // ---------------------------------------------------------------------------
    public static bool QuestsSupported
    {
        // Quests are offered only when the remote flag is on and at least one quest is loaded.
        get { return RemoteConfig.DailyQuestsAvaliable && (QuestsCount > 0); }
    }

    // ---------------------------------------------------------------------------
    public static QuestInfo[] Quests
    {
        // Returns a copy, so callers cannot add or remove entries in the manager's list through
        // it, although the QuestInfo objects are shared.
        get { return m_CurrentQuests.ToArray(); }
    }

    // ---------------------------------------------------------------------------
    public static void Init(QuestInfo[] _quests)
    {
        // The old list is emptied before it is replaced, so nothing still holding it sees stale
        // quests.
        if (m_CurrentQuests != null)
        {
            m_CurrentQuests.Clear();
        }

        // ToList copies the array, so later changes to the array do not reach the manager; a null
        // array makes ToList throw.
        m_CurrentQuests = System.Linq.Enumerable.ToList(_quests);
    }

    // ---------------------------------------------------------------------------
    public static void ClaimReward(ulong _QuestId)
    {
        // The quest is looked up again by ID when the reply arrives, so a quest dropped by a later
        // Init in the meantime is skipped. Raising QuestUpdated reaches EventSink_QuestUpdated,
        // which finds the same object and updates it from itself.
        GameClient.instance.Send(new Network.Packets.ClaimQuestReward(_QuestId, () =>
                                                                 {
                                                                     QuestInfo fqi = GetFullQuestInfo(_QuestId);
                                                                     if (fqi != null)
                                                                     {
                                                                         fqi.Claimed = true;
                                                                         EventSink.InvokeQuestUpdated(new QuestUpdatedEventArgs(false, fqi));
                                                                     }
                                                                 },
                                                                 (errorStr) =>
                                                                 {
                                                                     // On failure the quest state is left unchanged and
                                                                     // the error is only logged.
                                                                     Print.LogError("DailyQuestManager. Failed GetQuestReward. " + errorStr);
                                                                 }));
    }

    // ---------------------------------------------------------------------------
    public static void JumpToQuest(ulong _QuestId)
    {
        QuestInfo FullQuest = GetFullQuestInfo(_QuestId);

        if (FullQuest == null)
        {
            return;
        }

        // The game name is the text before the last "_DESK". For example, "POKER_SNG_DESK" looks
        // up "POKER_SNG". If no game matches, control falls through to the switch, so poker desks
        // are handled there. Destinations that match no case do nothing.
        if (FullQuest.JumpDestination.EndsWith("_DESK"))
        {
            GameInfo targetGame = Account.instance.GetInfoByGameName(FullQuest.JumpDestination.Substring(0, FullQuest.JumpDestination.LastIndexOf("_DESK")));
            if (targetGame != null)
            {
                PlayInGame(targetGame.ID);
                return;
            }
        }

        switch (FullQuest.JumpDestination)
        {
            case "POKER_COMMON_DESK":
                PlayPokerRegularTable();
                break;
            case "POKER_SO_DESK":
                PlayPokerShootout();
                break;
            case "POKER_SNG_DESK":
                PlayPokerSitnGo();
                break;
            case "PROFILE_WINDOW":
                OpenProfile();
                break;
            case "SCRATCH_WINDOW":
                OpenLottery();
                break;
            case "VIDEO_OFFERS_WINDOW":
                OpenVideoOffers();
                break;
        }
    }

    // ---------------------------------------------------------------------------
    public static QuestInfo GetFullQuestInfo(ulong _QuestId)
    {
        // Returns the first quest with this ID, or null if none matches or the list is empty.
        return System.Linq.Enumerable.FirstOrDefault(m_CurrentQuests, qi => (qi.ID == _QuestId));
    }

    // ---------------------------------------------------------------------------
    private static void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args)
    {
        // Quests are matched by ID: an unknown ID is appended and a known one is updated in place,
        // so the list never gains a second entry for an ID through this path.
        QuestInfo Incoming = System.Linq.Enumerable.FirstOrDefault(m_CurrentQuests, qi => (qi.ID == _Args.Quest.ID));

        if (Incoming == null)
        {
            m_CurrentQuests.Add(_Args.Quest);
        }
        else
        {
            Incoming.Update(_Args.Quest);
        }
    }

    // ---------------------------------------------------------------------------
    private static void PlayPokerRegularTable(bool _Confirmation, string _DialogTitle, string _DialogText)
    {
        // An open regular table is simply brought into view. Otherwise, with multiview off or with
        // more than one table open, one table is left first and a new game starts after the quit.
        // With multiview on and a single non-regular table, control falls to the final PlayNow,
        // which opens a table next to it.
        System.Collections.Generic.IEnumerable<Table> Tables = TableManager.instance.GetPlayingTables();
        if (Tables != null)
        {
            Table PlayingRegulaTable = Tables.FirstOrDefault(t => t.IsRegularTable);
            if (PlayingRegulaTable.IsNotNULL())
            {
                MultiviewManager.instance.SwitchToView(PlayingRegulaTable.Slot);
                return;
            }
            else
            if (!Account.instance.EnableMultiview || Tables.Count() > 1)
            {
                // With multiview on, a spectated table is chosen to leave; without multiview, the
                // first table is chosen. If neither is found, the first Sit&Go table is used.
                Table TablesToSwitch = (Account.instance.EnableMultiview) ? Tables.FirstOrDefault(t => t.Session.Spectate) : Tables.FirstOrDefault();
                if (TablesToSwitch.IsNULL())
                {
                    TablesToSwitch = Tables.FirstOrDefault(t => (t is PokerBase && (t as PokerBase).IsSitngoTable));
                }
                if (TablesToSwitch.IsNotNULL())
                {
                    // A confirmation dialog is asked for only when requested and the player is
                    // seated, not spectating. PlayNow then runs as the quit callback.
                    TablesToSwitch.QuitToMenu(false, (_Confirmation && !TablesToSwitch.Session.Spectate), _DialogTitle, _DialogText,
                                              () =>
                                              {
                                                  TableManager.instance.PlayNow(() =>
                                                  {
                                                      MenuMain.Instantiate();
                                                  }, true);
                                              });

                    return;
                }
            }
        }

        // Reached when no table is open or no table was chosen to leave.
        TableManager.instance.PlayNow(() =>
        {
            MenuMain.Instantiate();
        }, true);
    }

    // ---------------------------------------------------------------------------
    private static void PlayTournamentTable(bool _SitnGo, bool _Confirmation, string _DialogTitle, string _DialogText)
    {
        System.Collections.Generic.IEnumerable<Table> Tables = TableManager.instance.GetPlayingTables();
        if (Tables != null)
        {
            // _SitnGo selects the kind of tournament table to look for: Sit&Go when true, Shootout
            // when false.
            Table PlayingTSTable = Tables.FirstOrDefault(t => ((t is PokerBase) && (_SitnGo ? (t as PokerBase).IsSitngoTable : (t as PokerBase).IsShotoutTable)));
            if (PlayingTSTable.IsNotNULL())
            {
                MultiviewManager.instance.SwitchToView(PlayingTSTable.Slot);
                return;
            }
            else
            if (!Account.instance.EnableMultiview || Tables.Count() > 1)
            {
                Table tableToLeave = Account.instance.EnableMultiview ? Tables.FirstOrDefault(t => ((t is PokerBase) && (_SitnGo ? (t as PokerBase).IsSitngoTable : (t as PokerBase).IsShotoutTable))) : Tables.FirstOrDefault();
                if (tableToLeave.IsNULL())
                {
                    // If no table was found, the search falls back to a spectated table, then to a
                    // regular table.
                    tableToLeave = Tables.FirstOrDefault(t => t.Session.Spectate);
                }
                if (tableToLeave.IsNULL())
                {
                    tableToLeave = Tables.FirstOrDefault(t => t.IsRegularTable);
                }

                if (tableToLeave.IsNotNULL())
                {
                    // After the quit, the view moves to the slot of the table that was left. The
                    // tournaments menu is not opened on this path.
                    tableToLeave.QuitToMenu(false, (_Confirmation && !tableToLeave.Session.Spectate), _DialogTitle, _DialogText,
                                            () =>
                                            {
                                                MultiviewManager.instance.SwitchToView(tableToLeave.Slot);
                                            });
                    return;
                }
            }
        }

        // Opens the tournaments menu when there was no table to switch to or to leave.
        MenuTournaments.InstantiateMenuOrDialog();
    }

    // ---------------------------------------------------------------------------
    private static void OpenProfile()
    {
        MenuProfile.Instantiate(null);
    }

    // ---------------------------------------------------------------------------
    private static void OpenLottery()
    {
        // Both callbacks close the processing overlay. On error, the lottery dialog still opens,
        // with null in place of a lottery.
        GameClient.instance.Send(new Network.Packets.SeeLotteryTicket((LotteryDesc _Lottery) =>
                                                                {
                                                                    UIProcessing.DestroyInstance();
                                                                    UIDialogLottery.Instantiate(_Lottery);
                                                                },
                                                                (string _Error) =>
                                                                {
                                                                    UIProcessing.DestroyInstance();
                                                                    UIDialogLottery.Instantiate(null);
                                                                }));
    }

    // ---------------------------------------------------------------------------
    private static void OpenVideoOffers()
    {
        // The chips offer is preferred over the coins offer. When neither kind has offers, nothing
        // opens.
        if (OffersManager.HasOffers(StoreItem.ItemType.Chips))
        {
            MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectItemByID("FREE_ITEM_CHIPS"));
        }
        else
        if (OffersManager.HasOffers(StoreItem.ItemType.Coins))
        {
            MenuStore.Instantiate(UIStore.PageType.Coins, StoreItem.SelectItemByID("FREE_ITEM_COINS"));
        }
    }

    // ---------------------------------------------------------------------------
    private static void PlayInGame(GameID _GameID)
    {
        // For this app's own game, the player is sent to any table already being played, or else a
        // new table is started. Any other game is handed to its external app.
        if (AppConfig.GAME_ID == _GameID)
        {
            if (!TableManager.instance.SwitchViewToAnyPlayingTable())
            {
                TableManager.instance.PlayNow(() =>
                {
                    MenuMain.Instantiate();
                }, true);
            }
        }
        else
        {
            Account.instance.GotoExternalApp(_GameID);
        }
    }

    // ---------------------------------------------------------------------------
    private static void PlayPokerRegularTable()
    {
        // The two strings are passed on unchanged as the leave-table dialog's title and body.
        // Confirmation is turned on.
        PlayPokerRegularTable(true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }

    // ---------------------------------------------------------------------------
    private static void PlayPokerSitnGo()
    {
        // The first argument true selects Sit&Go tables.
        PlayTournamentTable(true, true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }

    // ---------------------------------------------------------------------------
    private static void PlayPokerShootout()
    {
        // The first argument false selects Shootout tables.
        PlayTournamentTable(false, true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }
}
