/*
 * Builds a compact player profile widget: an avatar square on the left and a vertical stack of
 * text labels for chosen profile properties beside it. CreateWithProps turns a property bitmask
 * into a map from property to UI style, using the "_hd" variant of each style name when
 * AppConfig.IS_HD is set, and passes that map to a creation delegate supplied by the caller.
 * Create places the avatar and builds the labels. Each frame, Update compares cached copies of the
 * shown values with the live PlayerInfo and rebuilds the label block when any of them differs. The
 * open and close animations scale the avatar horizontally and hide the labels while they run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIPlayerProfileLiteBase : UINode
{
	public const string DEFAULT_NAME_STYLE = "lite_profile_name";
	public const string DEFAULT_MONEY_STYLE = "lite_profile_money";
	public const string DEFAULT_COIN_STYLE = "lite_profile_coins";
	public const string DEFAULT_LEVEL_STYLE = "lite_profile_level";
	public const string DEFAULT_STATUS_STYLE = "lite_profile_status";
	public const string DEFAULT_ID_STYLE = "lite_profile_id";
	public const string DEFAULT_LOCATION_STYLE = "lite_profile_location";
	/// <summary>
	/// Profile being displayed; it is assigned in Create and read by Update and
	/// CreatePlayerProperty.
	/// </summary>
	private PlayerInfo m_Player;

	/// <summary>
	/// Signature of the creation callback that CreateWithProps calls once the style map is built,
	/// so each caller can create its own object type from the same flag decoding.
	/// </summary>
	protected delegate UIPlayerProfileLiteBase CrtDelegate
	(
		UINode _Group, // UINode where the object should be added
		string _ID, // object Identifier
		Rect _Rect, // area coordiantes (in virtual pixels)
		PlayerInfo _Profile, // player profile
		Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, // array of profile properties PF_xxx
		bool _Online, // player is online
		float _Padding
	);

	/// <summary>
	/// Each flag bit that is set adds one style entry. The Online bit adds no label and only
	/// becomes the online argument for the avatar. Example: Nick | Level | Online yields entries
	/// for Nick and Level, with online = true.
	/// </summary>
	protected static UIPlayerProfileLiteBase CreateWithProps
	(
		UINode _Group, // UINode where the object should be added
		string _ID, // object Identifier
		Rect _Rect, // area coordiantes (in virtual pixels)
		PlayerInfo _Profile, // player profile
		PlayerInfo.PropertyFlag _PropFlags, // array of profile properties PF_xxx
		CrtDelegate _Crt,
		float _Padding = 0
	)
	{
		Dictionary<PlayerInfo.PropertyFlag, UIStyle> props = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();

		if ((_PropFlags & PlayerInfo.PropertyFlag.Nick) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Nick, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_NAME_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_NAME_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Amount) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Amount, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_MONEY_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_MONEY_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Coins) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Coins, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_COIN_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_COIN_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Level) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Level, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_LEVEL_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_LEVEL_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Id) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Id, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_ID_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_ID_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Location) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Location, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_LOCATION_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_LOCATION_STYLE));
		}

		if ((_PropFlags & PlayerInfo.PropertyFlag.Status) != 0)
		{
			props.Add(PlayerInfo.PropertyFlag.Status, AppConfig.IS_HD ? UIRender.GetStyle(DEFAULT_STATUS_STYLE + "_hd") : UIRender.GetStyle(DEFAULT_STATUS_STYLE));
		}

		bool online = ((_PropFlags & PlayerInfo.PropertyFlag.Online) != 0);

		return _Crt(_Group, _ID, _Rect, _Profile, props, online, _Padding);
	}

	public PlayerInfo Player
	{
		get { return m_Player; }
	}

	//< interface
	public void ShowOpenAnimation(float _Time)
	{
		StartCoroutine(OpenAnimationCoroutine(_Time));
	}

	public void ShowCloseAnimation(float _Time)
	{
		StartCoroutine(CloseAnimationCoroutine(_Time));
	}
	//interface >

	//< private
	private PlayerInfo.PropertyFlag m_PropsFlag;
	/// <summary>
	/// Property-to-style map received in Create; its keys decide which labels are built.
	/// </summary>
	private Dictionary<PlayerInfo.PropertyFlag, UIStyle> m_Props;
	/// <summary>
	/// Copies of the values last rendered into labels. They are assigned inside
	/// CreatePlayerProperty while each label is built, and Update compares them with PlayerInfo to
	/// detect changes.
	/// </summary>
	private string m_Nick;
	private double m_Amount;
	private double m_Gold;
	private int m_Level;
	private PlayerInfo.State m_State;
	private ulong m_Id;
	private string m_Location;
	private float m_Padding;
	private DateTime m_LastLogin;

	/// <summary>
	/// Container for all property labels. It is removed and recreated as a whole on every rebuild.
	/// </summary>
	private UINode m_Property;
	/// <summary>
	/// Zero-size node at the avatar centre, so the scaling animations pivot around the middle of
	/// the avatar.
	/// </summary>
	protected UINode m_AvatarNode;

	/// <summary>
	/// m_PropsFlag stays zero until CreatePlayerProperty has run, so before Create this method
	/// compares nothing and never touches m_Player.
	/// </summary>
	private void Update()
	{
		bool update = false;
		// Only properties that are displayed are compared; changes to other fields never cause a
		// rebuild.
		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Nick) != 0 && m_Nick != m_Player.Nick)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Amount) != 0 && m_Amount != m_Player.Amount)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Coins) != 0 && m_Gold != m_Player.Gold)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Level) != 0 && m_Level != m_Player.Level)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Id) != 0 && m_Id != m_Player.ID)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Location) != 0 && m_Location != m_Player.Location)
		{
			update = true;
		}

		if ((m_PropsFlag & PlayerInfo.PropertyFlag.Status) != 0)
		{
			// Both values are checked because an offline status shows the last login time rather
			// than the state name.
			if (m_LastLogin != m_Player.LastLogin || m_State != m_Player.GetState())
			{
				update = true;
			}
		}

		if (update)
		{
			if (IsNotNULL(m_Property))
			{
				m_Property.Remove();
			}

			CreatePlayerProperty();
		}
	}

	public void Create(Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding)
	{
		base.Create(_Rect);
		m_Player = _Profile;
		m_Props = _Props;
		m_Padding = _Padding;

		// Example: for a height of 80, the node sits at (40,40), and the avatar rect
		// (-40,-40,80,80) from CrtUIPlayerAvatar then covers 0..80 in this widget.
		m_AvatarNode = Create(this, "avatar_node", new Rect(_Rect.height / 2, _Rect.height / 2, 0, 0), false);

		CrtUIPlayerAvatar(_Rect, _Profile, _Online);

		CreatePlayerProperty();
	}

	/// <summary>
	/// Virtual so that subclasses can build a different avatar under m_AvatarNode. The rect is
	/// centred on that node.
	/// </summary>
	protected virtual void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
	{
		UIPlayerAvatar.Create(m_AvatarNode, "avatar", new Rect(-_Rect.height / 2, -_Rect.height / 2, _Rect.height, _Rect.height), _Profile, _Online, null);
	}

	private IEnumerator OpenAnimationCoroutine(float _Time)
	{
		// Labels stay hidden for _Time seconds while the avatar animates, then reappear.
		m_Property.gameObject.SetActive(false);
		GameObject avatarObject = m_AvatarNode.gameObject;
		Hashtable h1 = new Hashtable();
		h1.Add("easetype", "easeOutQuad");
		// ScaleFrom begins at 1% width and grows back to the avatar's current scale.
		h1.Add("scale", new Vector3(0.01f, 1f, 1f));
		h1.Add("time", _Time);

		iTween.ScaleFrom(avatarObject, h1);

		yield return new WaitForSeconds(_Time);

		m_Property.gameObject.SetActive(true);
	}

	private IEnumerator CloseAnimationCoroutine(float _Time)
	{
		m_Property.gameObject.SetActive(false);
		GameObject avatarObject = m_AvatarNode.gameObject;
		Hashtable h1 = new Hashtable();
		h1.Add("easetype", "easeOutQuad");
		// ScaleTo shrinks the avatar to zero width over _Time seconds.
		h1.Add("scale", new Vector3(0f, 1f, 1f));
		h1.Add("time", _Time);

		iTween.ScaleTo(avatarObject, h1);

		yield return new WaitForSeconds(_Time);

		m_Property.gameObject.SetActive(true);
	}

	private void CreatePropertyLabel(UINode _Node, string _ID, ref float _Offset, float _Width, string _Text, UIStyle _Style)
	{
		// The text is measured wrapped to the label width and converted to screen size. The label
		// is placed at the running offset, indented by m_Padding, and the offset then advances by
		// the label's height so the labels stack downward.
		Vector2 Size = _Style.CalcScreenSize(_Style.CalcSize(_Text, _Width));
		UIText.Create(_Node, _ID, new Rect(m_Padding, _Offset, _Width - m_Padding, Size.y), _Text, _Style);

		_Offset += Size.y;
	}

	private void CreatePlayerProperty()
	{
		// The avatar takes a square whose side equals the height, so the labels get the remaining
		// width. Example: 300×80 gives 220.
		float width = RectInLCS.width - RectInLCS.height;
		float offset = 0;

		if (m_Property != null && m_Property != null)
		{
			m_Property.Remove();
		}

		foreach (KeyValuePair<PlayerInfo.PropertyFlag, UIStyle> propKVPair in m_Props)
		{
			// Bits are only ever ORed in, so this flag set grows and never loses a property.
			m_PropsFlag |= propKVPair.Key;
		}

		m_Property = Create(this, "data", new Rect(0, 0, 0, 0), false);

		foreach (KeyValuePair<PlayerInfo.PropertyFlag, UIStyle> propKVPair in m_Props)
		{
			switch (propKVPair.Key)
			{
				case PlayerInfo.PropertyFlag.Nick:
					{
						// The assignment inside the argument caches the value that Update later
						// compares.
						CreatePropertyLabel(m_Property, "name", ref offset, width, m_Nick = m_Player.Nick, propKVPair.Value);
						break;
					}

				case PlayerInfo.PropertyFlag.Amount:
					{
						CreatePropertyLabel(m_Property, "amount", ref offset, width, Utility.ToDisplayCurrencyString(m_Amount = m_Player.Amount), propKVPair.Value);
						break;
					}

				case PlayerInfo.PropertyFlag.Coins:
					{
						CreatePropertyLabel(m_Property, "coins", ref offset, width, Utility.StringFormat(Language.Get("PROFILE_COINS_OF_PLAYER"), Utility.CashToCompactString(m_Gold = m_Player.Gold)), propKVPair.Value);
						break;
					}

				case PlayerInfo.PropertyFlag.Level:
					{
						CreatePropertyLabel(m_Property, "level", ref offset, width, Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), (m_Level = m_Player.Level).ToString(Utility.CurrencyFormatInfo)), propKVPair.Value);
						break;
					}

				case PlayerInfo.PropertyFlag.Status:
					{
						m_State = m_Player.GetState();
						m_LastLogin = m_Player.LastLogin;

						// A separate UIStyle built from the configured one receives the colour of
						// the current state.
						UIStyle StateStyle = new UIStyle(propKVPair.Value);

						// Support accounts are coloured as online and show the OFFICIAL_SUPPORT
						// text. Other players show their last login when offline and the state
						// name otherwise.
						StateStyle.FontColor = PlayerInfo.StateToColor(m_Player.UseSupportStatus ? PlayerInfo.State.Online : m_State);

						CreatePropertyLabel(m_Property, "state", ref offset, width, m_Player.UseSupportStatus ? Language.Get("OFFICIAL_SUPPORT") : m_State == PlayerInfo.State.Offline ? PlayerInfo.LastLoginToString(m_LastLogin) : PlayerInfo.StateToString(m_State), StateStyle);
						break;
					}

				case PlayerInfo.PropertyFlag.Id:
					{
						m_Id = m_Player.ID;
						CreatePropertyLabel(m_Property, "id", ref offset, width, "ID:" + m_Player.ID, propKVPair.Value);
						break;
					}

				case PlayerInfo.PropertyFlag.Location:
					{
						m_Location = m_Player.Location;
						CreatePropertyLabel(m_Property, "location", ref offset, width, Language.Get("PROFILE_LOCATION") + " " + m_Player.Location, propKVPair.Value);
						break;
					}

				default:
					{
						// Reached for any key without a case. CreateWithProps never adds Online,
						// so that bit does not arrive here through it.
						Print.LogWarning("Unknown PlayerInfo.PropertyFlag value: " + propKVPair.Key);
						break;
					}
			}
		}

		// The label block starts right of the avatar and is centred vertically. Example: height 80
		// with 50 of labels gives y = (80 - 50) * 0.5 = 15.
		m_Property.Rect = new Rect(this.RectInLCS.height, (this.RectInLCS.height - offset) * 0.5f, width, offset);
	}
	//private <
}
