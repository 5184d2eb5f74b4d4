/*
 * Shows a number or string centred on a pivot point, sized to fit its text but never smaller than
 * the style's sprite. The integer path keeps the value and hides the label whenever it is zero or
 * below. Assigning Value recomputes the rect and text only when the number changes.
 */
using UnityEngine;

public class UILabelInCircle : UILabel
{
	/*Attributes*/
	private Vector2 m_Pivot;
	private int m_Value;
	public int Value
	{
		get { return m_Value; }
		set
		{
			if (m_Value == value) return;

			m_Value = value;
			Rect = ComputeRect(m_Pivot, m_Value.ToString(), Style);
			Text = m_Value.ToString();
			gameObject.SetActive(m_Value > 0);
		}
	}

	/*Constructors*/
	public static UILabelInCircle Create(UINode _Group, string _ID, Vector2 _Pivot, int _Value, UIStyle _Style)
	{
		UILabelInCircle Instance = UITools.CreateObject<UILabelInCircle>(_Group, _ID);
		Instance.Create(_Pivot, _Value, _Style);
		return Instance;
	}
	public static UILabelInCircle Create(UINode _Group, string _ID, Vector2 _Pivot, string _Value, UIStyle _Style)
	{
		UILabelInCircle Instance = UITools.CreateObject<UILabelInCircle>(_Group, _ID);
		Instance.Create(_Pivot, _Value, _Style);
		return Instance;
	}
	public void Create(Vector2 _Pivot, int _Value, UIStyle _Style)
	{
		m_Pivot = _Pivot;
		m_Value = _Value;
		Create(ComputeRect(_Pivot, _Value.ToString(), _Style), _Value.ToString(), UIStyleStateType.Normal, _Style);
		gameObject.SetActive(m_Value > 0);
	}
	/// <summary>
	/// Sets the text only; m_Value and the active state are left as they were.
	/// </summary>
	public void Create(Vector2 _Pivot, string _Value, UIStyle _Style)
	{
		m_Pivot = _Pivot;
		Create(ComputeRect(_Pivot, _Value, _Style), _Value, UIStyleStateType.Normal, _Style);
	}
	private Rect ComputeRect(Vector2 _Pivot, string _Value, UIStyle _Style)
	{
		Vector2 size = _Style.CalcScreenSize(_Style.CalcSize(_Value));
		size.x = Mathf.Max(size.x, _Style.SpriteSize.width);
		size.y = Mathf.Max(size.y, _Style.SpriteSize.height);

		// Centres the box on the pivot: for example, pivot (100,50) with size (40,30) gives x 80
		// and y 35.
		return new Rect(_Pivot.x - size.x/2f, _Pivot.y - size.y/2f, size.x, size.y);
	}
}
