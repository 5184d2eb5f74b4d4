/*
 * Shows a message thread as a row: an avatar when the thread has a first contact, a nick or the
 * support label, the date and an unread counter at the right. The counter is recounted on each
 * item update and each frame by scanning the event manager's message history for this thread's
 * unread messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A conversation in the thread list: the contact's avatar and nick, the date and the number of
// unread messages in it.
public class UIThreadView : UIObjectsListItemSelective
{
	private MessageThread m_Thread;
	private UIText m_Unread;
	/// <summary>
	/// -1 never equals a count, so the first UpdateUnread always writes the label, which is empty
	/// for zero.
	/// </summary>
	private int m_UnreadShown = -1;

	public static UIThreadView Create(UINode _Group, string _ID, Rect _Rect, MessageThread _Thread, string _Background)
	{
		UIThreadView view = UITools.CreateObject<UIThreadView>(_Group, _ID);
		view.Create(_Rect, _Thread, _Background);
		return view;
	}

	public MessageThread Thread { get { return m_Thread; } }

	private void Create(Rect _Rect, MessageThread _Thread, string _Background)
	{
		base.Create(_Rect, _Background);
		m_Thread = _Thread;

		// The avatar is square, with an 8-point margin above and below. For example, an 80-high
		// row gives a 64-point avatar at (8, 8), and the text starts at x = 84.
		float avatar = RectInLCS.height - 16f;
		PlayerInfo contact = _Thread.FirstContact;
		if (contact != null)
			UIPlayerAvatar.Create(this, "avatar", new Rect(8f, 8f, avatar, avatar), contact, true);

		float x = avatar + 20f;
		float width = RectInLCS.width - x - 10f;
		string nick = _Thread.IsSupport ? Language.Get("OFFICIAL_SUPPORT") : (contact != null ? contact.Nick : string.Empty);
		// The nick is 50 points narrower so it leaves room for the unread label, which starts 60
		// from the right edge.
		UIText.Create(this, "nick", new Rect(x, 8f, width - 50f, RectInLCS.height * 0.5f - 8f), nick, UIRender.GetStyle("messages_thread_nick"));
		UIText.Create(this, "date", new Rect(x, RectInLCS.height * 0.5f, width, RectInLCS.height * 0.5f - 8f), UIDateTimeView.ConvertToString(_Thread.Date), UIRender.GetStyle("messages_thread_date"));
		m_Unread = UIText.Create(this, "unread", new Rect(RectInLCS.width - 60f, 8f, 50f, 40f), string.Empty, UIRender.GetStyle("messages_thread_unread"));
		UpdateUnread();
	}

	protected override void OnUpdateItem()
	{
		base.OnUpdateItem();
		UpdateUnread();
	}

	void Update()
	{
		UpdateUnread();
	}

	// Unread: the message events of this thread not yet reported as read.
	private void UpdateUnread()
	{
		// Nothing is counted until the label and thread exist and an event manager is present.
		if (m_Unread.IsNULL() || m_Thread == null || EventManager.instance == null)
			return;
		int unread = 0;
		EventManager.EventsList messages;
		if (EventManager.instance.History.TryGetValue(ServerEventType.Message, out messages))
		{
			foreach (ServerEventArgs args in messages.List)
			{
				MessageReceiveEventArgs message = args as MessageReceiveEventArgs;
				if (message != null && message.IsUnread && message.Message != null && message.Message.ThreadID == m_Thread.ID)
					unread++;
			}
		}
		// The history is scanned every frame, but the text is only assigned when the count
		// changes.
		if (unread != m_UnreadShown)
		{
			m_UnreadShown = unread;
			m_Unread.Text = unread > 0 ? unread.ToString() : string.Empty;
		}
	}
}
