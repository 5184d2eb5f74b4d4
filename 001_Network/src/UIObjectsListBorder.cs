using UnityEngine;

/// <summary>
/// Этими объектами показываем пока объекты крутятся вниз.
/// </summary>
public class UIObjectsListBorder : UINode
{
    /// <summary>
    /// Объект работы со списком. Туда эти объекты добавлять.
    /// </summary>
    public static UIObjectsListBorder Create(UINode _Group, string _ID, Rect _Rect, string _Style)
    {
        UIObjectsListBorder _View = UITools.CreateObject<UIObjectsListBorder>(_Group, _ID);
        _View.Create(_Rect, _Style);
        return (_View);
    }

    private void Create(Rect _Rect, string _Style)
    {
        base.Create(_Rect);
        // The image covers the whole border rectangle.
        UIImage.Create(this, "border", RectInLCS, UIRender.GetStyle(_Style));
    }
}
