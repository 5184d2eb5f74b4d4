/*
 * Stacks menu buttons down a column with a fixed height and margin. Every frame it refreshes the
 * label and flicker of each button whose config has a Toggled delegate.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMenuVerticalButtonset : UIMenu
{
    public static UIMenuVerticalButtonset Instantiate(UINode _Group, Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs,
                                             UIStyle _ButtonStyle, float _ButtonHeight, float _ButtonMargin)
    {
        UIMenuVerticalButtonset result = UITools.CreateObject<UIMenuVerticalButtonset>(_Group, "vertical_menu");
        result.Create(_Rect, _ButtonConfigs,  _ButtonStyle, _ButtonHeight, _ButtonMargin);

        return result;
    }

    public void Create(Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs,
                       UIStyle _ButtonStyle, float _ButtonHeight, float _ButtonMargin)
    {
        Create(_Rect, _ButtonConfigs);
		// Button i sits at y = i·(height + margin); a height of 60 with a margin of 10 gives 0, 70
		// and 140.
		m_Buttons = new List<UIButton>(_ButtonConfigs.Count);

		for (int i = 0; i < _ButtonConfigs.Count; i++)
		{
			m_Buttons.Add(UIButton.Create(this,
				                      "button_" + i,
				                      new Rect(0, i * (_ButtonHeight + _ButtonMargin), RectInLCS.width, _ButtonHeight),
				                      Language.Get(_ButtonConfigs[i].Text),
                                      _ButtonStyle,
                                      _ButtonConfigs[i].Action,
                                      UIButtonHoverModificator.DarkeningEffect));
		}
    }

    /// <summary>
    /// Loops over the configs but guards each index against m_Buttons.Count. When toggled and
    /// ToggledText is non-empty, that text is shown; otherwise Text is shown.
    /// </summary>
    void Update()
    {
        UpdateMenuButtons();
        if (m_Buttons != null)
        {
            for (int i = 0; i < m_ButtonConfigs.Count; i++)
            {
                if (m_Buttons.Count > i && m_Buttons[i].IsNotNULL() &&
                    m_ButtonConfigs[i].Toggled != null)
                {
                    bool doToggle = m_ButtonConfigs[i].Toggled();
                    m_Buttons[i].Text = doToggle && !string.IsNullOrEmpty(m_ButtonConfigs[i].ToggledText) ?
                        Language.Get(m_ButtonConfigs[i].ToggledText) :
                        Language.Get(m_ButtonConfigs[i].Text);
                    // The colour changes only while Condition is true; a toggled flicker button
                    // gets alpha 0.75 + 0.25·sin(5·time), between 0.5 and 1 with a period of about
                    // 1.26 s.
                    if (m_Buttons[i].Condition)
                    {
                        m_Buttons[i].Color = new Color(1f, 1f, 1f, doToggle && m_ButtonConfigs[i].FlickerToggle ? 0.75f + 0.25f * Mathf.Sin(5f * Time.time) : 1f);
                    }
                }
            }
        }
    }
}
