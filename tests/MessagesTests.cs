using System;
using System.Linq;
using Xunit;

public class MessagesTests
{
    // Ann, a person on the server, asks to be a friend and the player here accepts.
    static GameServer.Account LogInWithFriend(Game _Game, string _Nick)
    {
        GameServer.Account friend;
        lock (_Game.Server.Sync)
            friend = _Game.Server.CreateAccount(_Nick, false);
        _Game.LogInAsGuest();
        lock (_Game.Server.Sync)
            GameServer.BuddyCommands.RequestFriendship(_Game.Server, friend, _Game.Me);
        _Game.Press("UINotification/window/content/button_1");
        _Game.WaitFor(() => { lock (_Game.Server.Sync) return _Game.Me.Buddies.Contains(friend.ID); }, _Nick + " to be a friend");
        _Game.WaitFor(() => FriendManager.instance.Friends != null && FriendManager.instance.Friends.Any(f => f.ID == friend.ID), "the friend list to have " + _Nick);
        return friend;
    }

    static GameServer.MessageThread Thread(Game _Game, GameServer.Account _With)
    {
        lock (_Game.Server.Sync)
            return _Game.Server.Threads.FirstOrDefault(t => t.Players.Contains(_With.ID));
    }

    [Fact]
    public void StartAThreadWithAFriendSendReceiveAndDeleteIt()
    {
        using (var game = new Game())
        {
            var ann = LogInWithFriend(game, "Ann");
            game.Press("menu_bar/button_signals");
            game.WaitForNode("page_messages");
            game.Press("page_messages/toolbar/new_message");
            game.Press("UICreateThread/window/avatar/friends/list/movable/player");
            game.Type("chat_node/textfield/message_field", "Hello Ann");
            game.WaitFor(() => Thread(game, ann) != null && Thread(game, ann).Messages.Any(m => m.Text == "Hello Ann"), "the message to reach the server");
            game.WaitForText("Hello Ann");

            lock (game.Server.Sync)
                GameServer.MessageCommands.Post(game.Server, ann, game.Me, "Hi there \U0001F600");
            game.WaitForText("Hi there");
            // The emoji is recognised from Resources/EmojiSymbols: the line draws it as an emoji, not as letters.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>(), t => t.gameObject.activeInHierarchy
                && t.Text.StartsWith("Hi there") && t.RenderedText.CharHunks.Any(h => h.IsEmoji && h.Hunk == "\U0001F600"));

            // The keyboard stays up for the next message: a first tap beside it puts it away.
            game.Press("chat_node/profile");
            game.Press("page_messages/toolbar/delete_thread");
            game.Press("remove_thread_question/window/text_page/button_0");
            game.WaitFor(() => { lock (game.Server.Sync) return game.Me.HiddenThreads.Contains(Thread(game, ann).ID); }, "the thread to be deleted");
            Assert.False(game.Shows("Hi there"));
        }
    }

    // A friend request left unanswered in its popup waits in the Signals page's Events tab and is accepted there.
    [Fact]
    public void AFriendRequestInTheEventsInboxIsAccepted()
    {
        using (var game = new Game())
        {
            GameServer.Account ann;
            lock (game.Server.Sync)
                ann = game.Server.CreateAccount("Ann", false);
            game.LogInAsGuest();
            lock (game.Server.Sync)
                GameServer.BuddyCommands.RequestFriendship(game.Server, ann, game.Me);
            game.Press("UINotification/window/content/button_close");
            game.WaitFor(() => game.Find("UINotification") == null, "the popup to close");

            game.Press("menu_bar/button_signals");
            game.Press(game.WaitForButton(Language.Get("SIGNALS_EVENTS_PAGE")));
            game.Step(30);   // the page slides in
            game.WaitForText(Language.Get("NOTIFICATION_MESSAGE_PLAYER_FRIENDSHIP_REQUEST").StringFormat("Ann"));
            // The casino's gift offer that LogInAsGuest declined is listed too, in a row of its own with one button.
            UIButton accept = null;   // button_1 accepts (button_0 declines)
            game.WaitFor(() => (accept = UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>().FirstOrDefault(b => b.gameObject.activeInHierarchy
                && b.name == "button_1" && b.Parent.Parent.name.StartsWith("event_"))) != null, "the friend request's accept button");
            game.Press(accept);
            game.WaitFor(() => { lock (game.Server.Sync) return game.Me.Buddies.Contains(ann.ID); }, "Ann to be a friend");
            game.WaitForText(Language.Get("NOTIFICATION_BOX_ACCEPTED").ToUpperInvariant());
        }
    }

    // A message of blanks only is not sent.
    [Fact]
    public void ABlankMessageIsNotSent()
    {
        using (var game = new Game())
        {
            LogInWithFriend(game, "Ann");
            game.Press("menu_bar/button_signals");
            game.Press("page_messages/toolbar/new_message");
            game.Press("UICreateThread/window/avatar/friends/list/movable/player");
            game.Type("chat_node/textfield/message_field", "   ");
            game.Press("chat_node/textfield/send_button");
            game.Step(30);
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("POSTMESSAGE"));
            lock (game.Server.Sync)
                Assert.Empty(game.Server.Threads);
        }
    }

    // Any player's message pops up over the main menu, but only a friend's stays in the inbox as unread;
    // one from a player who is not a friend is deleted at once.
    [Fact]
    public void OnlyAFriendsMessageStaysUnread()
    {
        using (var game = new Game())
        {
            var ann = LogInWithFriend(game, "Ann");
            lock (game.Server.Sync)
                GameServer.MessageCommands.Post(game.Server, game.Server.CreateAccount("Bob", false), game.Me, "Buy my chips");
            game.WaitForText("Buy my chips");
            game.WaitFor(() => { lock (game.Server.Sync) return !game.Me.Events.Any(); }, "the stranger's message to be deleted");
            Assert.Equal(0, UISignals.UnreadCount);

            lock (game.Server.Sync)
                GameServer.MessageCommands.Post(game.Server, ann, game.Me, "See you at the table");
            game.WaitForText("See you at the table");
            game.WaitFor(() => UISignals.UnreadCount == 1, "one unread message");
            lock (game.Server.Sync)
                Assert.Single(game.Me.Events);
        }
    }
}
