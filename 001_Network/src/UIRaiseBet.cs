using System;
using UnityEngine;

/// <summary>
/// The raise slider over the action bar's raise button: a vertical track from the minimum
/// (bottom) to the maximum (top) with the amount in a bubble beside the thumb and an all-in
/// button above. In the Normal state the player sets the amount and the raise button commits
/// it; in the Fast state the finger slid off the button onto the track and lifting it commits.
/// Subclasses give the layout (SD or HD).
/// </summary>
public abstract class UIRaiseBet : UINode
{
	public enum State
	{
		Normal,
		Fast,
	}

	// Room kept above the track for the all-in button.
	public const float AllinButtonExtension = 50f;

	private Action<double> m_Action;
	private UIButton m_RaiseButton;
	private UISlider m_Slider;
	private UINode m_SliderFullClip;
	private UINode m_TransferUnpressed;
	private UIText m_PressedLabel;
	private UIText m_UnpressedLabel;
	private UIText m_MinLabel;
	private UIText m_MaxLabel;
	private UIButton m_AllinButton;
	private State m_State = State.Normal;
	private double m_Value;

	protected abstract Rect SliderRect { get; }
	protected abstract Rect TransferPressedRect { get; }
	protected abstract Rect TransferUnpressedRect { get; }
	protected abstract Rect MinValueRect { get; }
	protected abstract Rect MaxValueRect { get; }
	protected abstract Rect ValueRectLeft { get; }
	protected abstract Rect ValueRectRight { get; }

	protected abstract UIStyle RaiseBackgroundStyle { get; }
	protected abstract UIStyle MinMaxValueStyle { get; }
	protected abstract UIStyle SliderStyle { get; }
	protected abstract UIStyle SliderThumbStyle { get; }
	protected abstract UIStyle ValueLeftStyle { get; }
	protected abstract UIStyle ValueRightStyle { get; }
	protected abstract UIStyle BalloonStyle { get; }
	protected abstract UIStyle UnpressedBackgroundStyle { get; }
	protected abstract UIStyle UnpressedLabelStyle { get; }
	protected abstract UIStyle AllinBalloonStyle { get; }
	protected abstract UIStyle SliderFullStyle { get; }
	protected abstract UIStyle SliderEmptyStyle { get; }

	public static UIRaiseBet Create(UINode _Group, string _ID, Rect _Rect, Action<double> _Action, UIButton _RaiseButton)
	{
		UIRaiseBet result = AppConfig.IS_HD
			? (UIRaiseBet)UITools.CreateObject<UIRaiseBetHD>(_Group, _ID)
			: UITools.CreateObject<UIRaiseBetSD>(_Group, _ID);
		result.Create(_Rect, _Action, _RaiseButton);
		return result;
	}

	public double Min { get; private set; }
	public double Max { get; private set; }

	public double Value
	{
		get { return m_Value; }
		set
		{
			m_Value = Math.Max(Min, Math.Min(Max, value));
			if (m_Slider.IsNotNULL())
				m_Slider.Value = m_Value;
			UpdateView();
		}
	}

	public State CurrentState
	{
		get { return m_State; }
		set
		{
			m_State = value;
			UpdateView();
		}
	}

	/// <summary>
	/// The amount kept to two significant digits, e.g. 12345 gives 12000, within [Min, Max]; the
	/// top of the track is always the whole Max (all in).
	/// </summary>
	public double RoundedAmount
	{
		get
		{
			if (m_Value >= Max)
				return Max;
			double amount = m_Value;
			double multiplyer = 1.0;
			while (amount >= 10.0) { amount /= 10.0; multiplyer *= 10.0; }
			return Math.Round(Math.Min(Max, Math.Max(Min, Math.Round(amount, 1) * multiplyer)));
		}
	}

	/// <summary>
	/// Where the thumb is, measured from the top of the track: 0 at Max, 1 at Min.
	/// </summary>
	protected double PercentValue
	{
		get { return Max > Min ? 1.0 - (m_Value - Min) / (Max - Min) : 1.0; }
	}

	protected float ThumbHeight
	{
		get { return SliderThumbStyle.SpriteSize.height; }
	}

	protected RectOffset SliderPadding
	{
		get { return SliderStyle.Padding ?? new RectOffset(); }
	}

	protected UINode TransferPressed { get; private set; }

	private void Create(Rect _Rect, Action<double> _Action, UIButton _RaiseButton)
	{
		base.Create(_Rect);
		m_Action = _Action;
		m_RaiseButton = _RaiseButton;

		UIImage.Create(this, "background", RectInLCS, RaiseBackgroundStyle).IgnoreEvents = true;
		UIImage.Create(this, "slider_empty", SliderRect, SliderEmptyStyle).IgnoreEvents = true;
		m_SliderFullClip = UINode.Create(this, "slider_full_clip", SliderRect);
		m_SliderFullClip.EnableAttribute(UIAttributeClipping.ID, true);
		m_SliderFullClip.IgnoreEvents = true;
		UIImage.Create(m_SliderFullClip, "slider_full", new Rect(0f, 0f, SliderRect.width, SliderRect.height), SliderFullStyle);

		m_Slider = UISlider.Create(this, "slider", SliderRect, 0.0, 0.0, 1.0, SliderStyle, SliderThumbStyle, _Value =>
		{
			m_Value = _Value;
			UpdateView();
		}, SliderLayout.Vertical);

		m_MinLabel = UIText.Create(this, "min_value", MinValueRect, string.Empty, MinMaxValueStyle);
		m_MaxLabel = UIText.Create(this, "max_value", MaxValueRect, string.Empty, MinMaxValueStyle);

		m_AllinButton = UIButton.Create(this, "allin_button", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, AllinButtonExtension),
			Language.Get("POKER_PLAYER_ALL_IN"), AllinBalloonStyle, () => { Value = Max; }, UIButtonHoverModificator.AppearingEffect);

		TransferPressed = UINode.Create(this, "transfer_pressed", TransferPressedRect, false);
		TransferPressed.IgnoreEvents = true;
		UIImage.Create(TransferPressed, "left", ValueRectLeft, ValueLeftStyle);
		UIImage.Create(TransferPressed, "right", ValueRectRight, ValueRightStyle);
		m_PressedLabel = UIText.Create(TransferPressed, "value", TransferPressed.RectInLCS, string.Empty, BalloonStyle);

		m_TransferUnpressed = UINode.Create(this, "transfer_unpressed", TransferUnpressedRect, false);
		m_TransferUnpressed.IgnoreEvents = true;
		UIImage.Create(m_TransferUnpressed, "background", m_TransferUnpressed.RectInLCS, UnpressedBackgroundStyle);
		m_UnpressedLabel = UIText.Create(m_TransferUnpressed, "value", m_TransferUnpressed.RectInLCS, string.Empty, UnpressedLabelStyle);

		gameObject.SetActive(false);
	}

	public void Show(double _Min, double _Max, double _Bet)
	{
		Min = _Min;
		Max = Math.Max(_Min, _Max);
		m_State = State.Normal;
		gameObject.SetActive(true);
		m_Slider.Min = Min;
		m_Slider.Max = Max;
		m_MinLabel.Text = "$" + Utility.CashToCompactString(Min);
		m_MaxLabel.Text = "$" + Utility.CashToCompactString(Max);
		Value = _Bet;
	}

	public void Hide()
	{
		m_State = State.Normal;
		gameObject.SetActive(false);
	}

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents;
			if (m_State == State.Fast)
				events |= UIEventType.TouchMove | UIEventType.TouchUp | UIEventType.TouchOutside;
			return events;
		}
	}

	/// <summary>
	/// In the Fast state the finger drives the amount wherever it is; lifting it commits.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (m_State == State.Fast && !_Event.IsCheck)
		{
			if (_Event.Type == UIEventType.TouchMove)
			{
				SetFromPosition(_Event.GetLocalPosition(transform));
				UseEvent(_Event);
			}
			else if (_Event.Type == UIEventType.TouchUp)
			{
				SetFromPosition(_Event.GetLocalPosition(transform));
				m_State = State.Normal;
				UseEvent(_Event);
				if (m_Action != null)
					m_Action(RoundedAmount);
			}
		}
		base.OnProcessEvent(_Event);
	}

	private void SetFromPosition(Vector2 _Local)
	{
		Rect track = SliderRect;
		float start = track.yMax - SliderPadding.bottom - ThumbHeight * 0.5f;
		float length = track.height - SliderPadding.vertical - ThumbHeight;
		double percent = length > 0f ? Mathf.Clamp01((start - _Local.y) / length) : 0.0;
		Value = Min + (Max - Min) * percent;
	}

	private void UpdateView()
	{
		if (TransferPressed.IsNULL())
			return;

		string text = Utility.ToDisplayCurrencyString(RoundedAmount, true);
		m_PressedLabel.Text = m_Value >= Max ? Language.Get("POKER_PLAYER_ALL_IN") : text;
		m_UnpressedLabel.Text = text;
		TransferPressed.Rect = TransferPressedRect;
		m_TransferUnpressed.Rect = TransferUnpressedRect;
		m_TransferUnpressed.gameObject.SetActive(m_State == State.Normal);

		// The filled part of the track grows from the bottom up to the thumb.
		Rect track = SliderRect;
		float filled = track.height * (float)(1.0 - PercentValue);
		m_SliderFullClip.Rect = new Rect(track.x, track.yMax - filled, track.width, filled);
		foreach (UINode child in m_SliderFullClip.GetChilds())
			child.Rect = new Rect(0f, filled - track.height, track.width, track.height);
	}
}
