/*
 * Turns a server-reported chip transaction into a notification view. CreateView first acknowledges
 * the event through the inherited DeleteEvent. It then builds either a popup dialog or an inline
 * box 135 pixels high. The Get* helpers each pick a text, icon or colour from Reason: PURCHASE,
 * PURCHASE_BONUS and CASINO_BONUS get content, and any other reason yields empty strings or null.
 * The dialog button and the box button both call MoreChips, which opens the store on its chips
 * page.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class BoughtChipsEventArgs : ServerEventArgs 
{
	/// <summary>
	/// Parameterless constructor needed by XML serialization, which fills the public setters; the
	/// other constructor is for events built in code.
	/// </summary>
	public BoughtChipsEventArgs()
	{
	}

	public BoughtChipsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}


	/// <summary>
	/// Raw chip count; GetValue formats it with ToDisplayCurrencyString before it reaches any view.
	/// </summary>
	public long Amount { get; set; }

	public string Comment { get; set; }

	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Kept out of XML because the value is fixed per class and not stored data.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Chips;
		}
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Building a view is what acknowledges the event on the server. Repeat calls do nothing
		// once Submit is set or the ID has been cleared.
		DeleteEvent(null);
		if (_Style == UIContentStyle.Popup)
		{
			string buttonText = Language.Get("MORE_CHIPS").ToUpperInvariant();
			// The fourth argument flags the two bonus reasons, and the trailing lambda hands the
			// dialog the GotChips sound effect.
			return UIDialogNotification.Instantiate(
				GetDialogTitle(),
				GetDialogSubtitle(),
				GetValue(),
				Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS,
				Utility.StringFormat(Language.Get("NOTIFICATION_CHIPS_TEXT"), buttonText),
				GetBannerColor(),
				GetDialogIcon(),
				buttonText,
				new Action(MoreChips),
				UIDialog.BehaviourType.HideIfHidden,
				new Action(() =>
				{
					SoundManager.instance.PlayCommonSfx("GotChips");
				}),
				string.Empty);
		}
		// Inline view: the height is forced to 135 whatever _Rect.height is, and the event Date is
		// passed in for display.
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, GetIcon(), GetValue(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90f);
	}

	/// <summary>
	/// CASINO_BONUS and any unrecognised reason both end up Red; only the two purchase reasons get
	/// Green.
	/// </summary>
	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.CASINO_BONUS)
		{
			return UIDialogNotificationContent.BannerColor.Red;
		}
		if (reason == TranscationReason.PURCHASE || reason == TranscationReason.PURCHASE_BONUS)
		{
			return UIDialogNotificationContent.BannerColor.Green;
		}
		return UIDialogNotificationContent.BannerColor.Red;
	}

	private string GetDialogTitle()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.PURCHASE_BONUS || reason == TranscationReason.CASINO_BONUS)
		{
			return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
		}
		// A reason outside the three handled ones gives an empty title, in line with the empty
		// value and null icons from the sibling helpers.
		if (reason != TranscationReason.PURCHASE)
		{
			return string.Empty;
		}
		return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
	}

	private string GetDialogSubtitle()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.CASINO_BONUS)
		{
			return string.Empty;
		}
		if (reason == TranscationReason.PURCHASE_BONUS)
		{
			return Language.Get("NOTIFICATION_BONUS_CHIPS").ToUpperInvariant();
		}
		if (reason != TranscationReason.PURCHASE)
		{
			return string.Empty;
		}
		return Language.Get("NOTIFICATION_PURCHASE_CHIPS").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.PURCHASE_BONUS || reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_chips");
		}
		if (reason != TranscationReason.PURCHASE)
		{
			return null;
		}
		return UIRender.GetStyle("notification_purchase_chips");
	}

	private string GetValue()
	{
		string value = Utility.ToDisplayCurrencyString(Amount, false, false, true, true);
		TranscationReason reason = Reason;
		if (reason == TranscationReason.PURCHASE_BONUS || reason == TranscationReason.CASINO_BONUS)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE"), value);
		}
		if (reason != TranscationReason.PURCHASE)
		{
			return string.Empty;
		}
		return Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT"), value);
	}

	private UIStyle GetIcon()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.PURCHASE_BONUS || reason == TranscationReason.CASINO_BONUS)
		{
			return UIRender.GetStyle("notification_bonus_chips_small");
		}
		if (reason != TranscationReason.PURCHASE)
		{
			return null;
		}
		return UIRender.GetStyle("notification_purchase_chips_small");
	}

	/// <summary>
	/// Returns null for CASINO_BONUS and for unknown reasons, so the inline box then has no body
	/// lines.
	/// </summary>
	private string[] GetText()
	{
		TranscationReason reason = Reason;
		if (reason == TranscationReason.CASINO_BONUS)
		{
			return null;
		}
		if (reason == TranscationReason.PURCHASE_BONUS)
		{
			return new string[]
			{
				Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_CHIPS")
			};
		}
		if (reason != TranscationReason.PURCHASE)
		{
			return null;
		}
		return new string[]
		{
			Language.Get("NOTIFICATION_PURCHASE")
		};
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		return new UINotificationView.UIButtonConfig[]
		{
			new UINotificationView.UIButtonConfig
			{
				ButtonContent = new UIContentButton
				{
					Delegate = new Action(MoreChips),
					Text = Language.Get("MORE_CHIPS").ToUpperInvariant(),
					Type = UIContentButton.ButtonType.Positive
				},
				Style = UIRender.GetStyle("events_box_accept_button")
			}
		};
	}

	/// <summary>
	/// Logs the click under the transaction store key before opening the chips page.
	/// </summary>
	private void MoreChips()
	{
		StatisticManager.LogUIButtonClick("transaction_store_button");
		MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
	}
}
