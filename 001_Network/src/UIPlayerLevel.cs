using UnityEngine;

/// <summary>
/// Label that shows a player's Level and rewrites it in Update only when the level changes.
/// </summary>
public class UIPlayerLevel : UINode {
	private PlayerInfo	m_Player;
	private int			m_Value;

	UIText				m_Label;

	public UIPlayerLevel() : base() {}
	
	public static UIPlayerLevel Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style)
	{
		UIPlayerLevel inst = UITools.CreateObject<UIPlayerLevel>(_Group, _ID);
		inst.Create(_Rect, _Profile, _Style);
        return inst;
    }
	
	void Update() {
		if (m_Label.IsNotNULL() && m_Player.Level != m_Value) {
			m_Value = m_Player.Level;
			m_Label.Text = Level2String(m_Value);
		}
	}
	
	public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style) {
		base.Create(_Rect);

		m_Player = _Profile;
		// The profile is read here at once, so it must not be null.
		m_Value = m_Player.Level;

		m_Label = UIText.Create(this, "val", RectInLCS, Level2String(m_Value), _Style);
	}
	private string Level2String(int _Level) {
		// Formats with "N" and the shared currency number settings, which adds group separators.
		return _Level.ToString("N", Utility.CurrencyFormatInfo);
	}
}
