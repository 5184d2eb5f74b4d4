using System.Linq;
using Xunit;

public class PokerTutorialTests
{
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
