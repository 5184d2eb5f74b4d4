/*
 * Two-state button: the toggled flag selects the Checked or Normal style state, and each press
 * handed to the base button flips the flag and passes the new value to the Changed callback.
 */
using System;
using UnityEngine;

/// UIButton that have two states. 
/// Toggle could be used as a checkbox or in groups
public class UIToggle : UIButton {
	public const float DEFAULT_TOGGLE_WIDTH = 144f;
	public const float DEFAULT_TOGGLE_HEIGHT = 44f;

	// External event handler, invoked when the toggle is activated
	private Action<bool> m_Changed;
	private bool m_Toggled;

	/// <summary>
	/// The value passed as _Enabled becomes the initial toggled state.
	/// </summary>
	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Enabled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _Changed, UIButtonHoverModificator _HoverModificator = null) {
		var toggle = UITools.CreateObject<UIToggle>(_Group, _ID);

		toggle.Create(_Rect, _Enabled, _Text, _Condition, _Style, _Changed, _HoverModificator);

		return toggle;
	}

	/// <summary>
	/// Same as the overload above with _Condition set to true.
	/// </summary>
	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Enabled, string _Text, UIStyle _Style, Action<bool> _Changed = null, UIButtonHoverModificator _HoverModificator = null) {
		return Create(_Group, _ID, _Rect, _Enabled, _Text, true, _Style, _Changed, _HoverModificator);
	}

	// Accessors
	public bool Toggled {
		get { return m_Toggled; }
		// Setting Toggled directly updates the look but does not call Changed.
		set { 
			m_Toggled = value;
			State = m_Toggled ? UIStyleStateType.Checked : UIStyleStateType.Normal;
		}
	}

	public Action<bool> Changed { 
		get { return m_Changed; } 
		set { m_Changed = value; }
	}

	/// <summary>
	/// Sets m_Toggled without the property and hands the matching style state to the base Create
	/// instead.
	/// </summary>
	public void Create(Rect _Rect, bool _Toggled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _Changed, UIButtonHoverModificator _HoverModificator) {
		// Setup special properties
		m_Changed = _Changed;
		m_Toggled = _Toggled;

		// Call the base widget creation
		Create(_Rect, null, _Text, null, _Toggled ? UIStyleStateType.Checked : UIStyleStateType.Normal, _Condition, _Style, OnChangeValue, _HoverModificator);
	}

	private void OnChangeValue() {
		Toggled = !Toggled;
		if (m_Changed != null) m_Changed(Toggled);
	}
}
