using System;
using UnityEngine;

/// <summary>
/// Opens the invite-friends window (UITableInvite) as a modal over the given table; the dialog
/// closes itself through the frame's close button.
/// </summary>
public class UIDialogTableInvite
{
    public static string ID { get { return "UITableInvite"; } }

    public static UIDialogModal Instantiate(Table _Table)
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(ID, _Table, new UISize(890.0f, 630.0f), delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(null, "window_tableInvite", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                    {
                        UITableInvite content = UITableInvite.Create(_Frame, "tableInvite_content", _FrameRect, _Table);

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
