/*
 * Shows a player's chat message as a speech balloon that follows that player's seat on the table.
 * ProcessMessage trims the text to three rows within 350 units and measures it. It then stores an
 * arrow offset and a window rect, both computed from the balloon style. Update reads WindowRect
 * and m_MaxWidth each frame to place the balloon beside the rect the table reports for the player,
 * or moves it off screen when none is reported. The balloon style picks the background and text
 * styles. It comes from the players animator on event-based tables, and otherwise defaults to
 * centred with the orientation given at creation.
 */
using UnityEngine;

public class GUIPlayerChatView : GUIChatView
{
    private PlayerBase m_Player;
    private float m_MaxWidth;
    private PlayerChatViewOrientation m_DefaultValign;

	/// <summary>
	/// Applied as Offset when the table has no rect for the player, pushing the balloon out of view
	/// without deactivating it.
	/// </summary>
	private static Vector2 OFFSCREEN_OFFSET = new Vector2(-1000.0f, -1000.0f);
    /// <summary>
    /// Maximum number of text rows ProcessMessage keeps when it passes the message to
    /// Utility.ShortenString.
    /// </summary>
    private static int ROW_COUNT = 3;

	public enum BaloonAlign {
		CENTER, LEFT, RIGHT,
	}

	public enum PlayerChatViewOrientation {
		ArrowOnTop, ArrowOnBottom,
	}

	/// <summary>
	/// Pair of horizontal alignment and arrow orientation; both setters are private, so the values
	/// are fixed at construction.
	/// </summary>
	public class BaloonStyle {
		public BaloonStyle (BaloonAlign _Align, PlayerChatViewOrientation _Valign) {
			Align = _Align;
			Valign = _Valign;
		}
		
		public BaloonAlign Align { get; private set; }
		public PlayerChatViewOrientation Valign { get; private set; }
	}

	/// <summary>
	/// Runs Create right after creating the node, so the player and default orientation are set
	/// before the first Update.
	/// </summary>
	public static GUIPlayerChatView Instantiate (UINode _Group, Table _Table, PlayerBase _Player, PlayerChatViewOrientation _Orientation = PlayerChatViewOrientation.ArrowOnTop) {
		GUIPlayerChatView chatView = UITools.CreateObject <GUIPlayerChatView>(_Group, "PlayerChatView");
		chatView.Create(_Table, _Player, _Orientation);
		return chatView;
	}

	/// <summary>
	/// Each style getter calls GetStyle anew, so the sprite follows the seat's orientation at the
	/// moment it is read.
	/// </summary>
	protected override UIStyle RightStyle {
		get {
			var style = GetStyle();
			if (style.Valign == PlayerChatViewOrientation.ArrowOnTop) {
				return UIRender.GetStyle("game_chat_message_right_top_bg");
			}
			return UIRender.GetStyle("game_chat_message_right_bot_bg");
		}
	}

	protected override UIStyle LeftStyle {
		get {
			var style = GetStyle();
			if (style.Valign == PlayerChatViewOrientation.ArrowOnTop) {
				return UIRender.GetStyle("game_chat_message_left_top_bg");
			}
			return UIRender.GetStyle("game_chat_message_left_bot_bg");
		}
	}
	
	protected override UIStyle TextStyle {
		get {
			var style = GetStyle();
			if (style.Valign == PlayerChatViewOrientation.ArrowOnTop) {
				return UIRender.GetStyle("game_chat_player_text_top");
			}
			return UIRender.GetStyle("game_chat_player_text_bot");
		}
	}
	
	public void Create (Table _Table, PlayerBase _Player, PlayerChatViewOrientation _Orientation) {
		Create(_Table);
		m_Player = _Player;
        m_DefaultValign = _Orientation;
	}
	
	protected override void Update () {
		base.Update();
		if (ExtensionUINode.IsNotNULL(m_Table) && Active) {
			Rect viewRect = new Rect();
			// GetRectForPlayer fills viewRect by ref and reports whether the player has a rect;
			// false sends the balloon off screen.
			if (ExtensionUINode.IsNotNULL(m_Table) && m_Table.GetRectForPlayer(m_Player, ref viewRect)) {
                float ls = transform.lossyScale.x;
				Vector3 newPos = transform.position;
                // Centres the m_MaxWidth-wide area on the player's rect in world units, then
                // shifts it by the scaled WindowRect.x. Example: lossy scale 1, max width 350,
                // rect width 120 and WindowRect.x 20 give x = rect.x - (115 - 20) = rect.x - 95.
                newPos.x = viewRect.x - ((m_MaxWidth * ls - viewRect.width) * 0.5f - WindowRect.x * ls);
				// Vertical position is the rect's y plus a fixed 15-unit gap and WindowRect.y,
				// both scaled by the y lossy scale.
				newPos.y = viewRect.y + (15f + WindowRect.y) * transform.lossyScale.y;
				transform.position = newPos;
			} else {
				Offset = OFFSCREEN_OFFSET;
			}
		}
	}

	public override void ProcessMessage (ChatText _Text) {
		// With chat blocking on for the account, the message is dropped entirely: no sound and no
		// base processing.
		if (_Text != null && !Account.instance.EnableBlockChat) {
			// m_MaxWidth is only set here, so Update's centring works with 0 until the first
			// message arrives.
			m_MaxWidth = 350f;
			var style = GetStyle();
			// убираем лишние строки
			m_Message = Utility.ShortenString(_Text.Text, ROW_COUNT, m_MaxWidth, TextStyle);
			Vector2 msgSize = CalcMessageSize(m_Message, m_MaxWidth);

			// m_MaxWidth must already be set here, because GetWindowRect centres the message
			// within it.
			ArrowOffset = GetArrowOffset(style, msgSize);
			WindowRect = GetWindowRect(style, msgSize);

			SoundManager.instance.PlayCommonSfx("MsgIn", -1.0f);

			base.ProcessMessage(_Text);
		}
	}

	/// <summary>
	/// Returns the arrow's x inside the balloon: half the message width minus 12, then pushed
	/// toward the aligned side. Example: a 200-wide message gives 88 for CENTER, 88 - 100 = -12 for
	/// RIGHT, and 88 + 100 - (sprite width - 12) for LEFT.
	/// </summary>
	private float GetArrowOffset (BaloonStyle _Style, Vector2 _MsgSize) {
		float offset = -12.0f;
		float common = Mathf.Round(_MsgSize.x * 0.5f) + offset;

		float leftAR = RightStyle.GetSpriteSize(UIStyleStateType.Normal).width + offset;

		switch (_Style.Align) {
            case BaloonAlign.CENTER:
				return common;
			case BaloonAlign.LEFT:
				return common + 0.5f * _MsgSize.x - leftAR;
			case BaloonAlign.RIGHT:
				return common - 0.5f * _MsgSize.x;
			default:
				return 0.0f;
		}
	}

	
	/// <summary>
	/// x centres the message in m_MaxWidth and, for LEFT and RIGHT, shifts it by half the gap
	/// between the message width and the scaled portrait width. y is a small fixed value for
	/// ArrowOnTop, or minus the message height and a gap for ArrowOnBottom.
	/// </summary>
	private Rect GetWindowRect (BaloonStyle _Style, Vector2 _MsgSize) {
		float scale = 1f;
		// On event-based tables the player view's x scale, clamped to 0.8–1, narrows the portrait
		// width used for side alignment; a zero scale is ignored and 1 is kept.
		if (m_Table is PokerEventBased) {
			var view = (m_Table as PokerEventBased).PlayersAnimator.GetPlayerView(m_Player.Info.ID);
			if (ExtensionUINode.IsNotNULL(view)) {
				if (!Mathf.Approximately(view.transform.lossyScale.x, 0f))
					scale = view.transform.lossyScale.x;
			}
			scale = Mathf.Clamp(scale, 0.8f, 1f);
		}

		float px = 0.0f;
		float py = 0.0f;

		float offset = -12.0f;
		// Example: max width 350 and message width 200 give loff = 75; LEFT at scale 1 with
		// portrait width 120 gives 75 - 40 + 12 = 47.
		float loff = Mathf.Round((m_MaxWidth - _MsgSize.x) * 0.5f);
		// Side sprite width subtracted for RIGHT alignment: the left background's width for
		// arrow-on-top, the right background's otherwise.
		float left = _Style.Valign != PlayerChatViewOrientation.ArrowOnBottom ? LeftStyle.GetSpriteSize(UIStyleStateType.Normal).width : RightStyle.GetSpriteSize(UIStyleStateType.Normal).width;

		switch (_Style.Align) {
            case BaloonAlign.CENTER:
					px = loff;
				break;
			case BaloonAlign.LEFT:
					px = loff - 0.5f * (_MsgSize.x - (scale * GUIPlayerViewPortrait.DEFAULT_WIDTH)) - offset;
				break;
			case BaloonAlign.RIGHT:
					px = loff + 0.5f * (_MsgSize.x - (scale * GUIPlayerViewPortrait.DEFAULT_WIDTH)) - left;
				break;
		}

		if (_Style.Valign == PlayerChatViewOrientation.ArrowOnTop) {
			// Gap depends on whether the view is at full scale: 5 at scale 1, else 0.
			float y = Mathf.Approximately(scale, 1f) ? 5 : 0;
			return new Rect(px, y, _MsgSize.x, _MsgSize.y);
		} 

		// Gap is 7 at full scale and 8 when scaled down.
		float m = Mathf.Approximately(scale, 1f) ? 7 : 8;
		return new Rect (px, -_MsgSize.y - m, _MsgSize.x, _MsgSize.y);
	}

	/// <summary>
	/// Without a table or player, or on a table that is not event-based, falls back to CENTER with
	/// the creation orientation; otherwise the animator chooses by seat index.
	/// </summary>
	private BaloonStyle GetStyle() {
		if (ExtensionUINode.IsNULL(m_Table) || m_Player == null) {
            return new BaloonStyle(BaloonAlign.CENTER, m_DefaultValign);
		}

		if (m_Table is PokerEventBased) {
			var table = m_Table as PokerEventBased;
			return table.PlayersAnimator.GetBaloonStyle(m_Player.PlaceIndex);
		}

        return new BaloonStyle(BaloonAlign.CENTER, m_DefaultValign);
	}

};
