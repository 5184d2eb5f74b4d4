using UnityEngine;

/// <summary>
/// Label that shows a player's Gold through a formatter supplied by the caller, and rewrites it in
/// Update only when the value changes.
/// </summary>
public class UIPlayerCoins : UINode {
	private PlayerInfo	m_Player;
	private double		m_Value;

	System.Func<double, string>	m_Convert;
	UIText					m_Label;

	public UIPlayerCoins() : base() {}
	
	public static UIPlayerCoins Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func<double, string> _Convert)
	{
		UIPlayerCoins inst = UITools.CreateObject<UIPlayerCoins>(_Group, _ID);
		inst.Create(_Rect, _Profile, _Style, _Convert);
        return inst;
    }
	
	void Update() {
		if (m_Label.IsNotNULL() && m_Player.Gold != m_Value) {
			m_Value = m_Player.Gold;
			m_Label.Text = m_Convert(m_Value);
		}
	}

	public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func<double, string> _Convert) {
		base.Create(_Rect);

		m_Player = _Profile;
		m_Convert = _Convert;
		// The profile and the formatter are used here at once, so neither may be null.
		m_Value = m_Player.Gold;

		m_Label = UIText.Create(this, "val", RectInLCS, m_Convert(m_Value), _Style);
	}
	
	public static string Full(double _Value) {
		// The "N" format uses the shared currency number settings and prints no currency symbol.
		return _Value.ToString("N", Utility.CurrencyFormatInfo);
	}
}
