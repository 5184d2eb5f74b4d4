/*
 * Opens a modal default-avatar picker inside a window frame. A single close action, which removes
 * the modal, is handed to both the frame and the picker.
 */
using UnityEngine;

public class UIDialogAvatar {

    public static void Instantiate()
    {
        UIDialogModal dialog = null;
        System.Action actionClose = () =>
        {
            // The check covers calls made before the dialog variable is assigned.
            if( dialog.IsNotNULL() )
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate( UIDefaultAvatar.ID, new UISize( 900, 580 ), _DialogRect =>
        {
            return UIWindowFrame.Create( null, "window", _DialogRect, ( _Frame, _FrameRect ) =>
            {
                UIDefaultAvatar _BG = UIDefaultAvatar.Create( _Frame, "avatar", _FrameRect, actionClose );
                return _BG.Rect;
            }, actionClose );
        }, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden );
    }
}
