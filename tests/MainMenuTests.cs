/*
 * Drives a running Game through the main menu after a login and checks what the menu shows and
 * where each control leads. Three helpers support the tests: one joins the texts under a node, one
 * tests the type of MultiviewManager's current view, and one taps Escape with steps around the
 * release; the tests combine them with the Game's Press, Type and WaitFor calls. One test sets an
 * account's chips and level on the server before logging in and compares the profile, level and
 * balance. The other walks the menu bar, tiles and dialogs and returns to MenuMain each time
 * before the next press.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Joins the Text of every UIText and then every UILabel under the node with " | ", so one
    /// Contains call can find a string in either kind of text.
    /// </summary>
    static string TextsUnder(UINode _Node)
    {
        return string.Join(" | ", _Node.GetComponentsInChildren<UIText>().Select(t => t.Text)
            .Concat(_Node.GetComponentsInChildren<UILabel>().Select(l => l.Text)));
    }

    /// <summary>
    /// Used as a Func&lt;bool&gt; method group in WaitFor calls, so a wait ends once the current
    /// view is of type T.
    /// </summary>
    static bool Current<T>()
    {
        return MultiviewManager.instance.CurrentView is T;
    }

    /// <summary>
    /// Holds the key for one step before releasing it, then runs two more steps so the view can
    /// react before the caller waits on the result.
    /// </summary>
    static void Escape(Game _Game)
    {
        Input.PressKey(KeyCode.Escape);
        _Game.Step();
        Input.ReleaseKey(KeyCode.Escape);
        _Game.Step(2);
    }

    [Fact]
    public void MainMenuShowsTheNickBalanceAndLevel()
    {
        using (var game = new Game())
        {
            GameServer.Account alice = LoginTests.Register(game, "Alice", "alice@example.com", "secret");
            // The chips and level are changed under the server's Sync lock, and before the login
            // below, so that the login is expected to carry them.
            lock (game.Server.Sync)
            {
                alice.Chips = 12345;
                alice.Level = 7;
            }
            game.Type("move_group/fields_login", "alice@example.com");
            game.Type("move_group/fields_password", "secret");
            LoginTests.WaitLogged(game);

            Assert.Contains("Alice", TextsUnder(game.Find("main/profile")));
            // The level is expected in the same "N" format with Utility.CurrencyFormatInfo, so the
            // test follows whatever that format makes of 7.
            Assert.Equal(7.ToString("N", Utility.CurrencyFormatInfo), ((UIText)game.Find("main/level/val")).Text);
            string balance = Utility.ToDisplayCurrencyString(12345, true, false, false, true);
            // Unlike the nick and level, the balance is waited for rather than asserted at once.
            game.WaitFor(() => TextsUnder(game.Find("main/balance")).Contains(balance), "the balance " + balance);
        }
    }

    [Fact]
    public void MainMenuButtonsOpenWhatTheyName()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            LoginTests.WaitLogged(game);

            // The bar's buttons open their page; the same button on that page leads back.
            Action<string, Func<bool>> page = (button, shown) =>
            {
                game.Press("menu_bar/" + button);
                game.WaitFor(shown, button + " to open its page");
                game.Press("menu_bar/" + button);
                // Each call ends back on MenuMain, so every next button in the list is pressed
                // from the same menu.
                game.WaitFor(Current<MenuMain>, button + " to lead back to the main menu");
            };
            page("button_profile", Current<MenuProfile>);
            page("button_store", Current<MenuStore>);
            page("button_friends", Current<MenuFriends>);
            page("button_signals", Current<MenuSignals>);
            page("button_quests", Current<MenuQuests>);
            page("button_help", Current<MenuHelp>);
            page("button_settings", Current<MenuSettings>);

            game.Press("main/profile/button");
            game.WaitFor(Current<MenuProfile>, "the profile tile to open the profile");
            Escape(game);
            game.WaitFor(Current<MenuMain>, "Escape to lead back to the main menu");

            game.Press("main/button_lobby");
            game.WaitFor(Current<MenuLobby>, "the lobby");
            // A new player entering the lobby is offered the daily bonus first.
            game.WaitForNode("UIDialogMarathonBonus/window_marathon_bonus");
            // The first Escape closes the bonus dialog and the wait makes sure it is gone, so the
            // second Escape leaves the lobby instead of hitting the dialog.
            Escape(game);
            game.WaitFor(() => game.Find("UIDialogMarathonBonus/window_marathon_bonus") == null, "the daily bonus to close");
            Escape(game);
            game.WaitFor(Current<MenuMain>, "Escape to lead back from the lobby");

            game.Press("main/button_tournaments");
            game.WaitForNode(MenuTournaments.ID + "/window_tournaments");
            Escape(game);
            game.WaitFor(() => game.Find(MenuTournaments.ID + "/window_tournaments") == null, "the tournaments dialog to close");

            game.Press("main/button_free_chips");
            game.WaitForNode("dialog_offerwall");
            Escape(game);
            game.WaitFor(() => game.Find("dialog_offerwall") == null, "the offer wall to close");

            game.Press("main/button_play_now");
            game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
            // The play-now press is checked on the server side by any received command starting
            // with PLAY_NOW, then on the client by a Table view.
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("PLAY_NOW")), "the play-now request");
            game.WaitFor(Current<Table>, "a table to open");
        }
    }
}
