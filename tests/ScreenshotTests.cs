/*
 * Checks the three ways out of the screenshot dialog: saving to the album, mailing and publishing.
 * TakeScreenshot seats the guest at a table and opens the dialog. Each test then checks that the
 * dialog has closed and looks for the result in a folder, in the log or on screen.
 */
using System.IO;
using System.Linq;
using Xunit;

public class ScreenshotTests
{
    // Logged in and seated at a table, the screenshot button takes the picture and opens the screenshot dialog.
    static void TakeScreenshot(Game _Game)
    {
        TableTests.SitAtFirstTable(_Game);
        _Game.Press("ScreenshotButton");
        _Game.WaitForNode("UIDialogScreenshot/window_screenshot/frame_screenshot/screenshot");
    }

    static string[] Pictures(string _Folder)
    {
        // A missing folder counts as no pictures, so Single below fails on the count instead of
        // throwing for the directory.
        return Directory.Exists(_Folder) ? Directory.GetFiles(_Folder, "*.png") : new string[0];
    }

    [Fact]
    public void AScreenshotOfTheTableIsSavedToTheAlbum()
    {
        using (var game = new Game())
        {
            TakeScreenshot(game);
            game.Press("frame_screenshot/album");
            game.WaitForText(Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_SUCCESS_TITLE"));
            Assert.Null(game.Find("UIDialogScreenshot"));
            // Exactly one PNG must exist, it must sit inside this game's data folder, and it must
            // not be empty.
            string picture = Pictures(UnityEngine.Application.persistentDataPath).Single();
            Assert.StartsWith(game.DataFolder, picture);
            Assert.True(new FileInfo(picture).Length > 0);
        }
    }

    [Fact]
    public void AScreenshotIsMailedAsAnAttachment()
    {
        using (var game = new Game())
        {
            TakeScreenshot(game);
            game.Press("frame_screenshot/email");
            game.WaitFor(() => game.Find("UIDialogScreenshot") == null, "the dialog to close");
            string attachment = Pictures(UnityEngine.Application.temporaryCachePath).Single();
            Assert.Contains("showEmailComposer", game.Log.ToString());
            // The log must show both the composer call and the attachment's path.
            Assert.Contains(attachment, game.Log.ToString());
        }
    }

    // Publishing needs the social network, which this machine cannot sign in to: the screenshot dialog closes and the error says so.
    [Fact]
    public void PublishingWithoutTheSocialNetworkShowsTheError()
    {
        using (var game = new Game())
        {
            TakeScreenshot(game);
            game.Press("frame_screenshot/social_publisher");
            game.WaitForText(Language.Get("SCREENSHOT_DIALOG_SOCIAL_LOGIN_ERROR_TITLE"));
            // No processing overlay may stay on screen after the error.
            Assert.Null(game.Find("UIProcessing"));
            Assert.Null(game.Find("UIDialogScreenshot"));
        }
    }
}
