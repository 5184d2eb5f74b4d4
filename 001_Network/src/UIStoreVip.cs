/*
 * Builds the VIP store tab: a logo and localized description, a horizontally draggable screenshot
 * gallery picked by screen aspect, a status line with the remaining VIP days, and up to three
 * purchase buttons. DoAwake sets the aspect and loads the skin that Create then reads. Create
 * requests store tiers from PaymentManager and shows a loader in the middle button slot. When the
 * list arrives, the tiers are sorted by ItemID and turned into buttons paired with the 30, 90 and
 * 180 day labels. Disabling removes the node and flags it, and the payment callbacks return early
 * once the node is gone.
 */
using System;
using System.Collections.Generic;
using Network;
using UnityEngine;

public partial class UIStoreVip : UINode
{
	private enum AspectType
	{
		iPhone4 = 0,
		iPhone5,
		iPad
	}
	/// <summary>
	/// Matches the three button rects and the three day labels, so capping the loop here keeps both
	/// lists indexable.
	/// </summary>
	private const int MAX_ITEMS_COUNT = 3;
	/// <summary>
	/// Horizontal spacing added after each gallery screenshot.
	/// </summary>
	private const float GAP = 4f;

	private UISkin m_Skin;
	private readonly List<Rect> m_ButtonsRects = new List<Rect>();
	private UIDraggable m_ScreensView;

	private readonly string[] m_IPhone4Screens = new[]
	{
		"store_vip_screen_iphone4_3",
		"store_vip_screen_iphone4_2",
		"store_vip_screen_iphone4_1"
	};

	private readonly string[] m_IPhone5Screens = new[]
	{
		"store_vip_screen_iphone5_1",
		"store_vip_screen_iphone5_2",
		"store_vip_screen_iphone5_3"
	};
	
	private UIStoreVip.AspectType m_Aspect;

	private UINode m_Loader;

	/// <summary>
	/// Set once the node is disabled; IsNeedToBeNULL then reports true.
	/// </summary>
	private bool m_IsDestroyed;

	public static UIStoreVip Create( UINode _Parent, string _ID, Rect _Rect )
	{
		var storeVip = UITools.CreateObject< UIStoreVip >( _Parent, _ID );
		storeVip.Create( _Rect );
		return storeVip;
	}

	/// <summary>
	/// Removes the node as soon as it is disabled, then flags it as gone.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();

		Remove( 0f );

		m_IsDestroyed = true;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		
		m_Aspect = CalculateAspectType();
		m_Skin = (UISkin)Resources.Load( "Skins/StoreVip", typeof( UISkin ) );
		
		if( m_Skin == null )
		{
			Print.LogError( string.Format( "Can't load skin from path '{0}' for store VIP tab", "Skins/StoreVip" ) );
			return;
		}
		
		UIRender.ValidateSkin( m_Skin, false );
	}

	/// <summary>
	/// Clearing m_Skin first drops this reference, so UnloadUnusedAssets can release the loaded
	/// skin.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();

		m_Skin = null;
		Resources.UnloadUnusedAssets();
	}

	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	public override void Create( Rect _Rect )
	{
		base.Create( _Rect );

		var style = m_Skin.GetStyle( "store_vip_logo" );
		
		// Three button slots stacked down the right edge, 270 in from xMax, at 90, 207 and 325
		// below the top.
		m_ButtonsRects.Add( new Rect( this.RectInLCS.xMax - 270, this.RectInLCS.y + 90, 260, 90 ) );
		m_ButtonsRects.Add( new Rect( this.RectInLCS.xMax - 270, this.RectInLCS.y + 207, 260, 90 ) );
		m_ButtonsRects.Add( new Rect( this.RectInLCS.xMax - 270, this.RectInLCS.y + 325, 260, 90 ) );

		// The tiers arrive later through ProductListReceived, which may run after the tab is gone,
		// hence the checks there.
		PaymentManager.instance.RequestStoreTiers(PaymentManager.instance.VIPItemsRequest, this.RectInLCS, (_Producs) =>
		{
			this.ProductListReceived(_Producs);
		}, this.ProductListFailed);
		
		// Иконка
		UIImage.Create( this, "Logo", new Rect( this.RectInLCS.x, this.RectInLCS.y, style.SpriteSize.width, style.SpriteSize.height ), style );

		// Бенефиты
		var benefitsText = UIText.Create(
			this,
			"Description",
			new Rect( this.RectInLCS.x + 160, this.RectInLCS.y, this.RectInLCS.width - 180, 90 ),
			Utility.StringFormat( Language.Get( "STORE_VIP_DESCRIPTION" ), AppConfig.CLUB_NAME ),
			m_Skin.GetStyle( "store_vip_description" ) );
		
		UIUtils.CreateInnerFrame( this, new Rect( this.RectInLCS.x + 10, this.RectInLCS.y + 85, this.RectInLCS.width - 300, 340 ), _Area =>
		{
			this.CreateScreensGallery( this, _Area );
		} );

		// The loader occupies the middle button slot until the first buy button is built.
		m_Loader = UILoader.Create( this, "Loader", m_ButtonsRects[1], string.Empty, null );

		string statusText;

		if( Account.instance.EnableVip )
		{
			var info = (PokerPlayerInfo)Account.instance.Info;
			// Remaining whole days are the seconds left divided by seconds per day, floored, so
			// two and a half days shows 2.
			var days = (int)Math.Floor( info.VipExpires / (double)( Account.SECONDS_IN_DAY ) );
			statusText = Utility.StringFormat( Language.Get("STORE_VIP_STATUS_VIP"), days );
			
		}
		else
		{
			statusText = Language.Get("STORE_VIP_STATUS_NOT_VIP");
			
		}
		// The status line sits 20 below the node's bottom edge.
		UIText.Create( this, "VipStatus", new Rect(this.RectInLCS.x + 15, this.RectInLCS.yMax + 20, 600, 40), statusText, m_Skin.GetStyle("store_vip_status"));
	}

	private void CreateScreensGallery( UINode _Node, Rect _Rect )
	{
		m_ScreensView = UIDraggable.Create( _Node, "ScreensView", _Rect, new Vector2( 1, 0 ), true );
		UIScrollView.Create( _Node, "scroll_view", _Rect, m_ScreensView, new Vector2( 0f, 10f ), UIScrollView.Oreintation.Horizontal );

		// Картинки
		var startGapText = 2f;

		// The iPad case reuses the iPhone4 screenshot list.
		string[] currentAspectDataArray = null;
		switch( m_Aspect )
		{
			case UIStoreVip.AspectType.iPhone4:
				currentAspectDataArray = m_IPhone4Screens;
			break;
			case UIStoreVip.AspectType.iPhone5:
				currentAspectDataArray = m_IPhone5Screens;
			break;
			case UIStoreVip.AspectType.iPad:
				currentAspectDataArray = m_IPhone4Screens;
			break;
		}

		// This is only reachable if m_Aspect holds a value outside the three cases.
		if( currentAspectDataArray == null )
		{
			Print.LogError( "screenStyles is NULL" );
			return;
		}
		for (var i = 0; i < currentAspectDataArray.Length; i++)
		{
			UIStyle screenStyle;
			Rect screenRect;
			this.GetRectAndStyle( currentAspectDataArray, i, startGapText, out screenStyle, out screenRect );
			
			UIImage.Create( m_ScreensView.Movable,
				string.Format( "page_{0}", i ),
				screenRect,
				screenStyle );
			// Each image starts after the previous one plus GAP, so widths of 300 place images at
			// 2, 306 and 610.
			startGapText += (screenStyle.SpriteSize.width + GAP);
		}
		
		// The movable part is resized to enclose its images, and clipping is switched on for the
		// view.
		m_ScreensView.Movable.ApplyBoundChildRectToSelf();
		m_ScreensView.EnableAttribute( UIAttributeClipping.ID, true );
	}

	private void CreateBuyButtons( List<PaymentManager.StoreTier> _Products )
	{
		if( _Products == null )
		{
			Print.LogError( "_Products array can't be null" );
			return;
		}

		var labels = new List<string>
		{
			Utility.StringFormat( Language.Get( "STORE_VIP_X_DAYS" ), 30 ),
			Utility.StringFormat( Language.Get( "STORE_VIP_X_DAYS" ), 90 ),
			Utility.StringFormat( Language.Get( "STORE_VIP_X_DAYS" ), 180 )
		};

		// Sorts the caller's list in place by ItemID, which decides which tier gets the 30, 90 or
		// 180 day label.
		_Products.Sort( ( prod1, prod2 ) => prod1.ItemID.CompareTo( prod2.ItemID ) );
		
		for( int i = 0; i < Mathf.Min( _Products.Count, MAX_ITEMS_COUNT ); i++ )
		{
			// The loader is removed on the first pass and the null check skips it after that; with
			// no products, the loader stays.
			if (m_Loader.IsNotNULL())
    			m_Loader.Remove( -1f );

			this.CreateBuyButton( i, m_ButtonsRects[ i ], labels[ i ], _Products[ i ] );
		}
	}
	
	private void CreateBuyButton( int _Index, Rect _Rect, string _Text, PaymentManager.StoreTier _StoreItem )
	{
		var buttonStyle = m_Skin.GetStyle( "store_vip_buy_button" );
		// The content callback adds a price block inset 30 on each side and 45 down, framed by a
		// resizable inner border; clicking purchases this tier.
		var btn = UIButton.Create( this, string.Format( "BuyButton{0}", _Index ), _Rect, true, true, false, _Text, _Node =>
		{
			var innerFrameStyle = m_Skin.GetStyle( "store_vip_buy_button_inner_frame" );
			var priceBg = UIImage.Create( _Node, "BuyButtonPrice", new Rect(_Node.RectInLCS.x + 30, _Node.RectInLCS.y + 45, _Node.RectInLCS.width - 60, 35), m_Skin.GetStyle("store_vip_buy_button_inner_block") );
			var resizeNode = UIResizableNode.Create(priceBg, "ResizableNode", priceBg.RectInLCS, (_ResNode) => {
				UIImage.Create(_ResNode, "BuyButtonInnerFrame", innerFrameStyle.AddPaddingToRect(_ResNode.RectInLCS, UIStyleStateType.Normal), innerFrameStyle);
			});

			UIText.Create(priceBg, "BuyButtonPrice", priceBg.RectInLCS, _StoreItem.Price, m_Skin.GetStyle("store_vip_buy_button_price"));
		}, buttonStyle, () => PaymentManager.instance.Purchase(_StoreItem), UIButtonHoverModificator.AppearingEffect);
	}
	
	#region Private
	
	private UIStoreVip.AspectType CalculateAspectType()
	{
		// 0.05 is added before comparing, so a 16:9 ratio of about 1.778 picks iPhone5, 3:2 picks
		// iPhone4 and 4:3 picks iPad.
		var aspect = UICamera.aspect + 0.05f;

		if (aspect > 1.775f)
			return UIStoreVip.AspectType.iPhone5;

		if (aspect > 1.5f)
			return UIStoreVip.AspectType.iPhone4;

		return UIStoreVip.AspectType.iPad;
	}
	
	#endregion

	#region PaymentCallbacks
	private void ProductListReceived(List<PaymentManager.StoreTier> _Products)
	{
		// Skips all work if the node is already gone when the request completes.
		if (this.IsNULL())
			return;

		Print.Log("ProductListReceived " + _Products.Count);
		if(_Products != null)
			CreateBuyButtons(_Products);
	}

	private void ProductListFailed(string _Error)
	{
		if (this.IsNULL())
			return;
		Print.LogError("ProductListFailed "+_Error);
	}
	#endregion
}
