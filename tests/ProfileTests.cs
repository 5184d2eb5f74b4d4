/*
 * Drives the profile screen through its controls and checks both sides of each change: the
 * commands the client sent, read from game.Server.Received, and what the client account or the
 * server-side player record game.Me now holds. EditNick and ShowsAvatar are steps shared by
 * several tests. Server state is changed only under game.Server.Sync. The one static value a test
 * sets, LocationManager.Position, is put back to null in a finally block, so later tests start
 * without a position.
 */
using System;
using System.Linq;
using Xunit;

public class ProfileTests
{
    static Game LoggedIn(Action<GameServer.Server> _Setup = null)
    {
        return Game.LoggedInAt("menu_bar/button_profile", "profile/content2/movable/data/button_edit_name", _Setup);
    }

    // Opens the nick field with the edit button, clears it and types the new nick.
    static void EditNick(Game _Game, string _Nick)
    {
        _Game.Press("movable/data/button_edit_name");
        // Forty backspaces clear any earlier nick of up to 40 characters before the new one is
        // typed.
        UnityEngine.Input.TypeText(new string('\b', 40) + _Nick);
        _Game.Step();
        // Return is pressed and released with a step in between, so the field sees the key-down
        // and the key-up in separate frames.
        UnityEngine.Input.PressKey(UnityEngine.KeyCode.Return);
        _Game.Step();
        UnityEngine.Input.ReleaseKey(UnityEngine.KeyCode.Return);
        _Game.Step(2);
    }

    [Fact]
    public void ChangingTheNickSendsItAndShowsIt()
    {
        using (var game = LoggedIn())
        {
            EditNick(game, "Maverick");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SET_NICK") && c.Contains("-nMaverick")), "SET_NICK");
            game.WaitFor(() => Account.instance.Info.Nick == "Maverick", "the nick to change");
            // Five more steps and a second check confirm that nothing arriving later puts the old
            // nick back.
            game.Step(5);
            Assert.Equal("Maverick", Account.instance.Info.Nick);
        }
    }

    [Fact]
    public void ARefusedNickShowsTheErrorAndKeepsTheOldOne()
    {
        using (var game = LoggedIn())
        {
            string before = Account.instance.Info.Nick;
            // The test expects the nick "<bad>" to be refused. A DEFAULT_DIALOG node must appear,
            // and the account must keep the nick it had before the edit.
            EditNick(game, "<bad>");
            game.WaitForNode("DEFAULT_DIALOG", 5);
            Assert.Equal(before, Account.instance.Info.Nick);
        }
    }


    [Fact]
    public void TheNickFieldCutsATooLongNick()
    {
        using (var game = LoggedIn())
        {
            EditNick(game, "Abcdefghijklmnop");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SET_NICK")), "SET_NICK");
            // The nick has 16 letters, and only the first 11, "Abcdefghijk", may go out. The space
            // after them in the expected prefix rules out any longer nick that starts the same
            // way.
            Assert.Contains(game.Server.Received, c => c.StartsWith("SET_NICK -nAbcdefghijk "));
        }
    }

    [Fact]
    public void ChangingTheStatusSendsIt()
    {
        using (var game = LoggedIn())
        {
            game.Type("content1.status/status", "Feeling lucky");
            // The first wait looks only for the word "Feeling" in the command. The second checks
            // that the server-side record holds the whole status.
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SETSTATUS") && c.Contains("Feeling")), "SETSTATUS");
            game.WaitFor(() => game.Me.Status == "Feeling lucky", "the server to keep the status");
        }
    }

    [Fact]
    public void LocationWithoutAFixShowsTheError()
    {
        using (var game = LoggedIn())
        {
            game.Press("movable/location");
            game.WaitForText(Language.Get("ERROR_UNABLE_DETERMINE_DEVICE_LOCATION"));
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("SET_LOCATION"));
        }
    }

    // Waits for a live avatar of player _ID to show its loaded picture, and checks that picture's size and pixels.
    static void ShowsAvatar(Game _Game, ulong _ID, UnityEngine.Texture2D _Picture)
    {
        UIAtlasRect sprite = null;
        // The lambda stores its match in sprite as it runs, so the asserts below use the avatar
        // that ended the wait. That avatar belongs to player _ID, has an image request, and has a
        // normal-state sprite that is loaded and valid.
        _Game.WaitFor(() => (sprite = UnityEngine.Object.FindObjectsOfType(typeof(UIPlayerAvatarBase)).Cast<UIPlayerAvatarBase>()
            .Where(a => a.Player != null && a.Player.ID == _ID && a.ImageRequest != null)
            .Select(a => AtlasManager.Instance.GetLoadedSprite(null, a.ImageRequest.StateNormal.SpriteRequest)).FirstOrDefault(r => r != null && r.Valid)) != null, "the avatar's picture");
        Assert.Equal(new UISize(_Picture.width, _Picture.height), sprite.PixelSize);
        UnityEngine.Rect rect = sprite.GetPixelRect();
        // Only the centre pixel is compared. For a 100 by 100 picture, pixel (50, 50) must equal
        // the atlas pixel at the centre of the sprite's rectangle.
        Assert.Equal(_Picture.GetPixel(_Picture.width / 2, _Picture.height / 2), ((UnityEngine.Texture2D)sprite.Atlas.Texture).GetPixel((int)rect.center.x, (int)rect.center.y));
    }

    [Fact]
    public void TheHostsLocationIsSentAndShown()
    {
        using (var game = LoggedIn())
        {
            // The server is expected to keep the location as "52.52, 13.405", with a space after
            // the comma, and the profile must show that same text.
            LocationManager.Position = "52.52,13.405";   // as Host --location 52.52,13.405 gives it
            try
            {
                game.Press("movable/location");
                game.WaitFor(() => game.Me.Location == "52.52, 13.405", "the server to keep the location");
                game.WaitForText("52.52, 13.405");
            }
            finally
            {
                LocationManager.Position = null;
            }
        }
    }

    [Fact]
    public void ABuiltInAvatarIsKeptAndShownAfterANewStartAndToAnotherPlayer()
    {
        using (var game = LoggedIn())
        {
            game.Press("content1.button_edit_photo");
            game.Press(game.WaitForButton(Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_DEFAULT")));
            game.Press("grid/button_avatar_1");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("SAVE_AVATAR")), "SAVE_AVATAR");
            // The expected picture is the built-in one chosen with grid/button_avatar_1. The id is
            // read now because Account.instance belongs to another player after the second start.
            var picture = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Avatars/default_1", typeof(UnityEngine.Texture2D));
            ulong id = Account.instance.ID;

            // Starting again on the same data folder brings back the same player, who must see the
            // saved avatar.
            game.Start(game.DataFolder);
            game.Press("menu_bar/button_profile");
            ShowsAvatar(game, id, picture);

            // A fresh folder under the temp path, named by a new GUID, gives a new player, who
            // then opens the first player's profile by its converted ID.
            game.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "poker-tests", Guid.NewGuid().ToString("N")));
            FriendsTests.LogIn(game);
            FriendsTests.OpenProfile(game, Utility.GetConvertedUserID(id.ToString()));
            ShowsAvatar(game, id, picture);
        }
    }

    [Fact]
    public void TakingAPhotoWithoutACameraShowsTheError()
    {
        using (var game = LoggedIn())
        {
            game.Press("content1.button_edit_photo");
            game.Press(game.WaitForButton(Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_TAKE_PHOTO")));
            game.WaitForText(Language.Get("CANNOT_LOAD_FILE"));
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("SAVE_AVATAR"));
        }
    }

    [Fact]
    public void TheAchievementsAreListed()
    {
        using (var game = LoggedIn())
        {
            lock (game.Server.Sync)
                game.Me.Games = 1;
            game.Press("achives/section_toggle");
            game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("GETACHIEVEMENTS")), "GETACHIEVEMENTS");
            game.WaitForNode("achives/section_view/achievement_0");
            Assert.Null(game.Find("achives/section_view/achievement_1"));

            // Its popup names it in words.
            game.Press("achives/section_view/achievement_0/button");
            game.WaitForText("First hand");
            Assert.True(game.Shows("Play your first hand"));
        }
    }
}
