/*
 * Builds a fixed-size dialog for picking a chip amount. The amount lies between a minimum and a
 * maximum that comes from a delegate. The dialog has a slider, plus and minus step buttons, min
 * and max captions, the account balance and a floating value bubble over the thumb. The slider
 * position is kept in ValueGUI, and every change goes through UpdateVal, which clamps it and
 * re-lays out the bubble, fill images and buttons. Optionally the top tenth of the slider lies
 * beyond Max; values there count as over max and swap the confirm button for the over-max button.
 * Either button reports ChipsAction with the rounded amount, or ChipsOverMax when over max.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIChips : UINode
{
	public delegate void ChipsActionEventHandler(double _Amount);
	public delegate void ChipsOverMaxEventHandler();
	public delegate double ChipsRoundEventHandler(double _Amount);

	/// <summary>
	/// Share of the slider track reserved beyond Max when OverMaxAllowed is set; see MaxGUI.
	/// </summary>
	private const double OVER_MAX_SECTION = 0.1;

	private UITransferValue m_TransferValue;
	private UIImage m_SliderFull;
	private UIImage m_SliderEmpty;
	private UINode m_SliderEmptyClip;
	private UINode m_SliderFullClip;
	private UISlider m_Slider;
	private UIStyle m_SliderStyle;
	private UIStyle m_SliderThumbStyle;
	private float m_ThumbWidth;
	private RectOffset m_SliderPadding;

	private UIButton m_ButtonMaxOver;
	private UIButton m_ButtonConfirm;

	private string m_ButtonOverMaxText;
	private string m_ButtonBuyAndPlayText;

	/// <summary>
	/// Cached inputs from the last Update pass; null until the first pass, which forces the first
	/// layout.
	/// </summary>
	private double? m_PreviousMax;
	private double? m_PreviousMaxOver;
	private string m_PreviousAmountText;
	private UIText m_MaxTextValue;
	private UILabel m_AmountLabel;

	private double Min { get; set; }
	/// <summary>
	/// Read through the delegate each time, so the limit can change while the dialog is open;
	/// Update picks that up.
	/// </summary>
	private double Max { get{ return m_Max(); } }
	/// <summary>
	/// Upper end of the slider. With over-max allowed, Max sits at 90% of the track: Max 900 gives
	/// MaxGUI 1000, so 900 to 1000 is the over-max zone.
	/// </summary>
	private double MaxGUI { get{ return OverMaxAllowed ? Max/(1 - OVER_MAX_SECTION) : Max; } }
	private Func<double> m_Max;
	private Func<double> m_OverMax;
	private Func<double> m_ShowRealTransferValueAfterValue;
	private bool OverMaxAllowed { get; set; }
	/// <summary>
	/// True once the slider passes the over-max threshold, which defaults to the Max delegate
	/// itself when none is given.
	/// </summary>
	private bool OverMax { get{ return m_OverMax != null && ValueGUI > m_OverMax(); } }

	/// <summary>
	/// Amount the slider stands for: clamped to Max while over max, otherwise the raw slider value.
	/// </summary>
	private double Value { get{ return OverMax ? Max : ValueGUI; } set{ ValueGUI = value; } }
	public double ValueGUI { get; set; }

	public ChipsOverMaxEventHandler ChipsOverMax { get; set; }
	public ChipsActionEventHandler ChipsAction { get; set; }

	/// <summary>
	/// Fixed 424 by 87 slider area, centred horizontally in the dialog and 189 units below its top.
	/// </summary>
	private Rect SliderRect { get{ return new Rect(
		RectInLCS.x + (RectInLCS.width - 424.0f)*0.5f,
		RectInLCS.y + 189.0f,
		424.0f,
		87.0f
		); } }
	/// <summary>
	/// Amount reported to ChipsAction and shown in the bubble, kept to two significant digits and
	/// clamped to Min..Max.
	/// </summary>
	private double RoundedAmount
	{
		get
		{
			double amount = 0.0;
			
			if(ShowRealTransferValue(Value))
			{
				if (ValueGUI > Max)
				{
					amount = Max;
				}
				else
				{
					amount = ValueGUI;
				}
			}
			else
			{
				amount = Value;
			}
			
			double multiplyer = 1.0;
			// Scales down to one integer digit, rounds to one decimal, then scales back. For
			// example, 1567 becomes 1.567 with multiplier 1000 and rounds to 1.6, giving 1600; 87
			// stays 87. The outer Math.Round removes floating-point residue such as 1199.9999 left
			// after the multiply.
			while (amount >= 10.0) { amount /= 10.0; multiplyer *= 10.0; }
			return Math.Round(Math.Min(Max, Math.Max(Min, Math.Round(amount, 1) * multiplyer))); 
		}
	}
	
	/// <summary>
	/// Fraction of the track covered by the thumb, measured against MaxGUI; drives the fill clips
	/// and the bubble position.
	/// </summary>
	private double PercentValueGUI { get{ return (ValueGUI - Min)/(MaxGUI - Min); } }
	private double PercentValue { get{ return (Value - Min)/(Max - Min); } }

	/// <summary>
	/// 210-wide bubble centred over the thumb. The thumb centre moves across the track width minus
	/// the thumb width and padding, and half the bubble width is then subtracted.
	/// </summary>
	private Rect TransferValueRect { get{ return new Rect(
		SliderRect.x + m_ThumbWidth/2.0f + m_SliderPadding.left + (SliderRect.width - m_ThumbWidth - m_SliderPadding.horizontal) * (float)PercentValueGUI - 210.0f/2.0f,
		
		RectInLCS.y + 202.0f - 92.0f + 5.0f - 15.0f,
		210.0f,
		92.0f
		); } }
	/// <summary>
	/// Shift that keeps the bubble from running past the slider ends. It is positive when the
	/// bubble's left edge is left of the slider start minus 14, negative when it is right of the
	/// end limit, and zero otherwise.
	/// </summary>
	private Vector2 TransferValueOffset
	{
		get
		{
			float thresholdMin = SliderRect.xMin - 14.0f;
			
			if (TransferValueRect.xMin < thresholdMin)
			{
				return new Vector2(thresholdMin - TransferValueRect.xMin, 0.0f);
			}
			
			float thresholdMax = SliderRect.xMax - m_ThumbWidth * 2.5f + 6.0f;
			
			if (TransferValueRect.xMin > thresholdMax)
			{
				return new Vector2(thresholdMax - TransferValueRect.xMin, 0.0f);
			}
			
			return new Vector2(0.0f, 0.0f);
		}
	}

	/// <summary>
	/// The two clip windows split the track at the thumb: the full clip covers the filled part from
	/// the left, and the empty clip covers the rest.
	/// </summary>
	private Rect SliderFullClipRect { get{ return new Rect(
		SliderRect.x,
		SliderRect.y + (SliderRect.height - 27.0f)/2.0f,
		SliderRect.width * (float)PercentValueGUI,
		25.0f); } }
	private Rect SliderEmptyClipRect { get{ return new Rect(
		SliderRect.x + SliderRect.width * (float)PercentValueGUI,
		SliderRect.y + (SliderRect.height - 27.0f)/2.0f,
		SliderRect.width * (float)(1.0 - PercentValueGUI),
		25.0f
		); } }
	
	private Rect SliderFullRect { get{ return new Rect(
		0.0f,
		0.0f,
		SliderRect.width * (float)PercentValueGUI,
		27.0f
		); } }
	/// <summary>
	/// The empty image spans the whole track but is placed at minus the filled width relative to
	/// its clip. Its left edge therefore lines up with the track start, and only the unfilled part
	/// shows.
	/// </summary>
	private Rect SliderEmptyRect { get{ return new Rect(
		-SliderRect.width * (float)PercentValueGUI, 
		0.0f, 
		SliderRect.width,
		27.0f
		);} }
	private string MaxValueText { get{ return "$" + Utility.CashToCompactString(Max); } }
	private string AmountText { get{ return Utility.StringFormat(Language.Get("DIALOG_CHIPS_BALANCE"), Account.instance.Info.RealAmount.ToString("C", Utility.CurrencyFormatInfo)); } }

	/// <summary>
	/// Argument order differs from the instance Create: _OverMaxAllowed moves ahead of the button
	/// texts, and _MaxOver is passed as the over-max threshold.
	/// </summary>
	public static UIChips Create(UINode _Group, string _ID, Rect _Rect, string _Title, double _Min, Func<double> _Max, double _DefaultVal, string _ConfirmButtonText, string _OverMaxButtonText = null, bool _OverMaxAllowed = false, Func<double> _MaxOver = null, Func<double> _ShowRealTransfValueAfterValue = null)
	{
		UIChips chips = UITools.CreateObject<UIChips>(_Group, _ID);
		chips.Create(_Rect, _Title, _Min, _Max, _DefaultVal, _OverMaxAllowed, _ConfirmButtonText, _OverMaxButtonText, _MaxOver, _ShowRealTransfValueAfterValue);
		return chips;
	}

	public void Create(Rect _Rect, string _Title, double _Min, Func<double> _Max, double _DefaultVal, bool _OverMaxAllowed, string _ConfirmButtonText, string _OverMaxButtonText, Func<double> _OverMax, Func<double> _ShowRealTransferValueAfterValue)
	{
		base.Create(_Rect);

		// Keeps the given position but forces the dialog's fixed 723 by 388 size, which all the
		// child layouts below assume.
		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, 723.0f, 388.0f);

		// Without a Max delegate the maximum is always 0; with a positive Min, UpdateVal then pins
		// the value to Min.
		if(_Max == null)
		{
			_Max = () =>
			{
				return 0.0;
			};
		}

		// Both thresholds fall back to the Max delegate itself, so they follow Max as it changes.
		if(_OverMax == null)
		{
			_OverMax = _Max;
		}

		if(_ShowRealTransferValueAfterValue == null)
		{
			_ShowRealTransferValueAfterValue = _Max;
		}

		Min = _Min;
		OverMaxAllowed = _OverMaxAllowed;
		ValueGUI = _DefaultVal;

		m_ButtonOverMaxText = _OverMaxButtonText;
		m_Max = _Max;
		m_OverMax = _OverMax;
		m_ShowRealTransferValueAfterValue = _ShowRealTransferValueAfterValue;

		UIText.Create(this, "title", 
			new Rect(
				RectInLCS.x, 
				RectInLCS.y, 
				RectInLCS.width, 
				40.0f), 
			_Title, 
			UIRender.GetStyle("dialog_title"), 
			false);

		m_AmountLabel = UILabel.Create(this, "amount", 
			new Rect(
				RectInLCS.x + (RectInLCS.width - 377.0f)*0.5f, 
				RectInLCS.y + 48.0f, 
				377.0f, 
				37.0f), 
			AmountText, 
			UIRender.GetStyle("dialog_round_field"), 
			false);

		var rectFrame = new Rect(RectInLCS.x + (RectInLCS.width - 696.0f)*0.5f, RectInLCS.y + 91.0f, 696.0f, 196.0f);

		UIUtils.CreateInnerFrame(this, rectFrame);

		UIButton.Create(this, "button_minus", 
			new Rect(RectInLCS.x + 30.0f + 15.0f, RectInLCS.y + 193.0f + 13.0f, 78.0f, 44.0f), 
			true, 
			false, 
			false, 
			"-", 
			UIRender.GetStyle("dialog_button_sign"), 
			() => 
			{
			// Steps down by a tenth of the range; from the over-max zone it first jumps back to
			// Max. With Min 100 and Max 1000, a step is 90.
			UpdateVal(ValueGUI > Max ? Max : ValueGUI - (Max - Min) / 10);
			}, 
			UIButtonHoverModificator.AppearingEffect);

		UIButton.Create(this, "button_plus", 
			new Rect(RectInLCS.xMax - 129.0f + 15.0f, RectInLCS.y + 193.0f + 13.0f, 76.0f, 44.0f), 
			true, 
			false, 
			false, 
			"+", 
			UIRender.GetStyle("dialog_button_sign"), 
			() => 
			{
			// Steps up by a tenth of the range but caps at Max, so only dragging the slider can
			// reach the over-max zone.
			double val = ValueGUI + (Max - Min) / 10;
			val = val > Max ? Max : val;
			UpdateVal(val);
			}, 
			UIButtonHoverModificator.AppearingEffect);

		// Shares its rect with the confirm button; UpdateButtons shows exactly one of the two,
		// depending on OverMax.
		m_ButtonMaxOver = UIButton.Create(this, "button_max_over", 
			new Rect(RectInLCS.x + (RectInLCS.width - 258.0f)*0.5f + 15.0f, RectInLCS.y + 294.0f + 13.0f, 228.0f, 51.0f), 
			true, 
			false, 
			false, 
			m_ButtonOverMaxText, 
			UIRender.GetStyle("dialog_button_max_over"), 
			() => 
			{
			if(OverMax)
			{
				if (ChipsOverMax != null)
				{
					ChipsOverMax();
				}
			}
			else
			{
				if (ChipsAction != null)
				{
					ChipsAction(RoundedAmount);
				}
			}
			}, 
			UIButtonHoverModificator.AppearingEffect);

		m_ButtonConfirm = UIButton.Create(this, "button_confirm", 
			new Rect(RectInLCS.x + (RectInLCS.width - 258.0f)*0.5f + 15.0f, RectInLCS.y + 294.0f + 13.0f, 228.0f, 51.0f), 
			true, 
			false, 
			false, 
			_ConfirmButtonText, 
			UIRender.GetStyle("dialog_button_positive"), 
			() =>
			{
			if (OverMax)
			{
				if (ChipsOverMax != null)
				{
					ChipsOverMax();
				}
			}
			else
			{
				if (ChipsAction != null)
				{
					ChipsAction(RoundedAmount);
				}
			}
			}, 
			UIButtonHoverModificator.AppearingEffect);

		UIText.Create(this, "min_value", 
			new Rect(RectInLCS.x + 33.0f, 
			         RectInLCS.y + 130.0f, 
			         102.0f, 
			         43.0f), "$" + Utility.CashToCompactString(Min), 
			         UIRender.GetStyle("dialog_transfer_minmax_value"), 
			         false);

		UIText.Create(this, "min_title", 
			new Rect(RectInLCS.x + 33.0f, 
			         RectInLCS.y + 130.0f + 43.0f, 
			         102.0f, 
			         21.0f), Language.Get("GENERAL_MIN"), 
			         UIRender.GetStyle("dialog_transfer_minmax_title"), 
			         false);

		m_MaxTextValue = UIText.Create(this, "max_value", 
			new Rect(RectInLCS.xMax - 30.0f - 102.0f, 
			         RectInLCS.y + 130.0f, 
			         102.0f, 
			         43.0f), MaxValueText, 
			         UIRender.GetStyle("dialog_transfer_minmax_value"), 
			         false);

		UIText.Create(this, "max_title", 
			new Rect(RectInLCS.xMax - 30.0f - 102.0f, 
			         RectInLCS.y + 130.0f + 43.0f, 
			         102.0f, 
			         21.0f), Language.Get("GENERAL_MAX"), 
			         UIRender.GetStyle("dialog_transfer_minmax_title"), 
			         false);

		m_SliderFullClip = UINode.Create(this, "slider_full_clip", 
			SliderFullClipRect);
		m_SliderFullClip.EnableAttribute(UIAttributeClipping.ID, true);

		m_SliderEmptyClip = UINode.Create(this, "slider_empty_clip", 
			SliderEmptyClipRect);
		m_SliderEmptyClip.EnableAttribute(UIAttributeClipping.ID, true);

		m_SliderStyle = UIRender.GetStyle("dialog_transfer_slider");

		m_SliderThumbStyle = UIRender.GetStyle("dialog_transfer_slider_thumb");

		m_Slider = UISlider.Create(this, "slider", 
			SliderRect, 
			ValueGUI, 
			Min,
			MaxGUI, 
			m_SliderStyle, 
			m_SliderThumbStyle,
			(obj) => 
			{
			// Drag values are rounded to whole units before clamping and re-layout.
			UpdateVal(Math.Round(obj));	
			},
			SliderLayout.Horizontal);

		// Read after the slider exists and before the bubble is built, because TransferValueRect
		// needs the thumb width and padding.
		m_ThumbWidth 	= m_SliderThumbStyle.SpriteSize.width;
		m_SliderPadding = m_SliderStyle.Padding;

		m_TransferValue 	= UITransferValue.Instantiate(this, TransferValueRect);

		// Runs the first layout; the cached previous values are still null, so this call always
		// proceeds.
		Update();
	}

	/// <summary>
	/// Re-syncs with outside state. When Max, the over-max threshold or the balance text differ
	/// from the cached copies, it re-clamps the value, resets the slider range and refreshes the
	/// max caption and balance label. Otherwise it returns at once.
	/// </summary>
	private void Update()
	{
		if (m_PreviousMax.HasValue && m_PreviousMax == Max && m_PreviousMaxOver == m_OverMax() && m_PreviousAmountText == AmountText)
		{
			return;
		}

		m_PreviousMax = Max;
		m_PreviousMaxOver = m_OverMax();
		m_PreviousAmountText = AmountText;

		// Re-clamps against a possibly new MaxGUI before the slider is given its new range.
		UpdateVal(ValueGUI);

		if(m_Slider.IsNotNULL())
		{
			m_Slider.Min = Min;
			m_Slider.Max = MaxGUI;

			m_Slider.SetValueForced(ValueGUI);
		}
		
		if(m_MaxTextValue.IsNotNULL())
		{
			m_MaxTextValue.Text = MaxValueText;
		}

		if(m_AmountLabel.IsNotNULL())
		{
			m_AmountLabel.Text 	= AmountText;
		}
	}

	private void UpdateButtons()
	{
		if(m_ButtonConfirm.IsNotNULL())
		{
			m_ButtonConfirm.gameObject.SetActive(!OverMax);
		}

		if(m_ButtonMaxOver.IsNotNULL())
		{
			m_ButtonMaxOver.gameObject.SetActive(OverMax);
		}
	}
	
	private bool ShowRealTransferValue(double _Value)
	{
		if (ValueGUI > Max)
		{
			return false;
		}
		
		return _Value > m_ShowRealTransferValueAfterValue();
	}
	
	/// <summary>
	/// Lays everything out from the current ValueGUI without changing it: button choice, bubble
	/// text and position, slider value, fill clips and images.
	/// </summary>
	private void UpdateVal()
	{
		UpdateButtons();
		
		// The ">" prefix marks an over-max amount and appears only when the real value is not
		// being shown.
		string checkText = ShowRealTransferValue(Value) ? string.Empty : OverMax ? ">" : string.Empty;
		
		if(m_TransferValue != null)
		{
			m_TransferValue.Text 		= checkText + RoundedAmount.ToString("C", Utility.CurrencyFormatInfo);
			// Offset must be set before Rect, because only the Rect setter re-lays out the bubble
			// parts using the stored offset.
			m_TransferValue.Offset		= TransferValueOffset;
			m_TransferValue.Rect 		= TransferValueRect;
		}	

		if(m_Slider.IsNotNULL())
		{
			m_Slider.Value 		= ValueGUI;
		}

		if(m_SliderFullClip.IsNotNULL())
		{
			m_SliderFullClip.Rect 	= SliderFullClipRect;
		}

		if(m_SliderEmptyClip.IsNotNULL())
		{
			m_SliderEmptyClip.Rect 	= SliderEmptyClipRect;
		}

		// The filled image is created on first need and removed while the fill is zero. The empty
		// image below follows the same rule when the track is full.
		if(PercentValueGUI != 0.0)
		{
			if(m_SliderFull.IsNULL())
			{
				m_SliderFull = UIImage.Create(m_SliderFullClip, "slider_full", 
					SliderFullRect, 
					UIRender.GetStyle("dialog_transfer_slider_full"));
			}
			else
			{
				m_SliderFull.Rect = SliderFullRect;
			}
		}
		else
		{
			if(m_SliderFull.IsNotNULL())
			{
				m_SliderFull.Remove();
			}
		}

		if(PercentValueGUI != 1.0)
		{
			if(m_SliderEmpty.IsNULL())
			{
				m_SliderEmpty = UIImage.Create(m_SliderEmptyClip, "slider_empty", 
					SliderEmptyRect, 
					UIRender.GetStyle("dialog_transfer_slider_empty"));
			}
			else
			{
				m_SliderEmpty.Rect = SliderEmptyRect;
			}
		}
		else
		{
			if(m_SliderEmpty.IsNotNULL())
			{
				m_SliderEmpty.Remove();
			}
		}
	}

	private void UpdateVal(double _NewVal)
	{
		ValueGUI = _NewVal;

		// Clamps to MaxGUI first and Min last, so Min wins when Min exceeds MaxGUI.
		if (ValueGUI > MaxGUI)
		{
			ValueGUI = MaxGUI;
		}

		if (ValueGUI < Min)
		{
			ValueGUI = Min;
		}

		UpdateVal();
	}

	/// <summary>
	/// Value bubble drawn on the parent node as a left piece, a right piece and a label, all laid
	/// out from one rect and a horizontal offset.
	/// </summary>
	private class UITransferValue
	{
		private UIText m_Label;
		private UIImage m_ImageLeft;
		private UIImage m_ImageRight;
		private Rect m_Rect;
		private Vector2 m_Offset;
		
		public static UITransferValue Instantiate(UINode _Parent, Rect _Rect)
		{
			UITransferValue transferValue = new UITransferValue();
			transferValue.Create(_Parent, _Rect);
			
			return transferValue;
		}

		public void Create(UINode _Parent, Rect _Rect)
		{
			m_Rect = _Rect;

			m_ImageLeft 	= UIImage.Create(_Parent, "transfer_value_left", LeftImageRect, UIRender.GetStyle("dialog_transfer_value_left"));
			m_ImageRight 	= UIImage.Create(_Parent, "transfer_value_right", RightImageRect, UIRender.GetStyle("dialog_transfer_value_right"));
			m_Label 		= UIText.Create(_Parent, "transfer_value_label", m_Rect, string.Empty, UIRender.GetStyle("dialog_transfer_value_text"), false);
		}

		public string Text { get{ return m_Label.Text; } set{ m_Label.Text = value; } }
		public Rect Rect
		{
			get
			{
				return m_Rect;
			}
			set
			{
				m_Rect = value;

				m_ImageLeft.Rect 	= LeftImageRect;
				m_ImageRight.Rect 	= RightImageRect;
				// The label moves by the offset together with the left piece.
				m_Label.Rect 		= new Rect(value.x + m_Offset.x, value.y, value.width, value.height);
			}
		}

		public Vector2 Offset
		{
			get
			{
				return m_Offset;
			}
			set
			{
				m_Offset = value;
			}
		}

		/// <summary>
		/// The offset moves the left piece's start and shrinks its width by the same amount. The
		/// seam with the right piece therefore stays at half the width plus 13 from the rect start.
		/// With offset 20, the left piece starts 20 later and is 20 narrower.
		/// </summary>
		private Rect LeftImageRect { get{ return new Rect(
			m_Rect.x + m_Offset.x,
			m_Rect.y,
			m_Rect.width * 0.5f + 13.0f - m_Offset.x,
			m_Rect.height
			); } }

		/// <summary>
		/// Starts at that fixed seam and takes the remaining width, so only its right edge moves
		/// with the offset.
		/// </summary>
		private Rect RightImageRect { get{ return new Rect(
			m_Rect.x + m_Offset.x + LeftImageRect.width,
			m_Rect.y,
			m_Rect.width - LeftImageRect.width,
			m_Rect.height
			); } }
	}
}
