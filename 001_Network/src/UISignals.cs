/*
 * Builds a tabbed window with support, private-message and event pages, and keeps the tab badges
 * in step with EventManager's unread counts on every frame. Create collects the page descriptors
 * and hands CreatePage to UITabbedWindow, which builds the pages. It then calls OnPageChanged
 * itself for the first page. Open later switches pages, and it may rebuild the messages page for
 * another player. The support page pairs a category list with a column of questions that Update
 * restacks, and it sends requests through a ComplaintSender added to the page. The events page
 * lists non-message history grouped by day, reloads on EventManager.OnUpdateEvents while the
 * screen is enabled, and deletes unread events when shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Signals screen: tabs for the support page, private messages and the events inbox.
public class UISignals : UINode {

	/// <summary>
	/// Tab keys; pages are matched by calling Equals on their stored Type, so these values must
	/// stay distinct.
	/// </summary>
	public enum PageType
	{
		Support,
		Messages,
		Events
	}

	/// <summary>
	/// Width of the category column on the support page; the question pane starts 5 points to its
	/// right.
	/// </summary>
	private const float CATEGORIES_WIDTH = 290f;
	/// <summary>
	/// Height a question item is created with; LayoutQuestions stacks items by their current
	/// heights, so an opened item can be taller.
	/// </summary>
	private const float ITEM_HEIGHT = 60f;

	private UITabbedWindow m_Window;
	private Action m_CloseAction;
	/// <summary>
	/// Player whose thread the messages page shows; Open compares IDs against it to decide on a
	/// rebuild.
	/// </summary>
	private PlayerInfo m_Player;
	/// <summary>
	/// Null until CreatePage builds the messages page; OnPageChanged and Open test it before use.
	/// </summary>
	private UIMessages m_Messages;

	// Support page
	private UINode m_SupportPane;
	/// <summary>
	/// Replaced on every ShowQuestions; while it is null, LayoutQuestions does nothing.
	/// </summary>
	private UIDraggable m_QuestionsView;
	/// <summary>
	/// Kept in GetQuestions order, which is the order LayoutQuestions stacks them in; cleared
	/// whenever the category changes.
	/// </summary>
	private List<UISupportCheckItem> m_Questions = new List<UISupportCheckItem>();
	/// <summary>
	/// Set only when the support page is built; while it is null, SendSupportRequest sends nothing.
	/// </summary>
	private ComplaintSender m_Sender;

	// Events page
	private UIObjectsList m_EventsList;

	public static UISignals Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		var signals = UITools.CreateObject<UISignals>(_Parent, _ID);
		signals.Create(_Rect, _Start, _CloseAction, _Player, _Preload);
		return signals;
	}

	// Unread private messages plus unread events of every other kind.
	public static int UnreadCount
	{
		// Gives 0 when EventManager has no instance, because EventsUnreadCount reads its History
		// without a check.
		get { return (EventManager.instance == null) ? 0 : UIMessages.UnreadCount + EventsUnreadCount; }
	}

	/// <summary>
	/// Sums Unread over history lists whose type UIMessages does not handle; lists with 2 and 3
	/// unread plus a message list with 4 give 5. It needs EventManager.instance.
	/// </summary>
	private static int EventsUnreadCount
	{
		get
		{
			int result = 0;
			foreach (KeyValuePair<ServerEventType, EventManager.EventsList> records in EventManager.instance.History)
			{
				if (!UIMessages.SupportsEventType(records.Key))
					result += records.Value.Unread;
			}
			return result;
		}
	}

	public void Create(Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		base.Create(_Rect);
		m_CloseAction = _CloseAction;
		m_Player = _Player;

		// The support tab exists only under AppConfig.SUPPORT_SUPPORT. The messages and events
		// tabs are always added, with badges that start at 0 when EventManager is absent.
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		if (AppConfig.SUPPORT_SUPPORT)
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Support, Title = Language.Get("SIGNALS_SUPPORT_PAGE") });
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Messages, Title = Language.Get("SIGNALS_MESSAGES_PAGE"), Count = EventManager.instance != null ? UIMessages.UnreadCount : 0 });
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Events, Title = Language.Get("SIGNALS_EVENTS_PAGE"), Count = EventManager.instance != null ? EventsUnreadCount : 0 });

		// With no support tab there is no such page, so the start falls back to Messages.
		if (_Start == PageType.Support && !AppConfig.SUPPORT_SUPPORT)
			_Start = PageType.Messages;

		// The close callback reads m_CloseAction when it fires, not when the window is built.
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _Start, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, () => { if (m_CloseAction != null) m_CloseAction(); });
		m_Window.PageChanged += OnPageChanged;
		// The first page was switched to before the handler was added.
		OnPageChanged(null, m_Window.ActivePage);
	}

	public void Open(PageType _Page, PlayerInfo _Player, bool _Immediate)
	{
		// Does nothing once the window is gone.
		if (m_Window.IsNULL())
			return;
		// Same fallback as in Create, for a support page that was never added.
		if (_Page == PageType.Support && !AppConfig.SUPPORT_SUPPORT)
			_Page = PageType.Messages;

		// A thread with a new player needs the messages page built again for him.
		if (_Page == PageType.Messages && _Player != null && (m_Player == null || m_Player.ID != _Player.ID))
		{
			// The new player is stored even if the messages page has not been built yet, so a
			// later CreatePage builds it for him.
			m_Player = _Player;
			if (m_Messages.IsNotNULL())
			{
				// The replacement takes the old page's parent and rect, so it fills the same slot
				// in the tabbed window.
				UINode root = m_Messages.Parent;
				Rect rect = m_Messages.Rect;
				m_Messages.Remove();
				m_Messages = UIMessages.Create(root, "page_messages", rect, m_Player, m_CloseAction);
			}
		}
		// Read before the switch; Events is marked read here only when it was already the active
		// page, which covers events that arrived since it was shown.
		bool same = m_Window.ActivePage != null && m_Window.ActivePage.Type.Equals(_Page);
		m_Window.SwitchToPage(_Page, _Immediate);
		if (same && _Page == PageType.Events)
			MarkEventsRead();
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// The subscription follows the enabled state and DoDisable removes it, so a hidden screen
		// does not reload its list.
		EventManager.OnUpdateEvents += OnUpdateEvents;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		EventManager.OnUpdateEvents -= OnUpdateEvents;
	}

	/// <summary>
	/// Badges refresh only while EventManager exists; questions are restacked on every frame
	/// regardless.
	/// </summary>
	void Update()
	{
		if (m_Window.IsNotNULL() && EventManager.instance != null)
		{
			m_Window.SetCount(PageType.Messages, UIMessages.UnreadCount);
			m_Window.SetCount(PageType.Events, EventsUnreadCount);
		}
		LayoutQuestions();
	}

	/// <summary>
	/// _Previous is null on the call that Create makes itself.
	/// </summary>
	private void OnPageChanged(UITabbedWindow.DialogPage _Previous, UITabbedWindow.DialogPage _New)
	{
		// Incoming message popups are off while the messages page is shown.
		if (m_Messages.IsNotNULL())
		{
			if (_New != null && _New.Type.Equals(PageType.Messages))
				m_Messages.OnShow();
			else if (_Previous != null && _Previous.Type.Equals(PageType.Messages))
				m_Messages.OnHide();
		}
		if (_New != null && _New.Type.Equals(PageType.Events))
			MarkEventsRead();
	}

	/// <summary>
	/// Page builder handed to UITabbedWindow; it keeps the messages page in m_Messages and returns
	/// null for any other key.
	/// </summary>
	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		if (_Page.Equals(PageType.Messages))
		{
			m_Messages = UIMessages.Create(_Node, "page_messages", _Rect, m_Player, m_CloseAction);
			return m_Messages;
		}
		if (_Page.Equals(PageType.Support))
			return CreateSupportPage(_Node, _Rect);
		if (_Page.Equals(PageType.Events))
			return CreateEventsPage(_Node, _Rect);
		return null;
	}

	#region Support

	// The questions of each category; what the support site is asked goes by the key.
	private static SupportItem[] GetQuestions(SupportType _Type)
	{
		// Any type outside the four cases gets an empty array.
		switch (_Type)
		{
		case SupportType.Finance:
			return new SupportItem[] {
				new SupportItem { NameKey = "SUPPORT_Q_PAYMENT_LOST", DescriptionKey = "SUPPORT_A_PAYMENT_LOST", QuestionType = SupportQuestionType.WithDescription },
				new SupportItem { NameKey = "SUPPORT_Q_PAYMENT_PRICES", DescriptionKey = "SUPPORT_A_PAYMENT_PRICES", QuestionType = SupportQuestionType.Frequently },
			};
		case SupportType.Technical:
			return new SupportItem[] {
				new SupportItem { NameKey = "SUPPORT_Q_TECH_CONNECTION", DescriptionKey = "SUPPORT_A_TECH_CONNECTION", QuestionType = SupportQuestionType.WithDescription },
				new SupportItem { NameKey = "SUPPORT_Q_TECH_OTHER", DescriptionKey = "SUPPORT_A_TECH_OTHER", QuestionType = SupportQuestionType.WithDescription },
			};
		case SupportType.Profile:
			return new SupportItem[] {
				new SupportItem { NameKey = "SUPPORT_Q_PROFILE_NICK", DescriptionKey = "SUPPORT_A_PROFILE_NICK", QuestionType = SupportQuestionType.Frequently },
				new SupportItem { NameKey = "SUPPORT_Q_PROFILE_LOST", DescriptionKey = "SUPPORT_A_PROFILE_LOST", QuestionType = SupportQuestionType.WithDescription },
			};
		case SupportType.Complain:
			return new SupportItem[] {
				new SupportItem { NameKey = "SUPPORT_Q_COMPLAIN_PLAYER", DescriptionKey = "SUPPORT_A_COMPLAIN_PLAYER", QuestionType = SupportQuestionType.WithDescription },
				new SupportItem { NameKey = "SUPPORT_Q_COMPLAIN_CALLBACK", DescriptionKey = null, QuestionType = SupportQuestionType.SendbuttonOnly },
			};
		}
		return new SupportItem[0];
	}

	private UINode CreateSupportPage(UINode _Node, Rect _Rect)
	{
		UINode page = UINode.Create(_Node, "page_support", _Rect, false);
		// The sender is a component of the page's object, so it goes away with the page.
		m_Sender = page.gameObject.AddComponent<ComplaintSender>();
		UINode content = null;
		// The frame is 53 points shorter than the page. If its callback never runs, the check
		// after it builds the area on the same rect.
		UIUtils.CreateInnerFrame(page, new Rect(0f, 0f, _Rect.width, _Rect.height - 53), (_Area) =>
		{
			content = UINode.Create(page, "area", _Area, false);
		}, Account.instance.EnableMultiview);
		if (content.IsNULL())
			content = UINode.Create(page, "area", new Rect(0f, 0f, _Rect.width, _Rect.height - 53), false);

		Rect area = content.RectInLCS;
		// For an area 900 wide at x 0, the pane starts at 295 and is 605 wide.
		m_SupportPane = UINode.Create(content, "questions", new Rect(area.x + CATEGORIES_WIDTH + 5f, area.y, area.width - CATEGORIES_WIDTH - 5f, area.height), false);

		// The search ignores its query and answers with the same four categories every time,
		// synchronously.
		UIObjectsList categories = UIObjectsList.Create(content, "categories", new Rect(area.x, area.y, CATEGORIES_WIDTH, area.height),
			(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) =>
			{
				ArrayList items = new ArrayList { SupportType.Finance, SupportType.Technical, SupportType.Profile, SupportType.Complain };
				if (_Response != null)
					_Response(items, _QueryID, _Reset);
			},
			(UINode _Group, string _Style, object _Item, int _Index) =>
				UISupportCategoryView.Create(_Group, "category_" + _Item.ToString().ToLowerInvariant(), new Rect(0f, 0f, _Group.RectInLCS.width, 96f), (SupportType)_Item, _Style),
			new UIObjectsList.SingleSelector(false, (object _Item) => ShowQuestions((SupportType)_Item)));
		categories.EnableAttribute(UIAttributeClipping.ID);
		// Starts the first search. Because the answer comes back at once, the next line can select
		// an item straight away.
		categories.SearchAgainUsingLastQuery(true);
		// The predicate accepts every item, so a category's questions show without a tap.
		categories.SelectItem((_Item) => true);
		return page;
	}

	private void ShowQuestions(SupportType _Type)
	{
		if (m_SupportPane.IsNULL())
			return;
		// Removing all nodes also drops the previous draggable and scroll view, which are created
		// again below.
		m_SupportPane.RemoveAllNodes();
		m_Questions.Clear();

		m_QuestionsView = UIDraggable.Create(m_SupportPane, "view", m_SupportPane.RectInLCS, new Vector2(0f, 1f), false);
		m_QuestionsView.EnableAttribute(UIAttributeClipping.ID);
		SupportItem[] questions = GetQuestions(_Type);
		for (int i = 0; i < questions.Length; i++)
		{
			// Items are 30 points narrower than the pane and start at y 0; LayoutQuestions places
			// them.
			UISupportCheckItem item = UISupportCheckItem.Create(m_QuestionsView.Movable, "question_" + i, new Rect(0f, 0f, m_SupportPane.RectInLCS.width - 30f, ITEM_HEIGHT), questions[i], false,
				OnQuestionSelected, SendSupportRequest, OnKeyboardRectChanged);
			m_Questions.Add(item);
		}
		UIScrollView.Create(m_SupportPane, "scroll_view", m_QuestionsView.Rect, m_QuestionsView, new Vector2(5f, 0f), UIScrollView.Oreintation.Vertical);
		LayoutQuestions();
	}

	// Questions open and close with an animation, so the column is stacked again every frame.
	private void LayoutQuestions()
	{
		if (m_QuestionsView.IsNULL())
			return;
		float y = 0f;
		foreach (UISupportCheckItem item in m_Questions)
		{
			if (item.IsNULL())
				continue;
			Rect rect = item.Rect;
			if (rect.y != y)
				item.Rect = new Rect(rect.x, y, rect.width, rect.height);
			y += rect.height + 5f;
		}
		// Fits the movable to its children, so the scroll range follows items as they open and
		// close.
		m_QuestionsView.Movable.ApplyBoundChildRectToSelf();
	}

	// One question open at a time.
	private void OnQuestionSelected(UISupportCheckItem _Item)
	{
		// Only a switch turning on closes the others; turning one off changes nothing else.
		if (!_Item.Toggled)
			return;
		foreach (UISupportCheckItem item in m_Questions)
		{
			if (item.IsNotNULL() && item != _Item && item.Toggled)
				item.Toggled = false;
		}
	}

	private void OnKeyboardRectChanged(Rect _Keyboard)
	{
		// Scrolls the question column to its end whenever the keyboard rect changes.
		if (m_QuestionsView.IsNotNULL())
			m_QuestionsView.MoveToEnd(false);
	}

	private void SendSupportRequest(string _Key, string _Text, Dictionary<string, string> _Attaches)
	{
		// The item is found by key and may be null; then the empty-text check is skipped.
		UISupportCheckItem item = m_Questions.Find(q => q.IsNotNULL() && q.Question == _Key);
		// A question that asks for a description is not sent without one.
		if (item != null && item.Type == SupportQuestionType.WithDescription && string.IsNullOrEmpty((_Text ?? string.Empty).Trim()))
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("SUPPORT_REQUEST_EMPTY"), true, UIDialog.BehaviourType.HideIfHidden, false);
			return;
		}
		if (m_Sender == null)
			return;
		// Sends a copy of the attachments. On completion it clears and closes the item, if the
		// item still exists.
		m_Sender.SendSupportRequest(_Key, _Text, new Dictionary<string, string>(_Attaches), () =>
		{
			if (item.IsNotNULL())
			{
				item.Clear();
				item.Toggled = false;
			}
		});
	}

	#endregion

	#region Events

	private UINode CreateEventsPage(UINode _Node, Rect _Rect)
	{
		UINode page = UINode.Create(_Node, "page_events", _Rect, false);
		UINode content = null;
		UIUtils.CreateInnerFrame(page, new Rect(0f, 0f, _Rect.width, _Rect.height - 53), (_Area) =>
		{
			content = UINode.Create(page, "area", _Area, false);
		}, Account.instance.EnableMultiview);
		if (content.IsNULL())
			content = UINode.Create(page, "area", new Rect(0f, 0f, _Rect.width, _Rect.height - 53), false);

		// The list fills on the next line through FindEvents and draws rows through
		// CreateEventView.
		m_EventsList = UIObjectsList.Create(content, "events", content.RectInLCS, FindEvents, CreateEventView, null, "table_cell_empty", "table_cell_empty");
		m_EventsList.EnableAttribute(UIAttributeClipping.ID);
		m_EventsList.SearchAgainUsingLastQuery(true);
		return page;
	}

	// Every stored event but messages, newest first, under a header per day.
	private void FindEvents(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		ArrayList items = new ArrayList();
		if (EventManager.instance != null)
		{
			List<ServerEventArgs> events = new List<ServerEventArgs>();
			foreach (KeyValuePair<ServerEventType, EventManager.EventsList> records in EventManager.instance.History)
			{
				if (!UIMessages.SupportsEventType(records.Key))
					events.AddRange(records.Value.List);
			}
			events.Sort((a, b) => b.Date.CompareTo(a.Date));

			DateTime? day = null;
			foreach (ServerEventArgs args in events)
			{
				if (day == null || day.Value != args.Date.Date)
				{
					day = args.Date.Date;
					items.Add(day.Value);
				}
				items.Add(args);
			}
		}
		if (items.Count == 0)
			items.Add(string.Empty);
		if (_Response != null)
			_Response(items, _QueryID, _Reset);
	}

	/// <summary>
	/// Chooses the view by the item's runtime type; anything else, such as the empty string
	/// FindEvents adds, becomes the empty-label row.
	/// </summary>
	private UIObjectsListItem CreateEventView(UINode _Group, string _Style, object _Item, int _Index)
	{
		if (_Item is ServerEventArgs)
			return UIEventItemView.Create(_Group, "event_" + _Index, new Rect(0f, 0f, _Group.RectInLCS.width, 100f), _Item as ServerEventArgs);
		if (_Item is DateTime)
		{
			DateTime day = (DateTime)_Item;
			// The header count comes from CountEvents over the whole history, not from the rows
			// around it.
			return UIEventTimeView.Create(_Group, "day_" + _Index, new Rect(0f, 0f, _Group.RectInLCS.width, 40f), day, CountEvents(day));
		}
		// Nothing stored: one row that says so.
		UIObjectsListItemSeparator empty = UIObjectsListItemSeparator.Create(_Group, "empty", new Rect(0f, 0f, _Group.RectInLCS.width, 60f), Language.Get("EVENTS_EMPTY_LABEL_TEXT"));
		return empty;
	}

	/// <summary>
	/// Counts non-message events whose date falls on _Day; it needs EventManager.instance.
	/// </summary>
	private static int CountEvents(DateTime _Day)
	{
		int count = 0;
		foreach (KeyValuePair<ServerEventType, EventManager.EventsList> records in EventManager.instance.History)
		{
			if (!UIMessages.SupportsEventType(records.Key))
				count += records.Value.List.FindAll(e => e.Date.Date == _Day).Count;
		}
		return count;
	}

	// Seen events are reported to the server, which drops them from the unread count; a friend request
	// keeps its server event until answered (accepting names it).
	private void MarkEventsRead()
	{
		if (EventManager.instance == null)
			return;
		foreach (KeyValuePair<ServerEventType, EventManager.EventsList> records in EventManager.instance.History)
		{
			if (UIMessages.SupportsEventType(records.Key))
				continue;
			// Copied so that each completion callback saves the history of its own event type.
			ServerEventType type = records.Key;
			// Goes over a snapshot, so the loop is unaffected if the list changes during deletion.
			foreach (ServerEventArgs args in records.Value.List.ToArray())
			{
				if (args.IsUnread && !(args is FriendshipRequestEventArgs))
					args.DeleteEvent(() => EventManager.instance.SaveHistory(type));
			}
		}
	}

	private void OnUpdateEvents(ServerEventType _Type)
	{
		// Reloads only for non-message types, and only after the events page has been built.
		if (!UIMessages.SupportsEventType(_Type) && m_EventsList.IsNotNULL())
			m_EventsList.SearchAgainUsingLastQuery(false);
	}

	#endregion
}
