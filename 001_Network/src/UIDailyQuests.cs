/*
 * Lays out the daily quests panel and rebuilds it from scratch on every QuestUpdated event. Create
 * subscribes before the first Fill, and DoDestroy unsubscribes, so the static event stops reaching
 * this node once it is gone. Fill clears every child node, then adds the title and either an empty
 * message or one row per quest, stacked downward. The close callback given to Create runs only
 * from a row's "go" button.
 */
using System;
using UnityEngine;

/// <summary>
/// The daily quests list: each quest with its description and reward, and either "claim" (done, not
/// yet claimed), "go" (not done: opens the place where it is played) or "collected". Rebuilds itself
/// when a quest changes.
/// </summary>
public class UIDailyQuests : UINode
{
	const float TITLE_HEIGHT = 50f;
	/// <summary>
	/// Rows are ROW_HEIGHT tall with ROW_SPACE between them, so each row starts 98 below the one
	/// above.
	/// </summary>
	const float ROW_HEIGHT = 90f;
	const float ROW_SPACE = 8f;
	const float BUTTON_WIDTH = 200f;

	private Action m_Close;

	public static UIDailyQuests Create(UINode _Parent, string _ID, Rect _Rect, Action _Close)
	{
		UIDailyQuests result = UITools.CreateObject<UIDailyQuests>(_Parent, _ID);
		result.Create(_Rect, _Close);
		return result;
	}

	private void Create(Rect _Rect, Action _Close)
	{
		base.Create(_Rect);
		m_Close = _Close;
		EventSink.QuestUpdated += OnQuestUpdated;
		Fill();
	}

	protected override void DoDestroy()
	{
		// Without this the static event would keep calling Fill on a destroyed panel.
		EventSink.QuestUpdated -= OnQuestUpdated;
		base.DoDestroy();
	}

	private void OnQuestUpdated(QuestUpdatedEventArgs _Args)
	{
		// Fill runs only while this node still tests as not null, so an update reaching a
		// destroyed panel does nothing.
		if (this.IsNotNULL())
			Fill();
	}

	private void Fill()
	{
		// Starting each fill from an empty node stops repeated updates from stacking duplicate
		// rows.
		RemoveAllNodes();
		Rect area = RectInLCS;

		UIText.Create(this, "title", new Rect(area.x, area.y, area.width, TITLE_HEIGHT), Language.Get("DAILY_QUESTS_TITLE"), UIRender.GetStyle("dialog_title"));

		// When QuestsCount is zero, Quests is not read at all and the empty message is shown.
		QuestInfo[] quests = DailyQuestManager.QuestsCount > 0 ? DailyQuestManager.Quests : new QuestInfo[0];
		if (quests.Length == 0)
		{
			UIText.Create(this, "empty", new Rect(area.x, area.y + TITLE_HEIGHT, area.width, area.height - TITLE_HEIGHT), Language.Get("DAILY_QUESTS_EMPTY"), UIRender.GetStyle("menu_message_label"));
			return;
		}

		// Rows are neither clipped nor scrolled here; with a top of 0, the third row starts at 50
		// + 2 * 98 = 246.
		float y = area.y + TITLE_HEIGHT;
		foreach (QuestInfo quest in quests)
		{
			CreateRow(quest, new Rect(area.x + 10f, y, area.width - 20f, ROW_HEIGHT));
			y += ROW_HEIGHT + ROW_SPACE;
		}
	}

	private void CreateRow(QuestInfo _Quest, Rect _Rect)
	{
		UINode row = UINode.Create(this, "quest_" + _Quest.ID, _Rect, false);
		UIImage.Create(row, "background", new Rect(0f, 0f, _Rect.width, _Rect.height), UIRender.GetStyle("events_box_background"));

		// The 30 covers the text's 10 inset, a 10 gap and the button's 10 right margin; a 600-wide
		// row leaves 370 for text.
		float textWidth = _Rect.width - BUTTON_WIDTH - 30f;
		UIText.Create(row, "description", new Rect(10f, 5f, textWidth, _Rect.height * 0.6f), _Quest.Description, UIRender.GetStyle("events_box_title"));
		UIText.Create(row, "reward", new Rect(10f, _Rect.height * 0.6f, textWidth, _Rect.height * 0.4f - 5f),
			Utility.StringFormat(Language.Get("NOTIFICATION_QUEST_CHIPS_REWARD"), Utility.ToDisplayCurrencyString(_Quest.RewardChips, false, false, true, true)), UIRender.GetStyle("events_box_text"));

		Rect buttonRect = new Rect(_Rect.width - BUTTON_WIDTH - 10f, (_Rect.height - 60f) * 0.5f, BUTTON_WIDTH, 60f);
		// The button lambdas capture this copied id, not the quest object.
		ulong id = _Quest.ID;
		// Claimed is tested before Done, so a claimed quest shows "collected" whatever Done says.
		if (_Quest.Claimed)
		{
			UIText.Create(row, "collected", buttonRect, Language.Get("NOTIFICATION_BOX_COLLECTED"), UIRender.GetStyle("events_box_text"));
		}
		else if (_Quest.Done)
		{
			UIButton.Create(row, "claim", buttonRect, Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD"), UIContentButton.ButtonType.Positive.ToStyle(), () => DailyQuestManager.ClaimReward(id));
		}
		else
		{
			UIButton.Create(row, "go", buttonRect, Language.Get("DAILY_QUESTS_GO"), UIContentButton.ButtonType.Neutral.ToStyle(), () =>
			{
				// The panel is closed before the jump, so the quest's place opens without this
				// panel over it.
				if (m_Close != null)
					m_Close();
				DailyQuestManager.JumpToQuest(id);
			});
		}
	}
}
