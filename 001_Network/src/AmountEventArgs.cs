/*
 * Turns an amount-credit feed entry into a view. CreateView reports the entry read, then builds
 * either a popup dialog or a compact list row. Both are filled from GetText and GetValue and hold
 * one button that runs OpenStore. Subclasses change only TitleKey, TextKey and Vip. Vip switches
 * the value to a day count and changes the button label, the banner colour and the store page that
 * opens.
 */
using System;
using UnityEngine;

// Base of the feed entries that credit an amount (chips, VIP days, prizes): the popup and the list
// row are built as BoughtChipsEventArgs builds them; each entry gives its own title and text.
public class AmountEventArgs : ServerEventArgs
{
	public AmountEventArgs()
	{
	}

	public AmountEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount) : base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
	}

	public long Amount { get; set; }

	protected virtual string TitleKey { get { return "NOTIFICATION_BONUS"; } }

	protected virtual string TextKey { get { return "NOTIFICATION_BONUS_CHIPS"; } }

	protected virtual bool Vip { get { return false; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Reported read as soon as it is viewed, as the purchase entries are.
		DeleteEvent(null);
		// Built before the branch because both views label their button with it, and the popup
		// also formats it into its body text.
		string buttonText = Language.Get(Vip ? "STORE_VIP_PAGE" : "MORE_CHIPS").ToUpperInvariant();
		// Only the Popup style gets the dialog; every other style falls through to the list row.
		if (_Style == UIContentStyle.Popup)
		{
			return UIDialogNotification.Instantiate(
				Language.Get(TitleKey).ToUpperInvariant(),
				GetText().ToUpperInvariant(),
				GetValue(),
				true,
				Utility.StringFormat(Language.Get(Vip ? "NOTIFICATION_VIP_TEXT" : "NOTIFICATION_CHIPS_TEXT"), buttonText),
				Vip ? UIDialogNotificationContent.BannerColor.Yellow : UIDialogNotificationContent.BannerColor.Red,
				UIRender.GetStyle("notification_bonus_chips"),
				buttonText,
				new Action(OpenStore),
				UIDialog.BehaviourType.HideIfHidden,
				new Action(() =>
				{
					SoundManager.instance.PlayCommonSfx("GotChips");
				}),
				string.Empty);
		}
		UINotificationView.UIButtonConfig[] buttons = new UINotificationView.UIButtonConfig[]
		{
			new UINotificationView.UIButtonConfig
			{
				ButtonContent = new UIContentButton
				{
					Delegate = new Action(OpenStore),
					Text = buttonText,
					Type = UIContentButton.ButtonType.Positive
				},
				Style = UIRender.GetStyle("events_box_accept_button")
			}
		};
		// The row ignores _Rect.height and is always 135 high; the entry's Date is passed along
		// with it.
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, UIRender.GetStyle("notification_bonus_chips_small"), GetValue(), new string[] { GetText() }, UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, buttons, false, null, null, Date, 90f);
	}

	protected virtual string GetText()
	{
		return Language.Get(TextKey);
	}

	protected virtual string GetValue()
	{
		// With Vip, Amount counts days, so 30 gives the STORE_VIP_X_DAYS text with 30; otherwise
		// Amount is formatted as currency inside the chips-count text.
		if (Vip)
			return Utility.StringFormat(Language.Get("STORE_VIP_X_DAYS"), Amount);
		return Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT"), Utility.ToDisplayCurrencyString(Amount, false, false, true, true));
	}

	private void OpenStore()
	{
		StatisticManager.LogUIButtonClick("transaction_store_button");
		MenuStore.Instantiate(Vip ? UIStore.PageType.Vip : UIStore.PageType.Chips, null, null, false);
	}
}
