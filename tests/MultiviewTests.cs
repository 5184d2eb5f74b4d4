using System.Linq;
using UnityEngine;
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

    // Multiview on in the settings: play now opens the table in its own slot beside the main menu; the table's
    // multiview button shows the overview, a tap on a slot opens that view, and while locked the button does nothing.
    [Fact]
    public void TablesAndMenusShareTheScreenInSlots()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            game.Press("menu_bar/button_settings");
            game.Press("movable/multiview/toggle");
            game.WaitFor(() => Account.instance.EnableMultiview, "multiview to be on");
            game.Press("menu_bar/button_settings");
            game.Press("main/button_play_now");
            game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
            game.WaitFor(() => MultiviewManager.instance.CurrentView is Table, "the table");
            MultiviewSlot tableSlot = MultiviewManager.instance.CurrentSlot;
            Assert.True(MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft) is MenuMain);

            game.Press("GUIPokerMenu/multiview.Button");
            game.WaitFor(() => MultiviewManager.instance.CurrentSlot == MultiviewSlot.All, "the overview");
            game.Step(15);
            game.Touch(MultiviewManager.instance.SlotCenter(MultiviewSlot.TopLeft), TouchPhase.Began);
            game.Touch(MultiviewManager.instance.SlotCenter(MultiviewSlot.TopLeft), TouchPhase.Ended);
            game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuMain, "the main menu");

            game.Press("menu_bar/button_multiview");
            game.WaitFor(() => MultiviewManager.instance.CurrentSlot == MultiviewSlot.All, "the overview again");
            game.Step(15);
            game.Touch(MultiviewManager.instance.SlotCenter(tableSlot), TouchPhase.Began);
            game.Touch(MultiviewManager.instance.SlotCenter(tableSlot), TouchPhase.Ended);
            game.WaitFor(() => MultiviewManager.instance.CurrentSlot == tableSlot, "the table again");

            game.Press("multiview_lock/toggle");
            game.WaitFor(() => MultiviewManager.instance.Locked, "the lock");
            game.Press("GUIPokerMenu/multiview.Button");
            game.Step(15);
            Assert.Equal(tableSlot, MultiviewManager.instance.CurrentSlot);
        }
    }
}
