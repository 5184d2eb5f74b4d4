/*
 * A player profile dialog. It builds an optional window, a help strip and two framed columns whose
 * contents are built in callbacks. The left column shows the avatar, nick, chip amount and the
 * photo-edit, store and gift controls. The right column is a vertical scroll list of account,
 * stats, VIP skin, location, achievement and property rows. Both columns read
 * Account.instance.Info and build nothing when it is null. CreateSecond's edit-name button binds
 * m_Nick.BeginEditing, so CreateFirst must already have set m_Nick. Update keeps the location
 * button's text in step with the player's location.
 */
using System;
using UnityEngine;

/*
================================================================================================
UIProfile
================================================================================================
*/

// CLASS ==========================================================================================
public class UIProfile : UINode
{
	// PROPERTIES -------------------------------------------------------------
	private UIDraggable m_Profile;
	
	/// <summary>
	/// Last location shown on m_LocNode, so Update only rewrites the text when it changes.
	/// </summary>
	private string m_Location;
	private UIButton m_LocNode;
	private UIPlayerNick m_Nick;
	
	// PUBLIC STATIC FUNCTIONS ------------------------------------------------
	public static UIProfile Create(UINode _Parent, string _ID, Rect _Rect, Action _CloseAction, bool _CreateWindow = true) {
        UIProfile obj = UITools.CreateObject<UIProfile>(_Parent, _ID);
		obj.Create(_Rect, _CloseAction, _CreateWindow);
        return obj;
    }
	
	// PUBLIC FUNCTIONS -------------------------------------------------------
	public void Create(Rect _Rect, Action _CloseAction, bool _CreateWindow) {		
		// create screen
		base.Create(_Rect);
			
		// create dialog
		if(_CreateWindow)
		{
			// Only when _CreateWindow is set; otherwise the content is drawn over the parent
			// without a window.
			UIUtils.CreateDialogWindow(this, "window", RectInLCS);
		}
		
		// create help button
		UIUtils.CreateHelp(this,
			new Rect(RectInLCS.x + 40.0f, RectInLCS.yMax - 51.0f, RectInLCS.width - 121.0f, 39),
			Language.Get("PROFILE_HELP_TITLE"), null);
		
		// create content
		UIUtils.CreateInnerFrame(this,
			new Rect(RectInLCS.x + 40.0f - 19.0f,
				RectInLCS.y + 53.0f - 36.0f,
				318.0f, // this fram width is only border bounding for content
				RectInLCS.height - 58.0f - 53.0f + 36.0f),
		delegate(Rect _RectAnother) {
			CreateFirst(this, "content1", _RectAnother);
		});
		
		// Example for a 1000x600 dialog at origin: the left frame spans x 21..339 and the right
		// 359..981 (width 1000 - 378), both at y 17 and 525 high (600 - 75).
		UIUtils.CreateInnerFrame(this,
			new Rect(RectInLCS.x + 40.0f + 318.0f + 20.0f - 19.0f,
				RectInLCS.y + 53.0f - 36.0f,
				RectInLCS.width - 40.0f - 318.0f - 20.0f,
				RectInLCS.height - 58.0f - 53.0f + 36.0f),
		delegate(Rect _RectAnother) {
			CreateSecond(this, "content2", _RectAnother);
		});
		
		// create close button
		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS,
			UIRender.GetStyle("dialog_button_close"), _CloseAction, false);
	}
	
	/// <summary>
	/// Resets the right column's drag state each time the profile is shown; m_Profile stays null if
	/// CreateSecond returned early on a null player.
	/// </summary>
	protected override void DoEnable() {
		base.DoEnable();
		
		if(m_Profile.IsNotNULL())
			m_Profile.ResetMoves();
	}

	/// <summary>
	/// Does nothing while there is no player or while the location button was never built.
	/// </summary>
	public void Update() {
		PlayerInfo player = Account.instance.Info;
		if(player != null)
		{
			string location = player.Location;
			if(m_LocNode.IsNotNULL() && m_Location != location)
			{
				m_Location = location;
				m_LocNode.Text = Location2String(location);
			}
		}
	}
	
	// PRIVATE FUNCTIONS ------------------------------------------------------
	private void CreateFirst(UINode _Group, string _ID, Rect _Rect) {
		PlayerInfo player = Account.instance.Info;
		
		if(player == null)
			return;
		
		// Centres a 180-wide column horizontally, 93 below the top; a 318-wide frame gives an x
		// offset of 69. The back image (267 high) then holds the nick at 0..41, the avatar at
		// 43..223 and the amount at 226..267.
		Vector2 point = new Vector2(_Rect.x + (_Rect.width - 180) * 0.5f, _Rect.y + 93.0f);
		
		// status and ammount
		UIPlayerStatus.Create(_Group, _ID + ".status",
			new Rect(_Rect.x + 10.0f, _Rect.y + 10.0f, _Rect.width - 20.0f, 44.0f), player,
			point.x + 80.0f - _Rect.x);

		// back
		UIImage.Create(_Group, _ID + ".back", new Rect(point.x, point.y, 180, 267), UIRender.GetStyle("profile_back"));
		
		// avatar
		UIPlayerAvatar.Create(_Group, "avatar", new Rect(point.x, point.y + 43, 180, 180), player);
		
		// money
		Rect ammountRect = new Rect(point.x, point.y + 226, 180, 41);
		UIPlayerAmount.Create(_Group, _ID + ".amount", ammountRect, player, UIRender.GetStyle("profile_money"), UIPlayerAmount.Compact);
		UIPlayerAmount.Create(_Group, _ID, ammountRect, player, UIRender.GetStyle("profile_money"), UIPlayerAmount.Compact);
		// Transparent button over the amount rect; the click logs the event and opens the chips
		// store page.
		UIButton.Create(_Group, _ID + ".amount_button", ammountRect, string.Empty, UIStyle.none, () => {
			StatisticManager.LogUIButtonClick("button_addchips");
			MenuStore.Instantiate(UIStore.PageType.Chips);
		});
		
		// nick
		m_Nick = UIPlayerNick.Create(_Group, _ID + ".nick", new Rect(point.x, point.y, 180, 41), player, UIRender.GetStyle("profile_name"), true);
		// Label and invisible button overlay the avatar's bottom band and the avatar itself, so
		// tapping the photo starts the photo change.
		UILabel.Create(_Group, _ID + ".label_edit_photo", new Rect(point.x, point.y + 182, 180, 41), Language.Get("PROFILE_EDIT_PHOTO"), UIRender.GetStyle("profile_edit_photo"), false);
		UIButton.Create(_Group, _ID + ".button_edit_photo", new Rect(point.x, point.y + 42, 180, 180), string.Empty, UIStyle.none, GameManager.instance.CreateAvatarPhoto);
		
		// gift
		UIPlayerGift.Create(_Group, _ID + ".gift", new Rect(point.x + 180 - 29, point.y + 43 + 90 - 29, 58, 58),
			delegate
			{
				// Read at each call, so the gift shown follows the player object's current value.
				return player.Gift;
			},
			() => UIDialogShop.Instantiate(new PlayerInfo[1] { player }, ShopClassType.Gift), false, true);
	}
	
	/// <summary>
	/// Lays out a vertical scroll list whose items are stacked in creation order by the
	/// UILinkedList set as Movable; the "empty" nodes are fixed-height spacers between groups.
	/// </summary>
	private void CreateSecond(UINode _Group, string _ID, Rect _Rect) {
		PlayerInfo player = Account.instance.Info;
		
		if(player == null)
			return;

		// create profile
		m_Profile = UIDraggable.Create(_Group, _ID, _Rect, new Vector2(0, 1), false);
		m_Profile.EnableAttribute(UIAttributeClipping.ID, true);
		m_Profile.Movable = UILinkedList.Create(m_Profile, "movable", new Rect(0, 0, 0, 0), UILinkedList.Direction.Vertical);
		
		UIScrollView.Create(_Group, "scroll_view", _Rect, m_Profile, UIScrollView.Oreintation.Vertical);
		
		UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, 32 - 12), false);
		
		// get styles and sizes
		UIStyle styleKey = UIRender.GetStyle("profile_param_key");
		UIStyle styleValue = UIRender.GetStyle("profile_param_value");
		// A row fits the larger of the key and value font sizes.
		float rowHeight = Mathf.Max(styleKey.FontSize, styleValue.FontSize);
		
		// arrange some
		float valueOffset = 339;
		float valueX = 119;
		float keyWidth = 100;
		float left = 10;
		
		// create elements
		if(!AppConfig.IS_TANGO)
		{
			// At least 52 high so the 52-high sign-in button fits; login types not listed in the
			// switch get only the button.
			UINode signRow = UINode.Create(m_Profile.Movable, "sign", new Rect(0, 0, _Rect.width, Mathf.Max(rowHeight, 52)), false);
			switch(Account.instance.LoginType)
			{
			case AccountType.Roulette:
				UIText.Create(signRow, "login_label", new Rect(left, 0, keyWidth, signRow.RectInLCS.height), Language.Get("PROFILE_LOGIN"), styleKey, false);
				UIText.Create(signRow, "login_value", new Rect(valueX, 0, signRow.RectInLCS.width - valueOffset, signRow.RectInLCS.height), Account.instance.Login, styleValue, false);
				break;
			case AccountType.Guest:
				UIText.Create(signRow, "login_label", new Rect(left, 0, keyWidth, signRow.RectInLCS.height), Language.Get("PROFILE_LOGIN"), styleKey, false);
				UIText.Create(signRow, "login_value", new Rect(valueX, 0, signRow.RectInLCS.width - valueOffset, signRow.RectInLCS.height), Language.Get("PROFILE_LOGIN_GUEST_TYPE"), styleValue, false);
				break;
			case AccountType.Facebook:
			case AccountType.Vk:
			case AccountType.Odnoklassniki:
			case AccountType.QQ:
			case AccountType.Yahoo:
				UIText.Create(signRow, "login_label", new Rect(left, 0, keyWidth, signRow.RectInLCS.height), Language.Get("PROFILE_LOGIN"), styleKey, false);
				UIText.Create(signRow, "login_value", new Rect(valueX, 0, signRow.RectInLCS.width - valueOffset, signRow.RectInLCS.height), SocialManager.Instance.SocialName, styleValue, false);
				break;
			}
			UIButton.Create(signRow, "button_guest", new Rect(signRow.RectInLCS.width - 170 - 25, 0, 170, 52),
				MenuUtils.SignText(), UIRender.GetStyle("lite_profile_signin"), () => {
	            MenuUtils.TryExitFromGame();
	        	}, UIButtonHoverModificator.DarkeningEffect);
			UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, 32 - 12), false);
			
			// right column width separator
			UIImage.Create(m_Profile.Movable, "rightColumnWidth", new Rect(0, 0, _Rect.width, 4), UIRender.GetStyle("chat_block_separator"));
			
			UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, left), false);
		}
		
		// Created with zero height, filled with five rows at top = 0 to 4 * rowHeight, then sized
		// to its children.
		UINode stateRow = UINode.Create(m_Profile.Movable, "data", new Rect(0, 0, _Rect.width, 0), false);
		float top = 0;
		UIText.Create(stateRow, "name_label", new Rect(left, top, keyWidth, rowHeight), Language.Get("PROFILE_NAME"), styleKey, false);
		UIPlayerNick.Create(stateRow, "name_value", new Rect(valueX, top, _Rect.width - valueOffset, rowHeight), player, styleValue, false);
		// Vertically centred on the first row: top + rowHeight / 2 - 26.
		UIButton.Create(stateRow, "button_edit_name", new Rect(stateRow.RectInLCS.width - 170 - 25, top + rowHeight / 2 - 52 / 2, 170, 52), Language.Get("PROFILE_EDIT_NAME"),
			UIRender.GetStyle("lite_profile_edit_name"), m_Nick.BeginEditing, UIButtonHoverModificator.DarkeningEffect);
		
		top += rowHeight;
		UIText.Create(stateRow, "chips_label", new Rect(left, top, keyWidth, rowHeight), Language.Get("PROFILE_CHIPS"), styleKey, false);
		UIPlayerAmount.Create(stateRow, "chips_value", new Rect(valueX, top, _Rect.width - valueOffset, rowHeight), player, styleValue, UIPlayerAmount.Full);
		
		top += rowHeight;
		UIText.Create(stateRow, "coins_label", new Rect(left, top, keyWidth, rowHeight), Language.Get("PROFILE_COINS"), styleKey, false);
		UIPlayerCoins.Create(stateRow, "coins_value", new Rect(valueX, top, _Rect.width - valueOffset, rowHeight), player, styleValue, UIPlayerCoins.Full);

		top += rowHeight;
		UIText.Create(stateRow, "level_label", new Rect(left, top, keyWidth, rowHeight), Language.Get("PROFILE_LEVEL"), styleKey, false);
		UIPlayerLevel.Create(stateRow, "level_value", new Rect(valueX, top, _Rect.width - valueOffset, rowHeight), player, styleValue);
		
		top += rowHeight;
		string id = Utility.GetConvertedUserID(player.ID.ToString());
		UIText.Create(stateRow, "id_label", new Rect(left, top, keyWidth, rowHeight), "ID:", styleKey, false);
		UIText.Create(stateRow, "id_value", new Rect(valueX, top, _Rect.width - valueOffset, rowHeight), id, styleValue, false);

		top += rowHeight;
		stateRow.ApplyBoundChildRectToSelf();
		
		// create columns frame
		UINode columnsFrame = UINode.Create(this, "sdfsdf", new Rect(0, 0, 100, 100), false);
		
		// vip skin
		#region Vip Skin
		UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, 30), false);
		if(Account.instance.EnableVip)
		{
			// vip border
			UINode vipSkinRow = UINode.Create(m_Profile.Movable, "vip_skin", new Rect(left, 0, _Rect.width - 20, 52), false);
			
			UIButton.Create(vipSkinRow, "vip_skin_button", vipSkinRow.RectInLCS, Language.Get("MAIN_FLOATING_VIP"),
				UIRender.GetStyle("menu_vip_skin_button"), GameManager.instance.SwitchVipSkin, UIButtonHoverModificator.DarkeningEffect);
			
			// The toggle is a square of 42 inside the 52-high row, placed 5 down. Its x is width -
			// 47; for a 602-wide row that spans 555..597.
			float toggleSize = vipSkinRow.Rect.height - 10;
			
			Rect rect = new Rect(vipSkinRow.RectInWCS.width - (toggleSize + vipSkinRow.RectInWCS.height) * 0.5f,
									(vipSkinRow.RectInWCS.height - toggleSize) * 0.5f, toggleSize, toggleSize);
			
			// background toggle
			UIStyle backColorTogStyle = new UIStyle(UIRender.GetStyle("vip_skin_toggle"));
			// Hover alpha is half the alpha of the state the toggle is drawn in: Normal when the
			// VIP skin is on, Active when it is off.
			backColorTogStyle.StateHover.ColorMask.a = Account.instance.EnableVipSkin ? backColorTogStyle.StateNormal.ColorMask.a * 0.5f : backColorTogStyle.StateActive.ColorMask.a * 0.5f;
			
			UIImage.Create(vipSkinRow, "vip_skin_toggle_background", rect, UIRender.GetStyle("vip_skin_toggle_background")).IgnoreEvents = true;
			
			// The toggle state and label text are taken from EnableVipSkin once, when the row is
			// built; both the row button and the toggle call SwitchVipSkin.
			UIButton.Create(vipSkinRow, "vip_skin_toggle", rect, string.Empty, backColorTogStyle, Account.instance.EnableVipSkin ? UIStyleStateType.Normal : UIStyleStateType.Active,
				GameManager.instance.SwitchVipSkin, UIButtonHoverModificator.DarkeningEffect);
			
			UIText.Create(vipSkinRow, "vip_skin_label",
				new Rect(vipSkinRow.RectInLCS.width * 0.25f, 0, vipSkinRow.RectInLCS.width * 0.5f, vipSkinRow.RectInLCS.height),
				Account.instance.EnableVipSkin ? Language.Get("TOGGLE_VIP_SKIN_OFF") : Language.Get("TOGGLE_VIP_SKIN_ON"),
				UIRender.GetStyle("menu_vip_skin_label"), false);
		}
		#endregion
		
		// location
		// separator
		UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, 3), false);
		
		// Stored here so the first Update does not rewrite the text just set below.
		m_Location = player.Location;
		
		m_LocNode = UIButton.Create(m_Profile.Movable, "location", new Rect(left, 0, _Rect.width - 20, 52), Location2String(m_Location),
			UIRender.GetStyle("menu_page_button"), GameManager.instance.UpdateLocation, UIButtonHoverModificator.DarkeningEffect);

		
		// separator
		UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, 3), false);
		
		// Zero height, so each list item takes its own height, and the linked list places them one
		// after another.
		Rect achivesRect = new Rect(left, 0, _Rect.width - 20, 0);
		UIPlayerAchievement.Create(m_Profile.Movable, "achives", achivesRect, player, 62);
		UIPlayerProperty.Create(m_Profile.Movable, "property", achivesRect, player, null, UIPlayerProperty.Flag.Buy, 62);
		
		// Reads Account.instance.Info again rather than player; both come from the same property.
		if(Account.instance.Info.IsModerator)
			UIPlayerModerator.Create(m_Profile.Movable, "moderator", achivesRect, player);

		// separator between achives and report
		UINode.Create(m_Profile.Movable, "empty", new Rect(0, 0, _Rect.width, left), false);
	}
	
	/// <summary>
	/// Null or empty locations show the localized unknown text, which is then inserted into the
	/// localized location template.
	/// </summary>
	private string Location2String(string _Location) {
		if(string.IsNullOrEmpty(_Location))
			_Location = Language.Get("PROFILE_LOCATION_UNKNOWN");
		
		return Language.Get("PROFILE_LOCATION_OF_PLAYER").StringFormat(_Location);
	}
}
// ================================================================================================
