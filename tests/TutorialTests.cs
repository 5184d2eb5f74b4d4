using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // A guest's first login: the play-now overlay darkens the main menu; a tap on another button is swallowed,
    // while the play button still seats the player at a table.
    [Fact]
    public void ThePlayNowTutorialLetsOnlyThePlayButtonThrough()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            game.WaitForNode("main/button_play_now");
            game.WaitForNode("playnow_tutorial");
            game.Press(game.WaitForButton("DECLINE"));   // the casino's gift offer of the day's first login
            game.Press("main/button_lobby");
            game.Step(30);
            Assert.NotNull(game.Find("playnow_tutorial"));
            Assert.Null(game.Find("table_list/table_view/movable"));

            game.Press("main/button_play_now");
            game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
            game.WaitFor(() => { lock (game.Server.Sync) return game.Server.Tables.Values.Any(t => t.SeatOf(game.Me) != null); }, "a seat at some table");
        }
    }

    // Seated, on the player's turn: the first touch on Raise opens the slider under a finger that shows how to use
    // it, and the finger goes away by itself; the next press raises as usual, with no finger.
    [Fact]
    public void TheFirstRaisePressShowsTheRaiseTutorial()
    {
        using (var game = new Game())
        {
            var table = TableTests.SitAtFirstTable(game);
            game.WaitFor(() => game.Find("ControlBar/turn/button_fold") != null, "the player's turn", 30f);
            UINode raise = game.Find("ControlBar/turn/raise_root/button_raise");
            Vector2 screen = new Vector2(raise.RectInWCS.center.x * UICamera.pixelSize, (UICamera.height - raise.RectInWCS.center.y) * UICamera.pixelSize);
            Input.SetMouse(screen, true);
            game.Step(2);
            Assert.NotNull(game.Find("raise_tutorial/Finger"));
            Assert.NotNull(game.Find("raise_root/RaiseBet"));
            game.WaitFor(() => game.Find("raise_tutorial") == null, "the raise tutorial to end");
            Input.SetMouse(screen, false);
            game.Step(2);
            Assert.Null(game.Find("raise_root/RaiseBet"));

            game.Press(raise);
            Assert.Null(game.Find("raise_tutorial"));
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("RAISE -d" + table.ID) || c.StartsWith("BET -d" + table.ID)), "the raise");
        }
    }

    // A novice's first play now opens the hostess's tutorial hand: each Next plays a step at her table, the showdown
    // names the winner, and Done ends the lesson for good and goes on to the game the player asked for.
    [Fact]
    public void ANovicePlaysTheTutorialHandBeforeTheFirstGame()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            game.Press("main/button_play_now");
            game.WaitForText(Language.Get("POKER_TUTORIAL_TIP_1").Replace("{0}", "Tina"));
            for (int tip = 2; tip <= 8; tip++)
            {
                game.Press("tutorial_balloon/button_next");
                game.WaitForText(Language.Get("POKER_TUTORIAL_TIP_" + tip));
            }
            game.WaitForText(Language.Get(Utility.GetCardCombinationName(CardCombination.Pair)));
            Assert.False(game.Server.Received.Any(c => c.StartsWith("PLAY_NOW")));
            game.Press("tutorial_balloon/button_next");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("PLAY_NOW")), "PLAY_NOW");
            Assert.False(Account.instance.PokerNovice.Value);
        }
    }
}
