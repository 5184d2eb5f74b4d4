/*
 * Wraps a daily quest update so it can be shown and claimed as a notification. The event stores a
 * QuestInfo snapshot plus its own Claimed flag, and IsUnread follows that flag instead of the
 * server ID. CreateView and ClaimReward both refresh the snapshot from DailyQuestManager when the
 * manager still knows the quest. SetClaimed marks the event claimed and saves history through
 * EventManager. Unlike the transaction events, viewing never calls DeleteEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestUpdatedEventArgs : ServerEventArgs
{
		public QuestUpdatedEventArgs ()
		{
		}

		/// <summary>
		/// _Quest must not be null, because its Claimed flag is read at once; the base constructor
		/// gives the event the invalid ID and the current time.
		/// </summary>
		public QuestUpdatedEventArgs (bool _Offline, QuestInfo _Quest)
				: base (_Offline)
		{
				Quest = _Quest;
				Claimed = Quest.Claimed;
		}


		public QuestInfo Quest { get; set; }

		public bool Claimed { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public override ServerEventType Type {
				get {
						return ServerEventType.Other;
				}
		}

		public override bool IsUnread {
				get {
						return !Claimed;
				}
		}


		public override UINode CreateView (UINode _Group, Rect _Rect, UIContentStyle _Style)
		{

				// Replaces the stored snapshot with the manager's current info when there is one,
				// so a quest claimed elsewhere displays correctly; a null lookup keeps the old
				// snapshot.
				QuestInfo fullQuest = DailyQuestManager.GetFullQuestInfo (Quest.ID);
				if (fullQuest != null) {
						Quest = fullQuest;
				}

				if (_Style == UIContentStyle.Popup) {
						// A quest that is already claimed gets no popup at all.
						if (Quest.Claimed) {
								return null;
						}
						UINotification notification = null;
						// The closure reads notification only when it runs, after Show has
						// assigned it; the IsNotNULL check covers a call that comes before that
						// assignment.
						Action close = () => {
								if (notification.IsNotNULL ()) {
										notification.Remove (false);
								}
						};
						notification = UINotification.Show ((_Frame, _FrameRect) => {
								Action onClose = close;
								UINotificationView.Create (_Frame, "content", _FrameRect, _Style, AtlasManager.Instance.PrefetchQuestIcon (Quest.Icon), GetTitle (), GetText (), UIRender.GetStyle ("dialog_game_notification_center_title"), UIRender.GetStyle ("dialog_game_notification_center_text"), null, GetButtons (_Style), false, onClose, Quest.HaloColor, null, 110);
						}) as UINotification;
						return notification;
				}

				return UINotificationView.Create (_Group, "content", new Rect (_Rect.x, _Rect.y, _Rect.width, 135), _Style, AtlasManager.Instance.PrefetchQuestIcon (Quest.Icon), GetTitle (), GetText (), UIRender.GetStyle ("events_box_title"), UIRender.GetStyle ("events_box_text"), null, GetButtons (_Style), false, null, null, Date, 110);
		}

		private string[] GetText ()
		{
				return new string[] {
						Quest.Description,
						Utility.StringFormat (Language.Get ("NOTIFICATION_QUEST_CHIPS_REWARD"), Utility.ToDisplayCurrencyString (Quest.RewardChips, false, false, true, true))
				}
		;
		}


		/// <summary>
		/// A claimed event gets one disabled Collected button; an unclaimed one gets a claim button
		/// whose style depends on popup or inline display.
		/// </summary>
		private UINotificationView.UIButtonConfig[] GetButtons (UIContentStyle _Style)
		{
				if (Claimed) {
						return new UINotificationView.UIButtonConfig[] { new UINotificationView.UIButtonConfig {
								ButtonContent = new UIContentButton () { 
										Text = Language.Get ("NOTIFICATION_BOX_COLLECTED").ToUpperInvariant ()
								},
								Style = UIRender.GetStyle ("events_box_decline_disable_button"),
								Enabled = () => false
						}
						};
				}

				return new UINotificationView.UIButtonConfig [] {new UINotificationView.UIButtonConfig () {
								ButtonContent = new UIContentButton () { 
										Text = Language.Get ("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD").ToUpperInvariant (),
										Type = UIContentButton.ButtonType.Positive,
										Delegate = ClaimReward
								},
								Style = (_Style == UIContentStyle.Popup)? UIRender.GetStyle ("dialog_game_notification_accept_button"): UIRender.GetStyle ("events_box_accept_button")
						}
				};
		}


		/// <summary>
		/// Repeat clicks return early once Claimed is set. Every path ends in SetClaimed, but the
		/// manager is asked to claim only when it knows the quest and reports it unclaimed.
		/// </summary>
		private void ClaimReward ()
		{
				if (Claimed) {
						return;
				}

				QuestInfo fullQuest = DailyQuestManager.GetFullQuestInfo (Quest.ID);
				if (fullQuest == null) {
						SetClaimed ();
						return;
				}
				Quest = fullQuest;
				if (fullQuest.Claimed) {
						SetClaimed ();
				} else {
						DailyQuestManager.ClaimReward (Quest.ID);
						SetClaimed ();
				}
		}

		/// <summary>
		/// Updates DateOfLastChange, then saves history for this event's Type.
		/// </summary>
		private void SetClaimed ()
		{
				Claimed = true;
				DateOfLastChange = DateTime.Now;
				EventManager.instance.SaveHistory (Type);
		}

		private string GetTitle ()
		{
				return Language.Get ("NOTIFICATION_MESSAGE_QUEST_COMPLETED");
		}
}
