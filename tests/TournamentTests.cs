using System.Linq;
using Xunit;

public class TournamentTests
{
    // A sit'n'go from the main menu played to its end on short stacks: the player checks or calls every turn; the
    // bots drop out one by one until the player finishes second, and the prize for second place pops up.
    [Fact]
    public void PlayASitnGoFromTheMainMenu()
    {
        using (var game = new Game(server => { server.BotDelay = 0.01; server.HandPause = 0.05; server.Seed = 3; server.TournamentChips = 100; }))
        {
            game.LogInAsGuest();
            long chips = game.Me.Chips;
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_sit_button");
            game.Press("sitnGo_content/playButton");
            game.WaitFor(() => UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
                .Any(t => t.gameObject.activeInHierarchy && t.IsSitngoTable), "the sit'n'go table");
            game.WaitFor(() =>
            {
                UINode act = game.Find("ControlBar/turn/button_check") ?? game.Find("ControlBar/turn/button_call");
                if (act != null)
                    game.Press(act);
                return game.Shows("TOURNAMENT PRIZE");
            }, "the tournament prize", 25f);
            // The default sit'n'go: buy-in 1,000 + fee 100; second place pays 3,000.
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -b1000 "));
            Assert.True(game.Shows("3,000 chips"));
            Assert.Equal(chips - 1100 + 3000, game.Me.Chips);
            // Leaving the finished tournament goes back to the main menu.
            game.Press("Window_NotificationDialog/button_close");
            game.Press("slidedown_menu/menu.button");
            game.Step(30);
            game.Press(game.WaitForButton(Language.Get("GAME_MENU_LEAVE")));
            game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuMain, "the main menu");
        }
    }

    [Fact]
    public void PlayAShootoutRoundFromTheMainMenu()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            // The shootout asks for multiview: the player turns it on in the settings first.
            game.Press("menu_bar/button_settings");
            game.Press("movable/multiview/toggle");
            game.WaitFor(() => Account.instance.EnableMultiview, "multiview to be on");
            game.Press(UISettings.SettingsMenuCloseButton);
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_shootout_button");
            game.Press("shootOut_content/frameGroup/playButton");
            PokerBase table = null;
            game.WaitFor(() => (table = UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
                .FirstOrDefault(t => t.gameObject.activeInHierarchy && t.IsShotoutTable)) != null, "the shootout table", 30f);
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -t0"));
            // The server seats the entrant: the table shows the player in a seat.
            game.WaitFor(() => table.GetComponentsInChildren<GUIPlayerView>().Any(v => v.gameObject.activeInHierarchy && v.Player != null
                && v.Player.Info != null && v.Player.Info.IsAccount), "the player seated at the shootout table");
        }
    }
}
