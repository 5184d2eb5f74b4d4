using UnityEngine;

/// <summary>
/// Profile section for moderators. When expanded, it shows the player's converted ID with a
/// tap-to-copy popup. UpdateSection rebuilds Group from scratch on each call, then resizes it and
/// its parents.
/// </summary>
public class UIPlayerModerator : UIPlayerSection {
    public UIPlayerModerator() : base() {}

    public static UIPlayerModerator Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile) {
        UIPlayerModerator inst = UITools.CreateObject<UIPlayerModerator>(_Group, _ID);
        inst.Create(_Rect, _Profile);
        return inst;
    }

	protected override string SectionName {
		get {
			return "Moderator's info";
		}
	}

	protected override void UpdateSection(bool _Instant) {
		if (Group.IsNULL()) {return;}

		// Every call clears and recreates the rows, so nothing is duplicated across refreshes.
		Group.RemoveAllNodes();

		float yOffset = 0;

		if (Toggle.Toggled) {
			{
                UIStyle keyStyle = UIRender.GetStyle("profile_param_key");
                UIStyle valueStyle = UIRender.GetStyle("profile_param_value");
                float fieldHeight = Mathf.Max(keyStyle.FontSize, valueStyle.FontSize);
                float keyValueOffset = 10;
                // The widths split the inner width into thirds. With a Group width of 310 the
                // inner width is 290, keyWidth 96.67, valueOffset 193.33 and valueWidth 106.67.
                float keyWidth = (Group.RectInLCS.width - keyValueOffset*2)/3;
                float valueOffset = (Group.RectInLCS.width - keyValueOffset*2)*2/3;
                float valueWidth = Group.RectInLCS.width-valueOffset-keyValueOffset;

                string formatID = Utility.GetConvertedUserID(Player.ID.ToString());
                UIText.Create(Group, "id_label", new Rect(keyValueOffset, yOffset, keyWidth, fieldHeight),
					                "ID:", keyStyle);
                UIText.Create(Group, "id_value", new Rect(valueWidth, yOffset, Group.RectInLCS.width-valueOffset, fieldHeight),
					                formatID, valueStyle);
                
				// copy clipboard button
                var copyIdButton = UIButton.Create(Group, "id_copy", new Rect(keyValueOffset, yOffset, Group.RectInLCS.width, fieldHeight), string.Empty, UIStyle.none, null);

				copyIdButton.Deferred = delegate {
					var popupMenu = new System.Collections.Generic.List<PopupButton>();
					popupMenu.Add(new PopupButton() { Caption = Language.Get("POPUP_MENU_COPY"), Action = delegate {
						HWUtils.CopyToClipboard(formatID);
					}});
					UIPopupBaloon.Instantiate(new Vector2(copyIdButton.RectInWCS.center.x, copyIdButton.RectInWCS.y), popupMenu);
				};
				yOffset += fieldHeight;
			}
		}

		// Placed 55 units down, with a height equal to the rows built (0 when collapsed), before
		// the bounds and parent layout are updated.
		Group.Rect = new Rect(0, 55, RectInLCS.width, yOffset);
		ApplyBoundChildRectToSelf();
		MoveParentIterator(_Instant);
	}
}
