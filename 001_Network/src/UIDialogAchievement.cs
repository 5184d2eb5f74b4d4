/*
 * Builds a modal notification for an achievement, with a window frame around a content block that
 * has an OK button. When the achievement belongs to a game other than the running one, the content
 * also gets a second button that opens that game, plus a flag with the game's name and icon. The
 * close action captures the dialog variable, which is assigned once the modal exists, so later
 * callbacks remove the finished dialog.
 */
using UnityEngine;
using System;

public class UIDialogAchievement
{
	public static string ID
	{
		get { return "UIDialogProperty_{0}"; }
	}

	public static UIDialogModal Instantiate( Achievement _Achievement )
	{
		UIDialogModal dialog = null;

		Action close = () =>
		{
			// The check guards calls made before the dialog variable is assigned or after it is
			// gone.
			if( dialog.IsNotNULL() )
			{
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(
			UIDialogGeneralTransaction.ID,
			Account.instance.DialogHolder,
			new UISize( 756, 560 ),
			_DialogRect =>
			{
				return UIWindowFrame.Create( null, "Window_NotificationDialog", _DialogRect, ( _Frame, _FrameRect ) =>
				{
					return UIDialogNotificationContent.Create( _Frame, _FrameRect, Language.Get( "ACHIEVEMENT" ).ToUpperInvariant(), null, _Achievement.Name, false, _Achievement.Descr, UIDialogNotificationContent.BannerColor.Cyan, AtlasManager.Instance.PrefetchAchievementIcon( _Achievement.Icon.ToString() ), Language.Get( "GENERAL_OK" ).ToUpperInvariant(), close, GetSecondButtonText( _Achievement.GameID ), () =>
					{
						// The second button launches the other game first and then closes this
						// dialog.
						PlayIn( _Achievement.GameID );
						close();
					}, null, GetFlagText( _Achievement.GameID ), GetFlagIconStyle( _Achievement.GameID ) ).Rect;
				}, close );
			},
			true,
			null,
			UIPriority.Dialog,
			null,
			UIDialog.BehaviourType.HideIfHidden );

		return dialog;
	}
	
	private static UIStyle GetFlagIconStyle( GameID _GameId )
	{
		// Each helper returns null for the running game or for an unknown game, so nothing
		// game-specific is passed for those cases.
		if( AppConfig.GAME_ID == _GameId )
			return null;
		GameInfo info = Account.instance.GetInfoByGameID( _GameId );
		// An icon ID of zero or below also yields no icon style.
		if( info == null || info.IconID <= 0 )
			return null;
		return AtlasManager.Instance.PrefetchGameIcon( info.IconID );
	}
	private static string GetFlagText( GameID _GameId )
	{
		if( AppConfig.GAME_ID == _GameId )
			return null;
		GameInfo info = Account.instance.GetInfoByGameID( _GameId );
		if( info == null )
			return null;
		return info.Name;
	}
	
	private static string GetSecondButtonText( GameID _GameId )
	{
		if( AppConfig.GAME_ID == _GameId )
			return null;
		GameInfo info = Account.instance.GetInfoByGameID( _GameId );
		if( info == null )
			return null;
		return Utility.StringFormat( Language.Get( "PLAY_IN" ), info.Name ).ToUpperInvariant();
	}
	
	private static void PlayIn( GameID _GameId )
	{
		// Launching the running game is skipped.
		if( _GameId == AppConfig.GAME_ID )
			return;
		Account.instance.GotoExternalApp( _GameId, null, ulong.MaxValue );
	}
}
