using System;
using UnityEngine;

/// <summary>
/// Opens the sit'n'go panel (stake wheel, prizes, Play) as a modal; Play and the frame's close
/// button close it.
/// </summary>
public class UIDialogSitnGo
{
    public static string ID { get { return "UIDialogSitnGo"; } }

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

        // UISitnGo lays out in 750 x 430.
        dialog = UIDialogModal.Instantiate(ID, new UISize(790.0f, 500.0f), delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window_sitngo", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
            {
                return UISitnGo.Create(_Frame, _FrameRect, close).Rect;
            }, close);
        });

        return dialog;
    }
}
