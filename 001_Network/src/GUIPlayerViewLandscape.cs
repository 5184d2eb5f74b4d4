/*
 * Landscape layout for the player panel: the avatar is a square as tall as the panel after a fixed
 * offset, with name and money in thirds of the height to its right. Create sets the 220x80
 * defaults and the landscape background before handing over to the base Create, which uses them to
 * build the view.
 */
using UnityEngine;

public abstract class GUIPlayerViewLandscape : GUIPlayerView {
	
	public static float DEFAULT_WIDTH { get { return 220.0f; } }
	public static float DEFAULT_HEIGHT { get { return 80.0f; } }
	public static float DEFAULT_AVATAR_OFFSET { get { return 20.0f; } }
	
	protected override Rect NameRect { get { 
			var avatarRect = AvatarRect;
			return new Rect (avatarRect.xMax, 0.0f, RectInLCS.width - avatarRect.xMax, RectInLCS.height / 3.0f);
		} }
	
	protected override Rect AvatarRect {
		get {
			// Uses the unscaled default offset, unlike the portrait layout.
			return new Rect (m_DefaultAvatarOffset, 0, RectInLCS.height, RectInLCS.height);
		}
	}
	
	protected override Rect MoneyRect { get { 
			var avatarRect = AvatarRect;
			return new Rect (avatarRect.xMax, NameRect.yMax, RectInLCS.width - avatarRect.xMax, RectInLCS.height / 3.0f);
		} }
	
	protected void Create (Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation) {
		m_DefaultWidth = DEFAULT_WIDTH;
		m_DefaultHeight = DEFAULT_HEIGHT;
		m_DefaultAvatarOffset = DEFAULT_AVATAR_OFFSET;
		
		m_BackgroundStyle = UIRender.GetStyle("game_opponent_area_landscape_hd");
		
		base.Create (_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, true);
	}
}
