/*
 * Shows a modal asking whether to remove a friend. Confirming sends a RemoveBuddy packet behind a
 * processing indicator, and only success forces a refresh of the friend list. No result dialog is
 * shown.
 */
using ExtensionMethods;
using UnityEngine;

public class UIDialogBuddyRemove
{
	public static string ID
	{
		get { return "UIDialogBuddyRemove"; }
	}

	public static UIDialogModal Instantiate( PlayerInfo _Friend )
	{
		UIDialogModal _Dialog = null;
		System.Action _Close = () =>
		{
			if( _Dialog.IsNotNULL() )
			{
				_Dialog.Remove();
			}
		};
		_Dialog = UIDialogModal.Instantiate( ID, new UISize( 740, 100 ), ( _DialogRect ) =>
		{
			return UIWindowFrame.Create(
				null,
				"window_buddy",
				_DialogRect,
				( _Frame, _FrameRect ) =>
				{
					var content = UIBuddy.Create( _Frame, "frame_buddy", _FrameRect, _Friend, Utility.StringFormat( Language.Get( "FRIENDS_DIALOG_REMOVE_TEXT" ), _Friend.Nick ), Language.Get( "FRIENDS_DIALOG_REMOVE_BUTTON" ), () =>
					{
						// FRIENDS REMOVE FROM SERVER
						UIProcessing.Instantiate();
						// All three callbacks hide the indicator; the error text is not shown to
						// the user.
						GameClient.instance.Send( new Network.Packets.RemoveBuddy( _Friend.ID, () =>
						{
							UIProcessing.DestroyInstance();
							FriendManager.instance.RefreshFriends( true );
						}, _Error =>
						{
							UIProcessing.DestroyInstance();
						}, () =>
						{
							UIProcessing.DestroyInstance();
						} ) );
					}, _Close, UIContentButton.ButtonType.Negative );
					return content.Rect;
				},
				_Close );
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden );
		return _Dialog;
	}
}
