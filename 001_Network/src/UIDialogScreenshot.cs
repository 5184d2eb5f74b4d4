/*
 * Opens a modal showing a given screenshot texture inside a window frame. Content and frame both
 * get the close delegate, which removes the dialog if it still exists.
 */
using UnityEngine;
using System;

public class UIDialogScreenshot
{
	public static string ID
	{
		get
		{
			return "UIDialogScreenshot";
		}
	}

	public static UIDialogModal Instantiate(Texture2D _Screenshot)
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(ID, (Rect _DialogRect) => {
			return UIWindowFrame.Create(null, "window_screenshot", _DialogRect, (UINode _Frame, Rect _FrameRect) => {
				UIScreenshot contentScreenshot = UIScreenshot.Create(_Frame, "frame_screenshot", _FrameRect, _Screenshot, close);

				return contentScreenshot.Rect;
			}, close);
		});

		return dialog;
	}
}
