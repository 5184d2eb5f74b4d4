/*
 * Each test builds a Game, drives it frame by frame with Step, Press and simulated keys, and then
 * checks two things: the live UI objects found in the scene and the commands that game.Server
 * received. Dialogs are counted through Open, so a hidden or removed dialog counts as closed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Dialogs opened over the running game and pressed through the event pump; the help
// center's HTML laid out into nodes.
public class DialogTests
{
    /// <summary>
    /// Returns the modal dialogs with this ID that are active in the hierarchy and pass IsNotNULL;
    /// an empty array means none is showing.
    /// </summary>
    static UIDialogModal[] Open(string _ID)
    {
        return Object.FindObjectsOfType(typeof(UIDialogModal)).Cast<UIDialogModal>()
            .Where(d => d.IsNotNULL() && d.gameObject.activeInHierarchy && d.ID == _ID).ToArray();
    }

    [Fact]
    public void DisconnectedDialogCoversTheScreenAndItsRetryRunsAndClosesIt()
    {
        using (var game = new Game())
        {
            int retried = 0, escaped = 0;
            UINode guest = game.WaitForNode("login_buttons/button_guest");
            UIDialogDisconnected.Instantiate(() => retried++, () => escaped++);
            // Runs one frame so the new dialog is in place before it is counted.
            game.Step();
            Assert.Single(Open("dialog"));

            // The login screen beneath takes no touch while the dialog is open.
            game.Press(guest);
            // Five frames give a LOGINGUEST command time to reach the server if the press had gone
            // through to the button under the dialog.
            game.Step(5);
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("LOGINGUEST"));

            // Retry must run its callback exactly once, close the dialog and leave no
            // UNABLE_TO_CONNECT node.
            game.Press(game.WaitForButton(Language.Get("DIALOG_RETRY_BUTTON")));
            Assert.Equal(1, retried);
            Assert.Empty(Open("dialog"));
            Assert.Null(game.Find("UNABLE_TO_CONNECT"));

            // Key down in one frame and up in the next; once the dialog is gone, Escape must no
            // longer reach its escape callback.
            Input.PressKey(KeyCode.Escape);
            game.Step();
            Input.ReleaseKey(KeyCode.Escape);
            game.Step();
            Assert.Equal(0, escaped);
        }
    }

    [Fact]
    public void EscapeOnTheReconnectPromptQuits()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            // With the server stopped, the game should show the reconnect prompt; the test waits
            // for that prompt's first button.
            game.Server.Stop();
            game.WaitForNode("dialog/window/text_page/button_0");
            Input.PressKey(KeyCode.Escape);
            game.Step();
            Input.ReleaseKey(KeyCode.Escape);
            game.Step();
            // Escape on this prompt must request the quit directly, without first opening an
            // EXIT_FROM_GAME confirmation.
            Assert.True(PlayerLoop.QuitRequested);
            Assert.Empty(Open("EXIT_FROM_GAME"));
        }
    }

    [Fact]
    public void BuddyAddDialogOpensOnceSendsTheRequestAndClosesByItsButton()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            PlayerInfo bob;
            lock (game.Server.Sync)
            {
                GameServer.Account account = game.Server.CreateAccount("Bob", false);
                bob = PlayerInfo.Parse(game.Server.PlayerXml(account, "PLAYER", game.Me), AppConfig.GAME_ID);
            }
            UIDialogBuddyAdd.Instantiate(bob);
            // A second call for the same player must still leave exactly one add-buddy dialog
            // open.
            UIDialogBuddyAdd.Instantiate(bob);
            game.Step();
            Assert.Single(Open(UIDialogBuddyAdd.ID));

            game.Press(game.WaitForButton(Language.Get("FRIENDS_DIALOG_ADD_BUTTON")));
            // Adding opens a confirmation under the default ID, and the test waits for exactly one
            // of them.
            game.WaitFor(() => Open(UIDialogModal.DEFAULT_ID).Length == 1, "the confirmation");
            // The server must receive an ADDBUDDY command carrying Bob's ID, and the visible text
            // must be the PACKET_CODE_ADD_BUDDY_1 message.
            Assert.Contains(game.Server.Received, c => c.StartsWith("ADDBUDDY") && c.Contains(bob.ID.ToString()));
            Assert.Contains(Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>(), t => t.gameObject.activeInHierarchy && t.Text == Language.Get("PACKET_CODE_ADD_BUDDY_1"));

            // The confirmation is removed first because, as the first test shows, an open dialog
            // keeps presses from reaching what lies beneath it.
            Open(UIDialogModal.DEFAULT_ID)[0].Remove(false);
            game.Press("window_buddy/button_close");
            Assert.Empty(Open(UIDialogBuddyAdd.ID));
        }
    }

    [Fact]
    public void HelpCenterPageLaysOutTheTextOfItsHtml()
    {
        using (var game = new Game())
        {
            // Builds the page in a 1000 by 600 rect under a fresh root; its text does not appear
            // right away, so the check below polls for it.
            UIHelpCenterPage.Create(UICoreTests.Root("help_root"), "help", new Rect(0, 0, 1000, 600));
            string shown = null;
            // Each poll joins the text of every active content_text node with spaces and stops
            // once "royal" appears; the last joined string stays in shown for the further checks.
            game.WaitFor(() => (shown = string.Join(" ", Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>()
                .Where(t => t.gameObject.activeInHierarchy && t.name == "content_text").Select(t => t.Text))).Contains("royal"), "the page's text");
            Assert.Contains("straight flush", shown);
            // The support mail is a link of its own beside the text.
            Assert.Contains(Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>(), b => b.name == "content_link" && b.Text == RemoteConfig.SupportEmail);
            Assert.NotNull(game.Find("help/drag/movable/tab/button_rounds"));
        }
    }
}
