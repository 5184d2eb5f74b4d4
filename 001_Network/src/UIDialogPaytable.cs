/*
 * Opens a 900 × 520 modal explaining blackjack payouts: a title, then an inner frame holding a
 * description, a separator and five icon-and-text blocks. The first block has a row to itself. The
 * other four fill two columns over the next two rows, with the bottom row raised by 15. Each
 * payout line is the localized payout text formatted with a ratio, 3 to 2 or 1 to 1, or else a
 * localized draw or lost text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogPaytable
{
	public static void Instantiate()
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate("dialog_paytable", new UISize(900, 520), (Rect _DialogRect) => {
			UIProcessing.DestroyInstance();

			return UIWindowFrame.Create(null, "window_paytable", _DialogRect, (UINode _WindowFrame, Rect _FrameRect) => {
				UIText.Create(_WindowFrame, "title", new Rect(0f, _FrameRect.y, _FrameRect.width, 45f), Language.Get("BLACKJACK_PAYTABLE_TITLE"),
						  UIRender.GetStyle("blackjack_paytable_title"));

				UIUtils.CreateInnerFrame(_WindowFrame, new Rect(_FrameRect.x, _FrameRect.y + 55f, _FrameRect.width, _FrameRect.height - 110f), delegate(Rect _Area) {
					UIText.Create(_WindowFrame, "title", new Rect(_Area.x, _Area.y, _Area.width, 70f), Language.Get("BLACKJACK_PAYTABLE_DESCRIPTION").ToUpper(),
								  UIRender.GetStyle("blackjack_paytable_text"));

					UIImage.Create(_WindowFrame, "separator", new Rect(_Area.x + 20f, _Area.y + 75f, _Area.width - 40f, 4f), UIRender.GetStyle("chat_block_separator"));

					float fTopOffset = 90f;
					float fAheadOffsetX = 100f;

					// The three rows share what is left below the 90 top offset and a 20 bottom
					// margin, e.g. an area 350 high gives rows of 80.
					float height = (_Area.height - fTopOffset - 20f) / 3;

					float imageWidth = UIRender.GetStyle("paytable_combination_icon1").SpriteSize.width;

					string text1 = Utility.StringFormat(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 3, 2);
					string text2 = Utility.StringFormat(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 3, 2);

					UIStyle textStyle = UIRender.GetStyle("blackjack_paytable_combination_text");
					// imageWidth becomes the first icon's sprite width plus the wider of the two
					// payout texts; it sets both where the first block starts and how wide it is.
					imageWidth += Mathf.Max(textStyle.CalcWidth(text2), textStyle.CalcWidth(text1));

					// With an area 800 wide and imageWidth 200, this block starts 300 in and is
					// 300 wide.
					DrawBlock(_WindowFrame, new Rect(_Area.x + (_Area.width - imageWidth) * 0.5f, _Area.y + fTopOffset, _Area.width / 2.00f - imageWidth * 0.5f, height), 
							  UIRender.GetStyle("paytable_combination_icon1"), UIRender.GetStyle("blackjack_paytable_combination_text"),
					          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BLACKJACK"),
					          text1);

					// Left column, second row: a 1 to 1 payout.
					DrawBlock(_WindowFrame, new Rect(_Area.x, _Area.y + fTopOffset + height, _Area.width / 2, height), UIRender.GetStyle("paytable_combination_icon4"), UIRender.GetStyle("blackjack_paytable_combination_text"),
					          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_MORE"),
					          Utility.StringFormat(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 1, 1));
					
					// Pulls the third row up by 15 in both columns.
					float offsetY = 15.0f;

					DrawBlock(_WindowFrame, new Rect(_Area.x, _Area.y + fTopOffset + height * 2 - offsetY, _Area.width / 2, height), UIRender.GetStyle("paytable_combination_icon5"), UIRender.GetStyle("blackjack_paytable_combination_text"),
					          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_EQUAL"),
					          Language.Get("BLACKJACK_PAYTABLE_RESULT_DRAW"));

					// The right column starts 100 left of the area's centre and is half the area
					// wide.
					DrawBlock(_WindowFrame, new Rect(_Area.center.x - fAheadOffsetX, _Area.y + fTopOffset + height, _Area.width / 2, height), UIRender.GetStyle("paytable_combination_icon6"), UIRender.GetStyle("blackjack_paytable_combination_text"),
					          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_LESS"),
					          Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));

					DrawBlock(_WindowFrame, new Rect(_Area.center.x - fAheadOffsetX, _Area.y + fTopOffset + height * 2 - offsetY, _Area.width / 2, height), UIRender.GetStyle("paytable_combination_icon7"), UIRender.GetStyle("blackjack_paytable_combination_text"),
					          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BUSTED"),
					          Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));
				}, false);

				return _FrameRect;
			}, close);
		});
	}

	/// <summary>
	/// The icon is as wide as _ImageStyle's sprite, or 0 with a null style, and ends at the rect's
	/// horizontal midline. Both texts take the right half: the upper one ends at the vertical
	/// centre and the lower one starts there. Each is as tall as the upper text measured at half
	/// the rect width.
	/// </summary>
	private static void DrawBlock(UINode _Group, Rect _Rect, UIStyle _ImageStyle, UIStyle _TextStyle, string _UpperText, string _LowerText)
	{
		float width = 0.0f;
		if(_ImageStyle != null)
		{
			width = _ImageStyle.SpriteSize.width;
		}

		// Block icon
		UIImage.Create(_Group, "image", new Rect(_Rect.x + _Rect.width / 2 - width, _Rect.y, width, _Rect.height), _ImageStyle);

		// Block texts
		float textHeight = _TextStyle.CalcScreenHeight(_UpperText, _Rect.width / 2, true);

		UIText.Create(_Group, "upper_text", new Rect(_Rect.center.x, _Rect.center.y - textHeight, _Rect.width / 2, textHeight),
				      _UpperText, _TextStyle);

		UIText.Create(_Group, "lower_text", new Rect(_Rect.center.x, _Rect.center.y, _Rect.width / 2, textHeight),
				      _LowerText, _TextStyle);
	}
}
