/*
 * Handles a failed connection with two layers. The first is a full-viewport UIDialogDisconnected
 * node registered at infinite priority, which calls _escape on Escape. The second is a modal at
 * DialogRoof priority with a single retry button and no close callback on its frame. Retry removes
 * both layers before calling _retry.
 */
using System;
using UnityEngine;

public class UIDialogDisconnected : UINode
{
    public static void Instantiate(Action _retry, Action _escape)
    {
        UIDialogDisconnected controller = UITools.CreateObject<UIDialogDisconnected>(null, "UNABLE_TO_CONNECT");
        UIRender.RegisterGroup(controller, UICamera.viewPort, UIPriority.Infinity);

        controller.Create(UICamera.viewPort, _escape);

        UIDialogModal dialog = null;

        dialog = UIDialogModal.Instantiate("dialog", new UISize(700.0f, 100.0f),
            delegate(Rect _DialogRect) {
                return UIWindowFrame.Create(dialog, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                {
                    // _retry is called without a null check, so callers must pass one; _escape may
                    // be null.
                    UITextPage content = UITextPage.Create(_Frame, "text_page", _FrameRect, UIContentStyle.Modal,
                        Language.Get("UNABLE_TO_CONNECT_TITLE"),
                        Language.Get("CONNECTION_ATTEMPT_FAILED"),
                        new UIContentButton[] { new UIContentButton() { Text = Language.Get("DIALOG_RETRY_BUTTON"), Delegate = delegate() { controller.Remove(-1f); dialog.Remove(false); _retry(); } } });

                    return content.Rect;
                }, null);
            }, false, null, UIPriority.DialogRoof, UIDialog.BehaviourType.Nothing);
    }

    void Create(Rect _rect, Action _escape)
    {
        base.Create(_rect);

        m_Escape = _escape;
    }

    /// <summary>
    /// Adds keyboard events to what the base node receives, which OnProcessEvent needs in order to
    /// see Escape.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.Keyboard; }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Escape is marked used after _escape runs, but the event still reaches the base handler
        // below.
        if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
        {
            if (m_Escape != null)
                m_Escape();
            UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }

    Action m_Escape;
}
