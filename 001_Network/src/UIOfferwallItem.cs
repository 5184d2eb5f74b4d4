/*
 * Builds one offerwall row: app icon, title, a description trimmed to two lines, an optional
 * payout flag, and an install button. The button opens the offer link and then runs the close
 * action. Positions are fixed offsets measured from the row's left and right edges.
 */
using Adventize;
using System;
using UnityEngine;


// Offerwall item prefab.

public class UIOfferwallItem : UINode
{
    #region variables
    private Action m_Close;
    #endregion

    #region methods
    public static UIOfferwallItem Create (UINode _Group, string _ID, Rect _Rect, OfferWallItem _Item, Action _Close, bool _Dark=false)
    {
        var _Node = UITools.CreateObject<UIOfferwallItem>(_Group, _ID);
        _Node.Create(_Rect, _Item, _Close, _Dark);
        return (_Node);
    }

    public void Create(Rect _Rect, OfferWallItem _Item, Action _Close, bool _Dark)
    {
        Create(_Rect);

        m_Close = _Close;
        UIStyle _BackgroundStyle = UIRender.GetStyle(_Dark == true ? "dialog_offerwall_background_dark" : "dialog_offerwall_background_light");
        UIStyle _DescriptionStyle = UIRender.GetStyle("dialog_offerwall_description");

        float _TitleHeight = 50;
        float _XOffset = 150;

        // Title and description start 150 from the left, right of the 120-wide icon, and are 400
        // narrower than the row. On a 1000-wide row they span 150 to 750.
        var _TitleRect = new Rect(_XOffset, 0f, RectInLCS.width - 400f, _TitleHeight);
        var _DescriptionRect = new Rect(_XOffset, _TitleHeight, RectInLCS.width - 400f, RectInLCS.height - _TitleHeight);

        // With a payout the description stops 100 earlier, at width-350, where the flag begins.
        if (_Item.Payout > 0)
            _DescriptionRect.width -= 100;

        UIImage.Create (this, "background", RectInLCS, _BackgroundStyle);

        // offer description
        UIWebImage.Create(this, "app_icon", new Rect(10f, 10f, 120f, 120f), AtlasManager.Instance.PrefetchGenericImage(_Item.IconUrl, WebImageScale.HALF));

        UIText.Create(this, "app title", _TitleRect, _Item.Name, UIRender.GetStyle("dialog_offerwall_apptitle"));

        // The description is shortened to what fits in two lines at the description width in its
        // own style.
        UIText.Create(this, "app description", _DescriptionRect, Utility.ShortenString(_Item.Description, 2, _DescriptionRect.width,  _DescriptionStyle),               _DescriptionStyle);

        // offerwal reward flag
        if (_Item.Payout > 0)
            UILabel.Create (this, "flag", new Rect(RectInLCS.width - 350f, -5, 101f, 109f), Utility.StringFormat (Language.Get ("OFFERWALL_GET"), Utility.CashToCompactString (_Item.Payout)), UIRender.GetStyle ("dialog_offerwall_flag"));

        // install button
        UIButton _InstallNode = UIButton.Create(this, "install_button", new Rect(RectInLCS.width - 230f, (RectInLCS.height - 78f) / 2f, 220f, 78f), _Item.Cost, UIRender.GetStyle("dialog_button_install"),() => OpenUrl(_Item.ClickUrl));
        // The icon sits inside the 220x78 install button, which is right-aligned with a 10 margin
        // and centered vertically.
        UIImage.Create(_InstallNode, "install_icon", new Rect(15f, 15f, 47f, 47f), UIRender.GetStyle("install_icon"));
    }

    private void OpenUrl (string _url)
    {
        GameManager.instance.OpenURL (_url, true, true);
        // The close action is optional; the link opens either way.
        if (m_Close != null)
            m_Close.Invoke();
    }
    #endregion
}
