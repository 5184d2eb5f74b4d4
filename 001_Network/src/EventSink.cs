// Static hub of the game's events. Each Invoke method raises its event on the calling thread
// (the main thread: network events arrive through GameClient's drain); no subscriber, no call.
public static class EventSink
{
    #region connection
    /// <summary>
    /// These events are static, so every subscriber stays referenced until it unsubscribes. An
    /// object that subscribes must remove its handlers when it is torn down, or it stays alive and
    /// keeps getting calls.
    /// </summary>
    public static event ConnectionSuccessEventHandler ConnectionSuccess;
    public static event ConnectionFailedEventHandler ConnectionFailed;
    public static event DisconnectedFromServerEventHandler DisconnectedFromServer;
    /// <summary>
    /// Reconnect is the only connection event that carries arguments.
    /// </summary>
    public static event ReconnectEventHandler Reconnect;
    public static event CrossloginEventHandler Crosslogin;
    public static event ReturnedFromBackgroundEventHandler ReturnedFromBackground;

    /// <summary>
    /// `?.Invoke` reads the delegate once, so a handler that unsubscribes during the call does not
    /// stop the rest of that invocation list. Unlike CustomEventList, a handler that throws skips
    /// the handlers after it, and the exception reaches the caller of the Invoke method.
    /// </summary>
    public static void InvokeConnectionSuccess() { ConnectionSuccess?.Invoke(); }
    public static void InvokeConnectionFailed() { ConnectionFailed?.Invoke(); }
    /// <summary>
    /// Handlers run synchronously on whatever thread calls the invoker. An invoker called off the
    /// main thread runs its handlers there too.
    /// </summary>
    public static void InvokeDisconnectedFromServer() { DisconnectedFromServer?.Invoke(); }
    public static void InvokeReconnect(ReconnectEventArgs _Args) { Reconnect?.Invoke(_Args); }
    public static void InvokeCrosslogin() { Crosslogin?.Invoke(); }
    public static void InvokeReturnedFromBackground() { ReturnedFromBackground?.Invoke(); }
    #endregion

    #region account
    /// <summary>
    /// Account events carry the new state in their args, so handlers can update the display from
    /// those args.
    /// </summary>
    public static event BalanceUpdateEventHandler BalanceUpdate;
    public static event ProfileUpdateEventHandler ProfileUpdate;
    public static event LevelEarnedEventHandler LevelEarned;
    public static event AchievementGotEventHandler AchievementGot;
    public static event QuestUpdatedEventHandler QuestUpdated;
    public static event PurchaseSuccessEventHandler PurchaseSuccess;
    /// <summary>
    /// Success and failure share PurchaseEventArgs, so one handler method can be subscribed to
    /// both.
    /// </summary>
    public static event PurchaseFailedEventHandler PurchaseFailed;

    /// <summary>
    /// The invoker returns only after every handler has finished, so slow work in a handler holds
    /// up the caller.
    /// </summary>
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
    /// <summary>
    /// PlayNowFailed carries only plain EventArgs, so a failed play-now delivers no details to its
    /// handlers.
    /// </summary>
    public static event PlayNowFailedEventHandler PlayNowFailed;
    public static event PlayNowTournamentEventHandler PlayNowTournament;

    public static void InvokePlayNow(PlayNowEventArgs _Args) { PlayNow?.Invoke(_Args); }
    /// <summary>
    /// Any EventArgs instance may be passed here, including EventArgs.Empty.
    /// </summary>
    public static void InvokePlayNowFailed(EventArgs _Args) { PlayNowFailed?.Invoke(_Args); }
    public static void InvokePlayNowTournament(PlayNowTournamentEventArgs _Args) { PlayNowTournament?.Invoke(_Args); }
    #endregion

    #region server feed
    /// <summary>
    /// There is one event per kind of server feed entry, and each has its own args type, so a
    /// listener subscribes only to the kinds it shows.
    /// </summary>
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
    public static event BoughtVipEventHandler BoughtVip;
    public static event PlayerHelpEventHandler PlayerHelp;
    public static event LossbonusEventHandler Lossbonus;
    /// <summary>
    /// EarnedChipsEventArgs and EverydayLotteryEventArgs both report ServerEventType.Chips. A
    /// listener that must tell them apart has to use these separate events or the args class, not
    /// Type.
    /// </summary>
    public static event EarnedChipsEventHandler EarnedChips;
    public static event InviteBonusEventHandler InviteBonus;
    public static event ChipsGiftedEventHandler ChipsGifted;
    public static event EverydayLotteryEventHandler EverydayLottery;
    public static event TournamentWinEventHandler TournamentWin;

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
    public static void InvokeBoughtVip(BoughtVipEventArgs _Args) { BoughtVip?.Invoke(_Args); }
    public static void InvokePlayerHelp(PlayerHelpEventArgs _Args) { PlayerHelp?.Invoke(_Args); }
    public static void InvokeLossbonus(LossbonusEventArgs _Args) { Lossbonus?.Invoke(_Args); }
    /// <summary>
    /// The args carry an optional Comment that the caller sets, and it may be null.
    /// </summary>
    public static void InvokeEarnedChips(EarnedChipsEventArgs _Args) { EarnedChips?.Invoke(_Args); }
    public static void InvokeInviteBonus(InviteBonusEventArgs _Args) { InviteBonus?.Invoke(_Args); }
    public static void InvokeChipsGifted(ChipsGiftedEventArgs _Args) { ChipsGifted?.Invoke(_Args); }
    /// <summary>
    /// The args' own text is shown as-is rather than looked up by key. A null Text shows as empty.
    /// </summary>
    public static void InvokeEverydayLottery(EverydayLotteryEventArgs _Args) { EverydayLottery?.Invoke(_Args); }
    public static void InvokeTournamentWin(TournamentWinEventArgs _Args) { TournamentWin?.Invoke(_Args); }
    #endregion

    #region friends
    /// <summary>
    /// Friend status changes and friends coming online are separate events, so a list that shows
    /// both must subscribe to both.
    /// </summary>
    public static event FriendStatusChangedEventHandler FriendStatusChanged;
    public static event FriendOnlineEventHandler FriendOnline;

    public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args) { FriendStatusChanged?.Invoke(_Args); }
    public static void InvokeFriendOnline(FriendOnlineEventArgs _Args) { FriendOnline?.Invoke(_Args); }
    #endregion

    #region table
    /// <summary>
    /// Chat and in-game gifts are declared apart from the poker events below.
    /// </summary>
    public static event ChatMessageEventHandler ChatMessage;
    public static event GameGiftReceivedEventHandler GameGiftReceived;

    public static void InvokeChatMessage(ChatMessageEventArgs _Args) { ChatMessage?.Invoke(_Args); }
    public static void InvokeGameGiftReceived(GameGiftReceivedEventArgs _Args) { GameGiftReceived?.Invoke(_Args); }
    #endregion

    #region poker table
    /// <summary>
    /// Poker table events each get their own event and args type, so a view subscribes one handler
    /// per action it animates.
    /// </summary>
    public static event GameStartedEventHandler GameStarted;
    public static event NewHandEventHandler NewHand;
    public static event SmallBlindEventHandler SmallBlind;
    public static event BigBlindEventHandler BigBlind;
    public static event AnteEventHandler Ante;
    public static event AmountChangedEventHandler AmountChanged;
    public static event CardsReadyEventHandler CardsReady;
    /// <summary>
    /// Flop, Turn and River share one handler type and one args type, so the same method can be
    /// subscribed to all three.
    /// </summary>
    public static event PokerStageEventHandler Flop;
    public static event PokerStageEventHandler Turn;
    public static event PokerStageEventHandler River;
    public static event PlayerEnterGameEventHandler PlayerEnterGame;
    public static event PlayerLeaveGameEventHandler PlayerLeaveGame;
    public static event PlayerSitOutHandler PlayerSitOut;
    public static event PlayerReturnedEventHandler PlayerReturned;
    public static event PlayerStakeEventHandler PlayerStake;
    public static event CallEventHandler Call;
    public static event RaiseEventHandler Raise;
    public static event BetEventHandler Bet;
    public static event CheckEventHandler Check;
    public static event FoldEventHandler Fold;
    public static event TimeOutEventHandler TimeOut;
    public static event CollectPotEventHandler CollectPot;
    public static event GameEndedEventHandler GameEnded;
    /// <summary>
    /// The Private variants are separate events with their own args types, so a SmallBlind
    /// subscriber does not receive SmallBlindPrivate calls, and the reverse also holds.
    /// </summary>
    public static event SmallBlindPrivateEventHandler SmallBlindPrivate;
    public static event BigBlindPrivateEventHandler BigBlindPrivate;
    public static event AntePrivateEventHandler AntePrivate;
    public static event CardsReadyPrivateEventHandler CardsReadyPrivate;
    public static event PlayerStakePrivateEventHandler PlayerStakePrivate;
    /// <summary>
    /// PlayerCards is raised with CardsCombinationEventArgs, and its handler type follows the event
    /// name rather than the args name.
    /// </summary>
    public static event PlayerCardsEventHandler PlayerCards;
    public static event PokerPlayerPhaseChangedEventHandler PlayerPhaseChanged;

    /// <summary>
    /// Each invoker takes its event's own args type, so passing args meant for another event fails
    /// to compile.
    /// </summary>
    public static void InvokeGameStarted(GameStartedEventArgs _Args) { GameStarted?.Invoke(_Args); }
    public static void InvokeNewHand(NewHandEventArgs _Args) { NewHand?.Invoke(_Args); }
    public static void InvokeSmallBlind(SmallBlindEventArgs _Args) { SmallBlind?.Invoke(_Args); }
    public static void InvokeBigBlind(BigBlindEventArgs _Args) { BigBlind?.Invoke(_Args); }
    public static void InvokeAnte(AnteEventArgs _Args) { Ante?.Invoke(_Args); }
    public static void InvokeAmountChanged(AmountChangedEventArgs _Args) { AmountChanged?.Invoke(_Args); }
    public static void InvokeCardsReady(CardsReadyEventArgs _Args) { CardsReady?.Invoke(_Args); }
    /// <summary>
    /// The stage invokers differ only in which event they raise, so the caller alone decides the
    /// stage.
    /// </summary>
    public static void InvokeFlop(PokerStageEventArgs _Args) { Flop?.Invoke(_Args); }
    public static void InvokeTurn(PokerStageEventArgs _Args) { Turn?.Invoke(_Args); }
    public static void InvokeRiver(PokerStageEventArgs _Args) { River?.Invoke(_Args); }
    public static void InvokePlayerEnterGame(PlayerEnterGameEventArgs _Args) { PlayerEnterGame?.Invoke(_Args); }
    public static void InvokePlayerLeaveGame(PlayerLeaveGameEventArgs _Args) { PlayerLeaveGame?.Invoke(_Args); }
    public static void InvokePlayerSitOut(PlayerSitOutEventArgs _Args) { PlayerSitOut?.Invoke(_Args); }
    public static void InvokePlayerReturned(PlayerReturnedEventArgs _Args) { PlayerReturned?.Invoke(_Args); }
    public static void InvokePlayerStake(PlayerStakeEventArgs _Args) { PlayerStake?.Invoke(_Args); }
    public static void InvokeCall(CallEventArgs _Args) { Call?.Invoke(_Args); }
    public static void InvokeRaise(RaiseEventArgs _Args) { Raise?.Invoke(_Args); }
    public static void InvokeBet(BetEventArgs _Args) { Bet?.Invoke(_Args); }
    public static void InvokeCheck(CheckEventArgs _Args) { Check?.Invoke(_Args); }
    public static void InvokeFold(FoldEventArgs _Args) { Fold?.Invoke(_Args); }
    public static void InvokeTimeOut(TimeOutEventArgs _Args) { TimeOut?.Invoke(_Args); }
    public static void InvokeCollectPot(CollectPotEventArgs _Args) { CollectPot?.Invoke(_Args); }
    public static void InvokeGameEnded(GameEndedEventArgs _Args) { GameEnded?.Invoke(_Args); }
    /// <summary>
    /// These take the EventArgsPrivate types, which are distinct from the public args of the same
    /// name without the suffix.
    /// </summary>
    public static void InvokeSmallBlindPrivate(SmallBlindEventArgsPrivate _Args) { SmallBlindPrivate?.Invoke(_Args); }
    public static void InvokeBigBlindPrivate(BigBlindEventArgsPrivate _Args) { BigBlindPrivate?.Invoke(_Args); }
    public static void InvokeAntePrivate(AnteEventArgsPrivate _Args) { AntePrivate?.Invoke(_Args); }
    public static void InvokeCardsReadyPrivate(CardsReadyEventArgsPrivate _Args) { CardsReadyPrivate?.Invoke(_Args); }
    public static void InvokePlayerStakePrivate(PlayerStakeEventArgsPrivate _Args) { PlayerStakePrivate?.Invoke(_Args); }
    /// <summary>
    /// A call with no PlayerCards subscribers does nothing, like every other invoker here.
    /// </summary>
    public static void InvokePlayerCards(CardsCombinationEventArgs _Args) { PlayerCards?.Invoke(_Args); }
    public static void InvokePlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args) { PlayerPhaseChanged?.Invoke(_Args); }
    #endregion
}
