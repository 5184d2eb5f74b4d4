/*
 * Drives invitations, complaints and support requests through the interface for a player logged in
 * by FriendsTests.LogIn. Each test then checks the screen, the log or the forms the server
 * collected. Forms land in game.Server.SupportForms, which is read under a lock on that list.
 */
using System;
using System.Linq;
using Xunit;

// Invitations to the game, complaints about a player and support requests.
public class SupportTests
{
    [Fact]
    public void TheInvitePageShowsTheProgrammesAndInvitesByEMail()
    {
        using (var game = new Game())
        {
            FriendsTests.LogIn(game);
            game.Press("menu_bar/button_friends");
            game.WaitForNode("friends/tabbed_window");
            game.Press(game.WaitForButton(Language.Get("FRIENDS_PAGE_INVITE")));
            var code = (UIText)game.WaitForNode("program_chips/code");
            // The chips programme's code must show before invite_0 is pressed. The e-mail composer
            // is detected only through the log.
            Assert.Contains("CHIPS-2024", code.Text);
            game.Press("program_chips/invite_0");   // no SMS composer here: e-mail comes first
            game.WaitFor(() => game.Log.ToString().Contains("EtceteraAndroid.showEmailComposer"), "the e-mail composer");
        }
    }

    [Fact]
    public void AnInviteLinkOpensItsProgramme()
    {
        using (var game = new Game())
        {
            FriendsTests.LogIn(game);
            // The invite link alone, with no press, must open the invite dialog on the VIP
            // programme.
            GameManager.instance.OpenURL("pil://cmd/invite/vip");
            var code = (UIText)game.WaitForNode("UIDialogInvite/window/program/code");
            Assert.Contains("VIP-2024", code.Text);
        }
    }

    [Fact]
    public void AComplaintAboutAPlayerReachesSupport()
    {
        using (var game = new Game())
        {
            GameServer.Account bob;
            // Bob is created under the server lock before login, so his profile can be opened by
            // his ID.
            lock (game.Server.Sync) bob = game.Server.CreateAccount("Bob", true);
            FriendsTests.LogIn(game);
            FriendsTests.OpenProfile(game, bob.ID.ToString());
            game.Press("profile/view/info/actions/button_complain");
            game.Press("DialogComplain/window/complain_button");   // the last of the four: trading
            var text = (UIText)game.WaitForNode("DEFAULT_DIALOG/window/text_page/text");
            Assert.Equal(Language.Get("SUPPORT_REQUEST_SENT"), text.Text);
            string form;
            // Single requires that exactly one form arrived, and that form must name the trading
            // complaint and Bob's ID.
            lock (game.Server.SupportForms) form = game.Server.SupportForms.Single();
            Assert.Contains("complaint=trading", form);
            Assert.Contains("player_id=" + bob.ID, form);
        }
    }

    [Fact]
    public void ASupportRequestIsSentOnlyWithADescription()
    {
        using (var game = new Game())
        {
            FriendsTests.LogIn(game);
            game.Press("menu_bar/button_signals");
            game.Press(game.WaitForButton(Language.Get("SIGNALS_SUPPORT_PAGE")));
            game.Press("page_support/area/categories/list/movable/category_technical");
            game.Press("questions/view/movable/question_1/toggle");
            game.Step(30);   // the question opens
            UnityEngine.Rect view = game.Find("questions/view").RectInWCS;   // the open question is taller than the view: scroll down
            game.Drag(new UnityEngine.Vector2(view.center.x, view.yMax - 10f), new UnityEngine.Vector2(view.center.x, view.yMin + 10f));
            game.Step(30);
            game.Press("question_1/content_node/send_button");
            var text = (UIText)game.WaitForNode("DEFAULT_DIALOG/window/text_page/text");
            // Sending with an empty description only shows SUPPORT_REQUEST_EMPTY, and that dialog
            // is dismissed before the text is typed.
            Assert.Equal(Language.Get("SUPPORT_REQUEST_EMPTY"), text.Text);
            game.Press("DEFAULT_DIALOG/window/text_page/button_0");

            game.Type("question_1/content_node/text_field", "The table froze");
            game.Press("question_1/content_node/send_button");
            text = (UIText)game.WaitForNode("DEFAULT_DIALOG/window/text_page/text");
            Assert.Equal(Language.Get("SUPPORT_REQUEST_SENT"), text.Text);
            lock (game.Server.SupportForms)
                Assert.Contains(game.Server.SupportForms, f => f.Contains("question=SUPPORT_Q_TECH_OTHER") && f.Contains("The+table+froze"));
        }
    }
}
