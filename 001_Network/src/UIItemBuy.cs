/*
 * Buy locks the node with m_Buying, shows the processing overlay, and lets the replies share a
 * countdown, the last successful property and the last error through closures. The countdown's
 * final step clears the lock and the overlay, then picks one outcome for the whole purchase.
 */
using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// One shop item with its price for all targets; Buy checks the money, then sends one BuyGift per
/// target and reports the last bought gift once every reply is in.
/// </summary>
public class UIItemBuy : UINode
{
	private ShopItem m_Item;
	private PlayerInfo[] m_Targets;
	private Action<Property> m_Success;
	private Action<bool> m_Failed;
	private bool m_Buying;

	public static UIItemBuy Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Item, PlayerInfo[] _Targets, Action<Property> _Success, Action<bool> _Failed)
	{
		UIItemBuy result = UITools.CreateObject<UIItemBuy>(_Group, _ID);
		result.Create(_Rect, _Item, _Targets, _Success, _Failed);
		return result;
	}

	private void Create(Rect _Rect, ShopItem _Item, PlayerInfo[] _Targets, Action<Property> _Success, Action<bool> _Failed)
	{
		Create(_Rect);

		m_Item = _Item;
		// A null or empty target list means buying for the account's own player, so the cost and
		// the send loop see at least one target.
		m_Targets = _Targets != null && _Targets.Length > 0 ? _Targets : new PlayerInfo[] { Account.instance.Info };
		m_Success = _Success;
		m_Failed = _Failed;

		Rect r = RectInLCS;
		UIText.Create(this, "name", new Rect(r.x, r.y, r.width, 36f), m_Item.Name, UIRender.GetStyle("dialog_title"));
		UIWebImage.Create(this, "icon", new Rect(r.x + (r.width - 100f) * 0.5f, r.y + 40f, 100f, 100f), AtlasManager.Instance.PrefetchStoreItemIcon(m_Item.Icon), true, true);
		UIText.Create(this, "descr", new Rect(r.x + 10f, r.y + 144f, r.width - 20f, 50f), m_Item.Descr, UIRender.GetStyle("shop_item_descr"));
		UIText.Create(this, "targets", new Rect(r.x + 10f, r.y + 194f, r.width - 20f, 30f), TargetsText, UIRender.GetStyle("shop_item_descr"));
		UIText.Create(this, "cost", new Rect(r.x, r.y + 224f, r.width, 30f), m_Item.GetCost(m_Targets.Length), UIRender.GetStyle("shop_item_cost"));
		UIButton.Create(this, "button_buy", new Rect(r.x + (r.width - 200f) * 0.5f, r.yMax - 56f, 200f, 52f), Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), m_Item.GetCost(m_Targets.Length)), UIRender.GetStyle("menu_lite_button"), Buy);
	}

	private string TargetsText
	{
		get
		{
			// A single target gets the gift line only when it is another player, so buying for
			// oneself shows an empty line. Several targets list their nicks with nulls skipped,
			// for example "nick1, nick2".
			if (m_Targets.Length == 1)
				return m_Targets[0] != null && !m_Targets[0].IsAccount ? Utility.StringFormat(Language.Get("STORE_BUTTON_BUY_GIFT"), m_Targets[0].Nick) : string.Empty;
			List<string> nicks = new List<string>();
			foreach (PlayerInfo target in m_Targets)
				if (target != null)
					nicks.Add(target.Nick);
			return Utility.StringFormat(Language.Get("STORE_BUTTON_BUY_GIFT"), string.Join(", ", nicks.ToArray()));
		}
	}

	public void Buy()
	{
		if (m_Buying)
			return;
		// The price check covers every target; a short balance opens the store offer instead.
		ShopItem total = new ShopItem { TypeID = m_Item.TypeID, Cost = m_Item.Cost * m_Targets.Length, IsVIP = m_Item.IsVIP, IsProperty = m_Item.IsProperty };
		// A temporary item carries the summed price, so an item costing 50 bought for 3 targets is
		// checked as 150.
		if (!total.IsEnoughMoney(m_Failed))
			return;

		m_Buying = true;
		UIProcessing.Instantiate();

		// Every reply, success or error, calls done once. With 3 targets the third reply brings
		// pending to 0, and only then does the outcome run.
		int pending = m_Targets.Length;
		Property last = null;
		string error = null;
		Action done = () =>
		{
			if (--pending > 0)
				return;
			UIProcessing.DestroyInstance();
			m_Buying = false;
			// The error dialog appears only when no reply succeeded. If one of three fails, the
			// other two still count as a success and report a property.
			if (error != null && last == null)
			{
				UIDialogText.Instantiate("UIItemBuy_Error", Language.Get("GENERAL_INFO"), error);
				if (m_Failed != null)
					m_Failed(false);
				return;
			}
			if (ShopManager.instance != null)
				ShopManager.instance.AddToPopular(m_Item.TypeID);
			if (m_Success != null)
				m_Success(last);
		};

		foreach (PlayerInfo target in m_Targets)
		{
			// A copy made on each pass, so each reply updates its own receiver.
			PlayerInfo receiver = target;
			GameClient.instance.Send(new BuyGift(receiver.ID, m_Item.TypeID, _Property =>
			{
				// A null property from the reply is replaced by one holding just the item type.
				Property bought = _Property ?? new Property { TypeID = m_Item.TypeID };
				// Gifts show beside the player at once; property joins the loaded list.
				if (m_Item.IsProperty)
				{
					// The property is added only to a list that is already loaded, and the count
					// is raised with it.
					if (receiver.Properties != null)
					{
						receiver.AddProperty(new Property[] { bought });
						receiver.PropertiesQty++;
					}
				}
				else
				{
					receiver.Gift = bought;
				}
				// Last is the last successful reply to arrive, not the last target in the array.
				last = bought;
				done();
			}, _Message =>
			{
				// An empty message falls back to the generic text, and a later error overwrites an
				// earlier one.
				error = string.IsNullOrEmpty(_Message) ? Language.Get("ERROR_PACKET_BUY_ITEM") : _Message;
				done();
			}));
		}
	}
}
