/*
 * A help-center panel inside a vertically dragged, clipped scroll area. A top strip holds the
 * title and a support-mail line, a left column holds four tab buttons, and the area to their right
 * shows the selected tab's online help page. Every tab button calls OpenTab, which highlights the
 * matching button and replaces the HTML page. OnChangeSizePage resizes the scrollable content from
 * the tab column and the current page, so it needs m_Page to exist.
 */
using UnityEngine;

public class UIHelpCenterPage : UINode {
	
	/// <summary>
	/// Placeholders: {0} is the remote domain name, {1} the tab slug from GetTabLink, {2} the
	/// current language.
	/// </summary>
	private string HELP_CENTER_URL = "{0}/unity/{1}/?lang={2}";
	
	private UIDraggable m_Dragable;
	private UIHtmlPage m_Page;
	
	private UINode m_TitleNode;
	private UINode m_MailNode;
	private UINode m_TabNode;
	private UINode m_HtmlNode;
	
	public UIHelpCenterPage() {
	}
	
	public static UIHelpCenterPage Create(UINode _Group, string _ID, Rect _Rect) {
        UIHelpCenterPage obj = UITools.CreateObject<UIHelpCenterPage>(_Group, _ID);
		obj.Create(_Rect);
		return obj;
    }
	
	/// <summary>
	/// A page 500 high gives a 100-high top strip, leaving 400 for the tab and HTML areas below it.
	/// </summary>
	private float TopBarHeight
	{
		get {
			return 0.2f * Rect.height;
		}
	}
	
	private float LeftOffset
	{
		get {
			return 0.02f * Rect.width;
		}
	}
	
	/// <summary>
	/// For a page 1000 wide, LeftOffset is 20, so the title spans x 20..520 and MailRect fills
	/// 520..1000.
	/// </summary>
	private Rect TitleRect
	{
		get {
			return new Rect(LeftOffset, 0, 0.5f * Rect.width, TopBarHeight);
		}
	}
	
	private Rect MailRect
	{
		get {
			return new Rect(TitleRect.xMax, 0, Rect.width - TitleRect.xMax, TopBarHeight);
		}
	}
	
	/// <summary>
	/// For width 1000 the tab column spans x 20..320 and HtmlRect fills 320..1000; both start below
	/// the top strip.
	/// </summary>
	private Rect TabAreaRect
	{
		get {
			return new Rect(LeftOffset, TitleRect.yMax, 0.3f * Rect.width, Rect.height - TopBarHeight);
		}
		
	}
	
	private Rect HtmlRect
	{
		get {
			return new Rect(TabAreaRect.xMax, TitleRect.yMax, Rect.width - TabAreaRect.xMax, Rect.height - TopBarHeight);
		}
	}
	
	private Vector2 TabButtonSize
	{
		get {
			// Buttons take the tab column's full width and a fixed height of 70.
			return new Vector2(TabAreaRect.width, 70);
		}
	}
	
	/// <summary>
	/// Clears the drag state of the scroll area when the page is disabled; skipped while m_Dragable
	/// is unset.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		
		if (m_Dragable.IsNotNULL())
			m_Dragable.ResetMoves();
	}
	
	public override void Create(Rect _Rect) {
		base.Create(_Rect);
		
		// Dragging is allowed only along y (0,1) and children are clipped; the four area nodes are
		// parented to its Movable so they scroll together.
		m_Dragable = UIDraggable.Create(this, "drag", RectInLCS, new Vector2(0, 1), false);
		m_Dragable.EnableAttribute(UIAttributeClipping.ID, true);
		
		UIScrollView.Create(this, "scroll_view", m_Dragable.Rect, m_Dragable, new Vector2(15, 0), UIScrollView.Oreintation.Vertical);
		
		m_TitleNode = UINode.Create(m_Dragable.Movable, "title", TitleRect, false);
		m_MailNode = UINode.Create(m_Dragable.Movable, "mail", MailRect, false);
		m_TabNode = UINode.Create(m_Dragable.Movable, "tab", TabAreaRect, false);
		m_TabNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_HtmlNode = UINode.Create(m_Dragable.Movable, "html", HtmlRect, false);
		
		CreateTabButtons(m_TabNode);
		
		CreateMail(m_MailNode);
		
		CreateTitle(m_TitleNode);
		
		// Must run before OnChangeSizePage, because that reads m_Page.Rect and m_Page is only
		// created in CreateHtml.
		OpenTab(UIHelpCenterButton.HelpTab.HANDS);
		
		OnChangeSizePage();
	}
	
	private void OpenTab(UIHelpCenterButton.HelpTab _Tab)
	{
		// Each child of the tab node is cast to UIHelpCenterButton, relying on CreateTabButtons
		// having added only such buttons there.
		foreach(var btn in m_TabNode.GetChilds())
		{
			UIHelpCenterButton helpBtn = btn as UIHelpCenterButton;
			if (helpBtn.Tab == _Tab)
				helpBtn.Activate();
			else
				helpBtn.Deactivate();
		}
		CreateHtml(m_HtmlNode, _Tab);
	}
	
	private void CreateHtml(UINode _Group, UIHelpCenterButton.HelpTab _Tab)
	{
		// A tab switch removes the previous page and builds a new one, then subscribes
		// OnChangeSizePage to the new instance's size event.
		if (m_Page.IsNotNULL())
			m_Page.Remove(); 
		m_Page = UIHtmlPage.Create(_Group, "htnlpage", _Group.RectInLCS, GetTabLink(_Tab), false);
		m_Page.OnSizeChanged += OnChangeSizePage;
		
		// Resizes the HTML group to bound its new child.
		_Group.ApplyBoundChildRectToSelf();
	}
	
	private void CreateTabButtons(UINode _Group)
	{
		// Buttons stack from y 0 with a 2-unit gap: y = 0, 72, 144, 216, so the column is 286
		// high.
		Rect tabBtnRect = new Rect(0, 0, TabButtonSize.x, TabButtonSize.y);
		float pad = 2.0f;
		UIHelpCenterButton.Create(_Group, "button_hands", tabBtnRect, Language.Get("HELP_CENTER_TAB_HANDS"), UIHelpCenterButton.HelpTab.HANDS, OpenTab);
		
		tabBtnRect.y += TabButtonSize.y + pad;
		UIHelpCenterButton.Create(_Group, "button_bets", tabBtnRect, Language.Get("HELP_CENTER_TAB_BETS"), UIHelpCenterButton.HelpTab.BETS, OpenTab);
		
		tabBtnRect.y += tabBtnRect.height + pad;
		UIHelpCenterButton.Create(_Group, "button_actions", tabBtnRect, Language.Get("HELP_CENTER_TAB_ACTIONS"), UIHelpCenterButton.HelpTab.ACTIONS, OpenTab);
		
		tabBtnRect.y += tabBtnRect.height + pad;
		UIHelpCenterButton.Create(_Group, "button_rounds", tabBtnRect, Language.Get("HELP_CENTER_TAB_ROUNDS"), UIHelpCenterButton.HelpTab.ROUNDS, OpenTab);
		
		_Group.ApplyBoundChildRectToSelf();
	}
	
	private void CreateMail(UINode _Group)
	{
		UIStyle style = UIRender.GetStyle("menu_help_content_mailtext");
		
		// The plain text, with the address unlinked, is measured in the mail style within the
		// group's size. That bounding rect sizes the node hosting the HTML version, where the
		// address is wrapped in a mailto anchor.
		Rect rect = UIText.ComputeBounding(new Rect(0, 0, _Group.Rect.width, _Group.Rect.height), Language.Get("HELP_CENTER_MAIL").StringFormat(RemoteConfig.SupportEmail), style);
		var uiHtml = UINode.Create(_Group, "html", rect, false);
		
		Print.Log("Mail: " + string.Format("<html><head></head><body><p>{0}</p></body></html>", Language.Get("HELP_CENTER_MAIL").StringFormat("<a href=\"mailto:{0}\">{0}</a>".StringFormat(RemoteConfig.SupportEmail))));
		var html = UIHtml.DOM.Create(uiHtml, string.Format("<html><head></head><body><p>{0}</p></body></html>", Language.Get("HELP_CENTER_MAIL").StringFormat("<a href=\"mailto:{0}\">{0}</a>".StringFormat(RemoteConfig.SupportEmail))));
		
		// Parsing runs as a Unity coroutine started on this component, so it continues across
		// frames wherever it yields.
		StartCoroutine(html.ParseCoroutine(this));
		_Group.ApplyBoundChildRectToSelf();
	}
	
	private void CreateTitle(UINode _Group)
	{
		UIText.Create(_Group, "titlelabel", new Rect(0, 0, _Group.Rect.width, _Group.Rect.height), Language.Get("HELP_CENTER_PAGE"), UIRender.GetStyle("menu_help_center_title"), false);
		_Group.ApplyBoundChildRectToSelf();
	}
	
	/// <summary>
	/// Content height is the tab column's top plus the taller of tab column and page; for example
	/// 100 + max(286, 900) = 1000.
	/// </summary>
	private void OnChangeSizePage()
	{
		// modifed content height
		m_Dragable.Movable.Rect = new Rect(0, 0, RectInLCS.width, m_TabNode.Rect.yMin + Mathf.Max(m_TabNode.Rect.height, m_Page.Rect.height));
	}
	
	/// <summary>
	/// A value outside the four tabs yields an empty string as the page link.
	/// </summary>
	private string GetTabLink(UIHelpCenterButton.HelpTab _Tab)
	{
		switch(_Tab)
		{
		case UIHelpCenterButton.HelpTab.HANDS:
			return GetUrl("hands");
		
		case UIHelpCenterButton.HelpTab.BETS:
			return GetUrl("bets");
		
		case UIHelpCenterButton.HelpTab.ACTIONS:
			return GetUrl("actions");
		
		case UIHelpCenterButton.HelpTab.ROUNDS:
			return GetUrl("rounds");
		
		default:
			return string.Empty;
		}
	}
	
	private string GetUrl(string _TabRef)
	{
		return string.Format(HELP_CENTER_URL, RemoteConfig.DomainName, _TabRef, Language.Current);
	}
}
