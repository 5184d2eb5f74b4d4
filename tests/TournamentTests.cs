using System.Linq;
using Xunit;

public class TournamentTests
{
    [Fact]
    public void PlayASitnGoFromTheMainMenu()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_sit_button");
            game.Press("sitnGo_content/playButton");
            PokerBase table = null;
            game.WaitFor(() => (table = UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
                .FirstOrDefault(t => t.gameObject.activeInHierarchy && t.IsSitngoTable)) != null, "the sit'n'go table", 30f);
            Assert.Contains(game.Server.Received, c => c.StartsWith("TN_PLAYNOW -b"));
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
