using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A small menu of buttons shown just above a point of the screen (a long-pressed message, a
/// player id). Choosing a button runs its action and closes the balloon; a touch anywhere else or
/// Escape closes it. One balloon at a time.
/// </summary>
public class UIPopupBaloon : UINode
{
	private const string BUTTON_STYLE = "dialog_button_neutral";
	private const float BUTTON_HEIGHT = 60f;
	private const float BUTTON_MIN_WIDTH = 120f;
	private const float BUTTON_GAP = 4f;
	// Space between the point and the balloon's bottom, and between the balloon and the screen edge.
	private const float MARGIN = 10f;

	private static UIPopupBaloon m_Instance;

	public static UIPopupBaloon Instantiate(Vector2 _Position, List<PopupButton> _Buttons)
	{
		Close();
		UIPopupBaloon baloon = UITools.CreateObject<UIPopupBaloon>(null, "popup_baloon");
		baloon.Create(_Position, _Buttons);
		m_Instance = baloon;
		return baloon;
	}

	private static void Close()
	{
		if (m_Instance.IsNotNULL())
			m_Instance.Remove();
		m_Instance = null;
	}

	private void Create(Vector2 _Position, List<PopupButton> _Buttons)
	{
		base.Create(UICamera.viewPort);
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Popup);
		UIStyle style = UIRender.GetStyle(BUTTON_STYLE);

		List<float> widths = new List<float>();
		float total = 0f;
		foreach (PopupButton button in _Buttons)
		{
			float width = Mathf.Max(BUTTON_MIN_WIDTH, style.CalcScreenWidth(button.Caption ?? string.Empty));
			widths.Add(width);
			total += width;
		}
		total += BUTTON_GAP * Mathf.Max(0, _Buttons.Count - 1);

		// Centred over the point and kept on the screen.
		Rect screen = RectInLCS;
		float x = Mathf.Clamp(_Position.x - total * 0.5f, screen.xMin + MARGIN, Mathf.Max(screen.xMin + MARGIN, screen.xMax - MARGIN - total));
		float y = Mathf.Clamp(_Position.y - MARGIN - BUTTON_HEIGHT, screen.yMin + MARGIN, screen.yMax - MARGIN - BUTTON_HEIGHT);
		for (int i = 0; i < _Buttons.Count; i++)
		{
			PopupButton button = _Buttons[i];
			UIButton.Create(this, "popup_button_" + i, new Rect(x, y, widths[i], BUTTON_HEIGHT), button.Caption ?? string.Empty, style, () =>
			{
				Close();
				if (button.Action != null)
					button.Action();
			});
			x += widths[i] + BUTTON_GAP;
		}
	}

	protected override void DoDestroy()
	{
		UIRender.UnregisterGroup(this);
		if ((object)m_Instance == (object)this)
			m_Instance = null;
		base.DoDestroy();
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.Input; }
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// The buttons take their own touches first; what reaches the balloon fell outside them.
		if (_Event.Type == UIEventType.TouchDown || (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape))
		{
			UseEvent(_Event);
			Close();
		}
	}
}
