/*
 * A list header row for events at one date. Its content depends on how many whole days separate
 * the date from now. Under one day, it shows a count label that SetCount can rewrite later. From
 * one to under two days, it shows a "previous" label and the date. Older dates show only the date.
 */
using UnityEngine;
using System;

public class UIEventTimeView : UIObjectsListItem
{
    UIText m_Count;
    DateTime m_Date;

    public static UIEventTimeView Create(UINode _Group, string _ID, Rect _Rect, DateTime _DateTime, int _Count)
    {
        var view = UITools.CreateObject<UIEventTimeView>(_Group, _ID);
        view.Create(_Rect, _DateTime, _Count);
        return view;
    }

    public UIEventTimeView()
    {
    }
        
    public DateTime Date { get { return m_Date; } }
        
    public void Create(Rect _Rect, DateTime _DateTime, int _Count)
    {
        base.Create(_Rect);
        m_Date = _DateTime;

        //Content
        var left_side_style = UIRender.GetStyle("events_box_title_left");
        var right_side_style = UIRender.GetStyle("events_box_title_right");

        // Days truncates the elapsed time, so 23 hours gives 0 and 30 hours gives 1. A date in the
        // future gives a negative value and also lands here.
        if ((DateTime.Now - _DateTime).Days < 1)
        {
            m_Count = UIText.Create(this, "left_side", RectInLCS, null, left_side_style);
            SetCount(_Count);
        }
        else if ((DateTime.Now - _DateTime).Days < 2)
        {
            UIText.Create(this, "left_side", RectInLCS, Language.Get("NOTIFICATION_BOX_PREVIOUS"), left_side_style);
            UIText.Create(this, "datetime", RectInLCS, ConvertToString(_DateTime), right_side_style);
        }
        else
        {
            UIText.Create(this, "datetime", RectInLCS, ConvertToString(_DateTime), right_side_style);
        }
    }

    public void SetCount(int _Count)
    {
        // m_Count exists only for the under-one-day case, so in the other cases this call does
        // nothing.
        if (m_Count.IsNotNULL())
        {
            m_Count.Text = Utility.StringFormat(Language.Get("NOTIFICATION_BOX_LAST_EVENT_COUNT"), _Count);
        }
    }
        
    string ConvertToString(DateTime _DateTime)
    {
        // Prints the day without a leading zero, the month with two digits and the year with four
        // digits.
        return _DateTime.ToString("d.MM.yyyy");
    }
}
