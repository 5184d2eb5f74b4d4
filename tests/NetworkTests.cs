/*
 * Feeds XML replies, either written by hand or built by the test server, straight into the
 * client's packet and notification parsers, and also sends requests through the live GameClient.
 * Reply copies what a packet goes through when its answer arrives: the document is parsed, the
 * packet is marked resolved, and then the handler calls either the success or the failure
 * callback. The login tests check what lands in Login.ResponseArgs and then in Account. The
 * desk-frame tests subscribe to EventSink and flush EventBuffer. The last test checks that two
 * requests sent together each get their reply and that a reply with an unknown ID is refused.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Network;
using Network.Packets;
using Xunit;

// The login reply, desk frames and request matching as the client's network code reads them.
public class NetworkTests
{
    /// <summary>
    /// Builds a guest login with an empty first argument and null as the last; only the success and
    /// failure callbacks matter to these tests.
    /// </summary>
    static LoginGuest Guest(Action<Login.ResponseArgs> _Success, Action<string> _Failed)
    {
        return new LoginGuest(string.Empty, _Success, _Failed, null);
    }

    /// <summary>
    /// The parser stores what the handler then reads, and Resolved is set in between, so the three
    /// steps must stay in this order.
    /// </summary>
    static void Reply(Packet _Packet, XElement _Frame)
    {
        _Packet.ResponseParser(new XDocument(_Frame));
        _Packet.Resolved = true;
        _Packet.ResponseHandler();
    }

    [Fact]
    public void LoginReplyIsParsedIntoResponseArgsAndAccount()
    {
        using (var game = new Game())
        {
            GameServer.Account player;
            XElement frame;
            lock (game.Server.Sync)
            {
                player = game.Server.CreateAccount("Ann", false);
                // Wraps the account's login payload in an OK reply with ID 1; the true flag goes
                // with the AccountCreated assertion below.
                frame = GameServer.Xml.Reply(1, "OK", null, null, GameServer.LoginCommands.LoginPayload(game.Server, player, true));
            }
            Login.ResponseArgs args = null;
            Reply(Guest(a => args = a, e => Assert.Fail(e)), frame);

            Assert.Equal(player.ID, args.Player.ID);
            Assert.Equal("Ann", args.Player.Nick);
            Assert.Equal(player.Token, args.AuthToken);
            Assert.True(args.AccountCreated);
            Assert.Equal("1", args.ServerID);
            Assert.NotEmpty(args.DeskTypes);
            Assert.NotNull(args.DailyBonusInfo);

            // The parsed args are handed to Account, and two steps let it apply them before its
            // nick, token and desk types are read.
            Account.instance.DoLogin(args);
            game.Step(2);
            Assert.Equal("Ann", Account.instance.Info.Nick);
            Assert.Equal(player.Token, Account.instance.AuthToken);
            Assert.Equal(args.DeskTypes.Length, Account.instance.PokerDeskTypes.Length);
        }
    }

    [Fact]
    public void LoginErrorShowsTheTextOfItsErrorIdOrTheServerMessage()
    {
        string error = null;
        // ERROR_ID 7 has a text of its own, so MSG "expired" is not used; ERROR_ID 99 below has
        // none, so its MSG "Try later" is passed on as it stands.
        Reply(Guest(a => Assert.Fail("logged in"), e => error = e), XElement.Parse("<R><R ID=\"1\" CODE=\"ERROR\" ERROR_ID=\"7\" MSG=\"expired\"/></R>"));
        Assert.Equal("Your session has expired. Please sign in again.", error);

        Reply(Guest(a => Assert.Fail("logged in"), e => error = e), XElement.Parse("<R><R ID=\"1\" CODE=\"ERROR\" ERROR_ID=\"99\" MSG=\"Try later\"/></R>"));
        Assert.Equal("Try later", error);
    }

    [Fact]
    public void LoginReplyWithoutItsCodeNodeFailsAsAnUnexpectedAnswer()
    {
        string error = null;
        // The header says OK, but P holds only SOCIAL and no CODE node, so the packet reports the
        // generic unexpected-answer text instead of logging in.
        Reply(Guest(a => Assert.Fail("logged in"), e => error = e), XElement.Parse("<R><R ID=\"1\" CODE=\"OK\"/><P><SOCIAL/></P></R>"));
        Assert.Equal("The server sent an unexpected answer.", error);
    }

    [Fact]
    public void DeskFrameEndsInItsTableEventsAndChatLine()
    {
        NewHandEventArgs hand = null;
        ChatMessageEventArgs chat = null;
        NewHandEventHandler onHand = a => hand = a;
        ChatMessageEventHandler onChat = a => chat = a;
        EventSink.NewHand += onHand;
        EventSink.ChatMessage += onChat;
        try
        {
            // DESKID 42 in the header reaches both events as TableID; the M node under C gives the
            // new hand with dealer place 2, and the CHAT node gives the chat line from Bob.
            XDocument frame = XDocument.Parse("<R><R NOTIFY=\"desk\" DESKID=\"42\"/><P><C><M CODE=\"3\" DEALER=\"2\"/></C>"
                + "<CHAT PID=\"7\" NICK=\"Bob\" VALUE=\"hi all\" DATE=\"0\"/></P></R>");
            // ParseEvent only returns an action; the handlers are checked after that action runs
            // and EventBuffer.Process flushes what it queued.
            Action action = new EventNotify().ParseEvent(0, frame);
            action();
            EventBuffer.Process();

            Assert.Equal(42UL, hand.TableID);
            Assert.Equal(2, hand.DealerPlace);
            Assert.Equal(42UL, chat.TableID);
            Assert.Equal("hi all", chat.Text.Text);
            Assert.Equal("Bob", chat.Text.Nick);
        }
        finally
        {
            // EventSink is reached through its type, so the handlers are removed in finally even
            // when an assertion fails, keeping them out of later tests.
            EventSink.NewHand -= onHand;
            EventSink.ChatMessage -= onChat;
        }
    }

    [Fact]
    public void FrameMissingItsContentNodeRaisesNoEvent()
    {
        // A null action means no event; this holds for a balance notify and for a desk notify
        // alike when P is empty.
        Assert.Null(new EventNotify().ParseEvent(0, XDocument.Parse("<R><R NOTIFY=\"balance\"/><P/></R>")));
        Assert.Null(new EventNotify().ParseEvent(0, XDocument.Parse("<R><R NOTIFY=\"desk\" DESKID=\"42\"/><P/></R>")));
    }

    [Fact]
    public void GameClientHandsEachReplyToTheRequestOfItsId()
    {
        using (var game = new Game())
        {
            // The guest login goes through the login screen so that GameClient has a logged-in
            // session before the two requests are sent.
            game.Press("login_buttons/button_guest");
            game.WaitFor(() => Account.instance.Status == AccountStatus.Logged, "the guest to be logged in");

            long? limit = null;
            ulong time = 0;
            GameClient.instance.Send(new GetTransferLimit(l => limit = l, e => Assert.Fail(e)));
            GameClient.instance.Send(new GetTime(t => time = t));
            game.WaitFor(() => limit != null && time != 0, "both replies");
            Assert.True(limit > 0);
            // The server time is read as Unix milliseconds and must lie within one minute either
            // side of now.
            Assert.InRange((double)time, DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds(), DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds());

            // A reply to no open request is not taken.
            Assert.False(GameClient.instance.ProcessPacket(XDocument.Parse("<R><R ID=\"987654\" CODE=\"OK\"/></R>")));
        }
    }
}
