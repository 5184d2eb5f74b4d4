/*
 * Shows one store page as a horizontal strip of item tiles on top and a detail area below for the
 * selected tile. Create lays out both parts, shows a loader and asks PaymentManager for the page's
 * tiers. On success, LoadingStoreTiersSuccess may prepend free offers from OffersManager.
 * LoadingStoreItemsSuccess then builds the tiles through UpdateView and CreateItem and picks an
 * initial item. SelectItem keeps m_ActiveItemView, the detail content and every tile's active and
 * normal views in step. Async callbacks check IsNULL first, because the node may be disabled
 * before a reply arrives.
 */
using System;
using System.Linq;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

internal class UIStoreBase : UINode {

	/// <summary>
	/// Unselected tiles use FrameBack and Frame, the selected tile uses FrameBack plus
	/// FrameLeft/FrameRight, and BuyButton goes to the tier detail view.
	/// </summary>
	public class StoreSkin {
		public UIStyle Frame;
		public UIStyle FrameLeft;
		public UIStyle FrameRight;
		public UIStyle FrameBack;
		public UIStyle BuyButton;
		public UIStyle ItemTitle;
		public UIStyle ItemPrice;
		public UIStyle FreeFlag;
	}

	/// <summary>
	/// Per-tile state. Width and Height size the slot in the strip, and the two views stay null
	/// until CreateItem builds that tile.
	/// </summary>
	protected class StoreItemDesc {
		public StoreItemDesc(StoreSkin _Skin, StoreItem _Item) { Skin = _Skin; Item = _Item; }
		public float Width { get { return 146f; } }
		public float Height { get { return 180f; } }
		public int IconSize { get { return 136; } }
		public bool Active { get; set; }
		public UINode ActiveView { get; set; }
		public UINode NormalView { get; set; }
		public StoreSkin Skin { get; set; }
		public StoreItem Item { get; set; }
	}

	private StoreSkin m_Skin;
	/// <summary>
	/// Null until the first selection.
	/// </summary>
	private StoreItemDesc m_ActiveItemView;
	private StoreItem.Select m_Select;
	/// <summary>
	/// Replaced wholesale by UpdateView, and its indices match the item list passed to Populate.
	/// </summary>
	private List<StoreItemDesc> m_ItemsViewList;

	private string m_ProductID;

	private PaymentManager.ItemRequestDesc m_Request;

	private UINode m_Content;
	private UIStoreItemList m_GroupView;
	private Vector2 m_PlusImageOffset;
	private PlayerInfo m_Giftee;
	/// <summary>
	/// Set on disable and reported through IsNeedToBeNULL.
	/// </summary>
	private bool m_IsDestroyed;

	private UIStore.PageType m_Type;

	/// <summary>
	/// Overload with no plus-image offset.
	/// </summary>
	public static UIStoreBase Create(UINode _Parent, string _ID, Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request, StoreItem.Select _Select = null, PlayerInfo _Giftee = null)
	{
		return Create(_Parent, _ID, _Rect, _Type, _Skin, _Request, Vector2.zero, _Select, _Giftee);
	}

	public static UIStoreBase Create(UINode _Parent, string _ID, Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request, Vector2 _PlusImageOffset, StoreItem.Select _Select = null, PlayerInfo _Giftee = null)
	{
		var node = UITools.CreateObject<UIStoreBase>(_Parent, _ID);
		node.Create(_Rect, _Type, _Skin, _Request, _PlusImageOffset, _Select, _Giftee, string.Empty, null);
		return node;
	}

	/// <summary>
	/// Removes the node and flags it, so IsNeedToBeNULL turns true from here on.
	/// </summary>
	protected override void DoDisable() {
		base.DoDisable();
		Remove(0f);
		m_IsDestroyed = true;
	}

	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	public void Create(Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request, Vector2 _PlusImageOffset, StoreItem.Select _Select, PlayerInfo _Giftee, string _FreeItemType = "", Action _OfferWallAction = null)
	{
		// The list is created first so that index lookups never see null before tiers arrive.
		m_ItemsViewList = new List<StoreItemDesc>();
		m_Type = _Type;
		m_Skin = _Skin;
		m_Select = _Select;
		m_PlusImageOffset = _PlusImageOffset;
		m_Giftee = _Giftee;
		m_Request = _Request;

		base.Create(_Rect);

		// The strip is 180 high to match StoreItemDesc.Height and clips tiles that scroll outside
		// it.
		m_GroupView = UIStoreItemList.Create(this, "group_view", new Rect(-1f, -17f, RectInLCS.width, 180f));
		m_GroupView.EnableAttribute(UIAttributeClipping.ID, true);

		// The detail area runs from y 160 to the bottom. CreateLoader on the next line uses
		// m_Content, so it depends on this callback having run inside CreateInnerFrame.
		UIUtils.CreateInnerFrame(this, new Rect(0f, 160f, RectInLCS.width, RectInLCS.height - 160f), 
		(Rect _Area) =>
		{
			m_Content = UINode.Create(this, "content", _Area, false);
		}, false);

		CreateLoader();
		// Reply lands in LoadingStoreTiersSuccess or OnLoadingError.
		PaymentManager.instance.RequestStoreTiers(m_Request, m_Content.RectInLCS, LoadingStoreTiersSuccess, OnLoadingError);
	}

	/// <summary>
	/// Badge is 1 only while the page counts as unopened and offers of its kind exist, and every
	/// other page type gives 0.
	/// </summary>
	public static int GetUnreadCount(UIStore.PageType _Type)
	{
		switch (_Type)
		{
		case UIStore.PageType.Chips:
			return (!HasOpened(_Type) && OffersManager.HasOffers(StoreItem.ItemType.Chips)) ? 1 : 0;
		case UIStore.PageType.Coins:
			return (!HasOpened(_Type) && OffersManager.HasOffers(StoreItem.ItemType.Coins)) ? 1 : 0;
		}

		return 0;
	}
	
	public static bool HasOpened(UIStore.PageType _Type)
	{
		// Key is per page, e.g. "STORE_BASE_HAS_OPENED_Chips". A LoginCounter of 0 or 1 also
		// counts as opened, which hides the badge.
		return PlayerPrefsController.HasKey("STORE_BASE_HAS_OPENED_" + _Type.ToString()) || Account.instance.LoginCounter < 2;
	}
	
	/// <summary>
	/// Called when a free item's content is shown, which clears that page's badge.
	/// </summary>
	private static void WasOpened(UIStore.PageType _Type)
	{
		PlayerPrefsController.SetInt("STORE_BASE_HAS_OPENED_" + _Type.ToString(), 1);
	}

	/// <summary>
	/// Reference search that gives -1 when nothing is active or the active desc is not in the list.
	/// </summary>
	private int GetCurrentIndex()
	{
		int result = -1;
		if (m_ActiveItemView != null)
		{
			for (int i = 0; i < m_ItemsViewList.Count; i ++)
			{
				if (m_ItemsViewList[i] == m_ActiveItemView)
				{
					result = i;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces whatever is in the detail area with a connecting spinner.
	/// </summary>
	private void CreateLoader()
	{
		m_Content.RemoveAllNodes();
		UILoader.Create(m_Content, "loader", m_Content.RectInLCS, Language.Get("STORE_CONNECTING_TO_STORE"));
	}
	
	/// <summary>
	/// A retry button appears only when payments are known to be supported. A null or false
	/// IsSupported shows the message instead.
	/// </summary>
	private void OnLoadingError(String _Message)
	{
		if (this.IsNULL())
		{
			return;
		}

		m_Content.RemoveAllNodes();
		if (PaymentManager.instance.IsSupported.HasValue && PaymentManager.instance.IsSupported.Value)
		{
			UIButton.Create(m_Content, "retry", new Rect(m_Content.RectInLCS.center.x - 67f, m_Content.RectInLCS.y + 80f, 134f, 124f), Language.Get("DIALOG_RETRY_BUTTON"), UIRender.GetStyle("store_retry"), 
			() => {
				if (PaymentManager.instance.IsSupported.Value)
				{
					CreateLoader();
					PaymentManager.instance.RequestStoreTiers(m_Request, m_Content.RectInLCS, LoadingStoreTiersSuccess, OnLoadingError);
				}
			});
		}
		else
		{
			UIText.Create(m_Content, "error", new Rect(0f, 0f, m_Content.RectInLCS.width, m_Content.RectInLCS.height), _Message, UIRender.GetStyle("menu_message_label"));
		}
	}
	
	/// <summary>
	/// Chooses the detail layout by the runtime type of the active item. Other item types leave the
	/// area empty.
	/// </summary>
	private void CreateContent()
	{
		if (this.IsNULL())
		{
			return;
		}

		m_Content.RemoveAllNodes();
		if (m_ActiveItemView.Item is PaymentManager.StoreTier)
		{
			CreateStoreTierContent();
		}
		else if (m_ActiveItemView.Item is FreeItem)
		{
			CreateFreeItemContent();
		}
	}

	private List<StoreItemDesc> CreateItemsViewList(List<StoreItem> _Items)
	{
		List<StoreItemDesc> list = new List<StoreItemDesc>();
		foreach (StoreItem item in _Items)
		{
			list.Add(new StoreItemDesc(m_Skin, item));
		}

		return list;
	}

	/// <summary>
	/// Reselecting the current tile is a no-op, so its content is not rebuilt. _Index must be
	/// within m_ItemsViewList.
	/// </summary>
	private void SelectItem(int _Index)
	{
		if (m_ActiveItemView == m_ItemsViewList[_Index])
		{
			return;
		}
		m_ActiveItemView = m_ItemsViewList[_Index];
		CreateContent();

		for (int i = 0; i < m_ItemsViewList.Count; i ++)
		{
			// Views are null for tiles that CreateItem has not built yet.
			if (m_ItemsViewList[i].ActiveView.IsNotNULL())
			{
				m_ItemsViewList[i].ActiveView.gameObject.SetActive(i == _Index);
			}
			if (m_ItemsViewList[i].NormalView.IsNotNULL())
			{
				m_ItemsViewList[i].NormalView.gameObject.SetActive(i != _Index);
			}
		}
	}

	private void LoadingStoreTiersSuccess(List<PaymentManager.StoreTier> _ItemsList)
	{
		if (this.IsNULL())
		{
			return;
		}

		StatisticManager.LogTiersLoaded(_ItemsList);
		var list = new List<StoreItem>(_ItemsList.Cast<StoreItem>());

		// Free offers are fetched only for Chips and Coins pages, and only when some offer kind is
		// supported.
		if ((m_Type == UIStore.PageType.Chips || m_Type == UIStore.PageType.Coins) && (OffersManager.IsSupportOfferwall || OffersManager.IsSupportVideoOffers))
		{
			var itemType = m_Type == UIStore.PageType.Chips ? StoreItem.ItemType.Chips : StoreItem.ItemType.Coins;
			OffersManager.instance.RequestFreeOffers(
				items => {
					if (this.IsNotNULL())
					{
						if (items != null)
						{
							// Each offer is inserted at 0 in turn, so offers [A,B] before tiers
							// [T] give [B,A,T].
							foreach (StoreItem item in items)
								list.Insert(0, item);
						}
						LoadingStoreItemsSuccess(list);
					}
				},
				message => {
					if (this.IsNotNULL())
					{
						// A failed offer request still shows the tiers.
						Print.LogError(string.Format("Failed to load free offers: {0}", message));
						LoadingStoreItemsSuccess(list);
					}
				},
				itemType
			);
		}
		else
		{
			LoadingStoreItemsSuccess(list);
		}
	}

	private void LoadingStoreItemsSuccess(List<StoreItem> _ItemsList)
	{
		UpdateView(_ItemsList);
		if (m_ItemsViewList.Count > 0)
		{
			// The selector receives a copy sorted by Amount ascending, while the tiles keep the
			// unsorted order. Matching is by reference, and if nothing matches, no tile is
			// selected and the loader stays.
			List<StoreItem> tmp = new List<StoreItem>(_ItemsList);
			tmp.Sort((StoreItem x, StoreItem y) => { return x.Amount.CompareTo(y.Amount); });
			StoreItem selectItem;
			if (m_Select != null)
			{
				selectItem = m_Select(tmp);
			}
			else
			{
				selectItem = StoreItem.SelectDefaultItem(15000000L)(tmp);
			}
			for (int i = 0; i < m_ItemsViewList.Count; i ++)
			{
				if (m_ItemsViewList[i].Item == selectItem)
				{
					SelectItem(i);
				}
			}
		}
	}

	/// <summary>
	/// Populate callback for one slot. Builds the normal and active views plus overlays shared by
	/// both, such as the icon, texts, badges and tap area.
	/// </summary>
	private void CreateItem(UINode _Group, int _Index)
	{
		StoreItemDesc itemView = m_ItemsViewList[_Index];

		UIResizableNode.Create(_Group, "ResizableNode", _Group.RectInLCS, 
		(UINode _Node) =>
		{
			// With Unity's RectOffset.Add, a 146x180 node at 0,0 becomes x -5, y 3, 156 wide and
			// 187 high.
			Rect clientRect = new RectOffset(5, 5, -3, 10).Add(_Node.RectInLCS);
			itemView.NormalView = UINode.Create(_Node, "normal", _Node.RectInLCS, false);
			itemView.ActiveView = UINode.Create(_Node, "active", _Node.RectInLCS, false);

			UIStyle frameLeft = itemView.Skin.FrameLeft;
			UIStyle frameRight = itemView.Skin.FrameRight;
			// The two halves meet so that their widths sum to clientRect.width. With width 156 and
			// border 20, left is 68 wide and right starts at 68 with width 88.
			Rect frameLeftRect = new Rect(clientRect.x, clientRect.y, clientRect.width * 0.5f - frameRight.Border.left * 0.5f, clientRect.height);
			Rect frameRightRect = new Rect(clientRect.x + clientRect.width * 0.5f - frameRight.Border.left * 0.5f, clientRect.y, (clientRect.width + frameRight.Border.left) * 0.5f, clientRect.height);
			Rect frameLeftContentRect = frameLeft.RemovePaddingFromRect(frameLeftRect, UIStyleStateType.Normal);
			Rect frameRightContentRect = frameRight.RemovePaddingFromRect(frameRightRect, UIStyleStateType.Normal);
			// Spans both halves' content widths, taking x, y and height from the left half.
			Rect clientContentRect = new Rect(frameLeftContentRect.x, frameLeftContentRect.y, frameLeftContentRect.width + frameRightContentRect.width, frameLeftContentRect.height);

			// The sale backdrop covers the top 60% and is visible only for Sale badges.
			UIImage saleNode = UIImage.Create(_Node, "sale_item_bg", new Rect(clientContentRect.x, clientContentRect.y, clientContentRect.width, clientContentRect.height * 0.6f), UIRender.GetStyle("store_sale_bg"));
			saleNode.gameObject.SetActive(itemView.Item.BadgeTypeID == StoreItem.BadgeType.Sale);

			UIImage.Create(itemView.NormalView, "back", clientContentRect, itemView.Skin.FrameBack);
			UIImage.Create(itemView.NormalView, "back", clientContentRect, UIRender.GetStyle("white_pattern")).Color = new Color(0f, 0f, 0f, 0.2f);
			UIFrame.Create(itemView.NormalView, "frame", itemView.Skin.Frame.AddPaddingToRect(clientContentRect, UIStyleStateType.Normal), itemView.Skin.Frame);

			// The back is centered on a zero-size pivot so the 180° z rotation flips it in place
			// for the selected look.
			var pivotNode = UINode.Create(itemView.ActiveView, "back_pivot", new Rect(clientContentRect.center.x, clientContentRect.center.y, 0f, 0f), false);
			UIImage.Create(pivotNode, "back", new Rect(-clientContentRect.width * 0.5f, -clientContentRect.height * 0.5f, clientContentRect.width, clientContentRect.height), itemView.Skin.FrameBack);
			pivotNode.transform.Rotate(0f, 0f, 180f);
			UIFrame.Create(itemView.ActiveView, "frame_l", frameLeftRect, frameLeft);
			UIFrame.Create(itemView.ActiveView, "frame_r", frameRightRect, frameRight);

			// Centered horizontally and vertically within the height left after the 45 units
			// reserved for the title/price or free-flag text.
			UIWebImage.Create(_Node, $"image_{_Index}", 
				new Rect(
					clientContentRect.x + (clientContentRect.width - itemView.IconSize) / 2,
					clientContentRect.y + (clientContentRect.height - 45 - itemView.IconSize) / 2,
					itemView.IconSize,
					itemView.IconSize),
					AtlasManager.Instance.PrefetchGenericImage(itemView.Item.Icon, WebImageScale.DOUBLE, int.MaxValue), false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
			
			if (itemView.Item is PaymentManager.StoreTier)
			{
				UIText.Create(_Node, "title", new Rect(clientContentRect.x + 0, clientContentRect.yMax - 45, clientContentRect.width, 20f), itemView.Item.Title, itemView.Skin.ItemTitle);
				UIText.Create(_Node, "price", new Rect(clientContentRect.x + 0, clientContentRect.yMax - 25, clientContentRect.width, 20f), itemView.Item.Price, itemView.Skin.ItemPrice);
			}
			else if (itemView.Item is FreeItem)
			{
				UILabel.Create(_Node, "flag", new Rect(clientContentRect.x, clientContentRect.yMax - 45, clientContentRect.width - 10f, 36f), itemView.Item.Price, itemView.Skin.FreeFlag);
			}

			bool hasBonus = ((itemView.Item is PaymentManager.StoreTier) && (itemView.Item as PaymentManager.StoreTier).BonusCur > 0);
			// A Sale badge is drawn only for tiers. Any other non-None badge, or a tier bonus,
			// gets the generic badge.
			if (itemView.Item.BadgeTypeID == StoreItem.BadgeType.Sale)
			{
				if (itemView.Item is PaymentManager.StoreTier)
				{
					UIStoreSaleBadge.Create(_Node, "store_item_sale_badge", _Node.RectInLCS, itemView.Item as PaymentManager.StoreTier);
				}
			}
			else if (itemView.Item.BadgeTypeID != StoreItem.BadgeType.None || hasBonus)
			{
				UIStoreItemBadge.Create(_Node, "store_item_badge", clientContentRect, itemView.Item);
			}

			// Invisible button over the whole tile that captures this slot's index.
			UIButton.Create(_Node, "tap_area", _Node.RectInLCS, string.Empty, UIStyle.none, () => { SelectItem(_Index); });

			// Tiles may be built after a selection was made, so their initial visibility follows
			// the current m_ActiveItemView.
			if (itemView.ActiveView.IsNotNULL())
			{
				itemView.ActiveView.gameObject.SetActive(itemView == m_ActiveItemView);
			}

			if (itemView.NormalView.IsNotNULL())
			{
				itemView.NormalView.gameObject.SetActive(itemView != m_ActiveItemView);
			}
		});
	}

	private void UpdateView(List<StoreItem> _ItemsList)
	{
		// Populate takes the slot count, per-slot size lambdas and CreateItem as the builder.
		m_ItemsViewList = CreateItemsViewList(_ItemsList);
		m_GroupView.Populate(_ItemsList.Count, 
		(int i) => ( m_ItemsViewList[i].Width ),
		(int i) => ( m_ItemsViewList[i].Height ),
		CreateItem);
	}
	
	/// <summary>
	/// Only store tiers can be bought, and the giftee, when set, is passed to the purchase.
	/// </summary>
	private void BuyItem()
	{
		PaymentManager.StoreTier storeItem = m_ActiveItemView.Item as PaymentManager.StoreTier;
		if (storeItem != null)
		{
			StatisticManager.LogBuyButtonClicked(storeItem.ItemID);
			PaymentManager.instance.Purchase(storeItem, m_Giftee);
		}
	}

	private void CreateStoreTierContent()
	{
		PaymentManager.StoreTier storeItem = m_ActiveItemView.Item as PaymentManager.StoreTier;
		if (m_ActiveItemView == null)
		{
			return;
		}
		// The bonus row needs at least two levels and a current level above zero.
		bool hasBonus = storeItem.BonusMax > 1 && storeItem.BonusCur > 0;

		Rect contentRect = m_Content.RectInLCS;
		UIStoreTierView.Create(m_Content, "store_item", contentRect, 
			m_Skin.BuyButton, storeItem, m_PlusImageOffset, BuyItem, m_Giftee != null);

		if (hasBonus)
		{
			string bonusTitleText = Language.Get("STORE_EARN_BONUS");
			UIStyle bonusTitleStyle = UIRender.GetStyle("store_level_title");
			Vector2 bonusTitleSize = bonusTitleStyle.CalcScreenSize(bonusTitleText);
			// The bonus title sits 7 units below the tier view's rect.
			Rect bonusTitleRect = new Rect(contentRect.xMin, contentRect.yMax + 7, bonusTitleSize.x, bonusTitleSize.y);
			UIText.Create(m_Content, "level_title", bonusTitleRect, bonusTitleText, bonusTitleStyle);
			// Label i shows (i+1)*100 and is active when i+1 equals BonusCur. With BonusMax 3 and
			// BonusCur 2, it shows 100, 200 and 300, the middle one active, at title.xMax+5, +95
			// and +185.
			for (int i = 0; i < storeItem.BonusMax; i ++)
			{
				UIStyle bonusStyle = UIRender.GetStyle(i + 1 == storeItem.BonusCur ? "store_level_active" : "store_level_inactive");
				// Colour pairs differ between the VIP skin and the normal skin.
				bonusStyle.FontColor = Account.instance.EnableVipSkin ? (i + 1 == storeItem.BonusCur ? new Color32(108, 58, 0, 255) : new Color32(255, 255, 255, 80)):
					(i + 1 == storeItem.BonusCur ? new Color32(255, 255, 255, 255) : new Color32(0, 50, 93, 255)); 
				UILabel.Create(m_Content, "text", 
					new Rect(bonusTitleRect.xMax + 5 + 90 * i, contentRect.yMax - 2, 90f, 60f), 
					Utility.StringFormat(Language.Get("STORE_BONUS"), (i + 1) * 100), 
					bonusStyle);
			}
		}
	}

	private void CreateFreeItemContent()
	{
		WasOpened(m_Type);
		FreeItem freeItem = m_ActiveItemView.Item as FreeItem;
		Rect contentRect = m_Content.RectInLCS;
		// Padding is 1% of width and the center gap 5%. At width 1000, each half banner is
		// (1000-50-20)/2 = 465, the right one starts at 525, and "or" spans 45 at 477.5.
		float paddingY = contentRect.width * 0.01f;
		float paddingX = contentRect.width * 0.01f;
		float centralWidth = contentRect.width * 0.05f;

		bool videoAvailable = freeItem.VideoEnabled && OffersManager.IsSupportVideoOffers;
		bool wallAvailable = freeItem.OfferWallEnabled && OffersManager.IsSupportOfferwall;

		// Reopens the store on this page with the offer's tier preselected, and does nothing once
		// this node is gone.
		Action offerWallAction = () => {
			if (this.IsNULL()) return;
			MenuStore.Instantiate(m_Type, StoreItem.SelectItemByID(freeItem.TierID));
		};
			
		// Only the video banner receives offerWallAction. With neither option available, the area
		// stays empty.
		if (videoAvailable && wallAvailable)
		{
			UIOfferBanner.Create(m_Content, "video_offers",
				new Rect(paddingX, paddingY, (contentRect.width - centralWidth - 2 * paddingX) / 2, contentRect.height - 2 * paddingY),
				freeItem, true, offerWallAction);

			UILabel.Create(m_Content, "or", 
				new Rect((contentRect.width - centralWidth * 0.9f) / 2, 0, centralWidth * 0.9f, contentRect.height),
				Language.Get("OFFER_OR"),
				UIRender.GetStyle("offer_banner_total_text"));

			UIOfferBanner.Create(m_Content, "offers",
				new Rect((contentRect.width + centralWidth) / 2, paddingY, (contentRect.width - centralWidth - 2 * paddingX) / 2, contentRect.height - 2 * paddingY),
				freeItem, false, null);
		}
		else if (videoAvailable)
		{
			UIOfferBanner.Create(m_Content, "video_offers",
				new Rect(paddingX, paddingY, contentRect.width - 2 * paddingX, contentRect.height - 2 * paddingY),
				freeItem, true, offerWallAction);

		}
		else if (wallAvailable)
		{
			UIOfferBanner.Create(m_Content, "offers",
				new Rect(paddingX, paddingY, contentRect.width - 2 * paddingX, contentRect.height - 2 * paddingY),
				freeItem, false);
		}
	}
}
