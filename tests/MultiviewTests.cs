using System.Linq;
using Xunit;

public class MultiviewTests
{
    [Fact]
    public void ShootoutWithoutMultiviewShowsTheMultiviewTutorial()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_shootout_button");
            game.WaitForNode("tutorial_balloon/button_next");
        }
    }
}
