/*
 * Builds the store terms page: an inner frame around the node that holds an HTML view of the given
 * URL.
 */
using UnityEngine;

// Страница платежного соглашения в магазине
class UIStoreTerms : UINode
{
	public static UIStoreTerms Create( UINode _Parent, string _ID, Rect _Rect, string _TermsURL )
	{
		var node = UITools.CreateObject< UIStoreTerms >( _Parent, _ID );
		node.Create( _Rect, _TermsURL );
		
		return node;
	}
	
	public void Create( Rect _Rect, string _URL )
	{
		base.Create( _Rect );
		
		// Рамка
		UIUtils.CreateInnerFrame( this, RectInLCS, _Area =>
		{
			// The view is inset 10 units from each side of the frame's area.
			UIHtmlPage.Create( this, "view", new Rect( _Area.x + 10, _Area.y, _Area.width - 20, _Area.height ), _URL, true );
		});
	}
}
