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
            PlayUntil(game, () => game.Shows("TOURNAMENT PRIZE"), "the tournament prize");
            // The default sit'n'go: buy-in 1,000 + fee 100; second place pays 3,000.
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -b1000 "));
            Assert.True(game.Shows("3,000 chips"));
            Assert.Equal(chips - 1100 + 3000, game.Me.Chips);
            // Leaving the finished tournament goes back to the main menu.
            game.Press("Window_NotificationDialog/button_close");
            LeaveTable(game);
            game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuMain, "the main menu");
        }
    }

    // Round 1 of the shootout played to second place on short stacks, as the sit'n'go above: the panel then shows round 1
    // passed, and round 2, which second place goes on to, opens as a shootout table.
    [Fact]
    public void PlayShootoutRoundsFromTheMainMenu()
    {
        using (var game = new Game(server => { server.BotDelay = 0.01; server.HandPause = 0.05; server.Seed = 3; server.TournamentChips = 100; }))
        {
            game.LogInAsGuest();
            // The shootout asks for multiview: the player turns it on in the settings first.
            game.Press("menu_bar/button_settings");
            game.Press("movable/multiview/toggle");
            game.WaitFor(() => Account.instance.EnableMultiview, "multiview to be on");
            game.Press(UISettings.SettingsMenuCloseButton);
            OpenShootout(game);
            game.Press(RoundButton(1));
            PokerBase table = null;
            game.WaitFor(() => (table = ShootoutTable()) != null, "the shootout table", 30f);
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -t0"));
            // The server seats the entrant: the table shows the player in a seat.
            game.WaitFor(() => table.GetComponentsInChildren<GUIPlayerView>().Any(v => v.gameObject.activeInHierarchy && v.Player != null
                && v.Player.Info != null && v.Player.Info.IsAccount), "the player seated at the shootout table");
            GameServer.PokerTable round1 = game.Server.Tables[table.Session.Table.ID];
            PlayUntil(game, () => { lock (game.Server.Sync) return round1.IsOver; }, "the end of round 1");
            LeaveTable(game);
            OpenShootout(game);
            Assert.True(game.Shows(Language.Get("TOURNAMENTS_SHOOT_PASSED")));
            game.Press(RoundButton(2));
            game.WaitFor(() => ShootoutTable() != null && ShootoutTable().Session.Table.ID != round1.ID, "the table of round 2", 30f);
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -t1"));
        }
    }

    // The player checks or calls every turn until _Done.
    static void PlayUntil(Game _Game, System.Func<bool> _Done, string _What)
    {
        _Game.WaitFor(() =>
        {
            UINode act = _Game.Find("ControlBar/turn/button_check") ?? _Game.Find("ControlBar/turn/button_call");
            if (act != null)
                _Game.Press(act);
            return _Done();
        }, _What, 25f);
    }

    static void LeaveTable(Game _Game)
    {
        _Game.Press("slidedown_menu/menu.button");
        _Game.Step(30);
        _Game.Press(_Game.WaitForButton(Language.Get("GAME_MENU_LEAVE")));
    }

    static PokerBase ShootoutTable()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.IsShotoutTable);
    }

    static void OpenShootout(Game _Game)
    {
        _Game.Press("main/button_tournaments");
        _Game.Press("tournamentButtons/tournaments_shootout_button");
        _Game.WaitForNode("shootOut_content/frameGroup/playButton");
    }

    // The panel's buttons of rounds 1-3, left to right.
    static UIButton RoundButton(int _Round)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>()
            .Where(b => b.name == "playButton" && b.gameObject.activeInHierarchy).OrderBy(b => b.RectInWCS.x).ElementAt(_Round - 1);
    }
}
