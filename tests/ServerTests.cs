using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using Xunit;

// Step 4: the client's own GameClient and packets against the game server stand-in on loopback.
public class ServerTests
{
    // Connects and logs in a new guest through GameClient, as LoginManager does, and hands the reply to Account.
    static Login.ResponseArgs LogIn(Game _Game)
    {
        GameClient.instance.Connect(false);
        _Game.WaitFor(() => GameClient.instance.IsConnected, "the connection");
        Login.ResponseArgs args = null;
        string error = null;
        GameClient.instance.Send(new LoginGuest(string.Empty, a => args = a, e => error = e, null));
        _Game.WaitFor(() => args != null || error != null, "the login reply; the server received " + string.Join(" | ", _Game.Server.Received));
        Assert.Null(error);
        Account.instance.DoLogin(args);
        _Game.Step(2);
        return args;
    }

    [Fact]
    public void GuestLoginReplyFillsTheAccount()
    {
        using (var game = new Game())
        {
            Login.ResponseArgs args = LogIn(game);
            GameServer.Account player = game.Server.FindAccount(args.Player.ID);
            Assert.NotNull(player);
            Assert.Equal(player.Nick, Account.instance.Info.Nick);
            Assert.Equal(player.Token, Account.instance.AuthToken);
            Assert.True(args.AccountCreated);
            Assert.Contains(game.Server.Received, c => c.StartsWith("LOGINGUEST"));
        }
    }

    [Fact]
    public void TableListHoldsTheServersTablesOfThatSize()
    {
        using (var game = new Game())
        {
            LogIn(game);
            TableInfo[] tables = null;
            GameClient.instance.Send(new ShowPokerTables(PokerTableSeats.Nine, PokerTableSpeed.Any, true, true, PokerTableVIP.All, t => tables = t, e => Assert.Fail(e)));
            game.WaitFor(() => tables != null, "the table list");

            List<ulong> expected;
            lock (game.Server.Sync)
                expected = game.Server.Tables.Values.Where(t => t.Places == 9 && !t.Private && !t.Tournament).Select(t => t.ID).ToList();
            Assert.Equal(expected.OrderBy(id => id), tables.Select(t => t.ID).OrderBy(id => id));
            Assert.All(tables, t => Assert.Equal(9, t.Places));
        }
    }

    [Fact]
    public void HandAtAJoinedTableReachesEventSinkAndChatIsEchoedToTheTable()
    {
        // A person left to act times out at once, so the hand runs through without a table view.
        using (var game = new Game(s => s.TurnTime = 0.2))
        {
            LogIn(game);
            ulong desk;
            long buyIn;
            lock (game.Server.Sync)
            {
                GameServer.PokerTable table = game.Server.Tables.Values.Where(t => !t.Private && !t.Tournament && !t.Vip && t.PlayerCount > 0)
                    .OrderBy(t => t.MinBuyin).First();
                desk = table.ID;
                buyIn = table.MinBuyin;
            }

            var seen = new List<string>();
            ChatMessageEventArgs chat = null;
            NewHandEventHandler onHand = a => { if (a.TableID == desk) seen.Add("hand"); };
            CardsReadyEventHandler onCards = a => { if (a.TableID == desk && seen.Contains("hand")) seen.Add("cards"); };
            GameEndedEventHandler onEnd = a => { if (a.TableID == desk && seen.Contains("cards")) seen.Add("end"); };
            ChatMessageEventHandler onChat = a => { if (a.TableID == desk) chat = a; };
            EventSink.NewHand += onHand;
            EventSink.CardsReady += onCards;
            EventSink.GameEnded += onEnd;
            EventSink.ChatMessage += onChat;
            try
            {
                int? place = null;
                GameClient.instance.Send(new JoinPokerTable(desk, -1, buyIn, p => place = p, e => Assert.Fail(e)));
                game.WaitFor(() => place != null, "the seat");
                game.WaitFor(() => seen.Contains("end"), "a whole hand", 30f);

                GameClient.instance.Send(new ChatAdd(desk, "good luck all", null, e => Assert.Fail(e)));
                game.WaitFor(() => chat != null, "the chat line back");
                Assert.Equal("good luck all", chat.Text.Text);
                Assert.Equal(Account.instance.Info.ID, chat.Text.PlayerID);
            }
            finally
            {
                EventSink.NewHand -= onHand;
                EventSink.CardsReady -= onCards;
                EventSink.GameEnded -= onEnd;
                EventSink.ChatMessage -= onChat;
            }
        }
    }
}
