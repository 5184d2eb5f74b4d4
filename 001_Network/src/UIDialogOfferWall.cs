/*
 * Shows a processing indicator and asks the Adventize SDK for offers. With items, it opens a 900 ×
 * 580 modal holding a title and a UIOfferWall built from them; from the other callback, it opens a
 * text dialog saying no offers are available. The indicator is destroyed on either path; on the
 * offer path this happens when the modal builds its content. The offer wall receives close so it
 * can dismiss the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Adventize;

public class UIDialogOfferWall
{
	public static void Instantiate()
	{
		UIDialogModal dialog = null;
		Action close = delegate {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		string dialogId = "dialog_offerwall";
		string dialogTitle = Language.Get("MAIN_FLOATING_FREE_CHIPS");

		UIProcessing.Instantiate();

		AdventizeSDK.GetOffers((OfferWallItem[] _items) => {
			dialog = UIDialogModal.Instantiate(dialogId, new UISize(900, 580), 
			                                   (Rect _DialogRect) => {
				UIProcessing.DestroyInstance();

				return UIWindowFrame.Create(null, "window_offerwall", _DialogRect, (UINode _WindowFrame, Rect _FrameRect) => {
					UIText.Create(_WindowFrame, "title", new Rect(0f, _FrameRect.y, _FrameRect.width, 45f), dialogTitle, UIRender.GetStyle("dialog_title"));

					UIOfferWall.Create(_WindowFrame, "offer_wall", new Rect(_FrameRect.x, _FrameRect.y + 55f, _FrameRect.width, _FrameRect.height - 55f), _items, close);

					return _FrameRect;
				}, close);
			});
		}, () => {
			UIProcessing.DestroyInstance();

			dialog = UIDialogText.Instantiate(dialogId, dialogTitle, Language.Get("NO_OFFERS_AVAILABLE_TEXT"));
		});
	}
}
