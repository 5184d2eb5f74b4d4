using UnityEngine;

// The screenshot gallery part of UIStoreVip: where each screenshot goes.
public partial class UIStoreVip
{
	/// <summary>
	/// The style of screenshot _Index and its rect: at _X, its sprite's size, centred vertically in
	/// the gallery.
	/// </summary>
	private void GetRectAndStyle(string[] _Screens, int _Index, float _X, out UIStyle _Style, out Rect _Rect)
	{
		_Style = m_Skin.GetStyle(_Screens[_Index]);
		float height = _Style.SpriteSize.height;
		float y = m_ScreensView.IsNotNULL() ? (m_ScreensView.RectInLCS.height - height) * 0.5f : 0f;
		_Rect = new Rect(_X, Mathf.Max(0f, y), _Style.SpriteSize.width, height);
	}
}
