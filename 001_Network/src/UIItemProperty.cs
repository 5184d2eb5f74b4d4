/*
 * Create lays out a fixed column below the rect's top: title, a centred 100-unit icon,
 * description, and a buy-more button near the bottom. BuyMore passes the single target to the buy
 * dialog and turns the dialog's two outcomes into m_Success and m_Close.
 */
using System;
using UnityEngine;

/// <summary>
/// An owned item of a player's property: icon, name, description and a daily-bonus mark, with a
/// button that buys one more of the same item for that player.
/// </summary>
public class UIItemProperty : UINode
{
	private ShopItem m_Item;
	private PlayerInfo m_Target;
	private Property m_Property;
	private Action m_Success;
	private Action m_Close;

	public static UIItemProperty Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Item, PlayerInfo _Target, Property _Property, Action _Success, Action _Close)
	{
		UIItemProperty result = UITools.CreateObject<UIItemProperty>(_Group, _ID);
		result.Create(_Rect, _Item, _Target, _Property, _Success, _Close);
		return result;
	}

	/// <summary>
	/// The owned record given at creation, which may be null.
	/// </summary>
	public Property Property { get { return m_Property; } }

	private void Create(Rect _Rect, ShopItem _Item, PlayerInfo _Target, Property _Property, Action _Success, Action _Close)
	{
		Create(_Rect);

		m_Item = _Item;
		m_Target = _Target;
		// May be null, and only the daily-bonus check reads it.
		m_Property = _Property;
		m_Success = _Success;
		m_Close = _Close;

		Rect r = RectInLCS;
		UIText.Create(this, "name", new Rect(r.x, r.y, r.width, 36f), m_Item.Name, UIRender.GetStyle("dialog_title"));
		Rect iconRect = new Rect(r.x + (r.width - 100f) * 0.5f, r.y + 40f, 100f, 100f);
		UIWebImage.Create(this, "icon", iconRect, AtlasManager.Instance.PrefetchStoreItemIcon(m_Item.Icon), true, true);
		// The badge sits 15 units in from the icon's top-right corner and needs a property to be
		// present.
		if (m_Property != null && m_Property.IsDailyBonus)
			UIImage.Create(this, "daily_bonus", new Rect(iconRect.xMax - 15, iconRect.yMin + 15, 0, 0), UIRender.GetStyle("daily_bonus_gift_badge"));
		UIText.Create(this, "descr", new Rect(r.x + 10f, r.y + 144f, r.width - 20f, 80f), m_Item.Descr, UIRender.GetStyle("shop_item_descr"));

		// Only items still sold can be bought again.
		if (ShopManager.instance != null && ShopManager.instance.GetItemByTypeID(m_Item.TypeID) != null && m_Target != null)
		{
			UIButton.Create(this, "button_buy_more", new Rect(r.x + (r.width - 200f) * 0.5f, r.yMax - 56f, 200f, 52f), Language.Get("SHOP_BUY_MORE"), UIRender.GetStyle("menu_lite_button"), BuyMore);
		}
	}

	/// <summary>
	/// The success callback ignores the bought property, and the failure callback calls m_Close
	/// whatever flag the dialog passes.
	/// </summary>
	private void BuyMore()
	{
		UIDialogBuy.Instantiate(m_Item, new PlayerInfo[] { m_Target }, _Property =>
		{
			if (m_Success != null)
				m_Success();
		}, _OpenStore =>
		{
			if (m_Close != null)
				m_Close();
		});
	}
}
