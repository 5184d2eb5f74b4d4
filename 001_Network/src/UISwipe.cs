/*
 * Cycles through a fixed list of option types, shown as a label between previous and next arrow
 * buttons, and also by swiping across the label. Index wraps at both ends, and every change calls
 * DoAction. DoAction reports the new type to the callback and refreshes the label, passing the
 * text through the label delegate when one is set. Touch handling has two steps: TouchDown on the
 * label sets Pressed, which makes SupportEvents add TouchUp, and TouchUp then decides whether the
 * drag was long enough to count as a swipe.
 */
using System;
using UnityEngine;

public class UISwipe : UINode
{
	#region Static Area
		public static UISwipe Create(UINode _Parent, Rect _Rect, string _Type, string[] _Types, string[] _Texts, 
		                             Func<string, string> _LabelDelegate, Action<string> _Action)
		{
			var result = UITools.CreateObject<UISwipe>(_Parent, "Swipe");
			result.Create(_Rect, _Type, _Types, _Texts, _LabelDelegate, _Action);
			return result;
		}
	#endregion

	#region Fields
		private Action<string> m_Action;
		private Func<string, string> m_LabelDelegate;
		private string[] m_Texts;
		private string[] m_Types;
		private bool m_Pressed;
		private UIText m_Label;
		private int m_Index;
		private Vector2 m_TouchPos = Vector2.zero;
		/// <summary>
		/// The fraction of the label width a drag must cover to count as a swipe.
		/// </summary>
		private const float MIN_MOVEMENT_TO_SWIPE = 0.3f;
	#endregion

	#region Properties
		private int Index
		{
			get
			{
				return m_Index;
			}
		
			set
			{
				if (value < 0)
				{
					// Wraps around: with three types, stepping back from 0 gives 2 and stepping
					// forward from 2 gives 0.
					m_Index = m_Types.Length - 1;
				}
				else if (value >= m_Types.Length)
				{
					m_Index = 0;
				}
				else
				{
					m_Index = value;
				}
			}
		}

		public bool Pressed
		{
			get
			{
				return m_Pressed;
			}
		
			private set
			{
				if (m_Pressed == value)
				{
					return;
				}
		
				m_Pressed = value;
				// Lets the base class read SupportEvents again, which includes TouchUp while
				// pressed.
				InvalidateSupportEvents();
			}
		}
	#endregion
	
	#region API
		public void Create(Rect _Rect, string _Type, string[] _Types, string[] _Texts, Func<string, string> _LabelDelegate, Action<string> _Action)
		{
			base.Create(_Rect);
			m_Action = _Action;
			m_LabelDelegate = _LabelDelegate;
			m_Texts = _Texts;
			m_Types = _Types;
			// If _Type is not in the list, IndexOf gives -1 and no children are built; m_Label
			// then stays null and OnProcessEvent ignores touches.
			m_Index = System.Array.IndexOf(_Types, _Type);
		
			if (m_Index >= 0 && m_Index < _Types.Length)
			{
				UIImage.Create(this, "shadow", new Rect(0f, 0f, Rect.width, Rect.height), UIRender.GetStyle("settings_selector_shadow"));
				UIImage.Create(this, "background", Rect.MinMaxRect(91f, 11f, Rect.width - 91f, Rect.height - 11f), UIRender.GetStyle("settings_selector_background"));
				UIImage.Create(this, "gradient", Rect.MinMaxRect(93f, 13f, Rect.width - 91f - 2f, Rect.height - 11f - 2f), UIRender.GetStyle("settings_selector_gradient"));
		
				m_Label = UIText.Create(this, "label", new Rect(92f, 12f, Rect.width - 184f, 40f), m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]),
				                           UIRender.GetStyle("settings_selector_label"));
		
				const float SELECTOR_BUTTON_OFFSET_X = 15f;
				const float SELECTOR_BUTTON_OFFSET_Y = 12f;
				const float SELECTOR_BUTTON_WIDTH = 5f;
				const float SELECTOR_BUTTON_HEIGHT = 12f;
				
				Rect buttonRect = new Rect(SELECTOR_BUTTON_OFFSET_X, SELECTOR_BUTTON_OFFSET_Y, SELECTOR_BUTTON_WIDTH, SELECTOR_BUTTON_HEIGHT);
				// Each arrow is 89 - 15 - 5 = 69 wide and 64 - 12 - 12 = 40 tall; the next arrow's
				// x is width - 84, so it mirrors the previous arrow from the right edge.
				Rect buttonToPrev = new Rect(buttonRect.x, buttonRect.y, 89f - buttonRect.x - buttonRect.width, 64f - buttonRect.y - buttonRect.height);
				Rect buttonToNext = new Rect(Rect.width - 89f + buttonRect.width, buttonRect.y, 89f - buttonRect.x - buttonRect.width, 64f - buttonRect.y - buttonRect.height);
                UIStyle settingsSelectorButtonStyle = UIRender.GetStyle("settings_selector_button");
                // A copy of the shared style is reflected horizontally so the shared style stays
                // unchanged; the reflected copy goes to button_next.
                UIStyle settingsSelectorButtonStyleLeft = new UIStyle(settingsSelectorButtonStyle);
                settingsSelectorButtonStyleLeft.StateNormal.ReflectType = UIReflectType.Horizontal;
                settingsSelectorButtonStyleLeft.StateHover.ReflectType = UIReflectType.Horizontal;
                UIButton.Create(this, "button_prev", buttonToPrev, string.Empty, settingsSelectorButtonStyle, () => { Index--; DoAction(); },
                    UIButtonHoverModificator.DarkeningEffect);
                UIButton.Create(this, "button_next", buttonToNext, string.Empty, settingsSelectorButtonStyleLeft, () => { Index++; DoAction(); },
                    UIButtonHoverModificator.DarkeningEffect);
			}
		}
	#endregion

	#region Unity Events
		protected override void DoDisable()
		{
			base.DoDisable();
			// Dropping the press on disable removes TouchUp from SupportEvents, so a touch cut
			// short does not leave it set.
			Pressed = false;
		}
	#endregion

	#region Other events
		public override UIEventType SupportEvents
		{
			get
			{
				var result = base.SupportEvents | UIEventType.TouchDown;
				if (Pressed)
				{
					result |= UIEventType.TouchUp;
				}
				return result;
			}
		}
		
		public override void OnProcessEvent(UIEvent _Event)
		{
			if (m_Label.IsNotNULL())
			{
				switch (_Event.Type)
				{
					case UIEventType.TouchDown:
						Vector2 localPosition = _Event.GetLocalPosition(m_Label.transform);
						if (m_Label.RectInLCS.Contains(localPosition))
						{
							Pressed = true;
							m_TouchPos = localPosition;
						}
						break;
					
					case UIEventType.TouchUp:
						if (Pressed)
						{
							Pressed = false;
							if (m_Label.IsNotNULL())
							{
								Vector2 delta = m_TouchPos - _Event.GetLocalPosition(m_Label.transform);
								// Here delta is start minus end; with a 200-wide label the finger
								// must travel at least 60. A negative delta.x means the finger
								// moved right, which steps back.
								if (delta.magnitude >= m_Label.Rect.width * MIN_MOVEMENT_TO_SWIPE)
								{
									if (delta.x < 0)
									{
										Index--;
									}
									else
									{
										Index++;
									}
									DoAction();
								}
							}
						}
						break;
				}
			}
			base.OnProcessEvent(_Event);
		}
	#endregion
	
	#region Private and Protected
		private void DoAction()
		{
			// The callback runs first, then the label is refreshed from the same index.
			if (m_Action != null) m_Action(m_Types[m_Index]);
			m_Label.Text = m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]);
		}
	#endregion
}
