/*
 * Shows a messaging panel: a list of message threads on the left, the selected thread's chat on
 * the right with an input control under it, and a toolbar along the bottom. Create asks the server
 * for threads, and message events that arrive before the reply are queued in m_Waiting and
 * replayed afterwards. Picking a row in the list calls FinishSelectThread, which rebuilds the
 * toolbar and input control, then either draws cached messages or fetches them with
 * RequestMessageThread. Keyboard and text-field size changes go through UpdateRect,
 * GetChatNodeRect and RepositionViews to resize the chat area. A null m_Threads means the thread
 * list has not loaded yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AltLinq;
using UnityEngine;

using Network.Packets;

internal class UIMessages : UINode
{
	#region Components
	/// <summary>
	/// Width of the thread list column; ChatNodeRect starts the chat area this far right and also
	/// subtracts THREADS_SEPARATOR from its width.
	/// </summary>
	private const float THREADS_WIDTH = 290.0f;
	private const float THREADS_SEPARATOR = 5.0f;

	private UINode m_Content;
	private UINode m_Chat;
	/// <summary>
	/// Stays null until GetMessageThreads succeeds, and EventSink_MessageReceive uses that to
	/// decide whether to queue events. Threads are kept newest-first because new ones are inserted
	/// at index 0.
	/// </summary>
	private List<MessageThread> m_Threads;
	private UIObjectsList m_ThreadView;

	/// <summary>
	/// Holds either the UIDraggable with the messages or a UILoader placeholder while a thread is
	/// being fetched; CreateMessagesView removes only the loader and reuses the draggable.
	/// </summary>
	private UINode m_MsgView;

	private UINode m_Toolbar;
	private UIButton m_ViewTable;
	private UIButton m_RemoveFriend;

	private InputFieldType m_InputFieldType;
	private UIMessageTextField m_TextField;
	private UIMessageQuestion m_MessageQuestion;
	private UIMessageRateField m_RateField;
	/// <summary>
	/// Whichever of the three input controls is active; its height is subtracted from the message
	/// view height.
	/// </summary>
	private UINode m_CurrentInputField;

	/// <summary>
	/// Buffers message events received before the thread list loads; it is set to null after being
	/// replayed.
	/// </summary>
	private List<MessageReceiveEventArgs> m_Waiting = new List<MessageReceiveEventArgs>();

	UINode m_ScrollView;
	UINode m_EmptyLabel;
	#endregion

	/// <summary>
	/// Currently selected thread, or null when nothing is selected.
	/// </summary>
	private MessageThread m_Thread;
	private bool m_IsDestroyed = false;
	/// <summary>
	/// Last seen text field height; LateUpdate compares against it to detect growth or shrinkage.
	/// </summary>
	private float m_PrevTFHeight;
	private Action m_CloseAction;

	/// <summary>
	/// When _Player is not null, a thread with that player is opened and selected once the threads
	/// load.
	/// </summary>
	public static UIMessages Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, Action _CloseAction)
	{
		UIMessages t_Node = UITools.CreateObject<UIMessages>(_Parent, _ID);
		t_Node.Create(_Rect, _Player, _CloseAction);
		return t_Node;
	}

	/// <summary>
	/// Adds up the unread counters of every event history entry whose type passes
	/// SupportsEventType, which means Message entries only.
	/// </summary>
	public static int UnreadCount
	{
		get
		{
			int t_Result = 0;
			foreach (KeyValuePair<ServerEventType, EventManager.EventsList> t_Records in EventManager.instance.History)
			{
				if (SupportsEventType(t_Records.Key))
					t_Result += t_Records.Value.Unread;
			}
			return t_Result;
		}
	}

	/// <summary>
	/// With multiview off, UIMessage is disabled while the panel is active;
	/// EventSink_MessageReceive plays the incoming sound only while UIMessage is disabled.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		EventSink.MessageReceive += new MessageReceiveEventHandler(EventSink_MessageReceive);
		if (!Account.instance.EnableMultiview) UIMessage.Enabled = false;
	}

	public void OnShow()
	{
		UIMessage.Enabled = false;
	}

	public void OnHide()
	{
		UIMessage.Enabled = true;
	}

	/// <summary>
	/// Unsubscribing with a new delegate instance works because delegate equality compares target
	/// and method. m_IsDestroyed makes IsNeedToBeNULL report true from now on.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		Remove(0.0f);
		m_IsDestroyed = true;
		EventSink.MessageReceive -= new MessageReceiveEventHandler(EventSink_MessageReceive);
		if (!Account.instance.EnableMultiview) UIMessage.Enabled = true;
	}

	public override bool IsNeedToBeNULL()
	{
		return base.IsNeedToBeNULL() || m_IsDestroyed;
	}

	#region Methods

	/// <summary>
	/// The content frame leaves 53 units at the bottom for the toolbar, and a loader fills the
	/// content until the server replies.
	/// </summary>
	public void Create(Rect _Rect, PlayerInfo _Player, Action _CloseAction)
	{
		base.Create(_Rect);
		m_CloseAction = _CloseAction;

		UIUtils.CreateInnerFrame(this,
			new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, RectInLCS.height - 53),
			(t_Area) => m_Content = UINode.Create(this, "content", t_Area, false),
			Account.instance.EnableMultiview);

		m_Toolbar = UINode.Create(this, "toolbar", new Rect(RectInLCS.x, RectInLCS.yMax - 53, RectInLCS.width - 53, 55), false);

		UILoader.Create(m_Content, "loader", m_Content.RectInLCS, string.Empty, null, null, 0.0f);
		// Both callbacks return early if the panel was removed before the reply arrived.
		GameClient.instance.Send(new GetMessageThreads((_Threads) =>
			{
				if (ExtensionUINode.IsNULL(this))
					return;
				// Threads are sorted oldest first and then each is inserted at index 0, so the
				// list ends newest first. For example, dates d1<d2<d3 give [d3, d2, d1]. Threads
				// with the same player set as an existing one are skipped.
				Array.Sort(_Threads, (_t1, _t2) => _t1.Date.CompareTo(_t2.Date));

				m_Content.RemoveAllNodes();

				bool t_Changed = false;
				m_Threads = new List<MessageThread>();
				foreach (MessageThread t_T in _Threads)
					CreateEmptyOrRetriveThread(t_T, ref t_Changed);

				// Replay happens after m_Threads is assigned, so the replayed events are not
				// queued again.
				foreach (MessageReceiveEventArgs t_Args in m_Waiting)
					EventSink_MessageReceive(t_Args);
				m_Waiting = null;

				CreateToolbarView();

				// The thread view does not exist yet, so BeginSelectThread does nothing here. The
				// thread is moved to the front, and CreateThreadsView then selects the first item,
				// which is this thread.
				if (_Player != null)
					CreateAndSelectThread(_Player);

				CreateThreadsView();

				List<ulong> existingThreadIds = _Threads.Select(t => t.ID).ToList();
				// Drops message events from the history whose thread ID is not among the threads
				// returned by the server.
				EventManager.instance.RemoveMessages(m => !existingThreadIds.Contains(m.Message.ThreadID));
			}, (_Error) =>
			{
				// On error m_Threads stays null, so later events keep accumulating in m_Waiting.
				if (ExtensionUINode.IsNULL(this))
					return;
				Print.LogError(_Error);

				m_Content.RemoveAllNodes();

				UIText.Create(m_Content, "error", m_Content.RectInLCS, Language.Get("ERROR_SERVICE_UNAVABLE", false, null),
					UIRender.GetStyle("menu_message_label"), false, null);

				CreateToolbarView();
			}));
	}

	/// <summary>
	/// The toolbar is refreshed every frame so buttons follow the contact's online and friend
	/// state. A rect at y = UICamera.height with zero height stands for "no keyboard".
	/// </summary>
	void LateUpdate()
	{
		UpdateToolbarView();
		if (ExtensionUINode.IsNotNULL(m_TextField))
		{
			if (m_PrevTFHeight != m_TextField.Rect.height)
			{
				m_PrevTFHeight = m_TextField.Rect.height;
				UpdateRect(m_TextField.IsEditing ? UIKeyboard.Instance.Rect : new Rect(0, UICamera.height, UICamera.width, 0));
			}
		}
	}

	/// <summary>
	/// Runs only once per list. FindThreads supplies the items, CreateThread builds the rows and
	/// FinishSelectThread handles selection. A null or empty m_Threads shows the empty label
	/// instead of selecting a thread.
	/// </summary>
	private void CreateThreadsView()
	{
		if (ExtensionUINode.IsNULL(m_ThreadView))
		{
			Rect t_Area = m_Content.RectInLCS;

			m_ThreadView = UIObjectsList.Create(
				m_Content, "threads_view", new Rect(t_Area.x, t_Area.y, THREADS_WIDTH, t_Area.height),
				new UIObjectsList.FindItemsDelegate(FindThreads), new UIObjectsList.CreateViewDelegate(CreateThread),
				new UIObjectsList.SingleSelector(false, FinishSelectThread), "table_cell_toggle", "table_cell_empty");
			m_ThreadView.EnableAttribute(UIAttributeClipping.ID, true);
			m_ThreadView.SearchAgainUsingLastQuery(true);
			if (m_Threads != null && m_Threads.Count > 0)
			{
				if (ExtensionUINode.IsNotNULL(m_ThreadView))
					m_ThreadView.SelectItem((_Item) => true);
			}
			else
			{
				CreateEmptyThread();
			}
		}
	}

	/// <summary>
	/// Asks for confirmation first. On yes, only threads with a server ID are deleted on the
	/// server; a local thread with INVALID_ID is just dropped from the list. After that the new
	/// first thread is selected, or the chat is cleared and the empty label shown.
	/// </summary>
	private void RemoveThread()
	{
		UIDialogText.Instantiate("remove_thread_question",
			Language.Get("REMOVE_THREAD_QUESTION_TITLE", false, null),
			string.Empty,
			new UIContentButton[] {
				new UIContentButton() { Text = Language.Get("DIALOG_QUIT_YES", false, null), Delegate = () =>
					{
						ulong? t_ID = GetActiveThreadID();
						if (t_ID != null)
						{
							if (t_ID != MessageThread.INVALID_ID)
								GameClient.instance.Send(new RemoveMessageThread((ulong)t_ID));

							if (m_Thread != null)
								m_Threads.Remove(m_Thread);
							m_ThreadView.SearchAgainUsingLastQuery(false);
							if (m_Threads != null && m_Threads.Any())
							{
								BeginSelectThread(m_Threads.First());
							}
							else
							{
								if (ExtensionUINode.IsNotNULL(m_Chat))
									m_Chat.Remove(-1.0f);
								m_Thread = null;
								CreateEmptyThread();
								CreateToolbarView();
							}
						}
					}},
				new UIContentButton() { Text = Language.Get("DIALOG_QUIT_NO", false, null) },
			}, true, UIPriority.Dialog, UIDialog.BehaviourType.Nothing, false);
	}

	/// <summary>
	/// Hides the list and centres a label in the middle three quarters of the content. For example,
	/// width 800 gives x 100 and width 600. FindThreads makes the list visible again.
	/// </summary>
	private void CreateEmptyThread()
	{
		m_ThreadView.gameObject.SetActive(false);
		m_EmptyLabel = UIText.Create(m_Content, "messages_empty_label", new Rect(m_Content.RectInLCS.width/8, 0.0f, 3f*m_Content.RectInLCS.width/4, m_Content.RectInLCS.height),
			Language.Get("MESSAGES_EMPTY_LABEL_TEXT", false, null),
			UIRender.GetStyle("dialog_message_centered"), false, null);
	}

	/// <summary>
	/// Rebuilds the message list of _Thread and decides which input control to show. Message events
	/// for this thread are deleted from the history first, so they no longer count as unread.
	/// </summary>
	private void CreateMessagesView(MessageThread _Thread, bool _Instant)
	{
		if ((ExtensionUINode.IsNotNULL(m_MsgView) && !(m_MsgView is UIDraggable)))
			m_MsgView.Remove(-1.0f);

		EventManager.EventsList t_AllMessageReceiveEvents = null;

		if (EventManager.instance.History.TryGetValue(ServerEventType.Message, out t_AllMessageReceiveEvents))
		{
			foreach (ServerEventArgs t_Arg in t_AllMessageReceiveEvents.List)
				if ((t_Arg as MessageReceiveEventArgs).Message.ThreadID == _Thread.ID)
					t_Arg.DeleteEvent(null);
		}

		UIDraggable t_Draggable = null;
		if (ExtensionUINode.IsNULL(m_MsgView))
		{
			float t_TextFieldHeight = ExtensionUINode.IsNotNULL(m_TextField) ? m_TextField.RectInLCS.height : 0.0f;

			// The new scroll area fills the chat node minus the text field height.
			t_Draggable = UIDraggable.Create(ChatNode, "profile", new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - t_TextFieldHeight), new Vector2(0.0f, 1.0f), false);
			t_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
			m_MsgView = t_Draggable;

			m_ScrollView = UIScrollView.Create(
				m_MsgView, "scroll_view", t_Draggable.Rect, t_Draggable,
				new Vector2(5.0f, 0.0f), UIScrollView.Oreintation.Vertical);
		}
		else
		{
			t_Draggable = m_MsgView as UIDraggable;
			t_Draggable.Movable.RemoveAllNodes();
		}

		if (_Thread.Messages != null)
		{
			float t_CurrentOffset = 0.0f;

			string t_DatesAreEqual = string.Empty;

			UIMessageView t_TheMessageWaitsRate = null;

			InputFieldType t_InputFieldType = InputFieldType.TextField;
			bool t_SupportThread = _Thread.IsSupport;
			// In a support thread, control messages such as the rating answer, the "problem
			// solved" question and its yes/no replies are not drawn. They only set which input
			// control appears after the loop, and the last one wins. For example: question leads
			// to YesNoQuestion, own yes leads to RateField, and own rating leads to TextField.
			foreach (Message t_Message in _Thread.Messages)
			{
				string t_NewDateTime = UIDateTimeView.ConvertToString(t_Message.Date);
				bool t_IsNotCurrentAccount = (t_Message.PlayerID != Account.instance.ID);

				int t_Stars;
				// Matches only the player's own rating messages in a support thread whose text
				// after the prefix parses as an integer.
				if (t_Message.Text.StartsWith(Message.SUPPORT_RATE_ANSWER_STARTS_WITH) && !t_IsNotCurrentAccount && t_SupportThread
					&& int.TryParse(t_Message.Text.Substring(Message.SUPPORT_RATE_ANSWER_STARTS_WITH.Length), out t_Stars))
				{
					// The rating is put on the most recent message drawn from another player. A
					// value outside 0..5, or no such message yet, only logs a warning.
					if (t_Stars <= 5 && t_Stars >= 0 && ExtensionUINode.IsNotNULL(t_TheMessageWaitsRate))
						t_TheMessageWaitsRate.Rating = t_Stars;
					else Print.LogWarning("Can't parse rating from message: " + t_Message.Text);
					t_InputFieldType = InputFieldType.TextField;
				}
				else if (t_Message.Text.Contains(Message.SUPPORT_PROBLEM_SOLVED_QUESTION) && t_IsNotCurrentAccount && t_SupportThread)
				{
					t_InputFieldType = InputFieldType.YesNoQuestion;
				}
				else if (t_Message.Text == Message.SUPPORT_PROBLEM_SOLVED_YES && !t_IsNotCurrentAccount && t_SupportThread)
				{
					t_InputFieldType = InputFieldType.RateField;
				}
				else if (t_Message.Text == Message.SUPPORT_PROBLEM_SOLVED_NO && !t_IsNotCurrentAccount && t_SupportThread)
				{
					t_InputFieldType = InputFieldType.TextField;
				}
				else
				{
					// A date header is inserted only when the formatted date differs from the
					// previous drawn message's, so consecutive messages on the same date share one
					// header.
					if (t_NewDateTime != t_DatesAreEqual)
					{
						UINode t_View = UIDateTimeView.Create(t_Draggable.Movable, "datetime_" + t_Message.ID,
							new Rect(0, t_CurrentOffset, t_Draggable.RectInLCS.width, 0), t_Message.Date);
						t_CurrentOffset += t_View.RectInLCS.height;
					}
					t_DatesAreEqual = t_NewDateTime;
					var t_MessageView = UIMessageView.Create(t_Draggable.Movable, "message_" + t_Message.ID, new Rect(0, t_CurrentOffset, t_Draggable.RectInLCS.width, 0), t_Message);
					t_CurrentOffset += t_MessageView.RectInLCS.height;
					if (t_Message.PlayerID != Account.instance.ID)
						t_TheMessageWaitsRate = t_MessageView;
				}
			}
			// The input control is only replaced when the thread has a message list.
			CreateInputFieldView(t_InputFieldType);
		}

		// Fits the content bounds to the children before scrolling to the end, so the scroll range
		// covers every message.
		t_Draggable.Movable.ApplyBoundChildRectToSelf();
		t_Draggable.MoveToEnd(_Instant);
	}

	/// <summary>
	/// Places every input control in the bottom 100 units of the chat node. The text field may grow
	/// to the full chat height only while the keyboard reports Done, and is otherwise capped at
	/// 100. It is then re-anchored to the bottom using its resulting height.
	/// </summary>
	private void RepositionViews()
	{
		Rect t_TheRect = new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100, ChatNode.RectInLCS.width, 100);
		if (ExtensionUINode.IsNotNULL(m_TextField))
		{
			m_TextField.Rect = t_TheRect;
			if (UIKeyboard.Instance.Done)
			{
				Rect t_FR = m_TextField.RectInLCS;
				t_FR.height = ChatNode.RectInLCS.height;
				m_TextField.MaxArea = t_FR;
			}
			else
			{
				Rect t_FR = m_TextField.RectInLCS;
				t_FR.height = 100.0f;
				m_TextField.MaxArea = t_FR;
			}

			m_TextField.Rect = new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - m_TextField.RectInLCS.height, ChatNode.RectInLCS.width, m_TextField.RectInLCS.height);
		}

		if (ExtensionUINode.IsNotNULL(m_RateField))
		{
			m_RateField.Rect = t_TheRect;
		}

		if (ExtensionUINode.IsNotNULL(m_MessageQuestion))
		{
			m_MessageQuestion.Rect = t_TheRect;
		}


		if (ExtensionUINode.IsNotNULL(m_MsgView))
		{
			float t_CurrentInputFieldHeight = ExtensionUINode.IsNotNULL(m_CurrentInputField) ? m_CurrentInputField.RectInLCS.height : 0;
			// The message view takes the chat height minus the active input control's height, and
			// the scroll view follows it.
			m_MsgView.Rect = new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - t_CurrentInputFieldHeight);
			if (ExtensionUINode.IsNotNULL(m_ScrollView))
				m_ScrollView.Rect = m_MsgView.Rect;
		}
	}

	/// <summary>
	/// Disabled buttons are drawn at half opacity; UpdateToolbarView later switches between full
	/// and half opacity as conditions change.
	/// </summary>
	private UIButton CreateToolbarButton(string _ID, UIStyle _Style, Rect _Rect, bool _Condition, Action _Action)
	{
		UIButton t_Button = UIButton.Create(m_Toolbar, _ID, _Rect, string.Empty, _Condition, _Style, _Action, UIButtonHoverModificator.GlowEffect);
		if (!_Condition)
			t_Button.Color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		return t_Button;
	}

	/// <summary>
	/// Triggered by text field size changes. Only a UIDraggable message view is resized; a loader
	/// placeholder is left alone.
	/// </summary>
	private void UpdateInputFieldView()
	{
		if (ExtensionUINode.IsNotNULL(m_MsgView))
		{
			float t_CurrentInputFieldHeight = ExtensionUINode.IsNotNULL(m_CurrentInputField) ? m_CurrentInputField.RectInLCS.height : 0;
			float t_MsgViewCurrentHeihgt = m_MsgView.RectInLCS.height;
			float t_Calculated = ChatNode.RectInLCS.height - t_CurrentInputFieldHeight;
			if (t_MsgViewCurrentHeihgt != t_Calculated && m_MsgView is UIDraggable)
			{
				m_MsgView.Rect = new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, t_Calculated);
			}
		}
	}

	/// <summary>
	/// Rebuilds the toolbar from scratch. Each square button is (toolbar width - 172) / 8 wide. For
	/// example, a 747-wide toolbar gives 71.875. The new-message button is 50 plus its label width,
	/// shifted 5 when multiview is on.
	/// </summary>
	private void CreateToolbarView()
	{
		if (ExtensionUINode.IsNotNULL(m_Toolbar))
			m_Toolbar.RemoveAllNodes();
		else
			return;
		Rect t_TR = m_Toolbar.RectInLCS;

		float t_NewMsgWidth = 172;
		float t_ButtonSquareWidth = (t_TR.width - t_NewMsgWidth) / 8.0f;
		float t_Height = t_TR.height;
		Rect t_R = new Rect(t_TR.x, t_TR.y, t_ButtonSquareWidth, t_Height);

		UIStyle t_NewLabelStyle = UIRender.GetStyle("messages_new_dialog");
		string t_NewMessageLabelText = Language.Get("MESSAGES_EMPTY_TOOLTIP_TITLE", false, null);
		float t_NewMessageLabelTextWidth = t_NewLabelStyle.CalcScreenWidth(t_NewMessageLabelText);
		float t_PlusWidth = 50;
		float t_IsMultiview = Account.instance.EnableMultiview ? 5.0f : 0;

		CreateToolbarButton("new_message", UIRender.GetStyle("messages_toolbar_new_message"),
							new Rect(t_TR.x + t_IsMultiview, t_TR.y, t_PlusWidth + t_NewMessageLabelTextWidth, t_Height),
							true, () => { UIDialogCreateThread.Instantiate(CreateAndSelectThread); });

		UILabel.Create(m_Toolbar, "new_dialog_label", new Rect(t_R.x + t_PlusWidth + t_IsMultiview, t_Height / 4, t_NewMessageLabelTextWidth, t_Height / 2),
						t_NewMessageLabelText, t_NewLabelStyle, false, null);

		if (m_Thread == null || m_Thread.IsSupport) return;   // Next buttons not need for support chat

		// 5 default
		// + 1 gifts
		int t_Count = 5;
		if (Account.instance.EnableGifts)
			++t_Count;

		t_R.x += t_TR.width - t_ButtonSquareWidth * t_Count;

		// Button actions capture the contact at build time. The toolbar is rebuilt on each thread
		// selection, so the captured contact always belongs to the selected thread.
		PlayerInfo t_Contact = GetActiveContact();
		CreateToolbarButton("profile", UIRender.GetStyle("messages_toolbar_profile"), t_R, t_Contact != null,
			() =>
			{
				UIDialogProfile.Instantiate(null, t_Contact);
				if (m_CloseAction != null) m_CloseAction();
			});

		t_R.x += t_ButtonSquareWidth;

		if (RemoteConfig.SendChipsMode != Project.SendChipsMode.None)
		{
			CreateToolbarButton("add_chips", UIRender.GetStyle("messages_toolbar_addchips"), t_R, t_Contact != null,
				() => { UIDialogChipsSend.Instantiate(t_Contact); });
			t_R.x += t_ButtonSquareWidth;
		}

		if (Account.instance.EnableGifts)
		{
			CreateToolbarButton("send_gift", UIRender.GetStyle("messages_toolbar_gifts"), t_R, t_Contact != null,
				() => { UIDialogShop.Instantiate(new PlayerInfo[] { t_Contact }, ShopClassType.Property, null, false); });
			t_R.x += t_ButtonSquareWidth;
		}

		m_RemoveFriend = CreateToolbarButton("remove_friend", UIRender.GetStyle("messages_toolbar_friend_remove"), t_R, t_Contact != null, 
			() => { UIDialogBuddyRemove.Instantiate(t_Contact); });
		t_R.x += t_ButtonSquareWidth;

		m_ViewTable = CreateToolbarButton("view_table", UIRender.GetStyle("messages_toolbar_view_table"), t_R, true, () => {
			MenuLobby.Instantiate(t_Contact, true, MultiviewSlot.All); });
		t_R.x += t_ButtonSquareWidth;

		CreateToolbarButton("delete_thread",  UIRender.GetStyle("messages_toolbar_delete_thread"), t_R, true, RemoveThread);

		UpdateToolbarView();
	}

	/// <summary>
	/// View table is enabled only for a contact who is online and in game; remove friend only for a
	/// contact who is a friend.
	/// </summary>
	private void UpdateToolbarView()
	{
		PlayerInfo t_Contact = GetActiveContact();

		if (ExtensionUINode.IsNotNULL(m_ViewTable))
		{
			bool t_UpdatedCondition = (t_Contact != null && t_Contact.InGame && t_Contact.Online);
			m_ViewTable.Condition = t_UpdatedCondition;
			m_ViewTable.Color = t_UpdatedCondition ? Color.white : new Color(1, 1, 1, 0.5f);
		}

		if (ExtensionUINode.IsNotNULL(m_RemoveFriend))
		{
			bool t_UpdatedCondition = (t_Contact != null && t_Contact.IsFriend);
			m_RemoveFriend.Condition = t_UpdatedCondition;
			m_RemoveFriend.Color = t_UpdatedCondition ? Color.white : new Color(1, 1, 1, 0.5f);
		}
	}

	/// <summary>
	/// Threads without opponents are always excluded. A blank or whitespace query lists every
	/// remaining thread. Otherwise, a non-zero ID generated from the lowercased query matches a
	/// player ID exactly, and a zero ID falls back to a case-insensitive nick prefix match. The
	/// account's own player is ignored, and break keeps each thread from being added twice.
	/// </summary>
	private void FindThreads(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		if (ExtensionUINode.IsNULL(this))
			return;
		ArrayList t_Objects = new ArrayList();
		if (m_Threads != null)
		{
			if (string.IsNullOrEmpty(_Query) || (string.IsNullOrEmpty(_Query.Trim())))
			{
				foreach (MessageThread t_TT in m_Threads)
				{
					if (!t_TT.HasOpponents) continue;
					t_Objects.Add(t_TT);
				}
			}
			else
			{
				_Query = _Query.ToLower();
				ulong t_QueryID = Utility.GenerateIDFromQuery(_Query);

				foreach (MessageThread t_TT in m_Threads)
				{
					if (!t_TT.HasOpponents) continue;
					foreach (PlayerInfo t_PI in t_TT.Players)
					{
						if (t_PI.IsAccount)
							continue;

						if (t_QueryID != 0)	// id
						{
							if (t_PI.ID == t_QueryID)
							{
								t_Objects.Add(t_TT);
								break;
							}
						}
						else	// nick
						{
							if (!string.IsNullOrEmpty(t_PI.Nick) && t_PI.Nick.ToLower().StartsWith(_Query))
							{
								t_Objects.Add(t_TT);
								break;
							}
						}
					}
				}
			}
		}

		// Makes the list visible again after CreateEmptyThread hid it.
		m_ThreadView.gameObject.SetActive(true);
		if (_Response != null) _Response(t_Objects, _QueryID, _Reset);
	}

	/// <summary>
	/// Builds a 96-unit-high row for each MessageThread; any other item gets no view.
	/// </summary>
	private UIObjectsListItem CreateThread(UINode _Group, string _Background, object _Item, int _Index)
	{
		if (_Item is MessageThread)
			return UIThreadView.Create(_Group, "thread", new Rect(0, 0, _Group.RectInLCS.width, 96), _Item as MessageThread, _Background);
		return null;
	}

	/// <summary>
	/// The keyboard rect is compared in scaled units. For example, scale 2 with content y 0 and
	/// chat yMax 600 gives a threshold of 1200. A keyboard at y 900 then gives height max(text
	/// field height, 900) / 2 = 450. In the overlapping case m_TextField must exist; a zero scale
	/// skips the division.
	/// </summary>
	private Rect GetChatNodeRect(Rect _KeyboardRect)
	{
		Rect t_Area = ChatNodeRect;
		if (_KeyboardRect.y < (t_Area.yMax + m_Content.RectInWCS.y) * this.transform.lossyScale.y)
		{
			t_Area.height = Mathf.Max(m_TextField.Rect.height, _KeyboardRect.y - m_Content.RectInWCS.y);
			if (!Mathf.Approximately(0, this.transform.lossyScale.y))
				t_Area.height /= this.transform.lossyScale.y;
		}
		return t_Area;
	}

	#endregion

	#region Event functions

	/// <summary>
	/// Only Message events belong to this panel; UnreadCount relies on this.
	/// </summary>
	public static bool SupportsEventType(ServerEventType _Type)
	{
		return ServerEventType.Message == _Type;

	}

	#endregion

	#region Service functions

	/// <summary>
	/// For example, content 900 wide gives a chat area starting 290 to the right and 605 wide.
	/// </summary>
	private Rect ChatNodeRect
	{
		get
		{
			return new Rect(m_Content.RectInLCS.x + THREADS_WIDTH, m_Content.RectInLCS.y, m_Content.RectInLCS.width - THREADS_WIDTH - THREADS_SEPARATOR, m_Content.RectInLCS.height);
		}
	}

	/// <summary>
	/// Created lazily, so after RemoveThread removes m_Chat the next access builds a new node.
	/// </summary>
	private UINode ChatNode
	{
		get
		{
			if (ExtensionUINode.IsNULL(m_Chat))
				m_Chat = UINode.Create(m_Content, "chat_node", ChatNodeRect, false);

			return m_Chat;
		}
	}

	/// <summary>
	/// Blank text, no selection, or a thread without a first contact sends nothing. A local thread
	/// with INVALID_ID is addressed by the contact's player ID, and a server thread by its ID, so
	/// exactly one of the two is set.
	/// </summary>
	private void SendMessageToServer(string _Text)
	{
		if (string.IsNullOrEmpty(_Text) || (string.IsNullOrEmpty(_Text.Trim())) || m_Thread == null || m_Thread.FirstContact == null)
			return;

		ulong? t_PlayerID = null;
		if (m_Thread.ID == MessageThread.INVALID_ID)
			t_PlayerID = m_Thread.FirstContact.ID;

		// If PlayerID is null, ThreadID must be filled
		ulong? t_ThreadId = null;
		if (m_Thread.ID != MessageThread.INVALID_ID)
			t_ThreadId = m_Thread.ID;

		GameClient.instance.Send(new PostMessage(t_PlayerID, t_ThreadId, _Text.Trim(),
			(_Thread) =>
			{
			},
			(_Error) => { Print.LogError(_Error); }));
		// The outgoing sound plays as soon as the request is queued, before any reply; the success
		// callback does not update the view.
		SoundManager.instance.PlayCommonSfx("MsgOut");
	}

	/// <summary>
	/// Finds or creates the thread keyed by the set {own account, _Player}, then brings it to the
	/// front and selects it.
	/// </summary>
	private void CreateAndSelectThread(PlayerInfo _Player)
	{
		bool t_Change = false;
		MessageThread t_MessageThread = CreateEmptyOrRetriveThread(new List<PlayerInfo>() { Account.instance.Info, _Player }, ref t_Change);
		MoveThreadToFirstAndSelect(t_MessageThread);
	}

	/// <summary>
	/// Returns null before the thread list loads. An unknown player set gets a local thread with
	/// INVALID_ID, dated now, inserted at the front. _Changed is only ever raised, never cleared.
	/// </summary>
	private MessageThread CreateEmptyOrRetriveThread(List<PlayerInfo> _Players, ref bool _Changed)
	{
		const bool t_ChangedValue = true;
		if (m_Threads == null)
			return null;
		MessageThread t_MessageThread = GetThread(_Players);
		if (t_MessageThread == null)
		{
			m_Threads.Insert(0, t_MessageThread = new MessageThread(MessageThread.INVALID_ID, 0, 0, true, _Players, null, DateTime.Now));
			if (ExtensionUINode.IsNotNULL(m_EmptyLabel))
				m_EmptyLabel.Remove(-1.0f);
			t_MessageThread.AssignPlayersWithFriendManager();
			_Changed |= t_ChangedValue;
		}
		return t_MessageThread;
	}

	/// <summary>
	/// Copies the server thread's ID, read limit, players and date into a new list entry when no
	/// thread with the same player set exists.
	/// </summary>
	private MessageThread CreateEmptyOrRetriveThread(MessageThread _Thread, ref bool _Changed)
	{
		const bool t_ChangedValue = true;
		MessageThread t_MessageThread = GetThread(_Thread.Players);
		if (t_MessageThread == null)
		{
			m_Threads.Insert(0, t_MessageThread = new MessageThread(_Thread.ID, _Thread.ReadLimit, 0, false, _Thread.Players, null, _Thread.Date));
			if (ExtensionUINode.IsNotNULL(m_EmptyLabel))
				m_EmptyLabel.Remove(-1.0f);
			t_MessageThread.AssignPlayersWithFriendManager();
			_Changed |= t_ChangedValue;
		}
		return t_MessageThread;
	}

	/// <summary>
	/// Compares player sets regardless of order, so {A, B} and {B, A} find the same thread.
	/// </summary>
	private MessageThread GetThread(List<PlayerInfo> _Players)
	{
		HashSet<ulong> t_HS = Utility.CreateHashSetFromPlayers(_Players);
		if (m_Threads != null)
		{
			foreach (MessageThread t_MT in m_Threads)
			{
				if (t_MT.HashKey.SetEquals(t_HS))
					return t_MT;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first match; local threads share INVALID_ID.
	/// </summary>
	private MessageThread GetThread(ulong _ID)
	{
		if (m_Threads != null)
		{
			foreach (MessageThread t_MT in m_Threads)
			{
				if (t_MT.ID == _ID)
					return t_MT;
			}
		}
		return null;
	}

	/// <summary>
	/// A selected thread without a first contact yields an empty PlayerInfo instead of null, so
	/// toolbar conditions that test for null stay true.
	/// </summary>
	private PlayerInfo GetActiveContact()
	{
		if (m_Thread != null)
		{
			if (m_Thread.FirstContact != null)
				return m_Thread.FirstContact;
			else
				return new PlayerInfo();
		}
		return null;
	}

	/// <summary>
	/// Nullable so that "nothing selected" differs from a selected thread whose ID is INVALID_ID.
	/// </summary>
	private ulong? GetActiveThreadID()
	{
		if (m_Thread != null)
		{
			return m_Thread.ID;
		}
		return null;
	}

	/// <summary>
	/// Moves by reference equality and only when there are at least two threads. The list is
	/// refreshed before selecting so the moved row exists at its new position.
	/// </summary>
	private void MoveThreadToFirstAndSelect(MessageThread _Thread)
	{
		if (m_Threads != null && m_Threads.Count > 1)
		{
			for (int i = 0; i < m_Threads.Count; ++i)
			{
				if (m_Threads[i] == _Thread)
				{
					m_Threads.RemoveAt(i);
					m_Threads.Insert(0, _Thread);
					if (ExtensionUINode.IsNotNULL(m_EmptyLabel))
						m_EmptyLabel.Remove(-1.0f);

					break;
				}
			}
		}

		if (ExtensionUINode.IsNotNULL(m_ThreadView))
			m_ThreadView.SearchAgainUsingLastQuery(true);
		BeginSelectThread(_Thread);
	}

	/// <summary>
	/// Does nothing before the list view exists; the list then reports the chosen item to
	/// FinishSelectThread.
	/// </summary>
	private void BeginSelectThread(MessageThread _Thread)
	{
		if (ExtensionUINode.IsNULL(m_ThreadView))
			return;
		m_ThreadView.SelectItem((_Item) => _Item.Equals(_Thread));
	}

	/// <summary>
	/// Re-selecting a thread with the same player set is ignored. A local thread with INVALID_ID
	/// gets a toolbar and text field but no messages to load.
	/// </summary>
	private void FinishSelectThread(object _Thread)
	{
		if (!(_Thread is MessageThread))
			return;
		MessageThread t_MT = _Thread as MessageThread;
		if (m_Thread == null || !m_Thread.HashKey.SetEquals(t_MT.HashKey))
		{
			if (ExtensionUINode.IsNotNULL(m_MsgView))
				m_MsgView.Remove(-1.0f);

			m_Thread = t_MT;
			CreateToolbarView();
			CreateInputFieldView(InputFieldType.TextField);
			if (m_Thread.ID != MessageThread.INVALID_ID)
			{
				if (m_Thread.Messages == null)
				{
					RequestMessageThread(m_Thread.ID, null, true);
				}
				else
				{
					CreateMessagesView(m_Thread, true);
				}
			}
		}
	}

	/// <summary>
	/// When the thread is the selected one, a loader replaces the message view above the text field
	/// until CreateMessagesView swaps it for the list. _LastMsgID is passed to the server request
	/// unchanged.
	/// </summary>
	private void RequestMessageThread(ulong _ThreadID, ulong? _LastMsgID = null, bool _InstantScroll = false)
	{
		if (_ThreadID == MessageThread.INVALID_ID)
			return;

		if ((m_Thread != null && _ThreadID == m_Thread.ID))
		{
			if (ExtensionUINode.IsNotNULL(m_MsgView))
				m_MsgView.Remove(-1.0f);

			float t_TextFieldHeight = ExtensionUINode.IsNotNULL(m_TextField) ? m_TextField.RectInLCS.height : 0.0f;
			m_MsgView = UILoader.Create(ChatNode, "loader", new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.y, ChatNode.RectInLCS.width, ChatNode.RectInLCS.height - t_TextFieldHeight), string.Empty, null, null, 0.0f);
		}

		GameClient.instance.Send(new GetMessageThread(_ThreadID, _LastMsgID,
			(_Thread) =>
			{
				if (ExtensionUINode.IsNULL(this))
					return;

				bool t_Changed = false;
				MessageThread t_MessageThread = CreateEmptyOrRetriveThread(_Thread, ref t_Changed);
				if (t_MessageThread != null)
				{
					// A local thread adopts the server ID, so later sends and events address it by
					// ID.
					if (t_MessageThread.ID == Message.INVALID_ID)
						t_MessageThread.ID = _Thread.ID;
					if (t_MessageThread.CombinePlayers(_Thread))
						t_Changed = true;

					bool t_NewMessages = t_MessageThread.CombineMessages(_Thread);
					// Becoming complete counts as new content, so the view is redrawn even without
					// new messages.
					if (!t_MessageThread.Complete && _Thread.Complete)
					{
						t_MessageThread.Complete = true;
						t_NewMessages = true;
					}

					if (m_Thread != null && m_Thread.ID == t_MessageThread.ID)
					{
						if (t_NewMessages)
						{
							CreateMessagesView(m_Thread, _InstantScroll);
						}
					}
				}

				// The list is refreshed when a thread was added or its players changed.
				if (t_Changed)
				{
					m_ThreadView.SearchAgainUsingLastQuery(false);
				}
			},
			(_Error) =>
			{
				Print.LogError(_Error);
			}));
	}

	/// <summary>
	/// Delays the sound by half a second.
	/// </summary>
	private IEnumerator WaitAndPlaySound(string _ClipName)
	{
		yield return new WaitForSeconds(0.5f);
		SoundManager.instance.PlayCommonSfx(_ClipName);
	}

	/// <summary>
	/// Offline events are ignored. Before the list loads, events are queued. A known thread with
	/// loaded messages gets the message appended; any other case fetches the thread.
	/// </summary>
	private void EventSink_MessageReceive(MessageReceiveEventArgs _Args)
	{
		if (_Args.Offline)
			return;

		if (m_Threads == null)
		{
			m_Waiting.Add(_Args);
		}
		else
		{
			MessageThread t_MessageThread = GetThread(_Args.Message.ThreadID);
			if (t_MessageThread != null && t_MessageThread.Messages != null)
			{
				// Add returns true only when the message was actually added, so repeated events do
				// not redraw.
				if (t_MessageThread.Add(_Args.Message))
				{
					if (m_Thread != null && m_Thread.ID == t_MessageThread.ID)
					{
						CreateMessagesView(m_Thread, false);
					}

					// While the keyboard is open for this text field, the selection is not
					// switched, so the user keeps typing in the same thread.
					var t_NotAllowToChange = !UIKeyboard.Instance.Done && UIKeyboard.Instance.NodeIsLasOwner(m_TextField.ControlFocusID);
					if (!t_NotAllowToChange)
						MoveThreadToFirstAndSelect(t_MessageThread);
				}
			}
			else
			{
				RequestMessageThread(_Args.Message.ThreadID, _Args.Message.ID);
			}

			// The incoming sound plays only for messages from other players.
			if ((!UIMessage.Enabled) && _Args.Message.PlayerID != Account.instance.ID)
				StartCoroutine(WaitAndPlaySound("MsgIn"));
		}
	}

	/// <summary>
	/// Controls are rebuilt only when none exists or the requested type differs. Otherwise only the
	/// text field's extra button is synced with the support flag. All three controls are removed
	/// before the new one is created.
	/// </summary>
	private void CreateInputFieldView(InputFieldType inputFieldType)
	{
		bool t_IsSupportThread = m_Thread != null ? m_Thread.IsSupport : false;
		if ((ExtensionUINode.IsNULL(m_TextField) && ExtensionUINode.IsNULL(m_MessageQuestion) && ExtensionUINode.IsNULL(m_RateField)) || m_InputFieldType != inputFieldType)
		{
			m_InputFieldType = inputFieldType;
			if (ExtensionUINode.IsNotNULL(m_TextField))
				m_TextField.Remove(-1.0f);
			if (ExtensionUINode.IsNotNULL(m_MessageQuestion))
				m_MessageQuestion.Remove(-1.0f);
			if (ExtensionUINode.IsNotNULL(m_RateField))
				m_RateField.Remove(-1.0f);

			switch (inputFieldType)
			{
				case InputFieldType.TextField:
					m_TextField = UIMessageTextField.Create(ChatNode, "textfield", ChatNode.RectInLCS, string.Empty, 118, "messages_send_button", SendMessageToServer, null, null, false, t_IsSupportThread, true);

					// Seeding the height keeps LateUpdate from relaying out on the next frame.
					m_PrevTFHeight = m_TextField.Rect.height;
					m_TextField.OnChangeSize += UpdateInputFieldView;
					m_TextField.KeyboardRectChanged += (_NewKeyboardRect) => { UpdateRect(_NewKeyboardRect); };
					m_TextField.OnRemove += delegate(UINode obj)
						{
							// Lays out again as if no keyboard were shown once the text field goes
							// away.
							UpdateRect(new Rect(0, UICamera.height, UICamera.width, 0));
						};

					m_CurrentInputField = m_TextField;
					break;
				// Yes sends the solved answer and switches to rating; no sends the unsolved answer
				// and returns to the text field.
				case InputFieldType.YesNoQuestion:
					m_MessageQuestion = UIMessageQuestion.Create(ChatNode, "support_question",
																 new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100.0f, ChatNode.RectInLCS.width, 100.0f),
																 Language.Get("SUPPORT_IS_PROBLEM_SOLVED", false, null),
																 () => { SendMessageToServer(Message.SUPPORT_PROBLEM_SOLVED_YES); CreateInputFieldView(InputFieldType.RateField); },
																 () => { SendMessageToServer(Message.SUPPORT_PROBLEM_SOLVED_NO); CreateInputFieldView(InputFieldType.TextField); });
					m_CurrentInputField = m_MessageQuestion;
					break;
				case InputFieldType.RateField:
					m_RateField = UIMessageRateField.Create(ChatNode, "support_rate_answer",
															new Rect(ChatNode.RectInLCS.x, ChatNode.RectInLCS.yMax - 100.0f, ChatNode.RectInLCS.width, 100.0f),
															Language.Get("SUPPORT_RATE_ANSWER", false, null),
															(_stars) =>
															{
																// The star count is appended to the rating prefix,
																// which is the format CreateMessagesView parses
																// back.
																SendMessageToServer(Message.SUPPORT_RATE_ANSWER_STARTS_WITH + _stars.ToString());
																CreateInputFieldView(InputFieldType.TextField);
															});
					m_CurrentInputField = m_RateField;
					break;
			}

			UpdateInputFieldView();
		}
		else if (ExtensionUINode.IsNotNULL(m_TextField) && t_IsSupportThread != m_TextField.HasExtraButton)
		{
			m_TextField.HasExtraButton = t_IsSupportThread;
		}
	}

	/// <summary>
	/// Resizes the chat node for the keyboard and then repositions the input controls and message
	/// view inside it.
	/// </summary>
	private void UpdateRect(Rect _KbRect)
	{
		ChatNode.Rect = GetChatNodeRect(_KbRect);
		RepositionViews();
	}

	#endregion
}
