/*
 * Opens a 360 × 332 modal showing a shop item's property for a target player. On success the
 * content runs _Success, if given, and then removes the dialog; the other callback only removes
 * it. The dialog ID is UIDialogBuy.ID formatted with the gift's type ID, not this class's own ID.
 */
using UnityEngine;
using System;

public class UIDialogProperty
{
	public static string ID
	{
		get
		{
			return "UIDialogProperty_{0}";
		}
	}

	public static void Instantiate(ShopItem _Gift, Property _Property, PlayerInfo _Target, Action _Success)
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(string.Format(UIDialogBuy.ID, _Gift.TypeID), new UISize(360, 332),
											(Rect _DialogRect) => {
			return UIWindowFrame.Create(null, "window_property", _DialogRect, (UINode _Frame, Rect _FrameRect) => {
				UIItemProperty node = UIItemProperty.Create(_Frame, "frame_buy", _FrameRect, _Gift, _Target, _Property, delegate() {
						if (_Success != null) {
							_Success();
						}

						close();
					}, close);

				return node.Rect;
			}, close);
		});
	}
}
