using System;
using System.Collections;
using UIHtml;
using UnityEngine;

/// <summary>
/// An HTML page given as markup or loaded from a URL, laid out into nodes. A scrollable page
/// keeps its rect and scrolls its content; otherwise the page takes the height of its content.
/// OnSizeChanged tells when the content is in place.
/// </summary>
public class UIHtmlPage : UINode
{
	private UIDraggable m_Draggable;
	private UINode m_Content;
	private bool m_Scrollable;
	private string m_Source;
	private bool m_Loaded;

	public event Action OnSizeChanged;

	public static UIHtmlPage Create(UINode _Group, string _ID, Rect _Rect, string _UrlOrHtml, bool _Scrollable)
	{
		UIHtmlPage page = UITools.CreateObject<UIHtmlPage>(_Group, _ID);
		page.Create(_Rect, _UrlOrHtml, _Scrollable);
		return page;
	}

	private void Create(Rect _Rect, string _UrlOrHtml, bool _Scrollable)
	{
		base.Create(_Rect);
		m_Scrollable = _Scrollable;
		UINode parent = this;
		if (_Scrollable)
		{
			m_Draggable = UIDraggable.Create(this, "drag", RectInLCS, new Vector2(0, 1), false);
			m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
			UIScrollView.Create(this, "scroll_view", m_Draggable.Rect, m_Draggable, new Vector2(15, 0), UIScrollView.Oreintation.Vertical);
			parent = m_Draggable.Movable;
		}
		m_Content = UINode.Create(parent, "content", new Rect(0, 0, RectInLCS.width, RectInLCS.height), false);
		m_Source = _UrlOrHtml ?? string.Empty;
		if (gameObject.activeInHierarchy)
			StartCoroutine(Load(m_Source));
	}

	// Hiding the page stops its load (a page built hidden, e.g. a preloaded tab, never started it):
	// it starts afresh when the page shows again.
	protected override void DoEnable()
	{
		base.DoEnable();
		if (m_Source != null && !m_Loaded && m_Content.IsNotNULL())
		{
			StopAllCoroutines();
			m_Content.RemoveAllNodes();
			StartCoroutine(Load(m_Source));
		}
	}

	private IEnumerator Load(string _UrlOrHtml)
	{
		string html = _UrlOrHtml;
		if (!_UrlOrHtml.TrimStart().StartsWith("<"))
		{
			if (string.IsNullOrEmpty(_UrlOrHtml))
				yield break;
			WWW www = new WWW(_UrlOrHtml);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Print.LogError("UIHtmlPage: can't load '" + _UrlOrHtml + "': " + www.error);
				yield break;
			}
			html = www.text;
		}
		if (m_Content.IsNULL())
			yield break;

		DOM dom = DOM.Create(m_Content, html);
		yield return StartCoroutine(dom.ParseCoroutine(this));

		float height = m_Content.RectInLCS.height;
		if (m_Scrollable)
			m_Draggable.Movable.Rect = new Rect(0, 0, RectInLCS.width, height);
		else
			RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, height);
		m_Loaded = true;
		if (OnSizeChanged != null)
			OnSizeChanged();
	}
}
