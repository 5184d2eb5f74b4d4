using System.Linq;
using Xunit;

public class GiftTests
{
    static PokerBase SitAtATable(Game _Game)
    {
        _Game.LogInAsGuest();
        _Game.Press("main/button_play_now");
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
            System.IO.File.AppendAllText("/tmp/gift-dbg.txt", "\n" + "DBG before buy real=" + Account.instance.Info.RealAmount + " vip=" + Account.instance.Info.Vip);
            UINode bb = game.WaitForNode("frame_buy/button_buy");
            System.IO.File.AppendAllText("/tmp/gift-dbg.txt", "\n" + "DBG bb rect=" + bb.RectInWCS + " nodes:\n" + string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(UINode)).Cast<UINode>().Where(n => n.gameObject.activeInHierarchy && n.RectInWCS.Contains(bb.RectInWCS.center)).Select(n => n.name + " " + n.RectInWCS)));
            game.Press("frame_buy/button_buy");
            game.Step(5);
            System.IO.File.AppendAllText("/tmp/gift-dbg.txt", "\n" + "DBG after buy nodes:\n" + string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(UIDialogModal)).Cast<UIDialogModal>().Select(n => n.name + " " + n.gameObject.activeInHierarchy)) + "\nroots:\n" + string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(UINode)).Cast<UINode>().Where(n => n.gameObject.activeInHierarchy && (n.transform.parent == null || n.transform.parent.GetComponent<UINode>() == null || n.transform.parent.parent == null)).Select(n => n.GetType().Name + " " + n.name)) + "\nrecv:\n" + string.Join("\n", game.Server.Received.Skip(game.Server.Received.Count() - 15)) + "\nlog:\n" + game.Log.ToString().Substring(System.Math.Max(0, game.Log.ToString().Length - 6000)));
            game.WaitFor(() => target.Gift != null && target.Gift.TypeID == "1", "the gift to show on the seat");
            Assert.Contains(game.Server.Received, c => c.StartsWith("GIFT") && c.Contains("-p" + target.Info.ID));
        }
    }
}
