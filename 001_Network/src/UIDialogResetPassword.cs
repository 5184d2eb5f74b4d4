/*
 * Opens a 591 × 283 password-reset modal and repositions it whenever the content reports a rect
 * through its callback. The dialog moves up so the reported rect fits below the content's text
 * field, but never below its vertically centred position.
 */
using UnityEngine;
using System;

public class UIDialogResetPassword
{
	public static string ID
	{
		get
		{
			return "UIDialogResetPassword";
		}
	}

	public static UIDialogModal Instantiate()
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(UIResetPassword.ID, new UISize(591, 283),
		                                   (Rect _DialogRect) => {

			return UIWindowFrame.Create(null, "window_forgot_password", _DialogRect, (UINode _Frame, Rect _FrameRect) => {

				UIResetPassword contentResetPassword = null;

				contentResetPassword = UIResetPassword.Create(_Frame, "frame_forgot_password", _FrameRect, close,
					(Rect _Rect) => {
						Rect dialogRect = dialog.DialogRect;
						// The content's world-space offset from the dialog's top, kept so the
						// dialog and its text field move together.
						float delta = contentResetPassword.RectInWCS.y - dialogRect.y;
						// The y at which the dialog would be vertically centred on the camera.
						float margin = (UICamera.height - dialogRect.height) / 2;
						
						dialogRect.y = UICamera.height - _Rect.height - delta - (contentResetPassword.TextFieldRect.y + contentResetPassword.TextFieldRect.height);
						// e.g. a camera 768 high and the 283-high dialog give a margin of 242.5;
						// any computed y larger than that is clamped to it.
						if (dialogRect.y > margin) {
							dialogRect.y = margin;
						}

						dialog.DialogRect = dialogRect;
					});

				return contentResetPassword.Rect;
			}, close);
		});

		return dialog;
	}
}
