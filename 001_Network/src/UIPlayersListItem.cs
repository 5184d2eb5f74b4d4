/*
 * Creates a selectable list row for one player, with a UIPlayerProfileLite pane inside showing the
 * requested player properties.
 */
using UnityEngine;

public class UIPlayersListItem : UIObjectsListItemSelective
{
	public static UIPlayersListItem Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _PropertyFlag = PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status)
	{
		UIPlayersListItem uiplayersListItem = UITools.CreateObject<UIPlayersListItem>(_Group, _ID);
		uiplayersListItem.Create(_Rect, _Player, _Background, _PropertyFlag);
		return uiplayersListItem;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _PropertyFlag)
	{
		base.Create(_Rect, _Background);
		// The pane stops 10 units short of the right edge. Any flag set other than Nick alone gets
		// a 1-unit inset at top and bottom.
		UIPlayerProfileLite.Create(this, "profile", (_PropertyFlag != PlayerInfo.PropertyFlag.Nick) ? new Rect(RectInLCS.x, RectInLCS.y + 1f, RectInLCS.width - 10f, RectInLCS.height - 2f) : new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - 10f, RectInLCS.height), _Player, _PropertyFlag, 0f);
	}
}
