using UnityEngine;

/// <summary>
/// A busy sign: a turning spinner with an optional text under it, centred in the rect.
/// </summary>
public class UILoader : UINode
{
	private const string DEFAULT_LOADER_STYLE = "loader";
	private const string DEFAULT_TEXT_STYLE = "menu_message_label";
	// Spinner size when its style has no sprite.
	private const float DEFAULT_SPINNER_SIZE = 32f;
	// Degrees per second.
	private const float SPIN_SPEED = 360f;

	private UINode m_Pivot;
	private float m_Angle;

	/// <summary>
	/// _Spacing is the gap between the spinner and the text.
	/// </summary>
	public static UILoader Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _LoaderStyle = null, UIStyle _TextStyle = null, float _Spacing = 10f)
	{
		UILoader loader = UITools.CreateObject<UILoader>(_Group, _ID);
		loader.Create(_Rect, _Text, _LoaderStyle, _TextStyle, _Spacing);
		return loader;
	}

	private void Create(Rect _Rect, string _Text, UIStyle _LoaderStyle, UIStyle _TextStyle, float _Spacing)
	{
		base.Create(_Rect);
		UIStyle loaderStyle = _LoaderStyle ?? UIRender.GetStyle(DEFAULT_LOADER_STYLE);
		UISize size = loaderStyle.SpriteSize;
		float width = size.width > 0f ? size.width : DEFAULT_SPINNER_SIZE;
		float height = size.height > 0f ? size.height : DEFAULT_SPINNER_SIZE;

		bool hasText = !string.IsNullOrEmpty(_Text);
		UIStyle textStyle = hasText ? (_TextStyle ?? UIRender.GetStyle(DEFAULT_TEXT_STYLE)) : null;
		float textHeight = hasText ? textStyle.CalcScreenHeight(_Text, RectInLCS.width - textStyle.Padding.horizontal) : 0f;
		float blockHeight = height + (hasText ? _Spacing + textHeight : 0f);
		float top = RectInLCS.y + (RectInLCS.height - blockHeight) * 0.5f;

		// The spinner turns about its centre: the image sits centred on a pivot node.
		m_Pivot = UINode.Create(this, "pivot", new Rect(RectInLCS.center.x, top + height * 0.5f, 0f, 0f), false);
		UIImage.Create(m_Pivot, "spinner", new Rect(-width * 0.5f, -height * 0.5f, width, height), loaderStyle);
		if (hasText)
			UIText.Create(this, "text", new Rect(RectInLCS.x, top + height + _Spacing, RectInLCS.width, textHeight), _Text, textStyle);
		m_Angle = 0f;
	}

	private void Update()
	{
		if (ExtensionUINode.IsNULL(m_Pivot))
			return;
		m_Angle = Mathf.Repeat(m_Angle + SPIN_SPEED * Time.deltaTime, 360f);
		m_Pivot.transform.localRotation = Quaternion.Euler(0f, 0f, m_Angle);
	}
}
