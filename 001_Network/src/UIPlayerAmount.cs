using UnityEngine;

/// <summary>
/// Text label that shows a player's Amount through a formatter supplied by the caller. Update
/// rewrites it whenever the value differs from the one last shown. Compact and Full are ready-made
/// formatters to pass as _Convert.
/// </summary>
public class UIPlayerAmount : UINode {
	private PlayerInfo	m_Player;
	private double		m_Amount;

	System.Func<double, string>	m_Convert;
	UIText						m_Label;

	public UIPlayerAmount() : base() {}
	
	public static UIPlayerAmount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func<double, string> _Convert)
	{
		UIPlayerAmount inst = UITools.CreateObject<UIPlayerAmount>(_Group, _ID);
		inst.Create(_Rect, _Profile, _Style, _Convert);
        return inst;
    }
	
	void Update() {
		// The text is rebuilt only when the amount changes, not every frame.
		if (m_Label.IsNotNULL() && m_Player.Amount != m_Amount) {
			m_Amount = m_Player.Amount;
			m_Label.Text = m_Convert(m_Amount);
		}
	}
	
	public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func<double, string> _Convert) {
		base.Create(_Rect);
		
		m_Player = _Profile;
		m_Convert = _Convert;
		// Create needs a non-null profile and formatter, since both are used here at once.
		m_Amount = m_Player.Amount;

		m_Label = UIText.Create(this, "nick", RectInLCS, m_Convert(m_Amount), _Style);
	}
	
	public static string Compact(double _Amount) {
		return Utility.ToDisplayCurrencyString(_Amount, true, false, false, true);
	}

	public static string Full(double _Amount) {
		return _Amount.ToString("C", Utility.CurrencyFormatInfo);
	}
}
