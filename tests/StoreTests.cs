using System.Linq;
using Xunit;

public class StoreTests
{
    // A guest in the main menu (LogInAsGuest waits out the play-now tutorial that takes every other touch).
    internal static Game LoggedIn(System.Action<GameServer.Server> _Setup = null)
    {
        var game = new Game(_Setup);
        game.LogInAsGuest();
        return game;
    }

    static void OpenStore(Game _Game)
    {
        _Game.Press("menu_bar/button_store");
        _Game.WaitForNode("page_chips/group_view/movable/page_3/ResizableNode/tap_area");
    }

    [Fact]
    public void ChipsBoughtWithCoinsAreCredited()
    {
        using (var game = LoggedIn())
        {
            OpenStore(game);
            game.Press("page_chips/group_view/movable/page_0/ResizableNode/tap_area");
            game.Press("page_chips/content/store_item/right_container/buy_button");
            game.WaitForText("Thank you for your purchase!");
            Assert.Contains(game.Server.Received, c => c.StartsWith("BUY_ITEM") && c.Contains("-ichips_for_coins_10"));
            game.WaitFor(() => Account.instance.Info.Amount == 20000 && Account.instance.Info.Gold == 10, "10 coins to turn into 10 000 chips");
        }
    }

    // A paid tier goes through the billing stand-in: unpaid, nothing is credited; paid, the server credits the receipt.
    [Fact]
    public void PaidChipsTierIsCreditedOnlyWhenTheBillingPays()
    {
        using (var game = LoggedIn())
        {
            OpenStore(game);
            game.Press("page_chips/group_view/movable/page_2/ResizableNode/tap_area");
            game.Press("page_chips/content/store_item/right_container/buy_button");
            game.WaitFor(() => game.Find("UIProcessing") == null, "the store to answer");
            Assert.Equal(10000, Account.instance.Info.Amount);
            Payment.TestPays = true;
            try
            {
                game.Press("page_chips/content/store_item/right_container/buy_button");
                game.WaitFor(() => Account.instance.Info.Amount == 110000, "the 100 000 chips paid for");
            }
            finally
            {
                Payment.TestPays = false;
            }
            Assert.True(Account.instance.HasPurchases);
        }
    }

    // A paid VIP tier: the server adds its days, the game restarts with the VIP skin, the store tab counts the days left
    // and the store opens again (no busy overlay is left over from the purchase); a second tier adds its days.
    [Fact]
    public void PaidVipTierMakesThePlayerVipForItsDays()
    {
        using (var game = LoggedIn())
        {
            OpenStore(game);
            game.Press(game.WaitForButton(Language.Get("STORE_VIP_PAGE")));
            int logins = game.Server.Received.Count(c => c.StartsWith("LOGIN"));
            Payment.TestPays = true;
            try
            {
                game.Press("page_vip/BuyButton0");
                game.WaitFor(() => game.Server.Received.Count(c => c.StartsWith("LOGIN")) > logins, "the restarted game to log in again");
            }
            finally
            {
                Payment.TestPays = false;
            }
            game.WaitForNode("main/button_play_now");
            double left = ((PokerPlayerInfo)Account.instance.Info).VipExpires;
            Assert.InRange(left, 29 * Account.SECONDS_IN_DAY, 30 * Account.SECONDS_IN_DAY);
            Assert.True(Account.instance.EnableVipSkin);
            game.Press("menu_bar/button_store");
            game.Press(game.WaitForButton(Language.Get("STORE_VIP_PAGE")));
            game.WaitForText(Utility.StringFormat(Language.Get("STORE_VIP_STATUS_VIP"), (int)(left / Account.SECONDS_IN_DAY)));

            // A VIP buys 30 days more: no restart, the profile update brings the new days left.
            Payment.TestPays = true;
            try
            {
                game.Press("page_vip/BuyButton0");
                game.WaitFor(() => ((PokerPlayerInfo)Account.instance.Info).VipExpires > 59 * Account.SECONDS_IN_DAY, "60 days of VIP");
            }
            finally
            {
                Payment.TestPays = false;
            }
        }
    }

    [Fact]
    public void TooFewCoinsOfferTheCoinsTierAtOnce()
    {
        using (var game = LoggedIn())
        {
            OpenStore(game);
            game.Press("page_chips/group_view/movable/page_1/ResizableNode/tap_area");
            game.Press("page_chips/content/store_item/right_container/buy_button");
            game.WaitForText("Not enough coins");
            game.WaitForText("50 coins");
            Assert.DoesNotContain(game.Server.Received, c => c.StartsWith("BUY_ITEM"));
            game.Press(game.WaitForButton("Buy for $0.99"));
            game.WaitFor(() => game.Find("UIProcessing") == null, "the store to answer");
            Assert.Equal(20, Account.instance.Info.Gold);
        }
    }

    [Fact]
    public void TheTermsTabShowsThePlaceholderPage()
    {
        using (var game = LoggedIn())
        {
            OpenStore(game);
            game.Press(game.WaitForButton(Language.Get("STORE_TERMS_PAGE")));
            game.WaitForText("A placeholder: the game server stand-in serves this page");
        }
    }

    [Fact]
    public void UnreachableStoreHostOffersARetry()
    {
        using (var game = LoggedIn())
        {
            // The web side goes (the game connection stays): the store's tiers find no host.
            ((GameServer.WebEndpoints)typeof(GameServer.Server).GetField("m_Web", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.Server)).Stop();
            game.Press("menu_bar/button_store");
            game.WaitForNode("page_chips/content/retry");
            Assert.Null(game.Find("page_chips/group_view/movable/page_0"));
        }
    }
}
