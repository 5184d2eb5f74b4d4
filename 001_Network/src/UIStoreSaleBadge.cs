/*
 * Builds the sale banner for a chip tier. It draws a background wider than the node on both sides
 * and, inside that background's padding, the localized sale text with the tier's bonus times 100.
 */
using UnityEngine;

// Значек со скидкой на жетоны
[AddComponentMenu("GUI/Scripts/StoreSaleBadge")]
public class UIStoreSaleBadge : UINode
{
	#region Create

	public static UIStoreSaleBadge Create( UINode _Group, string _ID, Rect _Rect, PaymentManager.StoreTier _StoreItem )
	{
		var priceSaleDone = UITools.CreateObject< UIStoreSaleBadge >( _Group, _ID );
		priceSaleDone.Create( _Rect, _StoreItem );
		
		return priceSaleDone;
	}

	private void Create( Rect _Rect, PaymentManager.StoreTier _StoreItem )
	{
		base.Create( _Rect );
		
		// Значек
		var styleBG = UIRender.GetStyle( "store_sale_badge_item_bg" );
		// The background overhangs each side by the style's left border minus 4, so a border of 10
		// gives an x of -6 and a width 12 larger.
		var leftExt = styleBG.Border.left - 4;
		var rectBG = new Rect( -leftExt, 4, RectInLCS.width + leftExt * 2, 54 );

		UIImage.Create( this, "badge_frame", rectBG, UIRender.GetStyle( "store_sale_badge_item_bg" ) );

		// Процент
		var text = Utility.StringFormat( Language.Get( "STORE_SALES_BONUS" ), _StoreItem.BonusCur * 100 );

		var styleText = UIRender.GetStyle( "store_sale_badge_item_text" );
		UIText.Create( this, "store_sale_badge_item_text", styleBG.Padding.Remove( rectBG ), text, styleText );
	}

	#endregion
}
