using System.Collections.Generic;
using System.Linq;
using Xunit;

public class TableTests
{
    // From the lobby: Play on the first table, confirm the offered buy-in; the table opens and the player sits.
    internal static GameServer.PokerTable SitAtFirstTable(Game _Game)
    {
        LobbyTests.OpenLobby(_Game);
        ulong first = 0;
        _Game.WaitFor(() => (first = LobbyTests.ShownTables(_Game).FirstOrDefault()) != 0, "a table in the lobby");
        _Game.Press("table_" + first + "/pivot/origin/play_button");
        _Game.Press("UIDialogChipsBuyInGame/window_chips/frame_chips/button_confirm");
        GameServer.PokerTable table = _Game.Server.Tables[first];
        _Game.WaitFor(() => Seat(_Game, table) != null, "the seat");
        return table;
    }

    static GameServer.Seat Seat(Game _Game, GameServer.PokerTable _Table)
    {
        lock (_Game.Server.Sync)
            return _Table.SeatOf(_Game.Me);
    }

    static string Text(Game _Game, string _Path)
    {
        UINode node = _Game.Find(_Path);
        return node is UILabel ? ((UILabel)node).Text : node is UIText ? ((UIText)node).Text : null;
    }

    static bool MyTurn(Game _Game)
    {
        return _Game.Find("ControlBar/turn/button_fold") != null;
    }

    // On the player's turn: check when it may, else call.
    static void CheckOrCall(Game _Game)
    {
        if (MyTurn(_Game))
            _Game.Press(_Game.Find("ControlBar/turn/button_check") ?? _Game.Find("ControlBar/turn/button_call"));
    }

    [Fact]
    public void PlayNowSeatsThePlayerAtATable()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            game.Press("main/button_play_now");
            game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("PLAY_NOW")), "PLAY_NOW");
            GameServer.PokerTable table = null;
            game.WaitFor(() => { lock (game.Server.Sync) table = game.Server.Tables.Values.FirstOrDefault(t => t.SeatOf(game.Me) != null); return table != null; }, "a seat at some table");
            int place = Seat(game, table).Place;
            game.WaitFor(() => Text(game, "PlayersAnimator/player_" + place + "/player/name/nick") == game.Me.Nick, "the player at the table");
        }
    }

    // Watch a table from the lobby, take an empty chair, buy in: JOIN asks for that place and the player sits there.
    [Fact]
    public void ObserveATableAndSitOnAnEmptyChair()
    {
        using (var game = new Game())
        {
            LobbyTests.OpenLobby(game);
            ulong first = 0;
            game.WaitFor(() => (first = LobbyTests.ShownTables(game).FirstOrDefault()) != 0, "a table in the lobby");
            game.Press("table_" + first + "/pivot/origin/view_button");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("OBSERVE -d" + first)), "OBSERVE");
            GameServer.PokerTable table = game.Server.Tables[first];
            int free;
            lock (game.Server.Sync)
                free = Enumerable.Range(0, table.Places).Last(i => table.Seats[i] == null);
            Assert.Null(game.Find("ControlBar/turn/button_fold"));
            game.Press("PokerPlaces/poker_place_" + free + "/chair/sit_button");
            game.Press("UIDialogChipsBuyInGame/window_chips/frame_chips/button_confirm");
            game.WaitFor(() => Seat(game, table) != null, "the seat");
            Assert.Equal(free, Seat(game, table).Place);
            Assert.Contains(game.Server.Received, c => c.StartsWith("JOIN -d" + first + " -p" + free + " "));
            game.WaitFor(() => Text(game, "PlayersAnimator/player_" + free + "/player/name/nick") == game.Me.Nick, "the player in the chair");
            game.WaitFor(() => game.Find("PokerPlaces/poker_place_" + (free == 0 ? 1 : 0) + "/chair/sit_button") == null, "the other chairs' buttons gone");
        }
    }

    // The table menu's entry with this text (the menu slides down from its button first).
    internal static void PressMenu(Game _Game, string _Text)
    {
        UINode menu = _Game.WaitForNode("GUIPokerMenu/slidedown_menu/menu.button");
        _Game.WaitFor(() => menu.RectInWCS.yMin >= 0f, "the menu button back");
        _Game.Step(30);
        _Game.Press(menu);
        UIButton button = _Game.WaitForButton(_Text);
        _Game.WaitFor(() => button.RectInWCS.yMin >= 0f, "the menu slid down");
        _Game.Step(30);
        _Game.Press(button);
    }

    // Seated, the player adds chips from the table menu: they go from the balance to the seat (after the hand in play).
    [Fact]
    public void AddChipsAtTheTable()
    {
        using (var game = new Game())
        {
            var table = SitAtFirstTable(game);
            int place = Seat(game, table).Place;
            long before = Seat(game, table).Stack, chips = game.Me.Chips;
            PressMenu(game, "Add chips");
            game.Press("UIDialogChipsAddInGame/window_chips/frame_chips/button_confirm");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SET_POKER_MONEY")), "SET_POKER_MONEY");
            long added = table.MaxBuyin - before;
            game.WaitFor(() => game.Me.Chips == chips - added, "the chips taken from the balance");
            game.WaitFor(() => Account.instance.Info.RealAmount == chips - added, "the balance left to spend");
            game.WaitFor(() => Seat(game, table).Stack > before + added / 2 && Text(game, "PlayersAnimator/player_" + place + "/player/amount") == "$" + Seat(game, table).Stack, "the larger stack shown", 30f);
        }
    }

    // With too few chips for the table's minimum, adding chips offers the store with the reason.
    [Fact]
    public void AddingChipsWithoutEnoughChipsOffersTheStore()
    {
        using (var game = new Game())
        {
            SitAtFirstTable(game);
            lock (game.Server.Sync)
            {
                game.Me.Chips = 5;
                game.Server.PushBalance(game.Me);
            }
            game.WaitFor(() => Account.instance.Info.RealAmount == 5, "the balance of 5");
            PressMenu(game, "Add chips");
            game.WaitForText("You do not have enough chips.");
            Assert.NotNull(game.WaitForNode("window_store_item/store_item"));
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("SET_POKER_MONEY"));
        }
    }

    // The table menu: resume closes it; sit out and return; stand up (the chairs offer seats again); leave to the lobby.
    [Fact]
    public void TheTableMenuSitsOutStandsUpAndLeaves()
    {
        using (var game = new Game())
        {
            var table = SitAtFirstTable(game);
            PressMenu(game, "Resume");
            UIButton resume = game.WaitForButton("Resume");
            game.WaitFor(() => resume.RectInWCS.yMax <= 0f, "the menu to slide up");

            PressMenu(game, "Sit out");
            game.WaitFor(() => { lock (game.Server.Sync) return Seat(game, table).SitOut; }, "the seat sitting out");
            PressMenu(game, "Return to the game");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("RESTORE")), "RESTORE");
            game.WaitFor(() => { lock (game.Server.Sync) return !Seat(game, table).SitOut; }, "the seat back in the game");

            int place = Seat(game, table).Place;
            PressMenu(game, "Stand up");
            game.WaitFor(() => Seat(game, table) == null, "the seat given up", 30f);
            game.WaitForNode("PokerPlaces/poker_place_" + place + "/chair/sit_button");

            PressMenu(game, "Leave table");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("LEAVEDESK -d" + table.ID)), "LEAVEDESK");
            game.WaitForNode("table_list/table_view/movable");
            Assert.Null(game.Find("PokerTable"));
        }
    }

    // The table's help button opens the help; its screenshot button shows the screenshot dialog; the menu opens the settings,
    // also on the player's turn, when its last entry lies over the action bar.
    [Fact]
    public void TheTableChromeOpensHelpScreenshotAndSettings()
    {
        using (var game = new Game())
        {
            SitAtFirstTable(game);
            game.Press("HelpButton");
            game.WaitFor(() => MenuHelp.HasDialog(), "the help");
            game.Press("help/tabbed_window/button_close");
            game.WaitFor(() => !MenuHelp.HasDialog(), "the help closed");
            game.WaitFor(() => MyTurn(game), "the player's turn", 30f);
            PressMenu(game, "Settings");
            game.WaitFor(() => MenuSettings.HasDialog(), "the settings");
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("CALL") || c.StartsWith("CHECK") || c.StartsWith("FOLD"));
            game.Press("tabbed_window/button_close");
            game.WaitFor(() => !MenuSettings.HasDialog(), "the settings closed");
            game.Press("ScreenshotButton");
            game.WaitForNode("UIDialogScreenshot");
        }
    }

    // Another player at the table says something (through the server, as its client would).
    static void Say(Game _Game, GameServer.PokerTable _Table, GameServer.Account _Who, string _Text)
    {
        lock (_Game.Server.Sync)
            _Table.Broadcast(GameServer.Xml.El("CHAT", "PID", _Who.ID, "NICK", _Who.Nick, "AVATAR", "", "VALUE", _Text, "DATE", GameServer.Xml.UnixSeconds(System.DateTime.UtcNow)));
    }

    // The player writes in the table chat and reads the others; muting a player in his profile hides what he says.
    [Fact]
    public void ChatAtTheTableAndMuteAPlayer()
    {
        using (var game = new Game())
        {
            var table = SitAtFirstTable(game);
            GameServer.Seat other;
            lock (game.Server.Sync) other = table.Seats.First(x => x != null && x.Account.IsBot);

            game.Press("ChatButton");
            game.Type("text_field/message_field", "Hello table");
            game.Press("text_field/send_button");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("CHAT_ADD -d" + table.ID)), "CHAT_ADD");
            game.WaitForText("Hello table");
            Say(game, table, other.Account, "Nice to meet you");
            game.WaitForText("Nice to meet you");
            Say(game, table, other.Account, "\u068D");   // a Sindhi letter, shaped to its presentation form
            game.WaitForText("\u068D");
            game.Press("chat_content/button_close");

            game.Press("PlayersAnimator/player_" + other.Place + "/player/show_profile");
            game.Press("UIDialogProfile_" + other.Account.ID + "/window/content/button_image_0_1");
            game.Press("UIDialogProfile_" + other.Account.ID + "/window/button_close");
            Say(game, table, other.Account, "Can you hear me");
            game.Press("ChatButton");
            game.Step(30);
            Assert.True(game.Shows("Nice to meet you"));
            Assert.False(game.Shows("Can you hear me"));
        }
    }

    [Fact]
    public void PlayHandsWithTheActionBar()
    {
        using (var game = new Game(s => s.HandPause = 2))
        {
            var table = SitAtFirstTable(game);
            int me = Seat(game, table).Place;
            string view = "PlayersAnimator/player_" + me;
            var winners = new List<GameEndedEventArgs>();
            GameEndedEventHandler ended = e => winners.Add(e);
            EventSink.GameEnded += ended;
            try
            {
                // The blind is posted by itself; on the turn the pocket cards show and the bar offers the actions.
                game.WaitFor(() => MyTurn(game), "the player's turn", 30f);
                Assert.Contains(game.Server.Received, c => c.StartsWith("SBLIND") || c.StartsWith("BBLIND"));
                Assert.NotNull(game.Find(view + "/poker/pocket_cards/card_1"));

                // A tap on Raise raises the minimum (the first one also starts the raise tutorial and asks for more time).
                game.Press("ControlBar/turn/raise_root/button_raise");
                Assert.Contains(game.Server.Received, c => c.StartsWith("NEED_TIMEOUT"));
                game.WaitFor(() => Text(game, view + "/poker/state") == "Raise", "the raise shown");
                Assert.Contains(game.Server.Received, c => c.StartsWith("RAISE -d" + table.ID) || c.StartsWith("BET -d" + table.ID));

                // The next hand: fold.
                int hands = winners.Count;
                game.WaitFor(() => { CheckOrCall(game); return winners.Count > hands && MyTurn(game); }, "the turn in the next hand", 30f);
                game.Press("ControlBar/turn/button_fold");
                game.WaitFor(() => winners.Count > hands + 1, "the hand to end");
                Assert.Contains(game.Server.Received, c => c.StartsWith("FOLD -d" + table.ID));
                int other = winners.Last().Winners.Single().Place;
                Assert.NotEqual(me, other);
                game.WaitFor(() => Text(game, "PlayersAnimator/player_" + other + "/poker/state") == "Winner", "the other player shown as the winner");

                // Hand after hand until one goes to the showdown: the board, the winner with the hand's name, the new stack.
                GameEndedEventArgs showdown = null;
                hands = winners.Count;
                game.WaitFor(() => { CheckOrCall(game); return (showdown = winners.Skip(hands).LastOrDefault(w => w.Winners.Any(x => x.Cost != null))) != null; }, "a showdown", 60f);
                Assert.Contains(game.Server.Received, c => c.StartsWith("CHECK -d") || c.StartsWith("CALL -d"));
                for (int i = 0; i < 5; i++)
                    Assert.NotNull(game.Find("BoardCardsView/card_" + i));
                Winner winner = showdown.Winners.First(w => w.Cost != null);
                game.WaitFor(() => Text(game, "PlayersAnimator/player_" + winner.Place + "/poker/state") == Utility.GetCardCombinationLocalizedName(winner.Cost.Combination), "the winner's hand shown");
                string stack = "$" + Seat(game, table).Stack;
                game.WaitFor(() => Text(game, view + "/player/amount") == stack, "the new stack " + stack);
            }
            finally
            {
                EventSink.GameEnded -= ended;
            }
        }
    }

    // Between turns the bar offers the deferred actions: a chosen "Fold" folds by itself when the turn comes.
    [Fact]
    public void ADeferredFoldActsOnTheNextTurn()
    {
        using (var game = new Game(s => s.BotDelay = 2))
        {
            var table = SitAtFirstTable(game);
            game.WaitForNode("ControlBar/deferred/deferred_fold", 30f);
            Assert.Null(game.Find("ControlBar/turn/button_fold"));
            game.Press("ControlBar/deferred/deferred_fold");
            Assert.True(((UIToggle)game.Find("ControlBar/deferred/deferred_fold")).Toggled);
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("FOLD -d" + table.ID)), "the fold sent by itself", 30f);
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("CHECK") || c.StartsWith("CALL"));
        }
    }

    // The rank of the best five of these cards, comparable between hands, and its name.
    static long Best(IEnumerable<CardInfo> _Cards, out CardCombination _Combination)
    {
        CardInfo[] cards = _Cards.ToArray();
        long best = -1;
        _Combination = CardCombination.None;
        for (int a = 0; a < cards.Length; a++)
            for (int b = a + 1; b < cards.Length; b++)
            {
                CardInfo[] five = cards.Where((c, i) => i != a && i != b).ToArray();
                if (five.Length != 5)
                    continue;
                CardCombination combination;
                long score = Rank(five, out combination);
                if (score > best)
                {
                    best = score;
                    _Combination = combination;
                }
            }
        return best;
    }

    static long Rank(CardInfo[] _Five, out CardCombination _Combination)
    {
        // Values by how often they come, then by height: the order hands of one kind are compared in.
        int[] values = _Five.GroupBy(c => (int)c.Value).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).SelectMany(g => g).Select(c => (int)c.Value).ToArray();
        int[] counts = _Five.GroupBy(c => c.Value).Select(g => g.Count()).OrderByDescending(n => n).ToArray();
        bool flush = _Five.All(c => c.Suite == _Five[0].Suite);
        int[] distinct = values.Distinct().ToArray();
        bool straight = distinct.Length == 5 && (distinct[0] - distinct[4] == 4 || distinct.SequenceEqual(new[] { 14, 5, 4, 3, 2 }));
        if (straight && distinct[0] == 14 && distinct[1] == 5)
            values = new[] { 5, 4, 3, 2, 1 };
        int category;
        if (straight && flush) { category = 8; _Combination = values[0] == 14 ? CardCombination.RoyalFlush : CardCombination.StraightFlush; }
        else if (counts[0] == 4) { category = 7; _Combination = CardCombination.FourOfKind; }
        else if (counts[0] == 3 && counts[1] == 2) { category = 6; _Combination = CardCombination.FullHouse; }
        else if (flush) { category = 5; _Combination = CardCombination.Flush; }
        else if (straight) { category = 4; _Combination = CardCombination.Straight; }
        else if (counts[0] == 3) { category = 3; _Combination = CardCombination.ThreeOfKind; }
        else if (counts[0] == 2 && counts[1] == 2) { category = 2; _Combination = CardCombination.TwoPairs; }
        else if (counts[0] == 2) { category = 1; _Combination = CardCombination.Pair; }
        else { category = 0; _Combination = CardCombination.HighCard; }
        return values.Aggregate((long)category, (score, v) => score * 15 + v);
    }

    // The player checks and calls to the end of several hands; at each showdown the client is told (and shows) the
    // winner's hand by its name, and no hand it saw at the table beats the winner's: the pot goes to the best five cards.
    [Fact]
    public void TheShowdownGoesToTheBestFiveCards()
    {
        using (var game = new Game(s => s.HandPause = 0.5))
        {
            var table = SitAtFirstTable(game);
            int me = Seat(game, table).Place;
            CardInfo[] dealtCards = null, board = null;
            var showdowns = new List<System.Tuple<CardInfo[], CardInfo[], Winner[]>>();
            CardsReadyPrivateEventHandler dealt = e => { dealtCards = e.Cards; board = null; };
            PokerStageEventHandler river = e => board = e.Cards;
            GameEndedEventHandler ended = e =>
            {
                if (e.Winners.Any(w => w.Cost != null) && board != null && dealtCards != null)
                    showdowns.Add(System.Tuple.Create(dealtCards, board, e.Winners.Where(w => w.Cost != null).ToArray()));
            };
            EventSink.CardsReadyPrivate += dealt;
            EventSink.River += river;
            EventSink.GameEnded += ended;
            try
            {
                game.WaitFor(() => { CheckOrCall(game); return showdowns.Count(h => h.Item3.All(w => w.Place != me)) >= 2; }, "two showdowns the player lost", 90f);
            }
            finally
            {
                EventSink.CardsReadyPrivate -= dealt;
                EventSink.River -= river;
                EventSink.GameEnded -= ended;
            }
            foreach (var hand in showdowns)
            {
                CardCombination combination;
                long mine = Best(hand.Item1.Concat(hand.Item2), out combination);
                bool won = hand.Item3.Any(w => w.Place == me);
                foreach (Winner winner in hand.Item3)
                {
                    long best = Best(winner.Cards.Concat(hand.Item2), out combination);
                    Assert.Equal(combination, winner.Cost.Combination);
                    Assert.True(won ? best == mine : best > mine, "the winner's " + combination + " against the player's hand");
                }
            }
        }
    }
}
