/*
 * Checks that the lobby's table list matches the server's tables under the stake, seat and
 * fullness filters, the suggested-stake button, the wheel's arrow and the friends view.
 * ShownTables reads the client side from the names of the active table views. ServerTables reads
 * the server side under Sync. Both sort by ID ascending, so SequenceEqual compares the same order.
 * Each check waits instead of asserting at once, because the list changes only after the client's
 * query reaches the server and its answer returns.
 */
using System.Linq;
using Xunit;

public class LobbyTests
{
    // A new guest logs in, opens the lobby from the main menu and puts away the daily bonus the lobby offers first.
    internal static void OpenLobby(Game _Game)
    {
        _Game.LogInAsGuest();
        _Game.Press("main/button_lobby");
        _Game.WaitForNode("table_list/table_view/movable");
        // The daily bonus dialog appears after the table list and gets only 5 seconds. It is
        // closed so that later taps reach the lobby beneath it.
        _Game.WaitForNode("UIDialogMarathonBonus/window_marathon_bonus/button_close", 5f);
        _Game.Press("UIDialogMarathonBonus/window_marathon_bonus/button_close");
        _Game.WaitFor(() => _Game.Find("UIDialogMarathonBonus") == null, "the daily bonus to close");
    }

    // The ids of the tables the lobby shows.
    internal static ulong[] ShownTables(Game _Game)
    {
        // Each view is named table_ followed by the table ID, so cutting the prefix and parsing
        // the rest gives the ID; table_42 gives 42.
        return UnityEngine.Object.FindObjectsOfType(typeof(UIPokerTableView)).Cast<UIPokerTableView>()
            .Where(v => v.gameObject.activeInHierarchy).Select(v => ulong.Parse(v.name.Substring("table_".Length))).OrderBy(i => i).ToArray();
    }

    /// <summary>
    /// Private and tournament tables are left out because the tests compare against the lobby's
    /// public list. _Where adds each test's own filter.
    /// </summary>
    static ulong[] ServerTables(Game _Game, System.Func<GameServer.PokerTable, bool> _Where)
    {
        lock (_Game.Server.Sync)
            return _Game.Server.Tables.Values.Where(t => !t.Private && !t.Tournament && _Where(t)).Select(t => t.ID).OrderBy(i => i).ToArray();
    }

    [Fact]
    public void LobbyShowsTheTablesOfTheChosenStakeAndFilters()
    {
        using (var game = new Game())
        {
            OpenLobby(game);
            ulong[] smallest = ServerTables(game, t => t.SmallBlind == 1);
            game.WaitFor(() => ShownTables(game).SequenceEqual(smallest), "the tables of the smallest stake");

            game.Press("lobby_filter_seats");
            // The seats filter sends a new DESKS query whose -p field is 5. The test waits for
            // that command before the list, so the list check follows the filtered query.
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("DESKS") && c.Contains(" -p5 ")), "a search for five seats");
            ulong[] five = ServerTables(game, t => t.SmallBlind == 1 && t.Places == 5);
            game.WaitFor(() => ShownTables(game).SequenceEqual(five), "only the five-seat tables");
            game.Press("lobby_filter_full");
            // The full filter adds -e0|2 while -p5 stays, so both filters travel in one query. No
            // list is checked after it.
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("DESKS") && c.Contains(" -p5 ") && c.Contains(" -e0|2 ")), "a search without full tables");

            // "Tables for you": the filters go back to their defaults and the stake wheel turns to the stake the server suggests.
            game.Press("control_panel/lobby_control_profile_button");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SHOWTABLESFORME")), "the suggestion asked for");
            // The suggested stake is the first value of desk type index 3, which matches the
            // category ID 3 asserted at the end. Because the filters have reset, all tables of
            // that stake are expected, not only the five-seat ones.
            long smallBlind = GameServer.Catalog.DeskTypes[3][0];
            ulong[] suggested = ServerTables(game, t => t.SmallBlind == smallBlind);
            game.WaitFor(() => ShownTables(game).SequenceEqual(suggested), "all tables of the suggested stake");
            Assert.Equal(3, Account.instance.GetDeskCategoryID(GameID.POKER));
        }
    }

    // The stake wheel's right arrow turns to the next stake: the lobby shows that stake's tables.
    [Fact]
    public void TheWheelsArrowShowsTheTablesOfTheNextStake()
    {
        using (var game = new Game())
        {
            OpenLobby(game);
            // The wheel starts at desk type 0. After one right arrow the category is 1, and the
            // list holds desk type 1's tables.
            game.WaitFor(() => ShownTables(game).SequenceEqual(ServerTables(game, t => t.SmallBlind == GameServer.Catalog.DeskTypes[0][0])), "the tables of the smallest stake");
            game.Press("bets_wheel/wheel/scroll_bets_right");
            ulong[] next = ServerTables(game, t => t.SmallBlind == GameServer.Catalog.DeskTypes[1][0]);
            game.WaitFor(() => ShownTables(game).SequenceEqual(next), "the tables of the next stake");
            Assert.Equal(1, Account.instance.GetDeskCategoryID(GameID.POKER));
        }
    }

    // A friend plays at a table: the lobby's friends view finds that table, and watching it shows the friend there.
    [Fact]
    public void TheFriendsViewFindsAFriendsTable()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            GameServer.PokerTable table;
            GameServer.Account friend;
            lock (game.Server.Sync)
            {
                // A person account is linked both ways and seated at the first public table with
                // small blind 100, at the place FreePlace(0) gives, with the minimum buy-in. All
                // of this happens in one lock.
                friend = game.Server.CreateAccount("Buddy", false);
                friend.Buddies.Add(game.Me.ID);
                game.Me.Buddies.Add(friend.ID);
                table = game.Server.Tables.Values.Where(t => !t.Private && !t.Tournament && t.SmallBlind == 100).First();
                table.Sit(friend, table.FreePlace(0), table.MinBuyin);
            }
            game.Press("main/button_lobby");
            // The bonus dialog is closed here by hand, because OpenLobby would log in as a guest a
            // second time.
            game.WaitForNode("UIDialogMarathonBonus/window_marathon_bonus/button_close");
            game.Press("UIDialogMarathonBonus/window_marathon_bonus/button_close");
            // Waiting for the client's FriendManager to list the friend keeps the toggle from
            // being tapped before the friend is known to the client.
            game.WaitFor(() => FriendManager.instance != null && FriendManager.instance.Friends.Any(f => f.ID == friend.ID), "the friend known");
            game.Press("control_panel/lobby_control_friends_toggle");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SEARCHUSER")), "SEARCHUSER");
            game.WaitFor(() => ShownTables(game).SequenceEqual(new[] { table.ID }), "only the friend's table");
            // The view button's path is built from the same table_ID name that ShownTables parses.
            game.Press("table_" + table.ID + "/pivot/origin/view_button");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("OBSERVE -d" + table.ID)), "OBSERVE");
            // Watching is confirmed first by OBSERVE for that table on the server, then by the
            // friend's nick on screen.
            game.WaitForText("Buddy");
        }
    }
}
