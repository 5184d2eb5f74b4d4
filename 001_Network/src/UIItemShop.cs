/*
 * Builds a shop panel from top to bottom: a title, a row of tabs, and a draggable grid of the
 * chosen group's items, all read from ShopManager's groups. Create lays out the three areas, then
 * fills them with UpdateTitle and UpdateTabs. UpdateTabs settles the current group and calls
 * UpdateItems, so every change of page or tab rebuilds the tabs and the grid together. Each tab
 * button writes m_CurrentGroup and rebuilds. Each item button calls Buy, which opens the buy
 * dialog and passes its results to the success and close callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gift and property shop: a tab per shop group of the chosen kind and a scrolling grid of the
/// group's items; picking an item opens the buy dialog for the current targets.
/// </summary>
public class UIItemShop : UINode
{
	public static string ID { get { return "UIItemShop"; } }

	const float TITLE_HEIGHT = 40f;
	const float TAB_HEIGHT = 56f;
	const float ITEM_WIDTH = 150f;
	const float ITEM_HEIGHT = 170f;

	private ShopClassType m_StartPage;
	private PlayerInfo[] m_Targets;
	private Action<Property> m_Success;
	private Action m_Close;
	private ShopClass m_CurrentGroup;

	private UIText m_Title;
	private UINode m_Tabs;
	private UIDraggable m_Items;

	public static UIItemShop Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo[] _Targets, ShopClassType _StartPage, Action<Property> _Success, Action _Close)
	{
		UIItemShop result = UITools.CreateObject<UIItemShop>(_Group, _ID);
		result.Create(_Rect, _Targets, _StartPage, _Success, _Close);
		return result;
	}

	/// <summary>
	/// Setting another kind of page rebuilds the tabs and shows the first group of that kind.
	/// </summary>
	public ShopClassType StartPage
	{
		get { return m_StartPage; }
		set
		{
			// It returns early only when the kind is unchanged and a group is already chosen.
			// Clearing m_CurrentGroup makes UpdateTabs pick the first group of the new kind.
			if (m_StartPage == value && m_CurrentGroup != null)
				return;
			m_StartPage = value;
			m_CurrentGroup = null;
			UpdateTabs();
		}
	}

	public PlayerInfo[] Targets
	{
		get { return m_Targets; }
		set
		{
			m_Targets = value;
			UpdateTitle();
		}
	}

	/// <summary>
	/// The groups shown on the current page: visible groups whose kind matches the page.
	/// </summary>
	public List<ShopClass> Groups
	{
		get
		{
			List<ShopClass> result = new List<ShopClass>();
			if (ShopManager.instance == null || ShopManager.instance.Groups == null)
				return result;
			foreach (ShopClass group in ShopManager.instance.Groups)
			{
				if (group == null || group.IsHidden || group.Items == null)
					continue;
				// A page of None shows every visible group, whatever its kind.
				if (m_StartPage == ShopClassType.None || group.ClassType == m_StartPage)
					result.Add(group);
			}
			return result;
		}
	}

	private void Create(Rect _Rect, PlayerInfo[] _Targets, ShopClassType _StartPage, Action<Property> _Success, Action _Close)
	{
		Create(_Rect);

		m_Targets = _Targets;
		m_StartPage = _StartPage;
		m_Success = _Success;
		m_Close = _Close;

		m_Title = UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), string.Empty, UIRender.GetStyle("dialog_title"));
		m_Tabs = UINode.Create(this, "tabs", new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT, RectInLCS.width, TAB_HEIGHT), false);

		Rect itemsRect = new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT + TAB_HEIGHT, RectInLCS.width, RectInLCS.height - TITLE_HEIGHT - TAB_HEIGHT);
		// The callback overwrites itemsRect with the frame's inner rect, and the list below is
		// made in whatever itemsRect holds by then.
		UIUtils.CreateInnerFrame(this, itemsRect, _InnerRect => { itemsRect = _InnerRect; }, false);
		m_Items = UIDraggable.Create(this, "items", itemsRect, new Vector2(0f, 1f), true);

		UpdateTitle();
		UpdateTabs();
	}

	private void UpdateTitle()
	{
		if (m_Title.IsNULL())
			return;
		// Every page other than Property gets the gift title.
		string title = Language.Get(m_StartPage == ShopClassType.Property ? "PROPERTY" : "GIFT");
		// A single target other than the player is named in the title.
		if (m_Targets != null && m_Targets.Length == 1 && m_Targets[0] != null && !m_Targets[0].IsAccount)
			title += ": " + m_Targets[0].Nick;
		m_Title.Text = title;
	}

	private void UpdateTabs()
	{
		if (m_Tabs.IsNULL())
			return;
		m_Tabs.RemoveAllNodes();

		List<ShopClass> groups = Groups;
		// A chosen group stays chosen across rebuilds while it is still listed. Otherwise the
		// first group is used, or null when there is none, and null leaves the grid empty.
		if (m_CurrentGroup == null || !groups.Contains(m_CurrentGroup))
			m_CurrentGroup = groups.Count > 0 ? groups[0] : null;

		if (groups.Count > 0)
		{
			// Tabs share the bar width evenly, so a 600-wide bar with 3 groups gives tabs 200 wide
			// at x 0, 200 and 400.
			float width = m_Tabs.RectInLCS.width / groups.Count;
			for (int i = 0; i < groups.Count; i++)
			{
				ShopClass group = groups[i];
				UIStyle style = UIRender.GetStyle(group == m_CurrentGroup ? "shop_tab_selected" : "shop_tab");
				UIButton.Create(m_Tabs, "tab_" + group.ID, new Rect(m_Tabs.RectInLCS.x + width * i, m_Tabs.RectInLCS.y, width, m_Tabs.RectInLCS.height), group.Name, style, () =>
				{
					// Each iteration captures its own group, so each tab selects its own group.
					// The rebuild then removes this button along with the rest.
					m_CurrentGroup = group;
					UpdateTabs();
				});
			}
		}

		UpdateItems();
	}

	private void UpdateItems()
	{
		if (m_Items.IsNULL())
			return;
		m_Items.Movable.RemoveAllNodes();
		m_Items.Reset();

		if (m_CurrentGroup == null || m_CurrentGroup.Items == null)
			return;

		// For example, a width of 640 gives 4 columns, with a gap of (640 - 600) / 5 = 8 and
		// columns at x 8, 166, 324 and 482. A width below 150 still gives one column, but the gap
		// is then negative.
		int columns = Mathf.Max(1, (int)(m_Items.RectInLCS.width / ITEM_WIDTH));
		float gap = (m_Items.RectInLCS.width - columns * ITEM_WIDTH) / (columns + 1);
		for (int i = 0; i < m_CurrentGroup.Items.Length; i++)
		{
			ShopItem item = m_CurrentGroup.Items[i];
			if (item == null)
				continue;
			// Null items still use up their slot, because i counts them, so they leave holes in
			// the grid. Rows are 170 apart with no vertical gap.
			Rect rect = new Rect(gap + (i % columns) * (ITEM_WIDTH + gap), (i / columns) * ITEM_HEIGHT, ITEM_WIDTH, ITEM_HEIGHT);
			CreateItem(m_Items.Movable, "item_" + item.TypeID, rect, item);
		}
		// This resizes the movable content to the bounds of the item nodes just placed.
		m_Items.Movable.ApplyBoundChildRectToSelf();
	}

	private void CreateItem(UINode _Group, string _ID, Rect _Rect, ShopItem _Item)
	{
		UINode node = UINode.Create(_Group, _ID, _Rect, false);
		Rect local = node.RectInLCS;
		// The 90-point icon is centred in the cell, 30 points in from the left of a 150-wide cell.
		UIWebImage.Create(node, "icon", new Rect(local.x + (local.width - 90f) * 0.5f, local.y + 8f, 90f, 90f), AtlasManager.Instance.PrefetchStoreItemIcon(_Item.Icon), true, true);
		UIText.Create(node, "name", new Rect(local.x, local.y + 100f, local.width, 34f), _Item.Name, UIRender.GetStyle("shop_item_name"));
		// The cost is asked for with the target count, which is never below 1. This matches Buy,
		// which falls back to the account alone.
		UIText.Create(node, "cost", new Rect(local.x, local.y + 134f, local.width, 30f), _Item.GetCost(TargetsCount), UIRender.GetStyle("shop_item_cost"));
		// The full-cell button is created last, so it is the first child to get touches, ahead of
		// the icon and texts.
		UIButton.Create(node, "button", local, string.Empty, UIRender.GetStyle("button_shadow_hover"), () => Buy(_Item), UIButtonHoverModificator.AppearingEffect);
	}

	private int TargetsCount { get { return m_Targets != null && m_Targets.Length > 0 ? m_Targets.Length : 1; } }

	private void Buy(ShopItem _Item)
	{
		// With no targets, the purchase is for the player's own account info.
		PlayerInfo[] targets = m_Targets != null && m_Targets.Length > 0 ? m_Targets : new PlayerInfo[] { Account.instance.Info };
		UIDialogBuy.Instantiate(_Item, targets, _Property =>
		{
			if (m_Success != null)
				m_Success(_Property);
		}, _OpenStore =>
		{
			// The store replaces the shop when the player chose to buy more money.
			if (_OpenStore && m_Close != null)
				m_Close();
		});
	}
}
