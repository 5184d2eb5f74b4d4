using UnityEngine;

/// <summary>
/// An image and a text over the same rect, both drawn with one style and state. Buttons and text
/// fields build their layers on the protected API.
/// </summary>
public class UILabel : UINode
{
	protected UIImage m_Image;
	protected UIText m_Text;

	private UIStyle m_Style;
	private UIStyleStateType m_State = UIStyleStateType.Normal;
	// RectInLCS the layers were last laid out for; children that filled it follow a resize.
	private Rect m_LayoutRect;

	public static UILabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
	{
		UILabel label = UITools.CreateObject<UILabel>(_Group, _ID);
		label.Create(_Rect, _Text, UIStyleStateType.Normal, _Style, _UseMetaText, _MaxLength);
		return label;
	}

	public virtual string Text
	{
		get { return ExtensionUINode.IsNotNULL(m_Text) ? m_Text.Text : string.Empty; }
		set
		{
			if (ExtensionUINode.IsNotNULL(m_Text))
				m_Text.Text = value;
		}
	}

	public UIStyle Style
	{
		get { return m_Style; }
	}

	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			m_State = value;
			if (ExtensionUINode.IsNotNULL(m_Image))
				m_Image.State = value;
			if (ExtensionUINode.IsNotNULL(m_Text))
				m_Text.State = value;
		}
	}

	protected void Create(Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style)
	{
		Create(_Rect, _Text, _State, _Style, false, null);
	}

	private void Create(Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _UseMetaText, int? _MaxLength)
	{
		base.Create(_Rect);
		m_LayoutRect = RectInLCS;
		CreateImage(_State, _Style);
		CreateText(_Text, _Style, _UseMetaText, _MaxLength);
	}

	protected void CreateImage(UIStyleStateType _State, UIStyle _Style)
	{
		m_Style = _Style;
		m_State = _State;
		m_LayoutRect = RectInLCS;
		if (ExtensionUINode.IsNULL(m_Image))
			m_Image = UIImage.Create(this, "image", RectInLCS, _State, false, _Style);
	}

	protected void CreateText(string _Text, UIStyle _Style, bool _UseMetaText)
	{
		CreateText(_Text, _Style, _UseMetaText, null);
	}

	private void CreateText(string _Text, UIStyle _Style, bool _UseMetaText, int? _MaxLength)
	{
		m_Style = _Style;
		m_LayoutRect = RectInLCS;
		if (ExtensionUINode.IsNULL(m_Text))
			m_Text = UIText.Create(this, "text", RectInLCS, _Text ?? string.Empty, m_State, _Style, _UseMetaText, _MaxLength);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		Rect layout = RectInLCS;
		if (layout == m_LayoutRect)
			return;
		// Layers made over the whole label (image, text, hover and content nodes) keep covering it.
		foreach (UINode child in GetChilds())
		{
			if (child.Rect == m_LayoutRect)
				child.Rect = layout;
		}
		m_LayoutRect = layout;
	}
}
