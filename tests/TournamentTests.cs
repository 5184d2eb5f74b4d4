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
}
