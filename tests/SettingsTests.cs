using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static Game Settings()
    {
        return Game.LoggedInAt("menu_bar/button_settings", "general/drag/movable/block_chat/toggle");
    }

    // Drags the general page's list up until the row's button is inside the visible area.
    static void ScrollTo(Game _Game, string _Path)
    {
        Rect view = _Game.Find("general/drag").RectInWCS;
        for (int i = 0; i < 10 && _Game.WaitForNode(_Path).RectInWCS.yMax > view.yMax; i++)
        {
            _Game.Drag(new Vector2(view.x + 60f, view.yMax - 20f), new Vector2(view.x + 60f, view.yMax - 220f));
            _Game.Step(15);
        }
    }

    static bool InList(Transform _Node)
    {
        return _Node != null && (_Node.name == "languages" || InList(_Node.parent));
    }

    [Fact]
    public void ASwitchOnTheGeneralPageIsKept()
    {
        using (var game = Settings())
        {
            bool before = Account.instance.EnableBlockChat;
            game.Press("movable/block_chat/toggle");
            game.WaitFor(() => Account.instance.EnableBlockChat != before, "the chat block to switch");
        }
    }

    [Fact]
    public void TheMultiviewSwitchTurnsMultiviewOn()
    {
        using (var game = Settings())
        {
            Assert.False(Account.instance.EnableMultiview);
            game.Press("movable/multiview/toggle");
            game.WaitFor(() => Account.instance.EnableMultiview, "multiview to be on");
        }
    }

    [Fact]
    public void TheCardsPageOpens()
    {
        using (var game = Settings())
        {
            game.Press(game.WaitForButton(Language.Get("SETTINGS_CARDS_PAGE")));
            game.WaitForNode("root_for_content/cards");
        }
    }

    [Fact]
    public void ChoosingALanguageStoresItAndRestarts()
    {
        using (var game = Settings())
        {
            ScrollTo(game, "movable/language/button");
            game.Press("movable/language/button");
            game.WaitForNode("languages");
            // English is the one language whose tables ship; choosing it stores it and restarts the game.
            game.Press(UnityEngine.Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>()
                .Single(t => t.Text == Language.GetLocalizedName("en") && InList(t.transform)));
            // The restart opens the login page, which logs in again with the saved token.
            int logins = game.Server.Received.Count(c => c.StartsWith("LOGIN"));
            game.Press("languages/button_ok");
            game.WaitFor(() => game.Server.Received.Count(c => c.StartsWith("LOGIN")) > logins, "the restarted game to log in again");
            Assert.Equal("en", PlayerPrefs.GetString("LANGUAGE", string.Empty));
        }
    }

    [Fact]
    public void RateAndSiteOpenTheirLinks()
    {
        using (var game = Settings())
        {
            ScrollTo(game, "movable/site/button");
            game.Press("movable/rate/button");
            game.WaitFor(() => PlayerLoop.LastOpenedUrl == AppConfig.RATE_ME_LINK, "the rate link to open");
            game.Press("movable/site/button");
            game.WaitFor(() => PlayerLoop.LastOpenedUrl == AppConfig.SITE_URL, "the site to open");
        }
    }

    [Fact]
    public void WithoutPushServiceNoTokenIsSentAndTheGameGoesOn()
    {
        using (var game = Settings())
        {
            Assert.Contains("GCM registraion failed", game.Log.ToString());
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("SET_PUSH_TOKEN"));
            Assert.Equal(AccountStatus.Logged, Account.instance.Status);

            // A later run has no token either: none goes out when its 120 s are up.
            game.Start(game.DataFolder);
            LoginTests.WaitLogged(game);
            for (int i = 0; i < 30; i++)
                PlayerLoop.Step(5f);
            game.Step(30);
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("SET_PUSH_TOKEN"));
        }
    }

    // A VIP player turns the VIP skin on from the main menu's profile tile: the game restarts with the VIP skin.
    [Fact]
    public void AVipPlayerTurnsTheVipSkinOn()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            Assert.Null(game.Find("toggle_vip_skin_node/vip_skin_toggle"));
            lock (game.Server.Sync)
                game.Me.VipEnds = System.DateTime.UtcNow.AddDays(30);
            game.Start(game.DataFolder);
            game.Press("profile/toggle_vip_skin_node/vip_skin_toggle");
            int logins = game.Server.Received.Count(c => c.StartsWith("LOGIN"));
            game.Press(game.WaitForButton(Language.Get("DIALOG_QUIT_YES")));
            game.WaitFor(() => game.Server.Received.Count(c => c.StartsWith("LOGIN")) > logins, "the restarted game to log in again");
            game.WaitForNode("main/button_play_now");
            Assert.True(Account.instance.EnableVipSkin);
            // The atlases are dropped and every sprite is baked anew with the VIP suffix.
            Assert.Equal(UISuffix.VIP, AtlasManager.Instance.GetCurrentSuffixes().Set & UISuffix.VIP);
        }
    }
}
