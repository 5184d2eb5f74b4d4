using System;
using UnityEngine;

/// <summary>
/// A one-tap offer: a window with one store tier (UIStoreItem) and the caller's buttons. Any button
/// closes the dialog; the positive one also buys the shown tier.
/// </summary>
public class UIDialogStoreItem
{
	public static string ID { get { return "UIDialogStoreItem"; } }

	public static UIDialogModal Instantiate(string _ID, string _Title, UIContentButton[] _Buttons, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request, bool _Closable = true, Action _Close = null)
	{
		UIDialogModal dialog = null;

		Action close = () =>
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};

		// The sizeless form: the store item sets its own height from its title, content and buttons.
		dialog = UIDialogModal.Instantiate(_ID, null, delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_store_item", new Rect(_DialogRect.x, _DialogRect.y, 620f, _DialogRect.height),
				delegate(UINode _Frame, Rect _FrameRect)
				{
					return UIStoreItem.Create(_Frame, "store_item", _FrameRect, _Buttons, _Title, close, _Select, _Request).Rect;
				}, close);
		}, _Closable, _Close);

		return dialog;
	}
}
