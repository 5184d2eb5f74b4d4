/*
 * Portrait layout for the player panel: name on top, avatar in the middle and money below, with an
 * optional ready overlay. Create sets the 120x168 defaults and background before the base Create.
 * If a view was built, it then adds the confirm view and icon as the subclass requests. SetConfirm
 * toggles that overlay later, and OnScaleChanged counter-scales the icon together with the gift.
 */
using UnityEngine;

public abstract class GUIPlayerViewPortrait : GUIPlayerView {
    private UINode m_ConfirmView;
    private UINode m_ConfirmIcon;

    private bool m_Confirmed = false;

	public static float DEFAULT_WIDTH { get { return 120.0f; } }
	public static float DEFAULT_HEIGHT { get { return 168.0f; } }
	public static float DEFAULT_AVATAR_OFFSET { get { return 24.0f; } }
	
	protected override Rect NameRect { get { return new Rect (0, 0, RectInLCS.width, 0.5f * (RectInLCS.height - AvatarRect.height)); } }
	
	protected override Rect AvatarRect {
		get {
			// Avatar height is the larger of the width and the height minus both scaled offsets,
			// centred vertically. Example at default size: max(120, 168 - 48) = 120, so y = 24 and
			// name and money each get 24 units.
			float d = Mathf.Max(RectInLCS.width, RectInLCS.height - 2.0f * ScaledAvatarOffset);
			return new Rect (0, 0.5f * (RectInLCS.height - d), RectInLCS.width, d);
		}
	}
		
	protected override Rect MoneyRect { get { return new Rect (0, AvatarRect.yMax, RectInLCS.width, 0.5f * (RectInLCS.height - AvatarRect.height)); } }

	protected abstract bool HasConfirmView { get; }
	protected virtual bool HasConfirmIcon { get { return true; } }

    /// <summary>
    /// Does nothing when the subclass has no confirm view or no view was built.
    /// </summary>
    public void SetConfirm(bool _Enable)
    {
        if(ExtensionUINode.IsNotNULL(m_ConfirmView))
            m_ConfirmView.gameObject.SetActive(_Enable);
    }


	protected override void Create (Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton = true) {
		m_DefaultWidth = DEFAULT_WIDTH;
		m_DefaultHeight = DEFAULT_HEIGHT;
		m_DefaultAvatarOffset = DEFAULT_AVATAR_OFFSET;
		
		m_BackgroundStyle = UIRender.GetStyle("game_opponent_area");

		base.Create (_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, _EnableGiftButton);

        // Nothing to attach to when the base skipped building the view, such as for a hidden own
        // player.
        if (ExtensionUINode.IsNULL(m_PlayerView))
        {
            return;
        }

		if (HasConfirmView) {
			m_ConfirmView = CreateConfirmView(m_PlayerView);
			if (HasConfirmIcon) {
                m_ConfirmIcon = CreateConfirmIcon(m_ConfirmView);
			}
		}
	}

	protected override void OnScaleChanged() {
		base.OnScaleChanged();
		
		if (ExtensionUINode.IsNotNULL(m_ConfirmIcon)) {
			UnscaleNode(m_ConfirmIcon);
		}
	}

    protected virtual UINode CreateConfirmIcon(UINode _Group)
    {
        var viewRect = ViewRect;

        UIStyle style = AppConfig.IS_HD ? UIRender.GetStyle("player_confirm_ready_icon_hd") : UIRender.GetStyle("player_confirm_ready_icon");
        // Centres the icon on the view's right edge at its vertical middle.
        Rect rt = new Rect(
            viewRect.x - style.SpriteSize.width / 2 + viewRect.width,
            viewRect.center.y - style.SpriteSize.height / 2,
            style.SpriteSize.width,
            style.SpriteSize.height);

        return UIImage.Create(_Group, "icon", rt, style);
    }

    protected virtual UINode CreateConfirmView(UINode _Group)
    {
        var viewRect = ViewRect;

        UINode node = UINode.Create(_Group, "confirm", new Rect(0, 0, 0, 0));
        UIStyle style = AppConfig.IS_HD ? UIRender.GetStyle("opponent_ready_bg_hd") : UIRender.GetStyle("opponent_ready_bg");
        // 28-unit band starting 57 scaled units before the view's yMax; in HD it shifts by 2 and
        // widens by 3 on each side.
        Rect rt = new Rect(viewRect.x, viewRect.yMax - Scale * 57.0f, viewRect.width, 28.0f);

        if (AppConfig.IS_HD)
        {
            rt.y += 2;
            rt.xMin -= 3;
            rt.xMax += 3;
        }

        // Background is inset by the style's padding, while the label uses the full band.
        UIImage.Create(node, "bg", style.Padding.Remove(rt), style);
        UIText.Create(node, "label", rt,
            Language.Get("GAME_OPPONENT_IS_READY"),
            AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_name_hd") : UIRender.GetStyle("game_opponent_name"));

        return node;
    }
}
