using System;
using System.Collections.Generic;
using UnityEngine;

// Friends screen: tabs for the friend list, the invite programmes and the player search.
public class UIFriends : UINode {

	// AllFriends opens the invite page (invite every friend), OnlineFriends the search page
	// (find players who are on now): they are the targets of the "no friends" dialog.
	public enum PageType
	{
		Friends,
		Invite,
		Add,
		AllFriends,
		OnlineFriends
	}

	private UITabbedWindow m_Window;
	private Action m_CloseAction;
	private PlayerInfo m_Player;

	public static UIFriends Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		var friends = UITools.CreateObject<UIFriends>(_Parent, _ID);
		friends.Create(_Rect, _Start, _CloseAction, _Player, _Preload);
		return friends;
	}

	public void Create(Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		base.Create(_Rect);
		m_CloseAction = _CloseAction;
		m_Player = _Player;

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage> {
			new UITabbedWindow.DialogPage { Type = PageType.Friends, Title = Language.Get("FRIENDS_PAGE_FRIENDS") }
		};
		// The invite page only where some way to invite exists (SMS, e-mail or a social network).
		if (InviteManager.IsSupport)
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Invite, Title = Language.Get("FRIENDS_PAGE_INVITE") });
		}
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Add, Title = Language.Get("FRIENDS_PAGE_ADD") });

		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, ToTab(_Start), pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, () => { if (m_CloseAction != null) m_CloseAction(); });
	}

	// A reused screen is reopened at the page; a player given preselects him in the friend list.
	public void Open(PageType _Page, PlayerInfo _Player, bool _Immediate)
	{
		if (m_Window.IsNULL())
			return;

		PageType tab = ToTab(_Page);
		if (_Player != null && (m_Player == null || m_Player.ID != _Player.ID) && tab == PageType.Friends)
		{
			// The friend list keeps its target from creation, so a new target rebuilds the page.
			m_Player = _Player;
			if (m_Window.ActivePage != null && m_Window.ActivePage.Type.Equals(PageType.Friends) && m_Window.ActivePage.Root.IsNotNULL())
			{
				UINode root = m_Window.ActivePage.Root;
				root.RemoveAllNodes();
				CreatePage(root, root.RectInLCS, PageType.Friends);
				return;
			}
		}
		m_Window.SwitchToPage(tab, _Immediate);
	}

	private static PageType ToTab(PageType _Page)
	{
		switch (_Page)
		{
		case PageType.AllFriends:
			return InviteManager.IsSupport ? PageType.Invite : PageType.Add;
		case PageType.OnlineFriends:
			return PageType.Add;
		case PageType.Invite:
			return InviteManager.IsSupport ? PageType.Invite : PageType.Add;
		default:
			return _Page;
		}
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		if (_Page.Equals(PageType.Friends))
		{
			return UIFriendsList.Create(_Node, "page_friends", _Rect, m_Player);
		}
		if (_Page.Equals(PageType.Add))
		{
			return UIFriendsSearch.Create(_Node, "page_add", _Rect, null, InviteManager.IsSupport ? new Action(() => Open(PageType.Invite, null, false)) : null);
		}
		if (_Page.Equals(PageType.Invite))
		{
			return CreateInvitePage(_Node, _Rect);
		}
		return null;
	}

	// The invite programmes from the server, one block each with its SMS / e-mail / social buttons.
	private UINode CreateInvitePage(UINode _Node, Rect _Rect)
	{
		UINode page = UINode.Create(_Node, "page_invite", _Rect, false);
		UINode content = null;
		UIUtils.CreateInnerFrame(page, new Rect(0f, 0f, _Rect.width, _Rect.height - 53), (_Area) =>
		{
			content = UINode.Create(page, "area", _Area, false);
		});
		if (content.IsNULL())
			content = UINode.Create(page, "area", new Rect(0f, 0f, _Rect.width, _Rect.height - 53), false);

		UINode loader = UILoader.Create(content, "loader", content.RectInLCS, Language.Get("GENERAL_CONNECT_TO_SERVER"), null, null, 0f);
		InviteManager.LoadInviteInfo((List<InviteInfo> _Programs) =>
		{
			if (content.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();

			if (_Programs.Count == 0)
			{
				// No programme: the plain ways to invite are offered without a code.
				UIDialogInvite.CreateProgram(content, "program_default", new Rect(content.RectInLCS.x + 20f, content.RectInLCS.y + 20f, content.RectInLCS.width - 40f, 0f), null);
				return;
			}

			UIDraggable list = UIDraggable.Create(content, "programs", content.RectInLCS, new Vector2(0f, 1f), false);
			list.EnableAttribute(UIAttributeClipping.ID);
			float y = 20f;
			foreach (InviteInfo info in _Programs)
			{
				UINode program = UIDialogInvite.CreateProgram(list.Movable, "program_" + info.Name, new Rect(20f, y, content.RectInLCS.width - 40f, 0f), info);
				y += program.RectInLCS.height + 20f;
			}
			list.Movable.ApplyBoundChildRectToSelf();
		}, () =>
		{
			if (content.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();
			UIText.Create(content, "error", content.RectInLCS, Language.Get("ERROR_CANT_LOAD_DATA"), UIRender.GetStyle("dialog_message_centered"));
		});
		return page;
	}
}
