/*
 * Shows a balance panel with a background, a localized title and an amount label, where the amount
 * rolls up toward the value returned by the target callback instead of jumping to it. Create must
 * run before Update, because it stores both callbacks and sets the displayed and last-seen values
 * to the callback's current result. Each Update then moves the displayed amount a step closer to
 * the target and raises the change callback whenever the target itself differs from the previous
 * frame.
 */
using UnityEngine;

public class UIFancyBalance : UINode 
{

	UILabel				m_Label;

	double				m_PrevAmount = 0;
	double				m_PrevTarget = 0;
	System.Func<double>	m_CheckTarget;
	System.Action		m_TargetChanged;

	public UIFancyBalance() {}

	public static UIFancyBalance Create(UINode _Group, string _ID, Rect _Rect, System.Func<double> _CheckTarget, System.Action _TargetChanged, string _Text, Vector2 _Scale)
	{
		UIFancyBalance instance = UITools.CreateObject<UIFancyBalance>(_Group, _ID);
		instance.Create(_Group, _Rect, _CheckTarget, _TargetChanged, _Text, _Scale);
		return instance;
	}

	public static Vector2 Size { get { return new Vector2(180f, 92f); }}

	public void Create(UINode _Group, Rect _Rect, System.Func<double> _CheckTarget, System.Action _TargetChanged, string _Text, Vector2 _Scale)
	{
		Create(_Rect);

		m_CheckTarget = _CheckTarget;
		m_TargetChanged = _TargetChanged;

		UIStyle bkgStyle = UIRender.GetStyle("fancy_balance_bg");
		Rect bkgRect = new Rect(0, 0, Size.x * _Scale.x, Size.y * _Scale.y);
		UIImage.Create(this, "bg", bkgRect, bkgStyle);

		UIStyle titleStyle = UIRender.GetStyle("fancy_balance_title");
		Rect titleRect = new Rect(0, 0, bkgRect.width, 0.5f * bkgRect.height);
		UIText.Create(this, "title_label", titleRect, Language.Get(_Text), titleStyle);

		float labelHeight = 50 * _Scale.y;
		UIStyle labelStyle = UIRender.GetStyle("fancy_balance_label");
		Rect labelRect = new Rect(0, bkgRect.height - labelHeight, bkgRect.width, labelHeight);
		labelRect = bkgStyle.RemovePaddingFromRect(labelRect, UIStyleStateType.Normal);
		// The label starts from Account.instance.Info.Amount, while every later frame shows the
		// amount from m_CheckTarget.
		m_Label = UILabel.Create(this, "balance_label", labelRect, Utility.ToDisplayCurrencyString(Account.instance.Info.Amount, true, false, false, true), labelStyle);

		double value = _CheckTarget();
		m_PrevAmount = value;
		m_PrevTarget = value;
	}

	public void Update()
	{
		double value = m_CheckTarget();
		double diff = value - m_PrevAmount;
		// Only rises above 5 are animated; drops and small rises snap straight to the new value.
		if(diff > 5d)
		{
			// Moves 10 * deltaTime of the whole-number gap per frame, e.g. gap 100 at deltaTime
			// 0.02 gives a step of 20. Once a frame takes 0.1s or longer, the full gap is added at
			// once.
			if(10 * Time.deltaTime < 1)
				diff = ((long)diff * 10) * Time.deltaTime;

			m_PrevAmount += diff;
		}
		else
		{
			m_PrevAmount = value;
		}

		m_Label.Text = Utility.ToDisplayCurrencyString(m_PrevAmount, true, false, false, true);

		// Compared against the raw target rather than the animated amount, so the callback fires
		// as soon as the target changes.
		if(m_PrevTarget != value)
		{
			m_PrevTarget = value;
			if(m_TargetChanged != null)
				m_TargetChanged();
		}
	}
}
