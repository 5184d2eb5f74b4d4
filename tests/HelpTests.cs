/*
 * Opens the help window as a logged-in guest through Game.LoggedInAt, which disposes the game if
 * that setup fails. Each test then checks that a help tab fills with its content. The text waits
 * pass only once the pages' text has loaded.
 */
using System;
using System.Linq;
using Xunit;

public class HelpTests
{
    static Game Help()
    {
        return Game.LoggedInAt("menu_bar/button_help", "help/tabbed_window");
    }

    [Fact]
    public void TheRulesComeFromTheSupportHost()
    {
        using (var game = Help())
        {
            game.WaitForText("Each player gets two cards");
        }
    }

    [Fact]
    public void TheHandRankingsPageOpens()
    {
        using (var game = Help())
        {
            game.Press(game.WaitForButton(Language.Get("HELP_TAB_COMBINATIONS")));
            game.WaitForNode("page/UICardCombinationsContent");
        }
    }

    [Fact]
    public void TheHelpCentreTabsLoadTheirPages()
    {
        using (var game = Help())
        {
            game.Press(game.WaitForButton(Language.Get("HELP_CENTER_PAGE")));
            game.WaitForText("A royal flush");
            game.Press("button_bets");
            game.WaitForText("The small blind");
        }
    }
}
