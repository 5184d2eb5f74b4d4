/*
 * Shows one attachment entry: a background, a label with the current date formatted into the
 * POKER_SUPPORT_DETACH text, an icon, and a delete button covering the whole rect. Clicking the
 * button raises AttachDeleted with Title, which is the name passed at creation.
 */
using System;
using UnityEngine;

public class UISupportAttach  : UINode
{
    public string Title { get; private set; }

    public static UISupportAttach Create(UINode _Parent, string _ID, Rect _Rect, string _Name, Action<string> _DeleteScreenshot)
    {
        UISupportAttach support = UITools.CreateObject<UISupportAttach>(_Parent, _ID);
        support.Create(_Rect, _Name, _DeleteScreenshot);
        return support;
    }

    public void Create(Rect _Rect, string _Name, Action<string> _DeleteScreenshot)
    {
        base.Create(_Rect);

        Title = _Name;
        // Assignment rather than += replaces any handlers already attached.
        AttachDeleted = _DeleteScreenshot;

        UIImage.Create(this, "attach_button_back", RectInLCS, UIRender.GetStyle("support_attach_back"));

        // Inset 50 on both sides. The date is taken when the entry is created, not each time it is
        // drawn.
        UIText.Create(this, "label",
            new Rect(50, RectInLCS.y, RectInLCS.width - 100, RectInLCS.height),
            Utility.StringFormat(Language.Get("POKER_SUPPORT_DETACH"), DateTime.Now.ToShortDateString()),
            UIRender.GetStyle("support_item_label"));  

        UIImage.Create(this, "attach_button", RectInLCS, UIRender.GetStyle("support_attach_img"));

        UIButton.Create(this, "delete_button", RectInLCS, string.Empty, UIRender.GetStyle("support_delete_attach"), DeleteScreenshot);
    }

    private void DeleteScreenshot()
    {
        if(AttachDeleted != null)
            AttachDeleted(Title);
    }

    public event Action<string> AttachDeleted;
}
