using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MultiviewTests
{
    // Without multiview the shootout starts the multiview tutorial. The player (the lobby's daily bonus put away) does
    // what its hand shows, a tap where it points or two fingers where it shows two, through every step to Done.
    [Fact]
    public void TheMultiviewTutorialLeadsThePlayerIntoMultiview()
    {
        using (var game = new Game())
        {
            LobbyTests.OpenLobby(game);
            Input.PressKey(KeyCode.Escape);
            game.Step();
            Input.ReleaseKey(KeyCode.Escape);
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_shootout_button");
            game.Press("multiview_tutorial/window/tutorial_balloon/button_next");
            var tips = new List<string>();
            for (int i = 0; i < 15 && game.Find("multiview_tutorial") != null; i++)
            {
                game.Step(40);
                UIHand hand = game.Find("multiview_tutorial/the_hand") as UIHand;
                if (hand == null)
                    continue;
                tips.Add(((UIText)game.Find("multiview_tutorial/tutorial_balloon/tip")).Text);
                if (game.Find("the_hand/second_finger") != null)
                    TwoFingerTap(game, hand.Target);
                else
                {
                    game.Touch(hand.Target, TouchPhase.Began);
                    game.Touch(hand.Target, TouchPhase.Ended);
                }
            }
            Assert.Equal(new[] { "MULTI_TUTORIAL_STEP_GOTO_SETTINGS", "MULTI_TUTORIAL_STEP_TOGGLE_ON", "MULTI_TUTORIAL_STEP_CLOSE_SETTINGS",
                "MULTI_TUTORIAL_STEP_GOTO_MULTIVIEW", "MULTI_TUTORIAL_STEP_GOTO_TABLES", "MULTI_TUTORIAL_STEP_GOTOMULTI_DOUBLE",
                "MULT_TUTORIAL_STEP_GOTO_TOURS", "MULT_TUTORIAL_STEP_FINISH" }.Select(k => Language.Get(k)), tips);
            Assert.Null(game.Find("multiview_tutorial"));
            Assert.True(Account.instance.EnableMultiview);
        }
    }

    // Two fingers land together at either side of the point and lift.
    static void TwoFingerTap(Game _Game, Vector2 _Point)
    {
        Func<float, TouchPhase, Touch> finger = (dx, phase) => new Touch { fingerId = dx < 0 ? 1 : 2, phase = phase, tapCount = 1,
            position = new Vector2((_Point.x + dx) * UICamera.pixelSize, (UICamera.height - _Point.y) * UICamera.pixelSize) };
        Input.SetTouches(finger(-20f, TouchPhase.Began), finger(20f, TouchPhase.Began));
        _Game.Step();
        Input.SetTouches(finger(-20f, TouchPhase.Ended), finger(20f, TouchPhase.Ended));
        _Game.Step(2);
    }

    // Logs in, turns multiview on in the settings and plays now; a novice skips the tutorial hand.
    static void PlayNowWithMultiview(Game _Game)
    {
        _Game.LogInAsGuest();
        _Game.Press("menu_bar/button_settings");
        _Game.Press("movable/multiview/toggle");
        _Game.WaitFor(() => Account.instance.EnableMultiview, "multiview to be on");
        _Game.Press("menu_bar/button_settings");
        _Game.Press("main/button_play_now");
        _Game.Press("tutorial_balloon/button_back");
    }

    // Multiview on in the settings: play now opens the table in its own slot beside the main menu; the table's
    // multiview button shows the overview, a tap on a slot opens that view, and while locked the button does nothing.
    [Fact]
    public void TablesAndMenusShareTheScreenInSlots()
    {
        using (var game = new Game())
        {
            PlayNowWithMultiview(game);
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

    // Multiview on: a sit'n'go opened beside the play-now table gets a slot of its own, and the player stays seated at both.
    [Fact]
    public void TwoTablesSitSideBySide()
    {
        using (var game = new Game())
        {
            PlayNowWithMultiview(game);
            Table cash = null;
            game.WaitFor(() => (cash = MultiviewManager.instance.CurrentView as Table) != null && cash.IsRegularTable, "the table");
            ulong cashID = cash.Session.Table.ID;
            game.Press("GUIPokerMenu/multiview.Button");
            game.Step(15);
            game.Touch(MultiviewManager.instance.SlotCenter(MultiviewSlot.TopLeft), TouchPhase.Began);
            game.Touch(MultiviewManager.instance.SlotCenter(MultiviewSlot.TopLeft), TouchPhase.Ended);
            game.Press("main/button_tournaments");
            game.Press("tournamentButtons/tournaments_sit_button");
            game.Press("sitnGo_content/playButton");
            game.WaitFor(() => MultiviewManager.instance.CurrentView is PokerBase && ((PokerBase)MultiviewManager.instance.CurrentView).IsSitngoTable, "the sit'n'go table");
            Assert.NotEqual(cash.Slot, MultiviewManager.instance.CurrentSlot);
            Assert.Equal(cashID, ((Table)MultiviewManager.instance.GetViewInSlot(cash.Slot)).Session.Table.ID);
            lock (game.Server.Sync)
                Assert.NotNull(game.Server.Tables[cashID].SeatOf(game.Me));
        }
    }
}
