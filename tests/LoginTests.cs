/*
 * Covers the login page's paths: guest, e-mail and password, registration, password reset, the
 * saved token on restart, a cross login, a dropped or lost connection and signing out. Register
 * seeds an account on the server under Sync. WaitLogged waits until the client is logged in and
 * the tutorial is gone. Count tallies the commands the server received, by verb. Most tests check
 * both the client state and the exact command lines or their counts, which catches a request sent
 * twice or not at all.
 */
using System.Linq;
using Xunit;

public class LoginTests
{
    const string EMAIL = "alice@example.com";
    const string PASSWORD = "secret";

    /// <summary>
    /// Login and Email are both set to the e-mail, so the LOGIN command's -u value, the URL-encoded
    /// e-mail, finds this account.
    /// </summary>
    internal static GameServer.Account Register(Game _Game, string _Nick, string _Email, string _Password)
    {
        lock (_Game.Server.Sync)
        {
            GameServer.Account account = _Game.Server.CreateAccount(_Nick, false);
            account.Email = _Email;
            account.Password = _Password;
            account.Login = _Email;
            return account;
        }
    }

    // Logged in and on the main menu, the first login's play-now tutorial (which takes every other tap) over.
    internal static void WaitLogged(Game _Game)
    {
        _Game.WaitFor(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged, "the player to be logged in");
        _Game.WaitForNode("main/button_play_now");
        _Game.WaitFor(() => _Game.Find("playnow_tutorial") == null, "the play-now tutorial to end");
    }

    /// <summary>
    /// The verb is followed by a space so that LOGIN does not also count LOGINGUEST or LOGINTOKEN;
    /// one LOGINTOKEN line leaves Count of LOGIN unchanged.
    /// </summary>
    static int Count(Game _Game, string _Verb)
    {
        return _Game.Server.Received.Count(c => c.StartsWith(_Verb + " "));
    }

    [Fact]
    public void TheRemoteConfigLoadsAtStart()
    {
        using (var game = new Game())
        {
            // The config's finish is found in the captured console log. Two more frames let any
            // RemoteConfig error line be written before the log is checked, and the alternate
            // address then shows that the loaded values were applied.
            game.WaitFor(() => game.Log.ToString().Contains("Finish request (isProxy = False) for remote config"), "the remote config");
            game.Step(2);
            Assert.DoesNotContain("[RemoteConfig]", game.Log.ToString());
            Assert.Equal("127.0.0.1", RemoteConfig.ServerAltAddress);
        }
    }

    [Fact]
    public void GuestLoginOpensTheMainMenu()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            game.WaitFor(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged, "the guest to be logged in");
            game.WaitForNode("main/button_play_now");
            Assert.Contains(game.Server.Received, c => c.StartsWith("LOGINGUEST"));
            // The device's ids go out over https only, the resend after the first try fails too.
            game.WaitFor(() => game.Log.ToString().Split("Device info sending").Length > 2, "the device info sent again");
            Assert.DoesNotContain("Device info sending: \"http:", game.Log.ToString());
        }
    }

    [Fact]
    public void EmailAndPasswordLogInToTheAccount()
    {
        using (var game = new Game())
        {
            GameServer.Account alice = Register(game, "Alice", EMAIL, PASSWORD);
            game.Type("move_group/fields_login", EMAIL);
            game.Type("move_group/fields_password", PASSWORD);
            // The login tap follows the typing. The assertion needs only the command line, with
            // the e-mail URL-encoded in -u.
            game.Press("move_group/button_login");
            WaitLogged(game);
            Assert.Equal(alice.ID, Account.instance.ID);
            Assert.Equal("Alice", Account.instance.Info.Nick);
            Assert.Contains(game.Server.Received, c => c.StartsWith("LOGIN -ualice%40example.com -psecret"));
        }
    }

    [Fact]
    public void InvalidEmailKeepsTheLoginButtonDisabled()
    {
        using (var game = new Game())
        {
            // An address without @ fails the client's check, so the button's Condition stays
            // false. Pressing it anyway and stepping 10 frames must send no LOGIN.
            game.Type("move_group/fields_login", "alice.example.com");
            game.Type("move_group/fields_password", PASSWORD);
            UIButton login = (UIButton)game.WaitForNode("move_group/button_login");
            Assert.False(login.Condition);
            game.Press(login);
            game.Step(10);
            Assert.Equal(0, Count(game, "LOGIN"));
        }
    }

    [Fact]
    public void WrongPasswordShowsTheServersError()
    {
        using (var game = new Game())
        {
            Register(game, "Alice", EMAIL, PASSWORD);
            game.Type("move_group/fields_login", EMAIL);
            game.Type("move_group/fields_password", "wrong");
            game.Press("move_group/button_login");
            UIText error = (UIText)game.WaitForNode("error_group/error_label");
            // The label node exists before the answer arrives, so the test waits for the text
            // itself. The login button still being there shows the page stayed open.
            game.WaitFor(() => error.Text == Language.Get("LOGIN_ERROR_1"), "the server's error text");
            Assert.NotEqual(AccountStatus.Logged, Account.instance.Status);
            Assert.NotNull(game.Find("move_group/button_login"));
        }
    }

    [Fact]
    public void SocialLoginShowsTheRefusalOfTheSignInService()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_social");
            UIText error = (UIText)game.WaitForNode("error_group/error_label");
            // Only a non-empty error is checked, since the refusal's wording comes from the
            // sign-in service.
            game.WaitFor(() => !string.IsNullOrEmpty(error.Text), "the refusal to be shown");
            Assert.NotEqual(AccountStatus.Logged, Account.instance.Status);
            Assert.NotNull(game.Find("login_buttons/button_guest"));
        }
    }

    [Fact]
    public void NextStartLogsInWithTheSavedToken()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            WaitLogged(game);
            ulong id = Account.instance.ID;

            // Restarting with the same data folder resets the client's statics and scene but keeps
            // its saved files, so the saved token logs the client in. Exactly one LOGINGUEST and
            // one LOGINTOKEN show that no second guest account was made.
            game.Start(game.DataFolder);
            WaitLogged(game);
            Assert.Equal(id, Account.instance.ID);
            Assert.Equal(1, Count(game, "LOGINGUEST"));
            Assert.Equal(1, Count(game, "LOGINTOKEN"));
        }
    }

    [Fact]
    public void CrossLoginAsksToLogInAgain()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            WaitLogged(game);
            ulong id = Account.instance.ID;

            // The account signs in elsewhere: the server tells this session and drops it.
            lock (game.Server.Sync)
            {
                // The push, the detach and the close run inside one lock, so no other holder of
                // Sync sees the connection half torn down.
                GameServer.Connection previous = game.Server.FindAccount(id).Connection;
                previous.Push("crosslogin");
                previous.Account = null;
                previous.Close();
            }
            // The client does not log in again by itself here: it shows the dialog and leaves the
            // status not logged. The dialog's button then logs in again to the same account ID.
            game.WaitForNode("CROSSLOGIN/window/text_page/button_0");
            Assert.NotEqual(AccountStatus.Logged, Account.instance.Status);

            game.Press("CROSSLOGIN/window/text_page/button_0");
            WaitLogged(game);
            Assert.Equal(id, Account.instance.ID);
        }
    }

    [Fact]
    public void DroppedConnectionIsRestoredWithTheToken()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            WaitLogged(game);
            ulong id = Account.instance.ID;

            lock (game.Server.Sync)
                game.Server.FindAccount(id).Connection.Close();
            game.WaitFor(() => Count(game, "LOGINTOKEN") == 1, "the client to log in again");
            game.WaitFor(() => game.Server.FindAccount(id).Online, "the session to be restored");
            Assert.Equal(AccountStatus.Logged, Account.instance.Status);
            Assert.NotNull(game.Find("main/button_play_now"));
        }
    }

    [Fact]
    public void LostServerOffersToRetry()
    {
        using (var game = new Game())
        {
            game.Press("login_buttons/button_guest");
            WaitLogged(game);

            // Stopping the server makes every reconnect fail. After the dialog shows, 30 more
            // frames let any duplicate dialog appear, and exactly one disconnect dialog must exist
            // while the connector is blocked.
            game.Server.Stop();
            game.WaitForNode("dialog/window/text_page/button_0");
            game.Step(30);
            Assert.True(game.Shows(Language.Get("CONNECTION_ATTEMPT_FAILED")));
            Assert.True(Connector.instance.Blocked);
            Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UIDialogDisconnected)));

            // Retrying while the server is still away fails the same way.
            game.Press("dialog/window/text_page/button_0");
            // After the retry tap the same button is waited for again. The single-dialog check
            // shows the retry did not add a second dialog.
            game.WaitForNode("dialog/window/text_page/button_0");
            Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UIDialogDisconnected)));
        }
    }

    [Fact]
    public void RegisterCreatesTheAccountAndLogsIn()
    {
        using (var game = new Game())
        {
            game.Press("move_group/button_register");
            // Return on the e-mail moves to the password; the nick is then tapped, typed, and Register tapped.
            game.Type("register/register_email", EMAIL);
            // TypeText writes into whichever field has focus, so this relies on the focus having
            // moved. No Return follows.
            UnityEngine.Input.TypeText(PASSWORD);
            game.Step();
            game.Press("register/register_nick");
            UnityEngine.Input.TypeText("Alice");
            game.Step();
            game.Press("register/button_register_send");
            WaitLogged(game);
            Assert.Equal("Alice", Account.instance.Info.Nick);
            Assert.Contains(game.Server.Received, c => c.StartsWith("CREATEPROFILE -ualice%40example.com -psecret -nAlice"));
            // Registration sends one CREATEPROFILE and then one LOGIN. Counts of exactly 1 catch a
            // second send of either.
            Assert.Equal(1, Count(game, "CREATEPROFILE"));
            Assert.Equal(1, Count(game, "LOGIN"));
        }
    }

    [Fact]
    public void RegisterWithATakenEmailShowsTheServersError()
    {
        using (var game = new Game())
        {
            Register(game, "Alice", EMAIL, PASSWORD);
            game.Press("move_group/button_register");
            game.Type("register/register_email", EMAIL);
            game.Type("register/register_password", "other");
            game.Type("register/register_nick", "Bob");
            // With the e-mail already taken, the server's error shows on the register page and no
            // LOGIN follows.
            game.Press("register/button_register_send");
            UIText error = (UIText)game.WaitForNode("register/register_error");
            game.WaitFor(() => error.Text == Language.Get("LOGIN_ERROR_3"), "the server's error text");
            Assert.Equal(0, Count(game, "LOGIN"));

            // Back returns to the login form.
            game.Press("register/button_back");
            game.WaitForNode("move_group/button_login");
        }
    }

    [Fact]
    public void ResetPasswordSendsTheRequest()
    {
        using (var game = new Game())
        {
            Register(game, "Alice", EMAIL, PASSWORD);
            // The reset field is tapped and typed into without a Return, and then the send button
            // is tapped.
            game.Press("move_group/button_forgot");
            game.Press("reset_email");
            UnityEngine.Input.TypeText(EMAIL);
            game.Step();
            game.Press("button_reset_send");
            // Success shows as the reset dialog closing and a message dialog's first button
            // appearing. The request must go out exactly once.
            game.WaitFor(() => game.Find("button_reset_send") == null, "the reset dialog to close");
            Assert.Contains(game.Server.Received, c => c.StartsWith("RESETPASSWORD -ualice%40example.com"));
            Assert.Equal(1, Count(game, "RESETPASSWORD"));
            Assert.NotNull(game.WaitForNode("text_page/button_0"));
        }
    }

    [Fact]
    public void ResetPasswordForAnUnknownEmailShowsTheServersError()
    {
        using (var game = new Game())
        {
            game.Press("move_group/button_forgot");
            // Here Type also sends Return in the reset field. The error appears in reset_status,
            // and the dialog stays open with its send button.
            game.Type("reset_email", "nobody@example.com");
            game.Press("button_reset_send");
            UIText status = (UIText)game.WaitForNode("reset_status");
            game.WaitFor(() => status.Text == "No account has this e-mail", "the server's error text");
            Assert.NotNull(game.Find("button_reset_send"));
        }
    }

    [Fact]
    public void SignOutReturnsToTheLoginPage()
    {
        using (var game = new Game())
        {
            Register(game, "Alice", EMAIL, PASSWORD);
            game.Type("move_group/fields_login", EMAIL);
            game.Type("move_group/fields_password", PASSWORD);
            WaitLogged(game);
            game.Press(game.WaitForButton("DECLINE"));   // the casino's gift offer of the day's first login

            // Sign out is confirmed in the exit dialog. The 30 frames afterwards give the client
            // time to try a token login, and none may be sent: the single LOGIN is the one from
            // the typed login.
            game.Press("menu_bar/button_sign");
            game.Press("EXIT_FROM_GAME/window/text_page/button_0");
            game.WaitForNode("move_group/button_login");
            game.Step(30);
            Assert.Equal(0, Count(game, "LOGINTOKEN"));
            Assert.Equal(1, Count(game, "LOGIN"));
            Assert.NotEqual(AccountStatus.Logged, Account.instance.Status);
            Assert.Null(game.Find("main/button_play_now"));
        }
    }
}
