using System;
using UnityEngine;

// The day header above a group of messages: "Today", "Yesterday" or the date.
public class UIDateTimeView : UINode
{
	private const float HEIGHT = 40f;

	// A zero height in _Rect takes the header's own height.
	public static UIDateTimeView Create(UINode _Group, string _ID, Rect _Rect, DateTime _DateTime)
	{
		UIDateTimeView view = UITools.CreateObject<UIDateTimeView>(_Group, _ID);
		view.Create(_Rect, _DateTime);
		return view;
	}

	// One text per calendar day, so messages of the same day compare equal.
	public static string ConvertToString(DateTime _DateTime)
	{
		DateTime day = _DateTime.Date;
		if (day == DateTime.Now.Date)
			return Language.Get("DATE_TODAY");
		if (day == DateTime.Now.Date.AddDays(-1))
			return Language.Get("DATE_YESTERDAY");
		return _DateTime.ToString("d.MM.yyyy");
	}

	private void Create(Rect _Rect, DateTime _DateTime)
	{
		base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height > 0f ? _Rect.height : HEIGHT));
		UIText.Create(this, "date", RectInLCS, ConvertToString(_DateTime), UIRender.GetStyle("messages_datetime"));
	}
}
