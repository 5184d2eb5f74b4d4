/*
 * A list row that only shows a caption in the "table_cell_separator" style and sets IgnoreEvents
 * on itself, built through the same CreateObject path as other rows.
 */
using UnityEngine;

public class UIObjectsListItemSeparator : UIObjectsListItem
{
    /// <summary>
    /// Создает разделитель списка.
    /// </summary>
    public static UIObjectsListItemSeparator Create(UINode _Group, string _ID, Rect _Rect, string _Name)
    {
        UIObjectsListItemSeparator _View = UITools.CreateObject<UIObjectsListItemSeparator>(_Group, _ID);
        _View.Create(_Rect, _Name);
        return (_View);
    }

    public void Create(Rect _Rect, string _Name)
    {
        base.Create(_Rect);
        IgnoreEvents = true;
        UILabel.Create(this, "separator", RectInLCS, _Name, UIRender.GetStyle("table_cell_separator"), false);
    }
}
