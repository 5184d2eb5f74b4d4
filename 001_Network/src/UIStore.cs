/*
 * Builds the store dialog as a tabbed window and creates each tab's content through the CreatePage
 * callback that the window invokes with a page type. Create fixes the tab list. Chips and Coins
 * come first. Other and Vip are added only when there is no giftee and their config flags allow
 * them, and Terms always comes last. The selection callback and giftee are kept in fields so that
 * Open can replace them before switching tabs, and CreatePage passes them to each store page it
 * builds. Update refreshes the Chips and Coins tab badges every frame from
 * UIStoreBase.GetUnreadCount.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class UIStore : UINode {

	/// <summary>
	/// Values double as the tab keys given to UITabbedWindow, SetCount and SwitchToPage.
	/// </summary>
	public enum PageType
	{
		None,
		Chips,
		Coins,
		Vip,
		Other,
		Terms
	}

	private UITabbedWindow m_Window;
	/// <summary>
	/// Handed to each store page when CreatePage builds it, so a page built before Open replaces it
	/// keeps the earlier value.
	/// </summary>
	private StoreItem.Select m_SelectItem;
	private Action m_CloseAction;
	private PlayerInfo m_Giftee;


	public static string ID			{ get { return "UIStore"; } }
	
	public static UIStore Create(UINode _Parent, string _ID, Rect _Rect, PageType _PageType, StoreItem.Select _Select, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
	{
		var menu = UITools.CreateObject<UIStore>(_Parent, _ID);
		menu.Create(_Rect, _PageType, _Select, _CloseAction, _Giftee, _Preload);
		return menu;
	}

	/// <summary>
	/// Each term is 0 or 1, so the total ranges from 0 to 2.
	/// </summary>
	public static int UnreadCount { 
		get 
		{ 
			return UIStoreBase.GetUnreadCount(PageType.Chips) + UIStoreBase.GetUnreadCount(PageType.Coins);
		} 
	}

	/// <summary>
	/// Polls every frame and is guarded because Create may not have run yet.
	/// </summary>
	void Update()
	{
		if (m_Window.IsNotNULL())
		{
			m_Window.SetCount(PageType.Chips, UIStoreBase.GetUnreadCount(PageType.Chips));
			m_Window.SetCount(PageType.Coins, UIStoreBase.GetUnreadCount(PageType.Coins));
		}
	}
	
	/// <summary>
	/// Vip, Terms and None have no item request and return null.
	/// </summary>
	public static PaymentManager.ItemRequestDesc GetRequestByPage(PageType _Page)
	{
		switch (_Page)
		{
		case PageType.Chips:
			return PaymentManager.instance.ChipsItemsRequest;
		case PageType.Coins:
			return PaymentManager.instance.CoinsItemsRequest;
		case PageType.Other:
			return PaymentManager.instance.LotteryItemsRequest;
		default:
			return null;
		}
	}

	public void Create(Rect _Rect, PageType _PageType, StoreItem.Select _SelectItem, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
	{
		base.Create(_Rect);
		m_SelectItem = _SelectItem;
		m_CloseAction = _CloseAction;
		m_Giftee = _Giftee;

		// List order is tab order.
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage> {
			new UITabbedWindow.DialogPage {Type = PageType.Chips, Title = Language.Get("STORE_CHIPS_PAGE"), Count = UIStoreBase.GetUnreadCount(PageType.Chips)},
			new UITabbedWindow.DialogPage {Type = PageType.Coins, Title = Language.Get("STORE_COINS_PAGE"), Count = UIStoreBase.GetUnreadCount(PageType.Coins)},
		};

		// When gifting, only Chips, Coins and Terms are offered.
		if (m_Giftee == null)
		{
			if (!RemoteConfig.LotteryUnavailable && RemoteConfig.SupportStoreOther)
			{
				pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Other, Title = Language.Get("STORE_OTHER_PAGE") });
			}

			if (AppConfig.SUPPORT_VIP)
			{
				pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Vip, Title = Language.Get("STORE_VIP_PAGE") });
			}
		}

		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Terms, Title = Language.Get("STORE_TERMS_PAGE") });
		
		// The close lambda reads m_CloseAction when it runs, so a null close action is tolerated
		// and a later change to the field takes effect.
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _PageType, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, () => { if (m_CloseAction != null) m_CloseAction(); });
		StatisticManager.LogChipsStore();
	}
	
	/// <summary>
	/// Does nothing before Create. The fields are updated before switching so that a page built by
	/// the switch uses the new selector and giftee.
	/// </summary>
	public void Open(PageType _Page, StoreItem.Select _SelectItem, PlayerInfo _Giftee)
	{
		if (m_Window.IsNotNULL())
		{
			m_SelectItem = _SelectItem;
			m_Giftee = _Giftee;

			m_Window.SwitchToPage(_Page, true);
		}
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		// With Unity's RectOffset.Add, a bottom of -53 shortens the height by 53, e.g. a 400-high
		// rect becomes 347.
		Rect rect = new RectOffset(0, 0, 0, -53).Add(_Rect);

		// _Page arrives boxed as Enum, so Equals compares both enum type and value.
		if (_Page.Equals(PageType.Chips))
		{
			return UIStoreBase.Create(_Node, "page_chips", rect, PageType.Chips, 
			new UIStoreBase.StoreSkin
			{
				Frame = UIRender.GetStyle("store_chips_item_frame"),
				FrameLeft = UIRender.GetStyle("store_chips_item_frame_l"),
				FrameRight = UIRender.GetStyle("store_chips_item_frame_r"),
				FrameBack = UIRender.GetStyle("store_chips_item_frame_back"),
				ItemTitle = UIRender.GetStyle("store_chips_item_title"),
				ItemPrice = UIRender.GetStyle("store_chips_item_price"),
				BuyButton = UIRender.GetStyle("store_chips_buy_button"),
				FreeFlag = UIRender.GetStyle("store_chips_free_flag")
			}, 
			PaymentManager.instance.ChipsItemsRequest, 
			m_SelectItem, 
			m_Giftee);
		}
		else if (_Page.Equals(PageType.Coins))
		{
			// Coins and Other use the overload with an image offset, while Chips gets Vector2.zero
			// through the shorter overload.
			return UIStoreBase.Create(_Node, "page_coins", rect, PageType.Coins,
			new UIStoreBase.StoreSkin
			{
				Frame = UIRender.GetStyle("store_gold_coins_item_frame"),
				FrameLeft = UIRender.GetStyle("store_gold_coins_item_frame_l"),
				FrameRight = UIRender.GetStyle("store_gold_coins_item_frame_r"),
				FrameBack = UIRender.GetStyle("store_gold_coins_item_frame_back"),
				ItemTitle = UIRender.GetStyle("store_gold_coins_item_title"),
				ItemPrice = UIRender.GetStyle("store_gold_coins_item_price"),
				BuyButton = UIRender.GetStyle("store_gold_coins_buy_button"),
				FreeFlag = UIRender.GetStyle("store_gold_free_flag")
			},
			PaymentManager.instance.CoinsItemsRequest, 
			new Vector2(-3f, 7f), 
			m_SelectItem, 
			m_Giftee);
		}
		else if (_Page.Equals(PageType.Other))
		{
			// Other reuses the chips skin with the lottery request.
			return UIStoreBase.Create(_Node, "page_other", rect, PageType.Other,
			new UIStoreBase.StoreSkin
			{
				Frame = UIRender.GetStyle("store_chips_item_frame"),
				FrameLeft = UIRender.GetStyle("store_chips_item_frame_l"),
				FrameRight = UIRender.GetStyle("store_chips_item_frame_r"),
				FrameBack = UIRender.GetStyle("store_chips_item_frame_back"),
				ItemTitle = UIRender.GetStyle("store_chips_item_title"),
				ItemPrice = UIRender.GetStyle("store_chips_item_price"),
				BuyButton = UIRender.GetStyle("store_chips_buy_button"),
				FreeFlag = UIRender.GetStyle("store_chips_free_flag")
			}, 
			PaymentManager.instance.LotteryItemsRequest, 
			new Vector2(10f, 8f),
			m_SelectItem, 
			m_Giftee);
		}
		else if (_Page.Equals(PageType.Vip))
		{
			return UIStoreVip.Create(_Node, "page_vip", rect);
		}
		else if (_Page.Equals(PageType.Terms))
		{
			// The terms page URL is built from the remote domain and the current language.
			return UIStoreTerms.Create(_Node, "page_terms", rect, string.Format("{0}/ingame/terms-of-use/?lang={1}", RemoteConfig.DomainName, Language.Current));
		}
		// None, or any type without a branch, yields no page.
		return null;
	}
}
