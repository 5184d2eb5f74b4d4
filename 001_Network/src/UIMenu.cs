/*
 * Base for menus whose buttons are described by ButtonConfig entries given to Create.
 * UpdateMenuButtons copies each config's Enabled result into the button state and, when Toggled is
 * set, switches the localized caption between Text and ToggledText.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIMenu : UINode
{
	public class ButtonConfig
	{
		public readonly string Text;

		public Action Action;

		public readonly Func<bool> Enabled;
		public readonly Func<bool> Toggled;
		public readonly string ToggledText;

		public readonly bool FlickerToggle;

		public ButtonConfig(string _Text, Action _Action, Func<bool> _Enabled = null, Func<bool> _Toggled = null, string _ToggledText = "", bool _FlickerToggle = false)
		{
			Text = _Text;
			Action = _Action;
			// With no Enabled check given, the button is always enabled.
			Enabled = _Enabled ?? (() => true);
			Toggled = _Toggled;
			ToggledText = _ToggledText;
			FlickerToggle = _FlickerToggle;
		}
	}

	protected List<UIButton> m_Buttons;

	protected List<ButtonConfig> m_ButtonConfigs;

	protected void Create(Rect _Rect, List<ButtonConfig> _ButtonConfigs)
	{
		Create(_Rect);

		m_ButtonConfigs = _ButtonConfigs;
	}

	protected void UpdateMenuButtons()
	{
		// Does nothing while m_Buttons is null; pairs buttons with configs by index and skips
		// missing or null buttons.
		if(m_Buttons != null)
			for (int i = 0; i < m_ButtonConfigs.Count; i++)
			{
				if (m_Buttons.Count > i && m_Buttons[i].IsNotNULL())
				{
					m_Buttons[i].SetState(m_ButtonConfigs[i].Enabled());
					if (m_ButtonConfigs[i].Toggled != null)
						m_Buttons[i].Text = Language.Get(m_ButtonConfigs[i].Toggled() ? m_ButtonConfigs[i].ToggledText : m_ButtonConfigs[i].Text);
				}
			}
	}
}
