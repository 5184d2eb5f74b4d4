/*
 * Builds the notification for a server gold transaction, with the same structure as the chip
 * handler but with coin texts, styles and a yellow banner. CreateView acknowledges the event
 * through DeleteEvent, then returns either a popup dialog or an inline box 135 pixels high, filled
 * from the Reason-driven helpers. Every reason other than the two bonus kinds is treated as a
 * purchase, so only GetText, for CASINO_BONUS, returns empty content. Both buttons call MoreCoins,
 * which opens the store's coin page.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class BoughtGoldEventArgs : ServerEventArgs {
	public BoughtGoldEventArgs ()
	{
	}


	public BoughtGoldEventArgs (bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}



	public long Amount { get; set; }

	public string Comment { get; set; }

	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Reports the Chips category, so EventManager counts and saves gold events under the same type
	/// as chip events.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type {
			get {
					return ServerEventType.Chips;
			}
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Acknowledges the event on the server before anything is drawn.
		DeleteEvent(null);
		if (_Style == UIContentStyle.Popup)
		{
			string buttonText = Language.Get("MORE_GOLD").ToUpperInvariant();
			return UIDialogNotification.Instantiate(
				GetDialogTitle(),
				GetDialogSubtitle(),
				GetValue(),
				Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS,
				Utility.StringFormat(Language.Get("NOTIFICATION_BALANCE_TEXT"), buttonText),
				GetBannerColor(),
				GetDialogIcon(),
				buttonText,
				new Action(MoreCoins),
				UIDialog.BehaviourType.HideIfHidden,
				new Action(() =>
				{
					SoundManager.instance.PlayCommonSfx("GotCoins");
				}),
				string.Empty);
		}
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, GetIcon(), GetValue(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90f);
	}

	/// <summary>
	/// Only CASINO_BONUS is red; purchases, purchase bonuses and any other reason all get Yellow.
	/// </summary>
	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
		{
			return UIDialogNotificationContent.BannerColor.Red;
		}
		return UIDialogNotificationContent.BannerColor.Yellow;
	}

	private string GetDialogTitle()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
		}
		return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
	}

	private string GetDialogSubtitle()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
		{
			return string.Empty;
		}
		if (Reason == TranscationReason.PURCHASE_BONUS)
		{
			return Language.Get("NOTIFICATION_BONUS_COINS").ToUpperInvariant();
		}
		return Language.Get("NOTIFICATION_PURCHASE_COINS").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_coins");
		}
		return UIRender.GetStyle("notification_purchase_coins");
	}

	/// <summary>
	/// Passes the raw Amount to the format string with no currency formatting, so an Amount of 500
	/// fills the template placeholder as 500.
	/// </summary>
	private string GetValue()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BONUS_COINS_VALUE"), Amount);
		}
		return Utility.StringFormat(Language.Get("NOTIFICATION_PURCHASE_COINS_VALUE"), Amount);
	}

	private UIStyle GetIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_coins_small");
		}
		return UIRender.GetStyle("notification_purchase_coins_small");
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		return new UINotificationView.UIButtonConfig[]
		{
			new UINotificationView.UIButtonConfig
			{
				ButtonContent = new UIContentButton
				{
					Delegate = new Action(MoreCoins),
					Text = Language.Get("MORE_GOLD").ToUpperInvariant(),
					Type = UIContentButton.ButtonType.Positive
				},
				Style = UIRender.GetStyle("events_box_accept_button")
			}
		};
	}

	/// <summary>
	/// CASINO_BONUS returns null, so the inline box has no body text; any reason that is not a
	/// bonus gets the generic purchase line.
	/// </summary>
	private string[] GetText()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
		{
			return null;
		}
		if (Reason == TranscationReason.PURCHASE_BONUS)
		{
			return new string[]
			{
				Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_GOLD")
			};
		}
		return new string[]
		{
			Language.Get("NOTIFICATION_PURCHASE")
		};
	}

	/// <summary>
	/// Logs the same statistics key as the chip handler, then opens the coin page.
	/// </summary>
	private void MoreCoins()
	{
		StatisticManager.LogUIButtonClick("transaction_store_button");
		MenuStore.Instantiate(UIStore.PageType.Coins, null, null, false);
	}
}
