/*
 * An entry for one buy-in category on the wheel. Create adds a label named from CategoryID that
 * shows CategoryName, plus an unstyled full-size button that recenters the owning wheel's
 * draggable on this entry. The label is tinted once at creation and again on every Update: white
 * when CategoryAvailable is true, otherwise UnavailableCategoryColor.
 */
using P31;
using UnityEngine;

public abstract class UIBuyinView : UINode
{
    protected UIBuyinView()
    {
    }

    public static float Width
    {
        get { return 129; }
    }

    public static float Height
    {
        get { return 65; }
    }

    protected virtual Color UnavailableCategoryColor
    {
        get { return Utility.CreateColor(217, 38, 21); }
    }

    public abstract string CategoryName { get; }

    public abstract int CategoryID { get; }

    protected abstract bool CategoryAvailable { get; }

    private void Update()
    {
        UpdateCategoryPossible();
    }

    protected void Create(Rect _Rect, UIBuyInWheel _Wheel)
    {
        base.Create(_Rect);

        m_Label = UIText.Create(this, string.Format("buyin_{0}", CategoryID), RectInLCS, CategoryName, AppConfig.IS_HD
            ? UIRender.GetStyle("lobby_bets_type_label_hd")
            : UIRender.GetStyle("lobby_bets_type_label"));
        // The button has no style and covers the whole entry, so a tap anywhere on it selects this
        // category.
        UIButton.Create(this, string.Format("buyin_button_{0}", CategoryID), RectInLCS, string.Empty, UIStyle.none,
            () =>
            {
                if (_Wheel.IsNotNULL() && _Wheel.Draggable.IsNotNULL())
                {
                    _Wheel.Draggable.Recenter(this, false);
                }
            });

        UpdateCategoryPossible();
    }

    private void UpdateCategoryPossible()
    {
        // m_Label is null until Create runs, so an Update before that does nothing.
        if (m_Label.IsNotNULL())
        {
            m_Label.Color = CategoryAvailable ? Color.white : UnavailableCategoryColor;
        }
    }

    private UIText m_Label;
}
