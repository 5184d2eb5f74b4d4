/*
 * Builds notifications for lottery ticket transactions, where the button depends on remote
 * configuration and not only on Reason. CanGoToStore and RemoteConfig.LotteryUnavailable decide
 * the button label, the dialog text, whether the inline box gets a button and where MoreTickets
 * goes. Reason still drives the title, subtitle, icons, value text and the magenta or red banner,
 * and every reason that is not a bonus is treated as a purchase. CreateView acknowledges the event
 * through DeleteEvent before building either the popup or the inline box, which is 135 pixels
 * high.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class BoughtLotteryTicketsEventArgs : ServerEventArgs
{
	public BoughtLotteryTicketsEventArgs()
	{
	}

	public BoughtLotteryTicketsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}


	public long Amount { get; set; }

	public string Comment { get; set; }

	public TranscationReason Reason { get; set; }
	/// <summary>
	/// Category Other, unlike the currency events; EventManager uses it when it recounts unread
	/// events and saves history.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Other;
		}
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		DeleteEvent(null);
		if (_Style == UIContentStyle.Popup)
		{
			// The label comes from configuration: with the store available it is
			// MORE_LOTTERY_TICKETS, with the lottery unavailable MORE_CHIPS, and otherwise
			// WITHDRAW_TICKETS.
			string buttonText = GetButtonText().ToUpperInvariant();
			return UIDialogNotification.Instantiate(
				GetDialogTitle(),
				GetDialogSubtitle(),
				GetValue(),
				Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS,
				GetDialogText(buttonText),
				GetBannerColor(),
				GetDialogIcon(),
				buttonText,
				new Action(MoreTickets),
				UIDialog.BehaviourType.HideIfHidden,
				new Action(() =>
				{
					SoundManager.instance.PlayCommonSfx("GotCoins");
				}),
				string.Empty);
		}
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, GetIcon(), GetValue(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90f);
	}

	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
		{
			return UIDialogNotificationContent.BannerColor.Red;
		}
		return UIDialogNotificationContent.BannerColor.Magenta;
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
			return Language.Get("NOTIFICATION_BONUS_TICKETS").ToUpperInvariant();
		}
		return Language.Get("NOTIFICATION_PURCHASE_TICKETS").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_tickets");
		}
		return UIRender.GetStyle("notification_purchase_tickets");
	}

	private string GetValue()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			// Bonus reasons use the free-ticket count template; everything else uses the plain
			// ticket count, with Amount inserted unformatted.
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_COUNT_FREE_LOTTERY_TICKETS"), Amount);
		}
		return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS"), Amount);
	}

	private UIStyle GetIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_tickets_small");
		}
		return UIRender.GetStyle("notification_purchase_tickets_small");
	}

	/// <summary>
	/// With the lottery off, the balance template is used and points at the chip button; otherwise
	/// the text invites withdrawing tickets.
	/// </summary>
	private string GetDialogText(string _ButtonText)
	{
		if (RemoteConfig.LotteryUnavailable)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BALANCE_TEXT"), _ButtonText);
		}
		return Utility.StringFormat(Language.Get("NOTIFICATION_WITHDRAW_TICKETS_TEXT"), _ButtonText);
	}

	/// <summary>
	/// Order matters: CanGoToStore already requires the lottery to be available, so the
	/// LotteryUnavailable check decides between the two cases where the store route is closed.
	/// </summary>
	private string GetButtonText()
	{
		if (CanGoToStore())
		{
			return Language.Get("MORE_LOTTERY_TICKETS");
		}
		if (RemoteConfig.LotteryUnavailable)
		{
			return Language.Get("MORE_CHIPS");
		}
		return Language.Get("WITHDRAW_TICKETS");
	}

	/// <summary>
	/// The inline box gets a button only when the button leads somewhere. If the lottery is
	/// available but SupportStoreOther is false, the result is null and the box shows no button.
	/// </summary>
	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		UINotificationView.UIButtonConfig[] result;
		if (CanGoToStore() || RemoteConfig.LotteryUnavailable)
		{
			result = new UINotificationView.UIButtonConfig[]
			{
				new UINotificationView.UIButtonConfig
				{
					ButtonContent = new UIContentButton
					{
						Delegate = new Action(MoreTickets),
						Text = GetButtonText().ToUpperInvariant(),
						Type = UIContentButton.ButtonType.Positive
					},
					Style = UIRender.GetStyle("events_box_accept_button")
				}
			};
		}
		else
		{
			result = null;
		}
		return result;
	}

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
				Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_TICKETS")
			};
		}
		return new string[]
		{
			Language.Get("NOTIFICATION_PURCHASE")
		};
	}

	/// <summary>
	/// True only when the lottery is available and the store supports the Other page.
	/// LotteryUnavailable false with SupportStoreOther true gives true; flipping either one gives
	/// false.
	/// </summary>
	private bool CanGoToStore()
	{
		return !RemoteConfig.LotteryUnavailable && RemoteConfig.SupportStoreOther;
	}

	/// <summary>
	/// Opens the Other page for tickets, or the chips page when the lottery is unavailable. With
	/// the lottery available but no store support it does nothing, and no branch logs a statistics
	/// click.
	/// </summary>
	private void MoreTickets()
	{
		if (CanGoToStore())
		{
			MenuStore.Instantiate(UIStore.PageType.Other, null, null, false);
			return;
		}
		if (RemoteConfig.LotteryUnavailable)
		{
			MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
		}
	}
}
