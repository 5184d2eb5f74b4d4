// Static hub of the game's events. Each Invoke method raises its event on the calling thread
// (the main thread: network events arrive through GameClient's drain); no subscriber, no call.
public static class EventSink
{
    #region connection
    public static event ConnectionSuccessEventHandler ConnectionSuccess;
    public static event ConnectionFailedEventHandler ConnectionFailed;
    public static event DisconnectedFromServerEventHandler DisconnectedFromServer;
    public static event ReconnectEventHandler Reconnect;
    public static event CrossloginEventHandler Crosslogin;
    public static event ReturnedFromBackgroundEventHandler ReturnedFromBackground;

    public static void InvokeConnectionSuccess() { ConnectionSuccess?.Invoke(); }
    public static void InvokeConnectionFailed() { ConnectionFailed?.Invoke(); }
    public static void InvokeDisconnectedFromServer() { DisconnectedFromServer?.Invoke(); }
    public static void InvokeReconnect(ReconnectEventArgs _Args) { Reconnect?.Invoke(_Args); }
    public static void InvokeCrosslogin() { Crosslogin?.Invoke(); }
    public static void InvokeReturnedFromBackground() { ReturnedFromBackground?.Invoke(); }
    #endregion

    #region account
    public static event BalanceUpdateEventHandler BalanceUpdate;
    public static event ProfileUpdateEventHandler ProfileUpdate;
    public static event LevelEarnedEventHandler LevelEarned;
    public static event AchievementGotEventHandler AchievementGot;
    public static event QuestUpdatedEventHandler QuestUpdated;
    public static event PurchaseSuccessEventHandler PurchaseSuccess;
    public static event PurchaseFailedEventHandler PurchaseFailed;

    public static void InvokeBalanceUpdate(BalanceUpdateEventsArgs _Args) { BalanceUpdate?.Invoke(_Args); }
    public static void InvokeProfileUpdate(ProfileUpdateEventsArgs _Args) { ProfileUpdate?.Invoke(_Args); }
    public static void InvokeLevelEarned(LevelEarnedEventArgs _Args) { LevelEarned?.Invoke(_Args); }
    public static void InvokeAchievementGot(AchievementGotEventArgs _Args) { AchievementGot?.Invoke(_Args); }
    public static void InvokeQuestUpdated(QuestUpdatedEventArgs _Args) { QuestUpdated?.Invoke(_Args); }
    public static void InvokePurchaseSuccess(PurchaseEventArgs _Args) { PurchaseSuccess?.Invoke(_Args); }
    public static void InvokePurchaseFailed(PurchaseEventArgs _Args) { PurchaseFailed?.Invoke(_Args); }
    #endregion

    #region play now
    public static event PlayNowEventHandler PlayNow;
    public static event PlayNowFailedEventHandler PlayNowFailed;

    public static void InvokePlayNow(PlayNowEventArgs _Args) { PlayNow?.Invoke(_Args); }
    public static void InvokePlayNowFailed(EventArgs _Args) { PlayNowFailed?.Invoke(_Args); }
    #endregion

    #region server feed
    public static event BroadcastEventHandler Broadcast;
    public static event ServerMessageEventHandler ServerMessage;
    public static event GameInviteEventHandler GameInvite;
    public static event GiftReceivedEventHandler GiftReceived;
    public static event GiftOfferEventHandler GiftOffer;
    public static event MessageReceiveEventHandler MessageReceive;
    public static event BoughtChipsEventHandler BoughtChips;
    public static event BoughtGoldEventHandler BoughtGold;
    public static event BoughtLotteryTicketsEventHandler BoughtLotteryTickets;
    public static event AcceptedAsBuddyEventHandler AcceptedAsBuddy;
    public static event FriendshipRequestEventHandler FriendshipRequest;
    public static event NewTableCategoryAvailableEventHandler NewTableCategoryAvaialbe;

    public static void InvokeBroadcast(BroadcastEventArgs _Args) { Broadcast?.Invoke(_Args); }
    public static void InvokeServerMessage(ServerMessageEventArgs _Args) { ServerMessage?.Invoke(_Args); }
    public static void InvokeGameInvite(GameInviteEventArgs _Args) { GameInvite?.Invoke(_Args); }
    public static void InvokeGiftReceived(GiftReceivedEventArgs _Args) { GiftReceived?.Invoke(_Args); }
    public static void InvokeGiftOffer(GiftOfferEventArgs _Args) { GiftOffer?.Invoke(_Args); }
    public static void InvokeMessageReceive(MessageReceiveEventArgs _Args) { MessageReceive?.Invoke(_Args); }
    public static void InvokeBoughtChips(BoughtChipsEventArgs _Args) { BoughtChips?.Invoke(_Args); }
    public static void InvokeBoughtGold(BoughtGoldEventArgs _Args) { BoughtGold?.Invoke(_Args); }
    public static void InvokeBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args) { BoughtLotteryTickets?.Invoke(_Args); }
    public static void InvokeAcceptedAsBuddy(AcceptedAsBuddyEventArgs _Args) { AcceptedAsBuddy?.Invoke(_Args); }
    public static void InvokeFriendshipRequest(FriendshipRequestEventArgs _Args) { FriendshipRequest?.Invoke(_Args); }
    // The event and its invoker are spelled differently by their callers (EventManager.cs).
    public static void InvokeNewTableCategoryAvailabe(NewTableCategoryAvailableEventArgs _Args) { NewTableCategoryAvaialbe?.Invoke(_Args); }
    #endregion

    #region friends
    public static event FriendStatusChangedEventHandler FriendStatusChanged;
    public static event FriendOnlineEventHandler FriendOnline;

    public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args) { FriendStatusChanged?.Invoke(_Args); }
    public static void InvokeFriendOnline(FriendOnlineEventArgs _Args) { FriendOnline?.Invoke(_Args); }
    #endregion

    #region table
    public static event ChatMessageEventHandler ChatMessage;
    public static event GameGiftReceivedEventHandler GameGiftReceived;

    public static void InvokeChatMessage(ChatMessageEventArgs _Args) { ChatMessage?.Invoke(_Args); }
    public static void InvokeGameGiftReceived(GameGiftReceivedEventArgs _Args) { GameGiftReceived?.Invoke(_Args); }
    #endregion
}
