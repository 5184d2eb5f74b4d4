/*
 * Opens a modal purchase dialog for a shop item and its target players, with an ID formatted from
 * the item's type ID; type 7 gives "UIDialogBuy_7". Success passes the resulting property to the
 * optional callback, and failure passes its flag to the other. Both then close the dialog.
 */
using ExtensionMethods;
using UnityEngine;

public class UIDialogBuy
{
	public static string ID
	{
		get { return "UIDialogBuy_{0}"; }
	}

	public static UIDialogModal Instantiate( ShopItem _Gift, PlayerInfo[] _Targets, System.Action<Property> _Success = null, System.Action<bool> _Failed = null )
	{
		UIDialogModal _Dialog = null;
		System.Action _Close = () =>
		{
			if( _Dialog.IsNotNULL() )
			{
				_Dialog.Remove();
			}
		};
		_Dialog = UIDialogModal.Instantiate( string.Format( ID, _Gift.TypeID ), new UISize( 360, 332 ), ( _DialogRect ) =>
		{
			return UIWindowFrame.Create(
				null,
				"window_buy",
				_DialogRect,
				( _Frame, _FrameRect ) =>
				{
					var content = UIItemBuy.Create( _Frame, "frame_buy", _FrameRect, _Gift, _Targets, ( _Property ) =>
					{
						if( _Success != null )
							_Success( _Property );
						_Close();
					}, ( _OpenStore ) =>
					{
						if( _Failed != null )
							_Failed( _OpenStore );
						_Close();
					} );
					return content.Rect;
				},
				_Close );
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden );
		return _Dialog;
	}
}
