/*
 * Shows a player's owned property items as a collapsible tiled section, optionally followed by a
 * "buy" tile. Items are fetched from the server page by page with GetProperty packets and stored
 * in PlayerInfo.Properties. The tiling base class calls LoadContent while that list is null,
 * CreateItem for each tile and CreateLoadMore under the grid. The section is visible only while
 * Account.instance.EnableGifts is true, which is checked on enable and every frame. The Tips and
 * Buy flag bits turn on tile captions and the buy tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProperty : UIPlayerSectionTiled
{
	[Flags]
	public enum Flag : byte
	{
		Tips = 1,
		Buy = 2,
		Status = 4,
		Gift = 8,
		Role = 16,
	}
	/// <summary>
	/// Defaults to the buy tile without captions, with 62-pixel icons.
	/// </summary>
	public static UIPlayerProperty Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Table _Table = null, Flag _Flags = Flag.Buy, float _Size = 62)
	{
		UIPlayerProperty Object = UITools.CreateObject<UIPlayerProperty>(_Group, _ID);
		Object.Create(_Rect, _Profile, _Table, _Flags, _Size);
		return Object;
	}

	private Flag m_Flags;
	private Table m_Table;

	private bool EnableTips { get { return (m_Flags & Flag.Tips) != 0; } }
	private bool EnableBuyButton { get { return (m_Flags & Flag.Buy) != 0; } }

	protected override string SectionName { get { return Language.Get("PROFILE_PROPERTY"); } }
	protected override bool NeedLoad { get { return Player.Properties == null; } }
	/// <summary>
	/// The buy tile is the extra last item, so its index equals Properties.Count.
	/// </summary>
	protected override int NumItems { get { return Player.Properties.Count + (EnableBuyButton ? 1 : 0); } }
	protected override Vector2 ItemAreaSize
	{
		get
		{
			// Example: size 62 with tips gives a 90×105 cell, leaving room for the caption.
			// Without tips it gives 65×65.
			return new Vector2(ItemSize, ItemSize) + (EnableTips ? new Vector2(28, 43) : new Vector2(3, 3));
		}
	}

	protected override void DoEnable()
	{
		if (Account.instance != null)
			EnableSection = Account.instance.EnableGifts;
		base.DoEnable();
	}

	private void Update()
	{
		if (Account.instance != null)
			EnableSection = Account.instance.EnableGifts;
	}

	public void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Flag _Flags, float _Size)
	{
		Create(_Rect, _Player, _Size);
		m_Flags = _Flags;
		m_Table = _Table;

		// Для создании на 1ый раз
		EnableSection = Account.instance.EnableGifts;
	}

	protected override void UpdateVisibility(bool _Instant)
	{
		if (Player != null)
			Player.ResetProperty();
		base.UpdateVisibility(_Instant);
	}

	protected override void LoadContent()
	{
		// The first page starts at index 0 and asks for two rows' worth of items.
		GameClient.instance.Send(
			new Network.Packets.GetProperty(
				Player.ID,
				0,
				NumItemsPerLine * 2,
				(int _Start, int _Count, Property[] _Property) =>
				{
					// The reply can arrive after this widget is gone; this check keeps the
					// callback from touching a destroyed object.
					if (IsNULL(this))
						return;
					Player.Properties = new List<Property>(_Property);
					Player.PropertiesQty = _Count;
					Loading = false;
					UpdateSection(false);
				},
				(string _Message) =>
				{
					if (IsNULL(this))
						return;
					// On failure the property data is reset and loading ends, so the next redraw
					// can request it again.
					Player.ResetProperty();
					Loading = false;
					UpdateSection(false);
				}
			)
		);
	}

	protected override void CreateItem(int _Index, float _xOffset, float _yOffset)
	{
		float xOffset = _xOffset;

		// I1 is the icon, centred horizontally in the cell. I2 is a 40-high caption strip 3 pixels
		// below it. I3 is the box around both. Example: a cell width of 90 with size 62 puts the
		// icon 14 in.
		Rect I1 = new Rect(xOffset + (ItemAreaSize.x - ItemSize) * 0.5f, _yOffset, ItemSize, ItemSize);
		Rect I2 = new Rect(
			xOffset,
			_yOffset + 3 + ItemSize,
			ItemAreaSize.x,
			40
		);
		Rect I3 = Rect.MinMaxRect(
			Mathf.Min(I1.xMin, I2.xMin),
			Mathf.Min(I1.yMin, I2.yMin),
			Mathf.Max(I1.xMax, I2.xMax),
			Mathf.Max(I1.yMax, I2.yMax)
		);
		// Both rects are made relative to I3, because they become children of the node placed at
		// I3.
		I1.x -= I3.x;
		I1.y -= I3.y;
		I2.x -= I3.x;
		I2.y -= I3.y;

		if (_Index < Player.Properties.Count)
		{
			Property PlayerProperty = Player.Properties[_Index];
			ShopItem PropertyToAdd = ShopManager.instance.GetItemByTypeID(PlayerProperty.TypeID);
			// Items whose type ID is not found in the shop produce no tile, and that grid slot
			// stays empty.
			if (PropertyToAdd != null)
			{
				UINode UIViewTableProperty = UINode.Create(Group, "property_" + _Index, I3, false);

				string TextureName = PropertyToAdd.Icon.ToString();
				UIWebImage.Create(UIViewTableProperty, "property_image_" + _Index, I1, AtlasManager.Instance.PrefetchStoreItemIcon(TextureName), true, true);

				if (PlayerProperty.IsDailyBonus)
				{
					UIImage.Create(UIViewTableProperty, "daily_bonus_" + _Index.ToString(), new Rect(I1.xMax - 15, I1.yMin + 15, 0, 0), UIRender.GetStyle("daily_bonus_gift_badge"));
				}

				UIButton.Create(
					UIViewTableProperty,
					"property_button_" + _Index,
					I1,
					string.Empty,
					UIRender.GetStyle("button_shadow_hover"),
					() =>
					{
						UIDialogProperty.Instantiate(
							PropertyToAdd,
							PlayerProperty,
							Player,
							() =>
							{
								UpdateSection(false);
							}
						);
					},
					UIButtonHoverModificator.AppearingEffect
				);

				if (EnableTips)
				{
					UIText.Create(UIViewTableProperty, "property_tips_" + _Index, I2, PropertyToAdd.Name, UIRender.GetStyle("profile_achiev"));
				}
			}
		}
		else
		{
			UINode UIViewTableProperty = UINode.Create(Group, "property_" + _Index, I3, false);
			UIButton.Create(
				UIViewTableProperty,
				"button_buyproperty",
				I1,
				string.Empty,
				UIRender.GetStyle("menu_buy_property"),
				() =>
				{
					// Gift recipients: the viewed player first, then every table player who is
					// seated and is not the viewed player.
					List<PlayerInfo> Players = new List<PlayerInfo>();
					Players.Add(Player);
					if (IsNotNULL(m_Table))
						foreach (var _Player in m_Table.Players)
							if (_Player != null && !_Player.Leave && Player != _Player.Info)
								Players.Add(_Player.Info);

					UIDialogShop.Instantiate(
						Players.ToArray(),
						ShopClassType.Property,
						(Property _Property) =>
						{
							UpdateSection(false);
						},
						false
					);
				},
				UIButtonHoverModificator.DarkeningEffect
			);

			if (EnableTips)
			{
				UIText.Create(UIViewTableProperty, "label_buyproperty", I2, Language.Get("SHOP_BUY_MORE"), UIRender.GetStyle("profile_achiev"));
			}
		}
	}

	protected override void CreateLoadMore(ref float _yOffset)
	{
		// Shown only when the server reported more items than are loaded and at least one column
		// fits.
		if (Player.Properties != null && Player.Properties.Count < Player.PropertiesQty && NumItemsPerLine != 0)
		{
			string LoadMoreCaption = Language.Get("GENERAL_LOAD_MORE_BUTTON");
			UIStyle Style = UIRender.GetStyle("menu_lite_button");
			Vector2 LoadMoreSize = Style.CalcScreenSize(Style.CalcSize(LoadMoreCaption));
			// The button height is fixed at 52, whatever the measured text size.
			LoadMoreSize.y = 52;

			UIButton.Create(
				Group,
				"button_more",
				new Rect((RectInLCS.width - LoadMoreSize.x) * 0.5f, _yOffset, LoadMoreSize.x, LoadMoreSize.y),
				LoadMoreCaption,
				Style,
				() =>
				{
					// The section is redrawn in loading state first, so the loader replaces this
					// button before the request goes out.
					Loading = true;
					UpdateSection(false);
					GameClient.instance.Send(
						new Network.Packets.GetProperty(
							Player.ID,
							Player.Properties.Count,
							NumItemsPerLine * 2,
							(int _Start, int _Count, Property[] _Property) =>
							{
								if (IsNULL(this))
									return;
								// If the list was reset while the request was pending, the page is
								// discarded.
								if (Player.Properties != null)
								{
									Player.AddProperty(_Property);
									Player.PropertiesQty = _Count;
								}
								Loading = false;
								UpdateSection(false);
							},
							(string _Message) =>
							{
								if (IsNULL(this))
									return;
								Loading = false;
								UpdateSection(false);
							}
						)
					);
				}
			);
			_yOffset += LoadMoreSize.y;
		}
	}
}
