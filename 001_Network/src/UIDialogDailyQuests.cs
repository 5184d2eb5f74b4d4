/*
 * Opens a daily-quests modal that fills the viewport less DIALOG_PADDING in each dimension, e.g.
 * 1280 by 720 gives 1230 by 670. UIDailyQuests is the root content with no window frame, and it
 * receives close so it can remove the dialog.
 */
using System;
using UnityEngine;

public class UIDialogDailyQuests
{
    const Single DIALOG_PADDING = 50f;

    public static String ID { get { return "UIDialogDailyQuests"; } }
    public static void Instantiate()
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(UICamera.viewPort.width - DIALOG_PADDING, UICamera.viewPort.height - DIALOG_PADDING), delegate(Rect _DialogRect)
        {
            return UIDailyQuests.Create(null, "content", _DialogRect, close);
        });
    }
}
