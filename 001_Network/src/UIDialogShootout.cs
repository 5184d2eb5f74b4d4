using System;
using UnityEngine;

/// <summary>
/// Opens the shootout panel (prizes per round, one entry button per round) as a modal; entering
/// a round and the frame's close button close it.
/// </summary>
public class UIDialogShootout
{
    public static string ID { get { return "UIDialogShootout"; } }

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        // UIShootout lays out in 860 x 560.
        dialog = UIDialogModal.Instantiate(ID, new UISize(900.0f, 620.0f), delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window_shootout", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
            {
                return UIShootout.Create(_Frame, _FrameRect, close).Rect;
            }, close);
        });

        return dialog;
    }
}
