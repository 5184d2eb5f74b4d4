/*
 * Exercises the chip rewards and transfers of a guest who starts in the main menu with 10 000
 * chips, as the awaited balances show (10 500 after the 500-chip day 1 bonus). Each test drives
 * the interface and may change server-side state, such as quest progress, bonus dates or transfer
 * counters, under game.Server.Sync. It then waits for Account.instance.Info to show the new
 * balance and checks the commands the client sent. ClaimTheDailyBonus and OpenOthersProfile are
 * shared steps, and game.Start on the same data folder logs the same player in again.
 */
using System.Linq;
using Xunit;

public class RewardsTests
{
    [Fact]
    public void FreeChipsSayThereAreNoOffers()
    {
        using (var game = StoreTests.LoggedIn())
        {
            game.Press("main/button_free_chips");
            game.WaitForText("No offers are available right now.");
        }
    }

    [Fact]
    public void FinishedQuestRewardIsClaimed()
    {
        using (var game = StoreTests.LoggedIn())
        {
            game.Press("menu_bar/button_quests");
            // Quest 3's go button is awaited so the quest list is open before the server marks
            // that quest done.
            game.WaitForNode("quests/quest_3/go");
            lock (game.Server.Sync)
                GameServer.ShopCommands.QuestProgress(game.Server, game.Me, 3, 1);
            game.WaitForText("Quest completed!");
            game.Press("UINotification/window/content/button_0");
            // The 10 000 starting chips plus the 200-chip reward give 10 200.
            game.WaitFor(() => Account.instance.Info.Amount == 10200, "the reward of 200 chips");
            Assert.Contains(game.Server.Received, c => c.StartsWith("GETQUESTREWARD -q3"));
            game.WaitFor(() => game.Find("quests/quest_3/claim") == null, "the claim button to go");
        }
    }

    [Fact]
    public void QuestGoOpensItsDestination()
    {
        using (var game = StoreTests.LoggedIn())
        {
            game.Press("menu_bar/button_quests");
            game.Press("quests/quest_3/go");
            game.WaitFor(() => MultiviewManager.instance.CurrentView is MenuProfile, "the profile to open");
        }
    }

    // In the lobby, the daily bonus opens by itself; the card of _Day takes a tap and pays its bonus (day 1: 500 chips).
    static void ClaimTheDailyBonus(Game _Game, int _Day, long _Balance)
    {
        _Game.Press("main/button_lobby");
        UIButton claim = null;
        // Only one card can match: an active button named content, under day_N, that no longer
        // ignores events. The lambda keeps that card in claim.
        _Game.WaitFor(() => (claim = UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>().FirstOrDefault(b => b.gameObject.activeInHierarchy
            && b.name == "content" && b.Parent.name == "day_" + _Day && !b.IgnoreEvents)) != null, "the day " + _Day + " card to take a tap");
        _Game.Press(claim);
        // _Balance is the total expected after the claim, not the size of the bonus.
        _Game.WaitFor(() => Account.instance.Info.Amount == _Balance, "the day " + _Day + " bonus");
    }

    [Fact]
    public void DailyBonusIsClaimedInTheLobby()
    {
        using (var game = StoreTests.LoggedIn())
        {
            ClaimTheDailyBonus(game, 1, 10500);
            Assert.Contains(game.Server.Received, c => c.StartsWith("CLAIMDAILYBONUS"));
        }
    }

    // A login on the next day offers that day's bonus: day 2 pays 1 000 chips.
    [Fact]
    public void NextDaysBonusIsOfferedAtLogin()
    {
        using (var game = StoreTests.LoggedIn())
        {
            ClaimTheDailyBonus(game, 1, 10500);
            lock (game.Server.Sync)
                game.Me.BonusDate = game.Me.BonusDate.AddDays(-1);
            game.Start(game.DataFolder);
            ClaimTheDailyBonus(game, 2, 11500);
        }
    }

    [Fact]
    public void EverydayLotteryPrizeShowsOnTheNextLoginAfterTheDailyBonus()
    {
        using (var game = StoreTests.LoggedIn())
        {
            ClaimTheDailyBonus(game, 1, 10500);

            game.Start(game.DataFolder);
            // With the daily bonus already claimed, the next start shows the lottery prize, and
            // the balance goes from 10 500 + 1 000 to 11 500.
            game.WaitForText("EVERYDAY LOTTERY");
            game.WaitForText("1,000 chips");
            game.WaitFor(() => Account.instance.Info.Amount == 11500, "the prize credited to the balance");
        }
    }

    [Fact]
    public void ScratchedTicketPaysItsPrizeAndOffersTheStore()
    {
        using (var game = StoreTests.LoggedIn())
        {
            game.Press("menu_bar/button_quests");
            game.Press("quests/quest_4/go");
            UnityEngine.Rect card = game.WaitForNode("window_lottery/card/scratch").RectInWCS;
            // Horizontal strokes 20 units apart start 5 units past yMin. They stop as soon as the
            // scratch layer is gone or yMax is passed.
            for (float y = card.yMin + 5f; y < card.yMax && game.Find("window_lottery/card/scratch") != null; y += 20f)
                game.Drag(new UnityEngine.Vector2(card.xMin + 2f, y), new UnityEngine.Vector2(card.xMax - 2f, y), 30);
            // A 100-chip prize takes 10 000 to 10 100, and the ticket count must then read 0.
            game.WaitFor(() => Account.instance.Info.Amount == 10100, "the $100 prize");
            Assert.Contains(game.Server.Received, c => c.StartsWith("USELOTTERYTICKET"));
            game.WaitForText("0 lottery tickets");
            game.Press("window_lottery/store");
            game.WaitForNode("page_other/group_view/movable/page_1/ResizableNode/tap_area");
        }
    }

    // A guest with _Chips, and Bob (a computer player) found on the friends page with his profile open.
    static GameServer.Account OpenOthersProfile(Game _Game, long _Chips, long _SentToday = 0)
    {
        GameServer.Account bob;
        lock (_Game.Server.Sync)
        {
            // All setup happens under one lock. TransferDay is set to today's UTC date, so
            // TransferredToday counts as today's total. PushBalance sends the new balance to the
            // client, which the wait below checks.
            bob = _Game.Server.CreateAccount("Bob", true);
            _Game.Me.Chips = _Chips;
            _Game.Me.TransferDay = System.DateTime.UtcNow.Date;
            _Game.Me.TransferredToday = _SentToday;
            _Game.Server.PushBalance(_Game.Me);
        }
        _Game.WaitFor(() => Account.instance.Info.Amount == _Chips, "the balance");
        // A richer player hears of a new table category in a toast over the menu bar; it goes by itself.
        _Game.Step(10);
        _Game.WaitFor(() => _Game.Find("UINotification/window") == null, "the toast to go");
        FriendsTests.OpenProfile(_Game, "Bob");
        return bob;
    }

    [Fact]
    public void ChipsAreSentToAnotherPlayer()
    {
        using (var game = StoreTests.LoggedIn())
        {
            GameServer.Account bob = OpenOthersProfile(game, 100000);
            game.Press("profile/view/info/actions/add_chips");
            game.Press("window_chips/frame_chips/button_confirm");
            game.WaitFor(() => Account.instance.Info.Amount == 97000, "3 000 chips (half way between 1 000 and the 5 000 limit) to leave");
            // The transfer command must name Bob's ID and 3000 chips, and Bob's server account
            // must gain exactly that over the starting chips.
            Assert.Contains(game.Server.Received, c => c.StartsWith("TRANSFER -i" + bob.ID + " -m3000"));
            lock (game.Server.Sync)
                Assert.Equal(GameServer.Catalog.StartChips + 3000, bob.Chips);
        }
    }

    // Chips bought for coins as a gift (the store opened by "Buy and send") go to the friend; the buyer pays the coins.
    [Fact]
    public void ChipsBoughtForCoinsAsAGiftGoToTheFriend()
    {
        using (var game = StoreTests.LoggedIn())
        {
            // 5 000 chips already sent today fill the limit, so only Buy and send is left. The
            // 10-coin tier gives Bob 10 000 chips while the buyer keeps 100 000.
            GameServer.Account bob = OpenOthersProfile(game, 100000, 5000);
            game.Press("profile/view/info/actions/add_chips");
            game.Press(game.WaitForButton("Buy and send"));
            game.Press("page_chips/group_view/movable/page_0/ResizableNode/tap_area");
            game.Press(game.WaitForButton("Buy as a gift for 10 coins"));
            game.WaitForText("Thank you for your purchase!");
            game.WaitFor(() => Account.instance.Info.Gold == 10, "the 10 coins paid");
            Assert.Equal(100000, Account.instance.Info.Amount);
            lock (game.Server.Sync)
                Assert.Equal(GameServer.Catalog.StartChips + 10000, bob.Chips);
        }
    }

    [Fact]
    public void SendingChipsNeedsBalanceAndRoomInTheDailyLimit()
    {
        using (var game = StoreTests.LoggedIn())
        {
            // Each case runs in its own game, so server state and transfer counters start fresh.
            // 20 000 chips are under the 30K minimum, so the client refuses without asking the
            // server for the limit.
            OpenOthersProfile(game, 20000);
            game.Press("profile/view/info/actions/add_chips");
            game.WaitForText("You need at least 30K chips to send chips.");
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("GETTRANSFERLIMIT"));
        }
        using (var game = StoreTests.LoggedIn())
        {
            // 4 500 already sent leaves 5 000 - 4 500 = 500, which is under the 1 000 minimum.
            OpenOthersProfile(game, 100000, 4500);
            game.Press("profile/view/info/actions/add_chips");
            game.WaitForText("You have 500 available, but the minimum is 1000.");
        }
        using (var game = StoreTests.LoggedIn())
        {
            GameServer.Account bob = OpenOthersProfile(game, 100000, 5000);
            game.Press("profile/view/info/actions/add_chips");
            game.WaitForText("You have reached today's sending limit.");
            // At the full 5 000, Buy and send opens the store's chips page, not the other-goods
            // page.
            game.Press(game.WaitForButton("Buy and send"));
            game.WaitForNode("page_chips/group_view/movable/page_3/ResizableNode/tap_area");
            Assert.Null(game.Find("page_other"));
            // The space after TRANSFER makes the check match that command only, not any longer
            // command name that begins with TRANSFER.
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("TRANSFER "));
        }
    }
}
