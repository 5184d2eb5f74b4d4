/*
 * Opens a 720 by 480 modal whose window frame hosts UICreateThread, using that control's ID as the
 * dialog ID. The content receives _Action and the same close callback as the frame, so it can
 * remove the dialog itself.
 */
using System;
using UnityEngine;

public class UIDialogCreateThread
{
    public static void Instantiate(Action<PlayerInfo> _Action)
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate(UICreateThread.ID, new UISize(720.0f, 480.0f), delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window", _DialogRect,
                delegate(UINode _Frame, Rect _FrameRect)
                {
                    UICreateThread content = UICreateThread.Create(_Frame, "avatar", _FrameRect, _Action, close);
                    return content.Rect;
                }, close);
        });
    }
}
