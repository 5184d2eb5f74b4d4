/*
 * Web image that shows a profile's avatar and keeps it current. Create and the Player setter
 * record the profile, work out the avatar type, pick a style and apply it. Update then polls the
 * profile each frame. It re-requests the image when the avatar string changes and re-tints it when
 * the online status changes. For the local account's own profile the avatar string comes from
 * Account.instance.Info rather than the profile. Banned and pending types add a caption text over
 * the image.
 */
using UnityEngine;

public abstract class UIPlayerAvatarBase : UIWebImage {
    private PlayerInfo m_Profile;
    private bool m_CheckOnline;
    private RectOffset m_Overflow;

	/// <summary>
	/// Last avatar string seen, compared in Update to detect a change.
	/// </summary>
	private string m_PrevAvatar;
	/// <summary>
	/// Last online state applied by SetColor; stays true when online checks are off.
	/// </summary>
	private bool m_OnlineStatus;
    private AvatarType m_AvatarType = AvatarType.Default;

	private UIText m_AvatarTypeText = null;

    private enum AvatarType {
        Default,
        Pending,
        Banned
    };

	public PlayerInfo Player {
		get {	return m_Profile; }
		set {
			// Setting the same profile does nothing; a new one is applied in full at once rather
			// than on the next Update.
			if (m_Profile == value) {return;}
			
			m_Profile = value;
            SetType(m_Profile);
            
            ChangeImageRequest(GetImageRequest());
			m_PrevAvatar = m_Profile != null ? (m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar) : string.Empty;
			m_OnlineStatus = m_CheckOnline && m_Profile != null ? m_Profile.Online : true;
			SetColor();
		}
	}

    protected UIPlayerAvatarBase() : base() {}

    public void Create(
            Rect _Rect, 
            PlayerInfo _Profile,  
            bool _CheckOnline, 
            RectOffset _Overflow, 
            UIScaleMode _Mode = UIScaleMode.ScaleToFit) {
		m_CheckOnline = _CheckOnline;
        m_Overflow = _Overflow;
		m_Profile = _Profile;
		m_OnlineStatus = m_CheckOnline && m_Profile != null ? m_Profile.Online : true; // don't wait first update
        // SetType must run before GetImageRequest, which reads m_AvatarType.
        SetType(m_Profile);

		UIStyle style = GetImageRequest();
		base.Create(_Rect, style, false, false, _Mode, UIReflectType.None, m_Overflow);
        // Calling the override after base.Create lets it add the caption for a banned or pending
        // account.
        ChangeImageRequest(style);
        SetColor();
	}

    protected override void Update() {
		base.Update();

		if (m_Profile != null) {

            if ((m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar) != m_PrevAvatar) {
				m_PrevAvatar = m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar;
				SetType(m_Profile);
				ChangeImageRequest(GetImageRequest());
			}

			if (m_CheckOnline && m_Profile.Online != m_OnlineStatus) {
				m_OnlineStatus = m_Profile.Online;
				SetColor();
			}
		}
	}

    /// <summary>
    /// Order of choice: the support avatar first, then the banned or pending placeholders when that
    /// remote setting is on, otherwise the avatar prefetched by ID. Returns null when there is no
    /// profile.
    /// </summary>
    private UIStyle GetImageRequest() {
        if (m_Profile != null) {
            if (m_Profile.UseSupportAvatar) {
                return UIRender.GetStyle("support_avatar");
            }

            if (RemoteConfig.PendingAndBannedAvatarsEnabled) {
                if (m_AvatarType == AvatarType.Banned) {
                    return UIRender.GetStyle("banned_avatar");
                }
                if (m_AvatarType == AvatarType.Pending) {
                    return UIRender.GetStyle("pending_avatar");
                }
            }

            UIStyle style = AtlasManager.Instance.PrefetchAvatar(m_Profile.ID, m_Profile.IsAccount ? Account.instance.Info.Avatar : m_Profile.Avatar);
            // An empty style is logged but still returned.
            if (style == null || style == UIStyle.none) {
                Print.LogWarning("Got empty style for UIPlayerAvatar: " + gameObject.name);
            }
            return style;
        }

        return null;
    }

    private void SetColor() {
		// When online checks are on, offline players are drawn at half brightness.
		Color = m_OnlineStatus ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
	}

    /// <summary>
    /// Only the local account's own profile can be Banned or Pending, matched case-insensitively
    /// against its avatar string; every other case is Default.
    /// </summary>
    private void SetType(PlayerInfo _Profile) {
        m_AvatarType = AvatarType.Default;
        if (RemoteConfig.PendingAndBannedAvatarsEnabled &&
            _Profile != null &&
            _Profile.IsAccount) {
            if (Account.instance.Info.Avatar.ToLowerInvariant() == "banned") {
                m_AvatarType = AvatarType.Banned;
            } else if (Account.instance.Info.Avatar.ToLowerInvariant() == "pending") {
                m_AvatarType = AvatarType.Pending;
            }
        }
    }

    protected override void ChangeImageRequest(UIStyle _Style) {
        base.ChangeImageRequest(_Style);

        // The caption node is created once and then relabeled, never duplicated; it is removed
        // when the type returns to Default.
        if (m_AvatarType!=AvatarType.Default) {
            string caption = Language.Get("AVATAR_TEXT_"+(m_AvatarType==AvatarType.Banned?"BANNED":"PENDING"));
            if (m_AvatarTypeText.IsNULL()) {
                m_AvatarTypeText = UIText.Create(this, "avatar_type_text", this.RectInLCS, caption, _Style);
            } else {
                m_AvatarTypeText.Text = caption;
            }
        } else if (m_AvatarTypeText.IsNotNULL()) {
            m_AvatarTypeText.Remove();
        }
    }
}
