/*
 * Builds a corner badge for a store item: a sprite chosen by the item's badge type, with one or
 * two lines of label text on a pivot rotated 45 degrees. Best-price and most-popular items get
 * fixed localized titles, and bonus tiers get a yellow badge showing the bonus value times 100.
 * Items with neither get an empty node. Style, text and text style are each decided by a separate
 * switch on BadgeTypeID, so a new badge type has to be added to all three.
 */
using UnityEngine;

// Значек со скидкой на элемент магазина
[AddComponentMenu("GUI/Scripts/StoreItemBadge")]
public class UIStoreItemBadge : UINode
{
	#region Create

	/// <summary>
	/// Creates the component through UITools and then fills it in, so callers get a node even when
	/// no badge applies.
	/// </summary>
	public static UIStoreItemBadge Create( UINode _Group, string _ID, Rect _Rect, StoreItem _StoreItem )
	{
		var badge = UITools.CreateObject< UIStoreItemBadge >( _Group, _ID );
		badge.Create( _Rect, _StoreItem );
		
		return badge;
	}

	private void Create( Rect _Rect, StoreItem _StoreItem )
	{
		base.Create( _Rect );
		
		// Значек
		var badgeStyle = GetBadgeStyle( _StoreItem );
		// A null style means the item has no badge type and no bonus, so the node stays empty.
		if( badgeStyle == null )
			return;
		
		// The badge is right-aligned inside the node, because its x is the local xMax minus the
		// sprite width.
		var rectBadge = new Rect( RectInLCS.xMax - badgeStyle.SpriteSize.width, -2F / UICamera.pixelSize, badgeStyle.SpriteSize.width, badgeStyle.SpriteSize.height );
		
		UIImage.Create( this, "badge", rectBadge, badgeStyle );
		
		// Названия
		var uiParent = UINode.Create( this, "pivot", new Rect( rectBadge.x + 102, rectBadge.y + 27, 0, 0 ), false );
		// Every label created under this pivot is tilted 45 degrees around the z axis.
		uiParent.transform.eulerAngles = new Vector3( 0F, 0F, 45F );
		
		// The text is split on newlines with empty pieces dropped, so "A\n\nB" gives two lines and
		// an empty string gives none.
		var texts = GetText( _StoreItem ).Split( new []{ '\n' }, System.StringSplitOptions.RemoveEmptyEntries );
		var textStyle = GetTextStyle( _StoreItem );
		
		if( texts.Length == 1 )
		{
			UIText.Create( uiParent, "text", new Rect( -29, -10, 58, 24 ), texts[ 0 ], textStyle ).DisablePixelPerfect();
		}
		else if( texts.Length == 2 )
		{
			// Each line gets a style fitted to its own box, 43 or 72 wide and 14 high, minus the
			// style padding.
			var textStyle0 = textStyle.GetFitStyle( texts[ 0 ], 43 - textStyle.Padding.horizontal, 14 - textStyle.Padding.vertical );
			var textStyle1 = textStyle.GetFitStyle( texts[ 1 ], 72 - textStyle.Padding.horizontal, 14 - textStyle.Padding.vertical );

			textStyle0.Alignment = TextAnchor.LowerCenter;
			textStyle1.Alignment = TextAnchor.UpperCenter;
			
			// Both lines then share the smaller fitted size plus 2, so fitted sizes of 11 and 13
			// give 13 for both.
			textStyle0.FontSize = textStyle1.FontSize = Mathf.Min( textStyle0.FontSize, textStyle1.FontSize ) + 2;
			
			UIText.Create( uiParent, "text0", new Rect( -21, -12, 43, 14 ), texts[ 0 ], textStyle0 ).DisablePixelPerfect();
			UIText.Create( uiParent, "text1", new Rect( -36, 2, 72, 14 ), texts[ 1 ], textStyle1 ).DisablePixelPerfect();
		}
		else
		{
			// Reached for zero lines or for three or more; the badge image stays, but no label is
			// drawn.
			Print.LogWarning( "Incorrect text for store badge: " + GetText( _StoreItem ) );
		}
	}
	
	#endregion

	#region Private

	/// <summary>
	/// Returns green for best price, red for most popular, yellow for a bonus tier with a positive
	/// bonus, and null otherwise.
	/// </summary>
	private UIStyle GetBadgeStyle( StoreItem _Item )
	{
		switch( _Item.BadgeTypeID )
		{
			case StoreItem.BadgeType.BestPrice:   return UIRender.GetStyle( "store_badge_green" );
			case StoreItem.BadgeType.MostPopular: return UIRender.GetStyle( "store_badge_red" );
			default:
				if( BonusValue( _Item ) > 0 )
					return UIRender.GetStyle( "store_badge_yellow" );
				break;
		}
		
		return null;
	}
	
	private string GetText( StoreItem _Item )
	{
		switch( _Item.BadgeTypeID )
		{
			case StoreItem.BadgeType.BestPrice:   return Language.Get( "BADGE_TITLE_BESTPRICE" );
			case StoreItem.BadgeType.MostPopular: return Language.Get( "BADGE_TITLE_MOSTPOPULAR" );
		}
		
		int bonusValue = BonusValue( _Item );
		
		// A bonus of 2 is formatted as 200 into the localized bonus template.
		if( bonusValue > 0 )
			return Utility.StringFormat( Language.Get( "STORE_BONUS" ), bonusValue * 100 );
		
		return string.Empty;
	}
	
	/// <summary>
	/// Both fixed-title badges share one title style, and bonus badges reuse the yellow style for
	/// their text.
	/// </summary>
	private UIStyle GetTextStyle( StoreItem _Item )
	{
		switch( _Item.BadgeTypeID )
		{
			case StoreItem.BadgeType.BestPrice:
			case StoreItem.BadgeType.MostPopular:
				return UIRender.GetStyle( "store_badge_title" );
			default:
				if( BonusValue( _Item ) > 0 )
					return UIRender.GetStyle( "store_badge_yellow" );
				break;
		}
		
		return null;
	}
	
	/// <summary>
	/// Only a StoreTier whose badge type is Bonus contributes BonusCur; any other item, including a
	/// plain StoreItem, yields 0.
	/// </summary>
	private int BonusValue( StoreItem _Item )
	{
		var tier = _Item as PaymentManager.StoreTier;

		if( tier != null && tier.BadgeTypeID == StoreItem.BadgeType.Bonus )
			return tier.BonusCur;

		return 0;
	}

	#endregion
}
