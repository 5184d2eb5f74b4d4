using UnityEngine;

/// <summary>
/// An image that comes from the web (or any style): an inner image (RealImage) draws the request
/// style's own copy, with this node's scale mode and reflection; until the web sprite arrives the
/// atlas gives the request's default image (the placeholder). Auto-size fits the node to the
/// sprite's size, every time or only when it first arrives. A background colour, when set, is
/// drawn under the image.
/// </summary>
public class UIWebImage : UINode
{
	private UIStyle m_Request;
	private UIImage m_RealImage;
	private UIImage m_Background;
	private bool m_AutoSize;
	private bool m_AutoSizeAtFirstUpdateOnly;
	private bool m_AutoSized;
	private UIScaleMode m_ScaleMode;
	private UIReflectType m_ReflectType;
	private RectOffset m_Overflow;

	public static UIWebImage Create(UINode _Parent, string _ID, Rect _Rect, UIStyle _Request, bool _AutoSize = false, bool _AutoSizeAtFirstUpdateOnly = false, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None)
	{
		UIWebImage image = UITools.CreateObject<UIWebImage>(_Parent, _ID);
		image.Create(_Rect, _Request, _AutoSize, _AutoSizeAtFirstUpdateOnly, _ScaleMode, _ReflectType, null);
		return image;
	}

	public virtual void Create(Rect _Rect, UIStyle _Request, bool _AutoSize, bool _AutoSizeAtFirstUpdateOnly, UIScaleMode _ScaleMode, UIReflectType _ReflectType, RectOffset _Overflow)
	{
		Create(_Rect);
		m_AutoSize = _AutoSize;
		m_AutoSizeAtFirstUpdateOnly = _AutoSizeAtFirstUpdateOnly;
		m_AutoSized = false;
		m_ScaleMode = _ScaleMode;
		m_ReflectType = _ReflectType;
		m_Overflow = _Overflow;
		m_Request = null;
		ChangeImageRequest(_Request);
	}

	public UIImage RealImage { get { return m_RealImage; } }

	public UIStyle ImageRequest
	{
		get { return m_Request; }
		set { ChangeImageRequest(value); }
	}

	public UIReflectType ReflectType { get { return m_ReflectType; } }

	public void ChangeReflectType(UIReflectType _ReflectType)
	{
		if (m_ReflectType == _ReflectType)
			return;
		m_ReflectType = _ReflectType;
		if (m_RealImage.IsNotNULL() && m_RealImage.Style != null)
			m_RealImage.ChangeReflectType(_ReflectType, UIStyleStateType.Normal);
	}

	public void ChangeBackgroundColor(Color _Color)
	{
		if (m_Background.IsNULL())
		{
			m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("blank_image"));
			m_Background.IgnoreEvents = true;
			// The image is linked again so it stays above the background.
			if (m_RealImage.IsNotNULL())
				LinkChild(m_RealImage);
		}
		m_Background.Color = _Color;
	}

	protected virtual void Update()
	{
		if (m_RealImage.IsNULL() || !m_RealImage.ImageIsValid)
			return;
		if (m_AutoSize || (m_AutoSizeAtFirstUpdateOnly && !m_AutoSized))
		{
			UISize size = m_RealImage.Style.GetSpriteSize(UIStyleStateType.Normal);
			m_AutoSized = true;
			if (size.width > 0 && size.height > 0 && (!Mathf.Approximately(size.width, RectInLCS.width) || !Mathf.Approximately(size.height, RectInLCS.height)))
			{
				RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, size.width, size.height);
				LayoutChildren();
			}
		}
	}

	/// <summary>
	/// Shows another style (null: nothing). The inner image gets its own copy of the style, so
	/// scale mode and reflection changes touch no shared style.
	/// </summary>
	protected virtual void ChangeImageRequest(UIStyle _Style)
	{
		m_Request = _Style;
		UIStyle style = null;
		if (_Style != null)
		{
			style = new UIStyle(_Style);
			style.StateNormal.SpriteRequest = _Style.StateNormal.SpriteRequest;
			style.StateNormal.ScaleMode = m_ScaleMode;
			style.StateNormal.ReflectType = m_ReflectType;
		}
		if (m_RealImage.IsNULL())
		{
			m_RealImage = CreateImage(this, "image", ImageRect(), style);
			m_RealImage.IgnoreEvents = true;
		}
		else
		{
			m_RealImage.Style = style;
		}
	}

	protected virtual UIImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		return UIImage.Create(_Group, _ID, _Rect, _Style);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		LayoutChildren();
	}

	private void LayoutChildren()
	{
		if (m_RealImage.IsNotNULL())
			m_RealImage.Rect = ImageRect();
		if (m_Background.IsNotNULL())
			m_Background.Rect = RectInLCS;
	}

	// The node's rect widened by the overflow.
	private Rect ImageRect()
	{
		return m_Overflow != null ? m_Overflow.Add(RectInLCS) : RectInLCS;
	}
}
