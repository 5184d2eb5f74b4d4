using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The scratch lottery: a card whose cover is scratched off with a finger (UIScratch mask read by the
/// cover's UIAttributeScratching). Once half of it is uncovered the ticket is used (USELOTTERYTICKET),
/// the prize shows under rays and the server credits it. No ticket: the store's tickets page is offered.
/// </summary>
public class UIDialogLottery
{
	public static string ID { get { return "UIDialogLottery"; } }

	// Share of the cover that must be scratched off before the ticket is used.
	const float REVEAL_PART = 0.5f;
	static readonly Rect CARD_RECT = new Rect(178f, 120f, 400f, 240f);

	public static void Instantiate(LotteryDesc _Lottery)
	{
		if (_Lottery == null || _Lottery.Tickets <= 0)
		{
			UIDialogText.Instantiate(ID, Language.Get("LOTTERY_TITLE"), Language.Get("LOTTERY_NO_TICKETS"), new UIContentButton[]
			{
				new UIContentButton
				{
					Text = Language.Get("MORE_LOTTERY_TICKETS"),
					Type = UIContentButton.ButtonType.Positive,
					Delegate = () => MenuStore.Instantiate(UIStore.PageType.Other)
				}
			});
			return;
		}

		UIDialogModal dialog = null;
		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(ID, new UISize(756f, 560f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_lottery", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIText.Create(_Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 45f), Language.Get("LOTTERY_TITLE"), UIRender.GetStyle("dialog_title"));
				UIText tickets = UIText.Create(_Frame, "tickets", new Rect(_FrameRect.x, _FrameRect.y + 50f, _FrameRect.width, 40f),
					Utility.StringFormat(Language.Get("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS"), _Lottery.Tickets), UIRender.GetStyle("menu_message_label"));

				Rect card = new Rect(_FrameRect.x + CARD_RECT.x, _FrameRect.y + CARD_RECT.y, CARD_RECT.width, CARD_RECT.height);
				UINode cardNode = UINode.Create(_Frame, "card", card);
				Rect local = new Rect(0f, 0f, card.width, card.height);

				UIRays rays = UIRays.Create(cardNode, "rays", local, true);
				rays.gameObject.SetActive(false);
				UIText.Create(cardNode, "prize", local, Utility.ToDisplayCurrencyString(_Lottery.Amount), UIRender.GetStyle("dialog_title"));

				// The cover sits over the prize; its material cuts out what the finger has scratched.
				UIScratch scratch = UIScratch.Create(cardNode, "scratch", local);
				UIImage cover = UIImage.Create(scratch, "cover", local, UIRender.GetStyle("lottery_scratch_cover"));
				cover.AttachAttribute(UIAttributeScratching.ID, new UIAttributeScratching(cover, scratch));
				cover.EnableAttribute(UIAttributeScratching.ID, true);

				UIScratchParticles particles = null;
				try
				{
					particles = UIScratchParticles.Create(cardNode, "particles", local);
					particles.SetActive(false);
				}
				catch (ArgumentException e)
				{
					// No particle prefab in this build: the card works without the dust.
					Print.LogWarning("UIDialogLottery: " + e.Message);
				}

				Rect buttonRect = new Rect(_FrameRect.x + (_FrameRect.width - 260f) * 0.5f, card.yMax + 30f, 260f, 60f);
				scratch.StartCoroutine(WaitForScratch(_Frame, scratch, particles, rays, tickets, buttonRect, close));
				return _FrameRect;
			}, close);
		});
	}

	private static IEnumerator WaitForScratch(UINode _Frame, UIScratch _Scratch, UIScratchParticles _Particles, UIRays _Rays, UIText _Tickets, Rect _ButtonRect, Action _Close)
	{
		float last = 0f;
		while (_Scratch.IsNotNULL())
		{
			float part = ScratchedPart(_Scratch.Mask as Texture2D);
			if (_Particles.IsNotNULL())
				_Particles.SetActive(part > last);
			last = part;
			if (part >= REVEAL_PART)
				break;
			yield return null;
		}
		if (_Scratch.IsNULL())
			yield break;

		if (_Particles.IsNotNULL())
			_Particles.SetActive(false);
		_Scratch.Remove();

		GameClient.instance.Send(new Network.Packets.UseLotteryTicket((int _Left) =>
		{
			if (_Frame.IsNULL())
				return;
			_Rays.gameObject.SetActive(true);
			_Tickets.Text = Utility.StringFormat(Language.Get("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS"), _Left);
			if (_Left > 0)
				UIButton.Create(_Frame, "next", _ButtonRect, Language.Get("LOTTERY_SCRATCH_NEXT"), UIContentButton.ButtonType.Positive.ToStyle(), () =>
				{
					_Close();
					UIProcessing.Instantiate();
					GameClient.instance.Send(new Network.Packets.SeeLotteryTicket((LotteryDesc _Next) =>
					{
						UIProcessing.DestroyInstance();
						Instantiate(_Next);
					}, (string _Error) =>
					{
						UIProcessing.DestroyInstance();
						Instantiate(null);
					}));
				});
			else
				UIButton.Create(_Frame, "store", _ButtonRect, Language.Get("MORE_LOTTERY_TICKETS"), UIContentButton.ButtonType.Positive.ToStyle(), () =>
				{
					_Close();
					MenuStore.Instantiate(UIStore.PageType.Other);
				});
		}, (string _Error) =>
		{
			_Close();
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
		}));
	}

	// Share of the mask's pixels already cleared (alpha 0).
	private static float ScratchedPart(Texture2D _Mask)
	{
		if (_Mask == null)
			return 0f;
		Color32[] pixels = _Mask.GetPixels32();
		int cleared = 0;
		for (int i = 0; i < pixels.Length; i++)
			if (pixels[i].a == 0)
				cleared++;
		return pixels.Length == 0 ? 0f : (float)cleared / pixels.Length;
	}
}
