using Xunit;

public class LoginTests
{
    [Fact]
    public void GuestLoginOpensTheMainMenu()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            game.WaitFor(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged, "the guest to be logged in");
            game.WaitForNode("main/button_play_now");
            Assert.Contains(game.Server.Received, c => c.StartsWith("LOGINGUEST"));
        }
    }
}
