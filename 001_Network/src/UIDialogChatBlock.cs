/*
 * Opens a fixed 890 by 630 modal for one table: a window frame fills the dialog rect, a
 * UIChatBlock panel fills the frame, and the frame's close callback removes the dialog.
 */
using System;
using UnityEngine;

public class UIDialogChatBlock
{
    public static string ID { get { return "UIChatBlock"; } }
    public static UIDialogModal Instantiate(Table _Table)
    {
        UIDialogModal dialog = null;

        // Reads the captured dialog only when invoked, so it sees the value assigned below; the
        // null check covers a call made before that assignment.
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(ID, _Table, new UISize(890.0f, 630.0f), delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(null, "window_chatBlock", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                    {
                        UIChatBlock content = UIChatBlock.Create(_Frame, "chatBlock_content", _FrameRect, _Table);

                        return content.Rect;
                    }, close);
            },
            true,
            null,
            UIPriority.Dialog,
            null,
            UIDialog.BehaviourType.HideIfHidden);

        return dialog;
    }
}
