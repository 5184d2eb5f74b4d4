/*
 * Shows an offerwall list in a dialog. Items passed in are drawn at once; otherwise a loader
 * appears while AdventizeSDK.GetOffers fetches them, with UpdateView as the success callback and
 * OnLoadingError as the failure one. The error view's retry button calls RequestOffers again, so
 * loader, fetch and view can repeat any number of times. The close action given to Create is
 * passed to every row.
 */
using Adventize;
using System;
using UnityEngine;

// Open offerwall in a dialog.
public class UIOfferWall : UINode
{
    #region variables

    /// <summary>
    /// Passed to each row, which invokes it after opening an offer's link.
    /// </summary>
    private Action m_Close;
    #endregion

    #region methods
    public static UIOfferWall Create(UINode _Group, string _ID, Rect _Rect, Adventize.OfferWallItem[] _Items = null, Action _Close = null)
    {
        var _Node = UITools.CreateObject<UIOfferWall>(_Group, _ID);
        _Node.Create(_Rect, _Items, _Close);
        return (_Node);
    }

    private void Create(Rect _Rect, OfferWallItem[] _Items, Action _Close)
    {
        Create(_Rect);
        m_Close = _Close;

        // A null array and an empty array both trigger a fetch.
        if (_Items != null && _Items.Length > 0)
            UpdateView(_Items);
        else
            RequestOffers();
    }  
  

    private void RequestOffers()
    {
        RemoveAllNodes();

        UILoader.Create(this, "loader", RectInLCS, string.Empty, null, null, 0f);

        AdventizeSDK.GetOffers(UpdateView, OnLoadingError);
    }

    private void OnLoadingError()
    {
        if (this.IsNULL())
            return;

        RemoveAllNodes();
        // The bottom 53 units are kept free, the same strip UpdateView fills with the logo.
        Rect _AreaMaxRect = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height - 53f);
        UIUtils.CreateInnerFrame(this, _AreaMaxRect,
        (_Area) =>
        {
            // A 134x124 button centered on the inner area. The message label fills the space from
            // the button's bottom edge down.
            Rect _ButtonRect = new Rect(_Area.center.x - 67f, _Area.center.y - 62f, 134f, 124f);

            UILabel.Create(this, "error_label", new Rect(0f, _ButtonRect.yMax, _Area.width, _Area.height - _ButtonRect.yMax), Language.Get("NO_OFFERS_AVAILABLE_TEXT"), UIRender.GetStyle("menu_message_label"));

            UIButton.Create(this, "retry", _ButtonRect, Language.Get("DIALOG_RETRY_BUTTON"), UIRender.GetStyle("store_retry"), RequestOffers);
        }, false);
    }

    private void UpdateView(OfferWallItem[] _Items)
    {
        if (this.IsNULL())
            return;

        RemoveAllNodes();

        Rect _AreaMaxRect = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height - 53f);

        UIUtils.CreateInnerFrame(this, _AreaMaxRect,
        (_Area) =>
        {
            UIImage.Create(this, "background", _Area, UIRender.GetStyle("dialog_offerwall_background_light"));

            // The (0,1) axis makes the list drag vertically, and clipping hides rows outside the
            // area.
            UIDraggable _Draggable = UIDraggable.Create(this, "draggable", _Area, new Vector2(0f, 1f));
            _Draggable.EnableAttribute(UIAttributeClipping.ID);

            // Rows are 145 high and stacked from the top, so row 2 starts at 290. Even-indexed
            // rows get the dark background.
            for (int i = 0; i < _Items.Length; i++)
                UIOfferwallItem.Create(_Draggable.Movable, "offerwall_item", new Rect(0f, i * 145, _Area.width, 145f), _Items[i], m_Close, i % 2 == 0);

            // Sizes the movable to its rows so dragging spans the whole list.
            _Draggable.Movable.ApplyBoundChildRectToSelf();
        }, false);


        UIImage.Create(this, "adventize_logo", new Rect(0f, _AreaMaxRect.yMax, RectInLCS.width, RectInLCS.yMax - _AreaMaxRect.yMax), UIRender.GetStyle("adventize_logo"));
    }
    #endregion
}
