using System.Linq;
using Xunit;

public class GiftTests
{
    static PokerBase SitAtATable(Game _Game)
    {
        _Game.LogInAsGuest();
        _Game.Press("main/button_play_now");
        _Game.Press("tutorial_balloon/button_back"); // a novice skips the tutorial hand
        PokerBase table = null;
        _Game.WaitFor(() => (table = UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
            .FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Session != null && t.Players.Count() > 1)) != null, "a table with players", 30f);
        // The table's loading ends with building the gift shop hidden; a tap before that is not this test's case.
        _Game.WaitFor(() => UnityEngine.Object.FindObjectsOfType(typeof(UIDialogModal)).Any(d => d.name == "UIItemShop_Gift"), "the table to finish loading");
        _Game.Step(10);
        return table;
    }

    [Fact]
    public void BuyAGiftForAPlayerAtTheTable()
    {
        using (var game = new Game())
        {
            PokerBase table = SitAtATable(game);
            PlayerBase target = table.Players.First(p => p.Info.ID != Account.instance.Info.ID);
            UINode seat = table.GetGiftView(target.Info.ID);
            game.Press(seat.GetComponentsInChildren<UIPlayerGift>().First());
            game.Press("shop/items/movable/item_1/button");
            game.Press("frame_buy/button_buy");
            game.WaitFor(() => target.Gift != null && target.Gift.TypeID == "1", "the gift to show on the seat");
            Assert.Contains(game.Server.Received, c => c.StartsWith("GIFT") && c.Contains("-p" + target.Info.ID));
        }
    }

    // The casino offers a gift at a day's first login: declined (LogInAsGuest declines it), the offer is dropped; the next
    // day's, accepted, is given and shows among the player's gifts in the profile.
    [Fact]
    public void TheCasinosGiftOfferIsDroppedWhenDeclinedAndGivenWhenAccepted()
    {
        using (var game = new Game())
        {
            game.LogInAsGuest();
            GameServer.Account me = game.Me;
            game.WaitFor(() => { lock (game.Server.Sync) return me.GiftOffers.Count == 0; }, "the declined offer to be dropped");
            lock (game.Server.Sync)
            {
                Assert.Empty(me.Gifts);
                me.GiftOfferDay = me.GiftOfferDay.AddDays(-1);
            }
            game.Start(game.DataFolder);
            game.Press(game.WaitForButton("ACCEPT"));
            game.Press(game.WaitForButton("OK"));
            game.Press("menu_bar/button_profile");
            game.Press("property/section_toggle");
            game.WaitForNode("property_0/property_image_0");
        }
    }
}
