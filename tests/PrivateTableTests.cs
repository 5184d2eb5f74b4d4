/*
 * Covers private tables and table invitations by driving the client against the in-process server.
 * WaitForTable first finds an active PokerBase that has a Session, then waits for the hidden gift
 * shop dialog, whose creation marks the end of loading. OpenNewTableForm opens the lobby and
 * presses the new-table button that lies fully on screen. The tests invite a friend from the table
 * menu and open a table from an invitation push. They also create private tables by stake and by
 * difficulty, checking the command the server received and then the player's seat.
 */
using System.Linq;
using Xunit;

public class PrivateTableTests
{
    /// <summary>
    /// The table is caught by the assignment inside the predicate, so the value returned is the one
    /// found when the first wait ended; that wait passes 30f as its limit.
    /// </summary>
    static PokerBase WaitForTable(Game _Game)
    {
        PokerBase table = null;
        _Game.WaitFor(() => (table = UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
            .FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Session != null)) != null, "a table to open", 30f);
        // The table's loading ends with building the gift shop hidden; until then the loader covers the table.
        _Game.WaitFor(() => UnityEngine.Object.FindObjectsOfType(typeof(UIDialogModal)).Any(d => d.name == "UIItemShop_Gift"), "the table to finish loading");
        return table;
    }

    static void OpenNewTableForm(Game _Game)
    {
        LobbyTests.OpenLobby(_Game);
        // The wait ensures the carousel is built before FindObjectsOfType searches it for the
        // buttons.
        _Game.WaitForNode("private_table/new_table_button");
        // The carousel has a new-table tile at each end: the one on screen.
        _Game.Press(UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>()
            .Where(b => b.name == "new_table_button" && b.gameObject.activeInHierarchy && b.RectInWCS.xMin >= 0f && b.RectInWCS.xMax <= UICamera.width).First());
    }

    [Fact]
    public void InviteAFriendFromTheTableMenu()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            GameServer.Account me = game.Me;
            lock (game.Server.Sync)
            {
                // The friend is made mutual in both buddy lists directly on the server, with no
                // request and acceptance.
                GameServer.Account friend = game.Server.CreateAccount("Buddy", true);
                friend.Buddies.Add(me.ID);
                me.Buddies.Add(friend.ID);
            }
            game.Press("main/button_play_now");
            game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
            WaitForTable(game);
            FriendManager.instance.RefreshFriends(false); // what its 30-second timer does
            game.Press("slidedown_menu/menu.button");
            // The steps give the slide-down menu time to open before its "Invite friends" button
            // is looked for by text.
            game.Step(30);
            game.Press(game.WaitForButton("Invite friends"));
            game.Press("friends_online/list/list/movable/friend");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("INVITE_BUDDY")), "the invitation to be sent");
        }
    }

    [Fact]
    public void AnInvitationNoticeOpensTheTable()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            GameServer.Account me = game.Me;
            ulong deskID;
            lock (game.Server.Sync)
            {
                GameServer.Account friend = game.Server.CreateAccount("Buddy", true);
                GameServer.PokerTable table = game.Server.Tables.Values.First();
                deskID = table.ID;
                // The push carries the table's XML as seen by this player and the friend's player
                // XML, which the client turns into a notice with a play button.
                game.Server.SendToAccount(me, GameServer.Xml.Push("invitation", 0, new object[] { table.ToXml(me), game.Server.PlayerXml(friend, "PLAYER", null) }));
            }
            // The play button is found by its localized text in upper case.
            game.Press(game.WaitForButton(Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant()));
            PokerBase view = WaitForTable(game);
            Assert.Equal(deskID, view.Session.Table.ID);
        }
    }

    [Fact]
    public void CreateAPrivateTableFromTheLobby()
    {
        using (var game = new Game())
        {
            OpenNewTableForm(game);
            game.Press("places_2"); // 2, 4, 6 or 9 seats: 6
            game.Press("button_create");
            game.Press("UIDialogChipsBuyInGame/window_chips/frame_chips/button_confirm");
            PokerBase view = WaitForTable(game);
            // The -n6 in the command matches the six places asserted next.
            Assert.Contains(game.Server.Received, c => c.StartsWith("CREATEPRIVATEDESK -b2 -n6 "));
            Assert.Equal(6, view.Session.Table.Places);
            GameServer.PokerTable table = game.Server.Tables[view.Session.Table.ID];
            // The seat is read under the Sync lock, because the server's table is changed outside
            // the test's own steps.
            game.WaitFor(() => { lock (game.Server.Sync) return table.SeatOf(game.Me) != null; }, "the seat");
        }
    }

    // By difficulty no stake is chosen: the table opens with the buy-in range the server gives for the new desk.
    [Fact]
    public void CreateAPrivateTableByDifficulty()
    {
        using (var game = new Game())
        {
            OpenNewTableForm(game);
            game.Press("mode_1");
            game.Press("difficulty_2"); // hard
            game.Press("button_create");
            game.Press("UIDialogChipsBuyInGame/window_chips/frame_chips/button_confirm");
            PokerBase view = WaitForTable(game);
            // In difficulty mode the command carries -a3 and -n9, and the 4000 minimum buy-in is
            // the one the server set for the new desk.
            Assert.Contains(game.Server.Received, c => c.StartsWith("CREATEPRIVATEDESK -a3 -n9 "));
            Assert.Equal(4000, view.Session.Table.Buyin.MinBuyin);
            GameServer.PokerTable table = game.Server.Tables[view.Session.Table.ID];
            game.WaitFor(() => { lock (game.Server.Sync) return table.SeatOf(game.Me) != null; }, "the seat");
        }
    }
}
