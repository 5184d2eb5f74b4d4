using System;
using UnityEngine;

/// <summary>
/// The daily (marathon) bonus: one card per day from DailyBonusInfo. The current day's card claims
/// the bonus (CLAIMDAILYBONUS); when a countdown ends the info is asked again (SEEDAILYBONUS) and the
/// cards are rebuilt.
/// </summary>
public class UIDialogMarathonBonus
{
	public static string ID { get { return "UIDialogMarathonBonus"; } }

	const float ITEM_WIDTH = 170f;
	const float ITEM_HEIGHT = 280f;
	const float ITEM_SPACE = 10f;
	const float TITLE_HEIGHT = 70f;

	/// <summary>
	/// _Auto: opened by the lobby right after login, from the info the login brought; otherwise the
	/// server is asked first.
	/// </summary>
	public static void Instantiate(bool _Auto)
	{
		if (_Auto && Account.instance != null && Account.instance.DailyBonusInfo != null)
		{
			Show(Account.instance.DailyBonusInfo, false);
			return;
		}

		UIProcessing.Instantiate();
		GameClient.instance.Send(new Network.Packets.SeeDailyBonus((DailyBonusInfo _Info) =>
		{
			UIProcessing.DestroyInstance();
			Account.instance.DailyBonusInfo = _Info;
			Show(_Info, false);
		}, (string _Error) =>
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate(ID, Language.Get("ERROR"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
		}));
	}

	private static void Show(DailyBonusInfo _Info, bool _Force)
	{
		MarathonBonusItem[] items = _Info.Items;
		UIDialogModal dialog = null;

		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		Action claim = () =>
		{
			UIProcessing.Instantiate();
			GameClient.instance.Send(new Network.Packets.ClaimDailyBonus((DailyBonusInfo _New) =>
			{
				UIProcessing.DestroyInstance();
				Account.instance.DailyBonusInfo = _New;
				close();
				Show(_New, true);
			}, (string _Error) =>
			{
				UIProcessing.DestroyInstance();
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
			}));
		};

		Action timeExpired = () =>
		{
			GameClient.instance.Send(new Network.Packets.SeeDailyBonus((DailyBonusInfo _New) =>
			{
				Account.instance.DailyBonusInfo = _New;
				if (dialog.IsNotNULL())
				{
					close();
					Show(_New, true);
				}
			}, (string _Error) => Print.LogError("SEEDAILYBONUS: " + _Error)));
		};

		float width = Mathf.Max(1, items.Length) * (ITEM_WIDTH + ITEM_SPACE) + ITEM_SPACE;
		float height = TITLE_HEIGHT + ITEM_HEIGHT + 2 * ITEM_SPACE;

		dialog = UIDialogModal.Instantiate(ID, new UISize(width + 40f, height + 80f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_marathon_bonus", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIText.Create(_Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 45f), Language.Get("DAILY_BONUS_MARAPHON_GET_YOUR_DAY"), UIRender.GetStyle("dialog_title"));

				float x = _FrameRect.x + (_FrameRect.width - width) * 0.5f + ITEM_SPACE;
				float y = _FrameRect.y + TITLE_HEIGHT;
				for (int i = 0; i < items.Length; i++)
				{
					// Cards appear one after another; after a claim they animate again at once.
					UIMarathonBonusItem.Create(_Frame, "day_" + items[i].DayNumber, new Rect(x, y, ITEM_WIDTH, ITEM_HEIGHT), items[i],
						items[i].IsCurrent ? claim : null, timeExpired, null, 0.1f * i, _Force);
					x += ITEM_WIDTH + ITEM_SPACE;
				}
				return _FrameRect;
			}, close);
		});
	}
}
