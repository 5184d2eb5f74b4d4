/*
 * Builds a menu panel with a featured top friend slot, a draggable grid of friend pages below it,
 * and a row of strangers fetched from the server. UpdateFriendList compares FriendManager's list
 * with what is displayed. It removes stale entries and compacts the pages through ResetPlaces,
 * creates or drops pages, fills the top slot, then appends new friends to the first page with
 * room. DisplayPages builds pages lazily and runs again on each drag update of the friends view.
 * Clicking a page item swaps it with the top item through ChangeWithTop; while a swap runs,
 * m_MoveCount is nonzero and list updates wait on m_NeedsUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network;
using Network.Packets;
using UnityEngine;

public class UIMenuFriendList : UINode
{
	/// <summary>
	/// Cell rectangles of one page in page-local coordinates, row-major so index = row * page width
	/// + column; every page shares them, and they also serve as swap targets.
	/// </summary>
	private Rect[] m_FriendRects;
	/// <summary>
	/// Wide top-row view rebuilt by UpdateTopFriendView; ChangeWithTop removes it while the items
	/// slide.
	/// </summary>
	private UINode m_TopFriendView;
	private UINode m_TopFriendProfile;

	private System.Action<PlayerInfo> m_SelectTopFriendDelegate = null;
	private System.Action<PlayerInfo> m_SelectFriendDelegate = null;
	private System.Action<PlayerInfo> m_SelectStrangerDelegate = null;

	private UIDraggable m_FriendsView;
	private UIDraggable m_StrangersView;

	private List<UIMenuFriendListPage> m_Pages = new List<UIMenuFriendListPage>();

	private float m_FriendSize;
	/// <summary>
	/// Per-cell alpha in [0.25, 0.65] for the blank placeholder frames.
	/// </summary>
	private float[] m_FriendRectsAlpha;

	private int m_FriendsPageWidth;
	private int m_FriendsPageHeight;

	/// <summary>
	/// Number of swap animations still running; ChangeWithTop increments it and the demoted item's
	/// arrival decrements it.
	/// </summary>
	private int m_MoveCount = 0;
	/// <summary>
	/// Set when UpdateFriendList is called during a swap so the last finished swap runs the update.
	/// </summary>
	private bool m_NeedsUpdate = false;

	/// <summary>
	/// Item in the top slot, either a friend or an invite button; it is kept hidden while the wide
	/// view stands in for it.
	/// </summary>
	private UIMenuFriendListItem m_Top;
    /// <summary>
    /// One placeholder frame per cell, handed to the last page through SetBlanks to fill its empty
    /// cells.
    /// </summary>
    private UIImage[] m_Blanks = null;
	private UINode	  m_BlankGroup = null;

	/// <summary>
	/// Clipping container under the label that parents the frames, both draggable views, the top
	/// item and its wide view.
	/// </summary>
	private UINode m_ClipGroup;

	/// <summary>
	/// Page width and height default to 3 by 2 cells.
	/// </summary>
	public static UIMenuFriendList Create(UINode _Group,
		                                  string _ID,
		                                  Vector2 _Position,
		                                  float _FriendSize,
		                                  int _FriendsPageWidth = 3,
		                                  int _FriendsPageHeight = 2,
		                                  System.Action<PlayerInfo> _SelectTopFriendDelegate = null,
		                                  System.Action<PlayerInfo> _SelectFriendDelegate = null,
		                                  System.Action<PlayerInfo> _SelectStrangerDelegate = null)
	{
		UIMenuFriendList _Object = UITools.CreateObject<UIMenuFriendList>(_Group, _ID);    
		_Object.Create(_Position, _FriendSize, _FriendsPageWidth, _FriendsPageHeight, _SelectTopFriendDelegate,
		               _SelectFriendDelegate, _SelectStrangerDelegate);

		return _Object;
	}

	public void Create(Vector2 _Position,
	                   float _FriendSize,
	                   int _FriendsPageWidth,
	                   int _FriendsPageHeight,
	                   System.Action<PlayerInfo> _SelectTopFriendDelegate = null,
	                   System.Action<PlayerInfo> _SelectFriendDelegate = null,
	                   System.Action<PlayerInfo> _SelectStrangerDelegate = null)
	{
		// Stored first because Width and Height, used by the base Create below, are computed from
		// them.
		m_FriendSize = _FriendSize;
		m_FriendsPageWidth = _FriendsPageWidth;
		m_FriendsPageHeight = _FriendsPageHeight;

		// With size 100, a 3 by 2 page and non-HD, this is 300 by 100*4+27 = 427: top row, two
		// grid rows, strangers row and label space.
		Create(new Rect(_Position.x, _Position.y, Width, Height));

		m_SelectTopFriendDelegate = _SelectTopFriendDelegate;
		m_SelectFriendDelegate = _SelectFriendDelegate;
		m_SelectStrangerDelegate = _SelectStrangerDelegate;

		// The label sits 27 minus LabelOffset above the rect's top: 0 in non-HD, 7 in HD.
		UIText.Create(this, "label", new Rect(RectInLCS.x, RectInLCS.y - (27f - LabelOffset), RectInLCS.width, 25f),
			Language.Get("MAIN_FRIENDS_AND_PLAYERS"),
            AppConfig.IS_HD ? UIRender.GetStyle("frame_name_label_hd") : UIRender.GetStyle("frame_name_label"));

		m_ClipGroup = UINode.Create(this, "clip", new Rect(RectInLCS.x, RectInLCS.y + LabelOffset, RectInLCS.width, RectInLCS.height), false);

		m_ClipGroup.EnableAttribute(UIAttributeClipping.ID, true);

		// frame_main0 backs the top item's own cell at 80% opacity; frame_main1 covers the other
		// width-1 cells of the top row.
		UIImage frame = UIImage.Create(m_ClipGroup, "frame_main0", new Rect(RectInLCS.x, RectInLCS.y, m_FriendSize, m_FriendSize), UIRender.GetStyle("frame"));
		frame.Color = new Color(1f, 1f, 1f, 0.8f);

		frame = UIImage.Create(m_ClipGroup, "frame_main1",
		       							 new Rect(RectInLCS.x + m_FriendSize, RectInLCS.y,
		                          		 m_FriendSize * (m_FriendsPageWidth - 1), m_FriendSize),
		                       		 UIRender.GetStyle("frame"));
		frame.Color = Color.white;

		// Starts one row below the top and spans exactly one page, so later pages are reached by
		// dragging.
		m_FriendsView = UIDraggable.Create(m_ClipGroup, "friends_view",
			new Rect(RectInLCS.x, RectInLCS.y + m_FriendSize,
                m_FriendSize * m_FriendsPageWidth, m_FriendSize * m_FriendsPageHeight),
			new Vector2(1f, 0f), clipping: true);

		// create alphas list for delegating this list of avatars and clear contour, while avatars are loading.
		m_FriendRectsAlpha = new float[FriendsPageCapacity];
		for (int i = 0; i < FriendsPageCapacity; ++i)
			m_FriendRectsAlpha[i] = UnityEngine.Random.Range(0.25f, 0.65f);

		UIImage.Create(m_ClipGroup, "strangers_background", StrangersRect, UIRender.GetStyle("frame")).Color =
			new Color(1f, 1f, 1f, 0.5f);

		// Example: with page width 3, row 1 column 2 is index 5 with origin (2*size, size).
		m_FriendRects = new Rect[FriendsPageCapacity];
		for (int i = 0; i < m_FriendsPageHeight; ++i)
			for (int j = 0; j < m_FriendsPageWidth; ++j)
				m_FriendRects[i * m_FriendsPageWidth + j] = new Rect(m_FriendSize * j, m_FriendSize * i, m_FriendSize, m_FriendSize);

		// create grid in back
		m_BlankGroup = UINode.Create(this, "page_blank", new Rect(0, 0, m_FriendsPageWidth * m_FriendSize, m_FriendsPageHeight * m_FriendSize), false);
		// Each blank reuses its cell's random alpha; the group starts hidden and DisplayPages
		// activates it only once the last page is visible.
		m_Blanks = new UIImage [m_FriendRects.Length];
		for (int i = 0; i < m_FriendRects.Length; ++i)
		{
            UIImage blank = UIImage.Create(m_BlankGroup, string.Format("user_profile_frame_{0}", i), m_FriendRects[i], UIRender.GetStyle("frame"));
			blank.Color = new Color(1f, 1f, 1f, m_FriendRectsAlpha[i]);
			m_Blanks[i] = blank;
		}

		m_BlankGroup.gameObject.SetActive(false);
	}

	private float LabelOffset { 
		get { return AppConfig.IS_HD ? 20 : 27; }
	}

	private float Width
	{
		get { return m_FriendSize * m_FriendsPageWidth; }
	}

	private float Height
	{
        // Top row, page rows and strangers row each take one cell; 27 covers the label, and HD
        // adds the same 10 that StrangersRect is shifted by.
        get { return m_FriendSize * (m_FriendsPageHeight + 2) + (AppConfig.IS_HD ? 10f : 0f)  + 27f;}
	}

	private int FriendsPageCapacity
	{
		get { return m_FriendsPageWidth * m_FriendsPageHeight; }
	}

	/// <summary>
	/// Reconciles the display with FriendManager.instance.Friends; DisplayPages stays detached
	/// while pages change, and a call made during a swap keeps it detached until the deferred call
	/// finishes.
	/// </summary>
	public void UpdateFriendList()
	{
		if (m_FriendsView.IsNULL() || m_FriendsView.Movable.IsNULL())
			return;

		m_FriendsView.OnUpdate -= DisplayPages;

		// if something is moving, postpone updating
		if (m_MoveCount > 0)
		{
			m_NeedsUpdate = true;
			return;
		}

		List<PlayerInfo> toAdd = null;
		List<PlayerInfo> toRemove = null;
		bool removingTop = false;

		// Set differences with PlayerInfoEqualityComparer: friends in the manager but not
		// displayed are added, and displayed ones gone from the manager are removed.
		if (HasAnyFriend())
		{
			toAdd = FriendManager.instance.Friends
				.Except(GetFriendsList(), new PlayerInfoEqualityComparer()).ToList();

			toRemove = GetFriendsList()
				.Except(FriendManager.instance.Friends, new PlayerInfoEqualityComparer()).ToList();
		}
		else
		{
			// there is no friends, just add all that we have in manager
			toAdd = new List<PlayerInfo>(FriendManager.instance.Friends);
			toRemove = new List<PlayerInfo>();
		}

		foreach (var remove in toRemove)
		{
			// The top item is removed directly rather than from a page; ResetPlaces then refills
			// the slot from the pages.
			if (remove == m_Top.Player)
			{
				// top page
				removingTop = true;

				// we will update top from usual pages
				m_Top.Remove();
			}
			else
				foreach(var page in m_Pages)
					page.Remove(remove);
		}

		if (toAdd.Any() || toRemove.Any())
		{
			// When the friend set changes, the blank group is taken back from whatever page holds
			// it, relinked under this node and hidden.
			if (m_BlankGroup.Parent.IsNotNULL())
			{
				if (m_BlankGroup.Parent.IsNotNULL())
					m_BlankGroup.Parent.UnlinkChild(m_BlankGroup);

				LinkChild(m_BlankGroup);
				m_BlankGroup.gameObject.SetActive(false);
			}
		}
		// but there also can be removes from some pages
		if (toRemove.Any())
		{
			// Compacts pages over the gaps left by removals and refills an empty top.
			ResetPlaces();
		}

		if (removingTop)
			UpdateTopFriendView();

		// calculate num of required pages
		int numOfPages = (FriendManager.instance.Friends.Count + FriendsPageCapacity - 1) / FriendsPageCapacity;

		// check for creation
		for (int i = m_Pages.Count; i < numOfPages || i < 1; ++i)
			CreateFriendsPageView(i);

		// check for removing
		for (int i = m_Pages.Count - 1; i >= numOfPages && i > 0; --i)
			RemoveFriendsPageView(i);

		// then just add what is remaining

		// top
		bool wasNull = false;
		// Page count is a ceiling division, e.g. 7 friends at 6 per page give (7+5)/6 = 2, and at
		// least one page is kept even with no friends. An empty top takes the first added friend,
		// or an invite button when nothing is added.
		if (m_Top.IsNULL())
		{
			UIMenuFriendListItem curTop;
			if (toAdd.Any())
			{
				// wasNull records that a friend, not the invite button, filled the top, so an
				// entry with no player is appended after all friends below.
				curTop = m_Pages[0].CreateFriend(0, toAdd[0], m_ClipGroup);
				wasNull = true;
				toAdd.RemoveAt(0);
			}
			else
				curTop = m_Pages[0].CreateInviteFriendButton(0, m_ClipGroup);

			curTop.gameObject.SetActive(false);

			m_Top = curTop;
			UpdateTopFriendView();
		}

		// then rest
		int whereToPlace = m_Pages.FindIndex(x => x.Count < FriendsPageCapacity);

		// whereToPlace starts at the first page with a free cell (-1 if none) and advances once
		// that page fills; with capacity 6 and page 0 holding 4, two additions go to page 0 and
		// the third to page 1.
		for (int i = 0; i < toAdd.Count; ++i)
		{
			if (whereToPlace < 0 || m_Pages[whereToPlace].Count >= FriendsPageCapacity)
				++whereToPlace;

			m_Pages[whereToPlace].Add(toAdd[i]);
		}

		if (wasNull)
		{
			if (whereToPlace < 0 || m_Pages[whereToPlace].Count >= FriendsPageCapacity)
				++whereToPlace;

			m_Pages[whereToPlace].Add(null);
		}

		// initial display
		DisplayPages(true);

		// rebound event
		m_FriendsView.OnUpdate += DisplayPages;
	}

	/// <summary>
	/// Refills an empty top with the first entry of the first non-empty page, moved under the clip
	/// group at the origin, then packs entries toward the earlier pages.
	/// </summary>
	public void ResetPlaces()
	{
		if (!m_Pages.Any())
			return;

		// refill top
		if (m_Top.IsNULL())
		{
			// first non-empty
			var nextFriendsPage = m_Pages.Find(x => x.Any());
			if (nextFriendsPage != null)
			{
				m_Top = nextFriendsPage.GetAndRemove(0);

				if (m_Top.IsNotNULL() && m_Top.Parent.IsNotNULL())
					m_Top.Parent.UnlinkChild(m_Top);

				m_ClipGroup.LinkChild(m_Top);
				m_Top.transform.localPosition = new Vector3(0f, 0f, m_Top.transform.localPosition.z);
			}
		}

		// than compress friends lists (it is easier than just constant shifting)
		int x = 0;
		// x is the page being filled and y scans later pages; while x has room, y's entries are
		// added into it, and a full x is arranged before x advances. y advances only when its page
		// is empty or not past x.
		for (int y = 1; y < m_Pages.Count;)
		{
			if (m_Pages[y].Count > 0 && y > x)
			{
				if (m_Pages[x].Count < FriendsPageCapacity)
				{
					m_Pages[x].Add(m_Pages[y]);
				}
				else
				{
					m_Pages[x].Arrange();
					++x;
				}
			}
			else
				++y;
		}

		// The loop arranges only the pages it moves past, so the page it stopped on is arranged
		// here.
		m_Pages[x].Arrange();
	}

	/// <summary>
	/// Rebuilds the top row's view three cells wide. For a friend it shows a button reporting that
	/// friend under an event-ignoring profile summary; otherwise it shows the invite image, label
	/// and a button that opens the friends menu.
	/// </summary>
	public void UpdateTopFriendView()
	{
		if (this.IsNULL())
			return;

		if (m_TopFriendView.IsNotNULL())
			m_TopFriendView.Remove();

		m_TopFriendView = UINode.Create(m_ClipGroup, "top_friend_view", new Rect(RectInLCS.x, RectInLCS.y, 
			m_FriendSize * 3f, m_FriendSize), false);

		if (m_Top is UIMenuFriendListFriend)
		{
			UIStyle inviteFriendsPlusStyle = UIRender.GetStyle("invite_friends_plus");

			// A copy of the plus style with no normal image keeps the button's hover effect
			// without drawing the plus icon.
			UIStyle plusTransparentStyle = new UIStyle(inviteFriendsPlusStyle);
			plusTransparentStyle.StateNormal.ImageName = null;

			// Captured in a local so the click reports the friend shown now, even after m_Top
			// changes.
			var playerForLocalClosure = m_Top.Player;
			UIButton.Create(m_TopFriendView, "profile_button_selected", m_TopFriendView.RectInLCS, string.Empty, plusTransparentStyle,
				() =>
				{
					if (m_SelectTopFriendDelegate != null)
						m_SelectTopFriendDelegate(playerForLocalClosure);
				}, UIButtonHoverModificator.AppearingEffect);

			var con = UINode.Create(m_TopFriendView, "top_friend_avatar_node",
				new Rect(0, 0, m_TopFriendView.RectInLCS.width, m_TopFriendView.RectInLCS.height), false);
			// Ignoring events lets clicks fall through to the button underneath.
			con.IgnoreEvents = true;

			m_TopFriendProfile = UIPlayerProfileLite.Create(con, "profile_Data_Selected",
			  m_TopFriendView.RectInLCS,
			  playerForLocalClosure,
			  PlayerInfo.PropertyFlag.Nick |
			  PlayerInfo.PropertyFlag.Amount |
			  PlayerInfo.PropertyFlag.Online |
			  PlayerInfo.PropertyFlag.Status,
			  0f);
		}
		else
		{
			m_TopFriendProfile = UINode.Create(m_TopFriendView, "top_invite", m_TopFriendView.RectInLCS, false);

			// image
			var inviteFriendsPlusStyle = UIRender.GetStyle("invite_friends_plus");

			UIImage.Create(m_TopFriendProfile, "profile_button_invite_image", new Rect(0, 0, m_FriendSize, m_FriendSize), UIStyleStateType.Normal,
				inviteFriendsPlusStyle);

			// text
			UIText.Create(m_TopFriendProfile, "profile_button_invite_label", new Rect(m_FriendSize, 0, m_FriendSize * 2f, m_FriendSize),
				Language.Get("MAIN_INVITE_FRIENDS"), UIRender.GetStyle("menu_main_invite_friends"));

			// button input
			// top menu input
            UIButton.Create(m_TopFriendProfile, "profile_button_invite", new Rect(0, 0, m_FriendSize * 3f, m_FriendSize),
				string.Empty, UIRender.GetStyle("menu_main_invite_friends"),
				() =>
			{
				// Opens the invite page when InviteManager.IsSupport, otherwise the add page.
				MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.Invite : UIFriends.PageType.Add);
			}, UIButtonHoverModificator.AppearingEffect);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		// Strangers are fetched at once and every 30 seconds; UpdateStrangersList itself skips
		// while the panel is inactive.
		InvokeRepeating("UpdateStrangersList", 0f, 30f);
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		// Listens for list changes only while enabled and syncs immediately.
		FriendManager.OnUpdateList += UpdateFriendList;
		UpdateFriendList();

		// if zero friends you also need to do it
		if (m_TopFriendView.IsNULL() && HasAnyFriend() && m_MoveCount == 0)
		{
            // Builds the wide view when friends exist but none was built, as long as no swap is
            // running, and hides the top item it stands in for.
            UpdateTopFriendView();
            m_Top.gameObject.SetActive(false);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		FriendManager.OnUpdateList -= UpdateFriendList;
	}

	protected override void DoDestroy()
	{
		// unlink event because it can be other way around which will causes on update called after its destruction
		m_FriendsView.OnUpdate -= DisplayPages;

		base.DoDestroy();
	}

	/// <summary>
	/// Builds pages lazily, starting at the first unbuilt page if it is page 0 or follows a visible
	/// page, and stops after the first page that is not visible. Reading the last page needs at
	/// least one page, which UpdateFriendList guarantees. Dragging locks when the movable has at
	/// most one child, and its bounds are refit.
	/// </summary>
	private void DisplayPages(bool _Immediate)
	{
		int startingPage = m_Pages.FindIndex(x => !x.IsLoaded);

		if (startingPage == 0 || (startingPage > 0 && m_Pages[startingPage - 1].IsVisible))
		{
			for (int page = startingPage; page < m_Pages.Count; ++page)
			{
				if (!m_Pages[page].IsLoaded)
					m_Pages[page].Create(m_FriendsView, page, m_FriendsPageWidth, m_FriendsPageHeight, m_FriendSize);

				// break if page is not visible, because next ones are not visible too
				if (!m_Pages[page].IsVisible)
					break;
			}
		}

		// if there is not enough avatars draw spares
		if (m_Pages[m_Pages.Count - 1].IsVisible)
		{
			m_BlankGroup.gameObject.SetActive(true);
			m_Pages[m_Pages.Count - 1].SetBlanks(m_BlankGroup, m_Blanks);
		}
		// lock, if there is no info we undraggable
		m_FriendsView.Lock = (m_FriendsView.Movable.GetChilds().Count <= 1);

		// bound draggable view
		m_FriendsView.Movable.ApplyBoundChildRectToSelf();
	}

	private UIMenuFriendListPage CreateFriendsPageView(int _Page)
	{
		// Each page shares m_FriendRects and reports clicks through ChangeWithTop.
		m_Pages.Add(new UIMenuFriendListPage(m_FriendRects, ChangeWithTop));
		return m_Pages.Last();
	}

	private void RemoveFriendsPageView(int _Page)
	{
		// The page's content is removed before the page leaves the list.
		m_Pages[_Page].Remove();
		m_Pages.RemoveAt(_Page);
	}

	private bool HasAnyFriend()
	{
		// True when the top holds a player or the first page has any entry, including an entry
		// with no player.
		if ((m_Top.IsNotNULL() && m_Top.Player != null) || (m_Pages.Any() && m_Pages[0].Any()))
			return true;

		return false;
	}

	/// <summary>
	/// Yields the top player, then each non-null page entry lazily; this is the displayed side of
	/// the diff in UpdateFriendList.
	/// </summary>
	private IEnumerable<PlayerInfo> GetFriendsList()
	{
		if (m_Top.IsNotNULL() && m_Top.Player != null)
			yield return m_Top.Player;

		foreach (var page in m_Pages)
			foreach (var p in page)
				if (p != null)
					yield return p;
	}

	private UIMenuFriendListPage FindPlayersPage(PlayerInfo _Player)
	{
		foreach (var page in m_Pages)
			if (page.HasPlayer(_Player))
				return page;

		return null;
	}

	/// <summary>
	/// Swaps a clicked page item with the top item. The clicked item is reparented to the clip
	/// group where it stood and moves to the origin with a time argument of 0. Then it is hidden,
	/// the wide view is rebuilt and m_SelectFriendDelegate is told if the item is a friend. The old
	/// top takes the clicked item's cell and slides there with 0.25.
	/// </summary>
	private void ChangeWithTop(UIMenuFriendListItem _Item)
	{
		m_MoveCount++;

		m_Top.StopAllCoroutines();
		m_Top.gameObject.SetActive(true);
		_Item.gameObject.SetActive(true);

		// Looked up before m_Top changes: this page loses the clicked item and receives the old
		// top.
		UIMenuFriendListPage friendPage = FindPlayersPage(_Item.Player);

		UIMenuFriendListItem friend = m_Top;
		UIMenuFriendListItem top = _Item;
		m_Top = top;
		friend.MoveToPlace = top.MoveToPlace;
		// Captured before reparenting so the item can start from its previous position relative to
		// this node.
		Vector3 friendLocalPos = this.transform.InverseTransformPoint(m_Top.transform.position);

		// then move to selected place  
		m_Top.Parent.UnlinkChild(m_Top);
		m_ClipGroup.LinkChild(m_Top);

		m_Top.transform.localPosition = new Vector3(friendLocalPos.x, friendLocalPos.y, m_Top.transform.localPosition.z);

		m_Top.MoveTo(m_ClipGroup, Vector2.zero, 0f, () => {
			m_Top.StopAllCoroutines();
			m_Top.gameObject.SetActive(false);

			UpdateTopFriendView();

			if(m_SelectFriendDelegate != null && m_Top is UIMenuFriendListFriend)
				m_SelectFriendDelegate(m_Top.Player);
		});

		friend.MoveTo(friendPage.Page, new Vector2(m_FriendRects[friend.MoveToPlace].x,
			m_FriendRects[friend.MoveToPlace].y), 0.25f, () => {
			friend.StopAllCoroutines();

			// Places the old top into the page cell it slid to.
			friendPage.SetMovedItem(friend);

			// The last swap to finish runs any update that UpdateFriendList deferred.
			m_MoveCount--;
			if (m_MoveCount == 0 && m_NeedsUpdate)
			{
				UpdateFriendList();
				m_NeedsUpdate = false;
			}
		});

		m_TopFriendView.Remove();
	}

	private Rect StrangersRect
	{
		get 
		{ 
			// The row below the top row and page rows, plus 10 in HD; with size 100 and 2 page
			// rows, y = RectInLCS.y + 300.
			return new Rect(RectInLCS.x, RectInLCS.y + (m_FriendsPageHeight + 1) * m_FriendSize + (AppConfig.IS_HD ? 10f : 0f),
					 m_FriendSize * m_FriendsPageWidth, m_FriendSize);
		}
	}

	/// <summary>
	/// Requests strangers unless the panel is gone, inactive or Connector is blocked. Both
	/// callbacks check the panel again before touching it. An error drops the current view; a
	/// response rebuilds it as groups of page-width strangers, each an avatar under a button that
	/// reports the stranger.
	/// </summary>
	private void UpdateStrangersList()
	{
		if (this.IsNULL() || !this.gameObject.activeInHierarchy)
			return;

		if (!Connector.instance.Blocked)
		{
			Action<string> _AnswerError = (_Error) =>
			{
				if (this.IsNULL() || !gameObject.activeInHierarchy)
					return;

				if (m_StrangersView.IsNotNULL())
					m_StrangersView.Remove();
			};

			Action<PlayerInfo[]> _Response = (_Strangers) =>
			{
				if (this.IsNULL() || !gameObject.activeInHierarchy)
					return;

				if (m_StrangersView.IsNotNULL())
					m_StrangersView.Remove();

				m_StrangersView = UIDraggable.Create(m_ClipGroup, "strangers_view", StrangersRect, new Vector2(1f, 0f), true);

				if (_Strangers != null && _Strangers.Length > 0)
				{
					// calculate rects
					Rect[] rowRects = new Rect[m_FriendsPageWidth];
					// One row of group-local cells; count always equals j here.
					int count = 0;

					for (int j = 0; j < m_FriendsPageWidth; ++j)
					{
						rowRects[count] = new Rect(j * m_FriendSize, 0f, m_FriendSize, m_FriendSize);
						++count;
					}

					// CREATE STRANGERS
					int pagesNum = Mathf.CeilToInt((float)_Strangers.Length / m_FriendsPageWidth);
					// Groups sit one page-width apart; 7 strangers at width 3 give ceil(7/3) = 3
					// groups, and indices past the array are skipped, so the last group holds one
					// avatar.
					for (int j = 0; j < pagesNum; ++j)
					{		
						UINode columnGroup = UINode.Create(m_StrangersView.Movable,
							 string.Format("pate_{0}", j), new Rect(j * m_FriendsPageWidth * m_FriendSize, 0, m_FriendsPageWidth * m_FriendSize, m_FriendSize));
						columnGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;

						for (int i = 0; i < rowRects.Length; ++i)
						{
							int itemIdx = j * m_FriendsPageWidth + i;
							if (itemIdx >= _Strangers.Length)
								continue;

							// A fresh local per iteration, so each button's closure reports its
							// own stranger.
							PlayerInfo stranger = _Strangers[itemIdx];
							UINode g = UINode.Create(columnGroup, "avatar_node_" + itemIdx, rowRects[i]);

							UIPlayerAvatar.Create(g, "stranger_profile_face_" + itemIdx, g.RectInLCS, stranger, false, new RectOffset(1, 1, 1, 1));

							UIButton.Create(g, "stranger_profile_button_" + itemIdx, g.RectInLCS, string.Empty,
									UIRender.GetStyle("menu_main_invite_friends"), () =>
								{
									{
										if (m_SelectStrangerDelegate != null)
											m_SelectStrangerDelegate(stranger);
									}
								}, _HoverModificator: UIButtonHoverModificator.AppearingEffect);
						}
					}

					// chop draggable
					m_StrangersView.Movable.ApplyBoundChildRectToSelf();
				}
			};

			GameClient.instance.Send(new GetStrangers(_Response, _AnswerError));
		}
	}

}
