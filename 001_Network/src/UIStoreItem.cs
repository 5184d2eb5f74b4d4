/*
 * Builds a store panel for a single tier. It holds an optional title, a 270-high content frame
 * with a loader, and a centred row of buttons, then asks PaymentManager for store tiers. On
 * success the m_Select delegate picks one tier; a UIStoreTierView replaces the loader, and the
 * Positive button is enabled and labelled. On failure the error message fills the content frame
 * instead. The node's height is set to the summed layout offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AltLinq;

public class UIStoreItem : UINode
{
	private UINode m_Loader = null;
	private UINode m_Content = null;
	private UIButton m_BuyButton;

	private PaymentManager.StoreTier m_CurrentItem;
	private StoreItem.Select m_Select;

	public static UIStoreItem Create(UINode _Group, string _ID, Rect _Rect, UIContentButton[] _Buttons, string _Title, System.Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request)
	{
		UIStoreItem dialog = UITools.CreateObject<UIStoreItem>(_Group, _ID);
		dialog.Create(_Rect, _Buttons, _Title, _ClickAction, _Select, _Request);
		return dialog;
	}

	private void Create(Rect _Rect, UIContentButton[] _Buttons, string _Title, System.Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request)
	{
		base.Create(_Rect);

		m_Select = _Select;

		float offset = 0.0f;

		CreateTitle(ref offset, _Title);
		CreateContent(ref offset);
		// CreateLoader and the tier request both read m_Content, which is set inside
		// CreateContent's frame callback, so CreateContent must run first.
		CreateLoader();
		CreateButtons(ref offset, _Buttons, _ClickAction);

		PaymentManager.instance.RequestStoreTiers(_Request, m_Content.RectInLCS, OnLoadingItemsSuccess, OnLoadingFailed);

		// bottom padding
		offset += 15;

		// Height is title + 270 content, plus 20 + 72 when buttons exist, plus 15 padding. The
		// request above was issued with the content rect before this resize.
		RectInLCS = new Rect(0, 0, RectInLCS.width, offset);
	}

	private void OnLoadingItemsSuccess(List<PaymentManager.StoreTier> _Items)
	{
		if(this.IsNULL())
		{
			return;
		}

		if(m_Select == null)
		{
			return;
		}

		// Tiers are passed to the selector as a new StoreItem list. If it returns null or a
		// non-StoreTier, the loader stays and the buy button stays disabled.
		m_CurrentItem = m_Select(new List<StoreItem>(_Items.Cast<StoreItem>())) as PaymentManager.StoreTier;
		if(m_CurrentItem == null)
		{
			return;
		}

		UpdateCurrentItem();
	}

	private void UpdateCurrentItem()
	{
		RemoveLoader();
		m_Content.RemoveAllNodes();

		// The tier view gets a null button action, so it draws no buy button of its own; buying
		// goes through m_BuyButton here.
		UIStoreTierView.Create(m_Content, "store_item", m_Content.RectInLCS, UIRender.GetStyle("store_chips_buy_button"), m_CurrentItem, Vector2.zero, null, false);

		if(m_BuyButton.IsNotNULL())
		{
			m_BuyButton.SetState(true);
			// A non-empty BuyButtonTitle from the tier wins; otherwise the localized buy text is
			// formatted with Price.
			m_BuyButton.Text = !string.IsNullOrEmpty(m_CurrentItem.BuyButtonTitle) ? m_CurrentItem.BuyButtonTitle : Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), m_CurrentItem.Price);
		}
	}

	// called by PaymentManager in case of loading items failed
	private void OnLoadingFailed(string _Msg)
	{
		if(this.IsNULL())
		{
			return;
		}

		RemoveLoader();
		m_Content.RemoveAllNodes();
		UIText.Create(m_Content, "error", new Rect(0.0f, 0.0f, m_Content.RectInLCS.width, m_Content.RectInLCS.height), _Msg, UIRender.GetStyle("menu_message_label"));
	}

	private void RemoveLoader()
	{
		// Clearing the field makes a repeated call a no-op; both the success and failure paths
		// call this.
		if(m_Loader.IsNotNULL())
		{
			m_Loader.Remove(-1.0f);
			m_Loader = null;
		}
	}

	private void CreateLoader()
	{
		m_Loader = UILoader.Create(this, "loader", m_Content.Rect, Language.Get("STORE_CONNECTING_TO_STORE"));
	}

	private void CreateTitle(ref float _Offset, string _Title)
	{
		if(string.IsNullOrEmpty(_Title))
		{
			return;
		}

		UIStyle style = UIRender.GetStyle("dialog_title");
		float height = style.CalcHeight(_Title, RectInLCS.width - style.Padding.horizontal, false) + style.Padding.vertical;

		Rect rect = new Rect(0.0f, _Offset, RectInLCS.width, height);
		UIText.Create(this, "title", rect, _Title, style);

		_Offset += height;
	}

	private void CreateContent(ref float _Offset)
	{
		Rect rect = new Rect(10, _Offset, RectInLCS.width - 20, 270);

		UIUtils.CreateInnerFrame(this, rect, (Rect _Area) => m_Content = UINode.Create(this, "content", _Area));

		_Offset += rect.height;
	}

	private void CreateButtons(ref float _Offset, UIContentButton[] _Buttons, System.Action _ClickAction)
	{
		if(_Buttons == null || _Buttons.Length == 0)
		{
			return;
		}

		float buttonWidth = 244;
		float buttonHeight = 72;

		_Offset += 20;

		float startOffset = (RectInLCS.width - buttonWidth * _Buttons.Length) * 0.5f;

		for(int i = 0; i < _Buttons.Length; ++i)
		{
			UIContentButton button = _Buttons[i];
			// Each slot is 244 wide and the row of slots is centred. The button is inset 15 on
			// each side, giving 214 × 51 placed 8 below the offset. Example: width 600 with two
			// buttons starts at 56, putting the buttons at x 71 and 315.
			Rect rect = new Rect(startOffset + 15, _Offset - 5 + 13, buttonWidth - 30, buttonHeight + 10 - 31);
			string id = string.Format("button_{0}", i);
			UIButton uiButton = UIButton.Create(this, id, rect, true, false, false, button.Text, button.Type.ToStyle(), ()=>{

				// Click order: purchase for the Positive button, then the button's own delegate,
				// then the panel-wide _ClickAction.
				if(button.Type == UIContentButton.ButtonType.Positive)
				{
					BuyItem();
				}

				if(button.Delegate != null)
				{
					button.Delegate();
				}

				if(_ClickAction != null)
				{
					_ClickAction();
				}
			});

			if(button.Type == UIContentButton.ButtonType.Positive)
			{
				m_BuyButton = uiButton;
				// Stays in state false until UpdateCurrentItem sets it true after a tier has been
				// chosen.
				uiButton.SetState(false);
			}

			startOffset += buttonWidth;
		}

		_Offset += buttonHeight;
	}

	private void BuyItem()
	{
		PaymentManager.instance.Purchase(m_CurrentItem);
	}
}
