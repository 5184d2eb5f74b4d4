/*
 * Opens a modal that hosts UICreatePrivateTable for the given table inside a window frame. A
 * successful create closes the dialog and then calls _Success if one is given, while the frame's
 * close button only removes the dialog.
 */
using System;
using UnityEngine;

public class UIDialogCreatePrivateTable
{
    public static string ID { get { return "UIDialogCreatePrivateTable"; } }

    public static void Instantiate(TableInfo _Table, Action _Success)
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate(ID, delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window_create_private_table", _DialogRect,
                delegate(UINode _Frame, Rect _FrameRect)
                {
                    return UICreatePrivateTable.Create(_Frame, "create_private_table", _FrameRect, _Table,
                        delegate()
                        {
                            // Closes before notifying, so _Success runs with this dialog already
                            // removed.
                            close();
                            if (_Success != null)
                                _Success();
                        }).Rect;
                }, close);
        }, true);
    }
}
