/*
 * List item that shows a count in a localised label at half opacity; it is created with
 * IgnoreEvents set.
 */
using UnityEngine;

/// <summary>
/// Counter item for lists.
/// </summary>
public class UICounterListItem : UIObjectsListItemSelective
{
	public static UICounterListItem Create(UINode _Group, string _ID, Rect _Rect, int _Count, string _Background)
	{
		UICounterListItem item = UITools.CreateObject<UICounterListItem>(_Group, _ID);
		item.Create(_Rect, _Count, _Background);
		return item;
	}

	private void Create(Rect _Rect, int _Count, string _Background)
	{
		base.Create(_Rect, _Background);

		IgnoreEvents = true;
		
		// The label is 75 units tall, sits at the item's top and is as wide as the item.
		var label = UILabel.Create(this, "friends_number_label", new Rect(
			0f,
			0f,
			RectInLCS.width,
			75f
			), Utility.StringFormat(Language.Get("FRIENDS_COUNT_LABEL"), _Count), UIRender.GetStyle("lobby_canplay_label"), false);

		label.SetAlpha(0.5f);
	}
}
