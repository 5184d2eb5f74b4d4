/*
 * Drives the friends features end to end through the Game harness. Each test builds a Game against
 * its own server, seeds accounts or buddy links under the server's Sync lock, and then taps
 * through the menus, the Find players page and the profile actions. It then checks both what the
 * client shows and what the server holds or received. The private helpers either read server state
 * under that lock or walk the UI in a fixed order, because a tap lands only once the earlier
 * step's node is live. Login comes first, and other taps wait until the play-now tutorial has
 * ended.
 */
using System;
using System.Linq;
using Xunit;

public class FriendsTests
{
    // Logs in as a guest and waits out the play-now tutorial, which takes every touch while it runs.
    internal static void LogIn(Game _Game)
    {
        _Game.LogInAsGuest();
        _Game.WaitFor(() => _Game.Find("playnow_tutorial") == null, "the play-now tutorial to end");
    }

    /// <summary>
    /// Creates the account while holding Sync, as all server state in these tests is read and
    /// written under it. The flag makes a computer player, which the add test relies on to accept a
    /// request at once.
    /// </summary>
    static GameServer.Account CreatePlayer(Game _Game, string _Nick, bool _Computer)
    {
        lock (_Game.Server.Sync)
            return _Game.Server.CreateAccount(_Nick, _Computer);
    }

    /// <summary>
    /// True when the signed-in player's buddy list on the server holds the other account's ID. Me
    /// takes the same lock again inside, which works because C# locks are reentrant.
    /// </summary>
    static bool Friends(Game _Game, GameServer.Account _Other)
    {
        lock (_Game.Server.Sync)
            return _Game.Me.Buddies.Contains(_Other.ID);
    }

    /// <summary>
    /// Opens the friends window and switches to the add tab by its localized caption. It then waits
    /// 30 frames for the slide and types the query; the Return that Type sends is what starts the
    /// search. Callers must already be logged in.
    /// </summary>
    static void Search(Game _Game, string _Query)
    {
        _Game.Press("menu_bar/button_friends");
        _Game.WaitForNode("friends/tabbed_window");
        _Game.Press(_Game.WaitForButton(Language.Get("FRIENDS_PAGE_ADD")));
        _Game.Step(30);   // the page slides in
        _Game.Type("page_add/search", _Query);
    }

    // Opens the profile of the player found by _Query on the "Find players" page.
    internal static void OpenProfile(Game _Game, string _Query)
    {
        Search(_Game, _Query);
        // Taps the player row. The queries used with this helper match a single player, so the row
        // is that player.
        _Game.Press("page_add/area/list/list/movable/player");
        // The actions box appearing signals that the profile has loaded, so its add or remove
        // buttons can be pressed next.
        _Game.WaitForNode("page_add/area/profile/view/info/actions");
    }

    [Fact]
    public void FindAPlayerByIdAddHimAndRemoveHim()
    {
        using (var game = new Game())
        {
            var bob = CreatePlayer(game, "Bob", true);   // a computer player accepts a request at once
            LogIn(game);
            // The search field takes the converted form of the account's numeric ID, produced by
            // Utility.
            OpenProfile(game, Utility.GetConvertedUserID(bob.ID.ToString()));
            game.Press("profile/view/info/actions/add_friend");
            game.Press("window_buddy/frame_buddy/ok");
            // Friendship is read on the server, so the wait ends only once the accept has reached
            // the server's buddy list.
            game.WaitFor(() => Friends(game, bob), "Bob to accept");
            // What the add leaves open, top first: the confirmation, the "accepted" notice and the add dialog itself.
            game.WaitForNode("DEFAULT_DIALOG/window/text_page/button_0");
            // Closes whatever is on top, one tap per round, until the add dialog is gone: the
            // confirmation first, then the notice, then the dialog's cancel. Ten rounds bound the
            // loop if a tap changes nothing.
            for (int i = 0; i < 10 && game.Find("window_buddy") != null; i++)
                game.Press(game.Find("DEFAULT_DIALOG/window/text_page/button_0") ?? game.Find("UINotification/window/content/button_close") ?? game.Find("window_buddy/frame_buddy/cancel"));
            // Back on the profile, the same actions box now offers removal.
            game.Press("profile/view/info/actions/remove_friend");
            game.Press("window_buddy/frame_buddy/ok");
            game.WaitFor(() => !Friends(game, bob), "Bob to be removed");
            // The remove command carries the raw numeric ID after -i, not the converted form typed
            // into the search.
            Assert.Contains(game.Server.Received, c => c.StartsWith("REMOVE_BUDDY -i" + bob.ID));
        }
    }

    // The names on the friends page's list, one per row.
    static string[] ListedNames()
    {
        // Keeps only active texts named name whose fourth ancestor is the list's movable node.
        // This leaves out name texts elsewhere on the page, such as the profile view.
        return UnityEngine.Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>()
            .Where(t => t.gameObject.activeInHierarchy && t.name == "name" && t.transform.parent.parent.parent.parent.name == "movable").Select(t => t.Text).ToArray();
    }

    [Fact]
    public void ARemovedFriendLeavesTheFriendsList()
    {
        using (var game = new Game())
        {
            // A person account with login details. Buddy links are set on both sides directly on
            // the server before login, so the client starts with two friends.
            var alice = LoginTests.Register(game, "Alice", "alice@example.com", "secret");
            var bob = CreatePlayer(game, "Bob", true);
            // Both sides of each link are added inside one lock, so no other holder of Sync sees a
            // one-sided friendship.
            lock (game.Server.Sync)
                foreach (var friend in new[] { bob, CreatePlayer(game, "Carl", true) })
                {
                    alice.Buddies.Add(friend.ID);
                    friend.Buddies.Add(alice.ID);
                }
            // No login button is tapped: the Return that Type sends in the password field submits
            // the form, as the wait below shows.
            game.Type("move_group/fields_login", "alice@example.com");
            game.Type("move_group/fields_password", "secret");
            LoginTests.WaitLogged(game);
            game.Press(game.WaitForButton("DECLINE"));   // the casino's gift offer of the day's first login
            game.Press("menu_bar/button_friends");
            game.WaitFor(() => ListedNames().Length == 2, "Bob and Carl listed");

            // Opens whichever row Find returns. The final assertion works out from server state
            // which friend remains, instead of assuming the row order.
            game.Press(game.Find("page_friends/area/list/list/movable/player"));
            game.Press("page_friends/area/profile/view/info/actions/remove_friend");
            game.Press("window_buddy/frame_buddy/ok");
            game.WaitFor(() => ListedNames().Length == 1, "one row left");
            // If Bob is still a friend, Carl was removed, so the single listed name must be Bob,
            // and the other way round.
            Assert.Equal(new[] { Friends(game, bob) ? "Bob" : "Carl" }, ListedNames());
        }
    }

    /// <summary>
    /// Counts the tile components found in the scene. Tiles left over from an earlier showing and
    /// not destroyed would raise the count.
    /// </summary>
    static int MainMenuFriendTiles(Game _Game)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UIMenuFriendListFriend)).Length;
    }

    // The main menu's friend tiles are rebuilt from the friend list each time the menu shows again.
    [Fact]
    public void TheMainMenuShowsEachFriendOnceAfterComingBack()
    {
        using (var game = new Game())
        {
            var alice = LoginTests.Register(game, "Alice", "alice@example.com", "secret");
            lock (game.Server.Sync)
                foreach (var friend in new[] { CreatePlayer(game, "Bob", true), CreatePlayer(game, "Carl", true) })
                {
                    alice.Buddies.Add(friend.ID);
                    friend.Buddies.Add(alice.ID);
                }
            game.Type("move_group/fields_login", "alice@example.com");
            game.Type("move_group/fields_password", "secret");
            LoginTests.WaitLogged(game);
            game.Press(game.WaitForButton("DECLINE"));
            // Leaves the main menu for the profile and comes back with the same bar button,
            // waiting on the multiview's current view each way. It then steps 30 frames so the
            // rebuilt tiles exist before counting.
            Action comeBack = () =>
            {
                game.Press("menu_bar/button_profile");
                game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuProfile, "the profile");
                game.Press("menu_bar/button_profile");
                game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuMain, "the main menu again");
                game.Step(30);
            };
            comeBack();
            int tiles = MainMenuFriendTiles(game);
            // The first count is taken after one round trip, and the second must equal it. If the
            // first were 2, a rebuild that kept the old tiles would give 4.
            Assert.True(tiles > 0);
            comeBack();
            Assert.Equal(tiles, MainMenuFriendTiles(game));
            // The invite tile must still be present after the rebuild.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(UIMenuFriendListInvite)));
        }
    }

    [Fact]
    public void AnUnknownIdFindsNobody()
    {
        using (var game = new Game())
        {
            LogIn(game);
            // No account has this ID. The assertion below expects the command to carry it without
            // the dash.
            Search(game, "999-999");
            var text = (UIText)game.WaitForNode("page_add/area/message");
            Assert.Equal(Language.Get("FRIENDS_DIALOG_SEARCH_NOBODY_FOUND"), text.Text);
            Assert.Contains(game.Server.Received, c => c.StartsWith("FINDUSERS -i999999"));
        }
    }

    // A person (not a computer player) asks: the request waits on his side until the other accepts it.
    [Fact]
    public void AFriendRequestFromAnotherPlayerIsAccepted()
    {
        using (var game = new Game())
        {
            // false makes a person account, which does not accept at once, so the request stays
            // pending until the client answers.
            var ann = CreatePlayer(game, "Ann", false);
            LogIn(game);
            // The server pushes the request to the signed-in player, and the client shows it as a
            // notification.
            lock (game.Server.Sync)
                GameServer.BuddyCommands.RequestFriendship(game.Server, ann, game.Me);
            game.Press("UINotification/window/content/button_1");   // accept (button_0 declines)
            game.WaitFor(() => Friends(game, ann), "Ann to be a friend");
            // The accept reached the server as ACCEPTBUDDY, and the link now also exists on the
            // requester's side.
            Assert.Contains(game.Server.Received, c => c.StartsWith("ACCEPTBUDDY -e"));
            lock (game.Server.Sync)
                Assert.Contains(game.Me.ID, ann.Buddies);
        }
    }
}
