/*
 * Gift slot that shows either a default gift button or the gift currently set on a profile. The
 * caller's delegate supplies the current Property. Update runs each frame and once at the end of
 * Create; it looks the property up in the shop and switches between the default button and the
 * current-gift container. It also mirrors the icon when flipping is allowed and reloads the icon
 * when the property object changes. With gifts disabled on the account, both parts are hidden.
 */
using UnityEngine;

public class UIPlayerGift : UINode {
    public delegate Property         PrefetchGift();
    
    private PrefetchGift    m_GetPropertyDelegate;
	private UINode          m_DefGift;
	private UINode          m_CurGift;
    private UIWebImage      m_CurGiftImage;
	private bool            m_Flip;
    private System.Action   m_OnClick;
	/// <summary>
	/// Last property seen, compared by reference to decide when to reload the icon.
	/// </summary>
	private Property		m_PrevPropertyValue;

    public UIPlayerGift() : base() {}

	public static UIPlayerGift Create(UINode _Group, string _ID, Rect _Rect, 
            PrefetchGift _GetPropertyDelegate, System.Action _OnClick, bool _Flip = false, bool _EnableGiftButton = true) {
        UIPlayerGift inst = UITools.CreateObject<UIPlayerGift>(_Group, _ID);
		inst.Create(_Rect, _GetPropertyDelegate, _OnClick, _Flip, _EnableGiftButton);
        return inst;
	}

    public static UIStyle GiftStyle {
        get {
            return AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_gift_hd") : UIRender.GetStyle("game_opponent_gift");
        }
    }

    public bool Flip {
        get {return m_Flip;}
        set {m_Flip = value;}
    }

    void Update() {
		// Both parts start visible only if gifts are enabled; when the delegate is null they keep
		// that value.
		bool showCurGift = Account.instance.EnableGifts;
		bool showDefGift = Account.instance.EnableGifts;

        if (m_GetPropertyDelegate != null && Account.instance.EnableGifts) {
            Property p = m_GetPropertyDelegate();
			ShopItem item = p != null ? ShopManager.instance.GetItemByTypeID(p.TypeID) : null;
			// An item missing from the shop counts as flippable.
			bool itemFlippable = item == null ? true : item.Flippable;

            if (m_CurGift.IsNotNULL()) {
				// The current gift shows only when the property maps to a shop item, and the
				// default button only when it does not.
				showCurGift = item != null;

                if (item != null) {
                    ChangeReflectType(m_Flip && itemFlippable ? UIReflectType.X : UIReflectType.None);
				}
			}

			if (m_DefGift.IsNotNULL()) {
				showDefGift = item == null;
			}

			if (m_CurGiftImage.IsNotNULL()) {
				Property curProperty = m_GetPropertyDelegate();
				// The comparison is by reference, so a new Property object reloads the icon even
				// if its content is the same.
				if (curProperty != m_PrevPropertyValue) {
					m_PrevPropertyValue = curProperty;
					m_CurGiftImage.ImageRequest = GetImageRequst();
				}
			}
		}

        if(m_CurGift.IsNotNULL()) m_CurGift.gameObject.SetActive(showCurGift);
        if(m_DefGift.IsNotNULL()) m_DefGift.gameObject.SetActive(showDefGift);
    }


    void ChangeReflectType(UIReflectType _ReflectType) {
        // Acts only on an actual change. The property is recorded so that Update does not request
        // the icon a second time.
        if(m_CurGiftImage.IsNotNULL() && _ReflectType != m_CurGiftImage.ReflectType) {
            m_CurGiftImage.ChangeReflectType(_ReflectType);
			m_PrevPropertyValue = m_GetPropertyDelegate();
			m_CurGiftImage.ImageRequest = GetImageRequst();
			
        }
    }

	/// <summary>
	/// Returns null when no property is set or its type is not in the shop; otherwise it prefetches
	/// the item's icon.
	/// </summary>
	private UIStyle GetImageRequst() {
		Property curProperty = m_GetPropertyDelegate();
		if (curProperty != null) {
			ShopItem item = ShopManager.instance.GetItemByTypeID(curProperty.TypeID);
			if (item != null) {
				return AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon);
			} else {
				return null;
			}
		} else {
			return null;
		}
	}

    private void Create(Rect _Rect, PrefetchGift _GetPropertyDelegate, System.Action _OnClick, bool _Flip, bool _EnableGiftButton) {
		base.Create(_Rect);

        m_GetPropertyDelegate = _GetPropertyDelegate;
        m_OnClick = _OnClick;
		m_Flip = _Flip;

		if (_EnableGiftButton) {
			m_DefGift = UIButton.Create(
				_Group: this, 
				_ID: "defgift", 
				_Rect: RectInLCS, 
				_Text: string.Empty,
				_Style: GiftStyle,
				_Action: () => {
					if (m_OnClick != null) {
						m_OnClick();
					} else {Print.LogError("m_OnClick is null!");}
				},
				_HoverModificator: UIButtonHoverModificator.DarkeningEffect
			);
		}

		m_CurGift = UINode.Create(this, "current_gift_container", RectInLCS, false);

		m_CurGiftImage = UIWebImage.Create(
            _Parent: m_CurGift, 
            _ID: "curgift", 
            _Rect: RectInLCS,
			_Request: GetImageRequst(),
			_AutoSize: false, 
			_AutoSizeAtFirstUpdateOnly: true, 
			_ScaleMode: UIScaleMode.PixelPerfect,
			_ReflectType: m_Flip ? UIReflectType.X : UIReflectType.None
		);

		Property prop = m_GetPropertyDelegate();
		// The daily bonus badge is added only here, based on the property at creation time. Its
		// zero-size rect sits 4 units left of the right edge and 4 units past yMin.
		if (prop != null && prop.IsDailyBonus) {
			UIImage.Create(
					_Group: m_CurGift, 
					_ID: "daily_bonus_badge", 
					_Rect: new Rect(RectInLCS.xMax-4, RectInLCS.yMin+4, 0, 0), 
					_Style: UIRender.GetStyle("daily_bonus_gift_badge")
				);
		}

		if (_EnableGiftButton) {
			// An unstyled button over the current gift gives it the same click action as the
			// default button.
			UIButton.Create(
				_Group: m_CurGift, 
				_ID: "button_buygift", 
				_Rect: RectInLCS,
				_Text: string.Empty,
				_Style: UIStyle.none, 
				_Action: () => {
					if (m_OnClick != null) {
						m_OnClick();
					}
				}
			);
		}

		// Sets visibility once before the first frame.
		Update();
    }
}
