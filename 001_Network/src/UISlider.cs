/*
 * Slider built from a track image and a thumb image. Its value is clamped between Min and Max,
 * whichever is larger. A touch down inside takes hot and focus control and presses the slider.
 * Moves count only while it still holds hot control, and release always clears the press. DragTo
 * turns a local coordinate into a value through GetTravel and reports only real changes. Setters
 * and UpdateThumb clamp again and reposition the thumb without reporting.
 */
using System;
using UnityEngine;

/// <summary>
/// A track with a thumb that a finger drags between Min and Max. The thumb's centre moves over the
/// track less its padding and half a thumb at each end; horizontal runs left to right, vertical
/// bottom to top. Dragging reports the value; set values are not reported back.
/// </summary>
public class UISlider : UINode
{
	/// <summary>
	/// The range stays 0 to 1 until Create replaces it.
	/// </summary>
	private double m_Min;
	private double m_Max = 1.0;
	private double m_Value;
	private SliderLayout m_Layout;
	private UIStyle m_TrackStyle;
	private UIStyle m_ThumbStyle;
	private Action<double> m_Changed;
	private UIImage m_Thumb;
	/// <summary>
	/// True from touch down until touch up or disable; while it is set, SupportEvents adds
	/// TouchOutside, so a release off the slider still arrives.
	/// </summary>
	private bool m_Pressed;

	public static UISlider Create(UINode _Group, string _ID, Rect _Rect, double _Value, double _Min, double _Max, UIStyle _TrackStyle, UIStyle _ThumbStyle, Action<double> _Changed, SliderLayout _Layout)
	{
		UISlider slider = UITools.CreateObject<UISlider>(_Group, _ID);
		slider.Create(_Rect, _Value, _Min, _Max, _TrackStyle, _ThumbStyle, _Changed, _Layout);
		return slider;
	}

	private void Create(Rect _Rect, double _Value, double _Min, double _Max, UIStyle _TrackStyle, UIStyle _ThumbStyle, Action<double> _Changed, SliderLayout _Layout)
	{
		base.Create(_Rect);
		m_Min = _Min;
		m_Max = _Max;
		m_TrackStyle = _TrackStyle ?? UIStyle.none;
		m_ThumbStyle = _ThumbStyle ?? UIStyle.none;
		m_Changed = _Changed;
		m_Layout = _Layout;
		UIImage.Create(this, "track", RectInLCS, m_TrackStyle).IgnoreEvents = true;
		// The thumb is placed at 0 first; SetValueForced then moves it to the real value.
		m_Thumb = UIImage.Create(this, "thumb", ThumbRect(0.0), m_ThumbStyle);
		m_Thumb.IgnoreEvents = true;
		SetValueForced(_Value);
	}

	public double Min
	{
		get { return m_Min; }
		// The Min and Max setters reclamp the value through UpdateThumb but never report a change.
		set { m_Min = value; UpdateThumb(); }
	}

	public double Max
	{
		get { return m_Max; }
		set { m_Max = value; UpdateThumb(); }
	}

	/// <summary>
	/// Ignored while the finger holds the thumb, so the thumb stays under the finger.
	/// </summary>
	public double Value
	{
		get { return m_Value; }
		set
		{
			if (!m_Pressed)
				SetValueForced(value);
		}
	}

	/// <summary>
	/// Applies even while pressed, and never calls the change callback.
	/// </summary>
	public void SetValueForced(double _Value)
	{
		m_Value = ClampValue(_Value);
		UpdateThumb();
	}

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents | UIEventType.MouseEvent;
			if (m_Pressed)
				events |= UIEventType.TouchOutside;
			return events;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 local = _Event.GetLocalPosition(transform);
		switch (_Event.Type)
		{
		case UIEventType.TouchDown:
		// On the check pass it takes control and consumes the event without pressing or moving.
		case UIEventType.TouchDown | UIEventType.Check:
			if (TouchRectInLCS.Contains(local))
			{
				SetHotControlAndFocusControl();
				if (!_Event.IsCheck)
				{
					SetPressed(true);
					DragTo(local);
				}
				UseEvent(_Event);
			}
			break;
		case UIEventType.TouchMove:
			if (m_Pressed && UIRender.HotControl == UniqueID)
			{
				DragTo(local);
				UseEvent(_Event);
			}
			break;
		case UIEventType.TouchUp:
			if (m_Pressed)
			{
				// The press always ends, but the final move happens only if this slider still
				// holds hot control.
				if (UIRender.HotControl == UniqueID)
				{
					UIRender.HotControl = 0;
					DragTo(local);
				}
				SetPressed(false);
				UseEvent(_Event);
			}
			break;
		}
		base.OnProcessEvent(_Event);
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		SetPressed(false);
	}

	private void SetPressed(bool _Pressed)
	{
		if (m_Pressed == _Pressed)
			return;
		m_Pressed = _Pressed;
		InvalidateSupportEvents();
	}

	private void DragTo(Vector2 _Local)
	{
		float start, length;
		GetTravel(out start, out length);
		// Vertical travel starts at yMax and subtracts, so the value grows upward. A rect from y 0
		// to 200 with no padding and a 20-point thumb gives start 190 and length 160, so a touch
		// at y 110 is 50%.
		float along = m_Layout == SliderLayout.Horizontal ? _Local.x - start : start - _Local.y;
		// A track no longer than the thumb puts every touch at Min.
		double percent = length > 0f ? Mathf.Clamp01(along / length) : 0.0;
		double value = ClampValue(m_Min + (m_Max - m_Min) * percent);
		// An unchanged value skips the thumb update and the callback.
		if (value == m_Value)
			return;
		m_Value = value;
		UpdateThumb();
		if (m_Changed != null)
			m_Changed(m_Value);
	}

	private double ClampValue(double _Value)
	{
		// With Min 1 and Max 0, values are still held to 0..1.
		double low = Math.Min(m_Min, m_Max);
		double high = Math.Max(m_Min, m_Max);
		return Math.Max(low, Math.Min(high, _Value));
	}

	private double Percent
	{
		// 0 when Min equals Max, which also avoids dividing by zero.
		get { return m_Max != m_Min ? (m_Value - m_Min) / (m_Max - m_Min) : 0.0; }
	}

	// Where the thumb's centre is at Min, and how far it travels to Max.
	private void GetTravel(out float _Start, out float _Length)
	{
		Rect rect = RectInLCS;
		// A track style without padding counts as zero padding.
		RectOffset padding = m_TrackStyle.Padding ?? new RectOffset();
		UISize thumb = m_ThumbStyle.SpriteSize;
		if (m_Layout == SliderLayout.Horizontal)
		{
			_Start = rect.xMin + padding.left + thumb.width * 0.5f;
			_Length = rect.width - padding.horizontal - thumb.width;
		}
		else
		{
			_Start = rect.yMax - padding.bottom - thumb.height * 0.5f;
			_Length = rect.height - padding.vertical - thumb.height;
		}
	}

	private Rect ThumbRect(double _Percent)
	{
		float start, length;
		GetTravel(out start, out length);
		Rect rect = RectInLCS;
		UISize thumb = m_ThumbStyle.SpriteSize;
		// With a width of 300, padding of 10 on each side and a 40-point thumb, start is 30 and
		// length is 240. At 25% the centre is 90, so the thumb's x is 70.
		float centre = start + (m_Layout == SliderLayout.Horizontal ? 1f : -1f) * Mathf.Max(0f, length) * (float)_Percent;
		if (m_Layout == SliderLayout.Horizontal)
		{
			// A sprite with no height takes the full track height and stays centred.
			float height = thumb.height > 0f ? thumb.height : rect.height;
			return new Rect(centre - thumb.width * 0.5f, rect.y + (rect.height - height) * 0.5f, thumb.width, height);
		}
		float width = thumb.width > 0f ? thumb.width : rect.width;
		return new Rect(rect.x + (rect.width - width) * 0.5f, centre - thumb.height * 0.5f, width, thumb.height);
	}

	private void UpdateThumb()
	{
		// Reclamps first, since Min or Max may have changed.
		m_Value = ClampValue(m_Value);
		if (ExtensionUINode.IsNotNULL(m_Thumb))
			m_Thumb.Rect = ThumbRect(Percent);
	}
}
