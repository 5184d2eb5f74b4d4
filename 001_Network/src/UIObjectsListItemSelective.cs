/*
 * Adds a background image to a list row and switches it to the Selected style state while the
 * row's Enabled flag is set, back to Normal otherwise.
 */
using UnityEngine;

public abstract class UIObjectsListItemSelective : UIObjectsListItem
{
    private UIImage m_Background = null;

    protected virtual void Create(Rect _Rect, string _Background)
    {
        base.Create(_Rect);

        m_Background = UIImage.Create(this, "background", RectInLCS, UIStyleStateType.Normal, UIRender.GetStyle(_Background));
    }

    protected override void OnUpdateItem()
    {
        base.OnUpdateItem();
        if (ExtensionUINode.IsNotNULL(m_Background)) m_Background.State = Enabled ? UIStyleStateType.Selected : UIStyleStateType.Normal;
    }
}
