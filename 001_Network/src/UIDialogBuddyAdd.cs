/*
 * Shows a modal asking whether to send a friend request to a player. Confirming shows a processing
 * indicator and sends an AddBuddy packet. When the packet finishes, the indicator is hidden and a
 * text dialog reports either success or the error text.
 */
using ExtensionMethods;
using UnityEngine;

public class UIDialogBuddyAdd
{
	public static string ID
	{
		get { return "UIDialogBuddyAdd"; }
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
					var content = UIBuddy.Create( _Frame, "frame_buddy", _FrameRect, _Friend, Utility.StringFormat( Language.Get( "FRIENDS_DIALOG_ADD_TEXT" ), _Friend.Nick ), Language.Get( "FRIENDS_DIALOG_ADD_BUTTON" ), () =>
					{
						// The indicator opens before sending, and each of the packet's three
						// callbacks destroys it, so it closes whatever the outcome.
						UIProcessing.Instantiate();
						GameClient.instance.Send( new Network.Packets.AddBuddy( _Friend.ID, () =>
						{
							UIProcessing.DestroyInstance();
							UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "REQUEST_SUCCESS_DIALOG_TITLE" ), Language.Get( "PACKET_CODE_ADD_BUDDY_1" ), true, UIDialog.BehaviourType.HideIfHidden, true );
						}, _Error =>
						{
							UIProcessing.DestroyInstance();
							UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "REQUEST_FAILURE_DIALOG_TITLE" ), _Error, true, UIDialog.BehaviourType.HideIfHidden, false );
							// Failures are also logged to statistics under a fixed key.
							StatisticManager.LogErrorMessage( "ERROR_ADD_FRIEND" );
						}, () =>
						{
							UIProcessing.DestroyInstance();
						} ) );
					}, _Close, UIContentButton.ButtonType.Positive );
					return content.Rect;
				},
				_Close );
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden );
		return _Dialog;
	}
}
