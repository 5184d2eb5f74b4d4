using System;
using System.Linq;
using UnityEngine;

/// Text field component
public class UITextField : UIButton {
	
	// Delay for input
	private const float FIRST_INPUT_DELAY = 0.3f;
	/// <summary>
	/// Key-repeat timing in seconds: a longer wait before the first repeat, then a faster rate for
	/// the rest.
	/// </summary>
	private const float NEXT_INPUT_DELAY = 0.05f;

	// Current text that is edited by user
	private UIString m_TextString;

	// New string value when validated
	private UIString m_Edited;

	// Is this field editing
	public bool IsEditing { get; private set; }

	// Prevents editing from beginning (on touch down).
	public bool CantBeginEditing { get; set; }

	// Skip checking focus while editing.
	public bool DontCheckFocus { get; set; }

	// Text that shown when text is empty
	private string m_Placeholder = string.Empty;

	// Should the modifications be applied immediately (comparing to validation)
	private bool m_Commit = false;

	// Maximum allowed length of a string
	private int m_MaxLength = 255;

	// Should characters be masked with '*'
	private bool m_Secure = false;

	// Keyboard type
	private UIKeyboardType m_KeyboardType;

	// Text that is copied from the system keyboard (visible only in editing mode of course)
	private string m_LastKbText = string.Empty;

	// Occupieing rectangle of the keyboard
	private Rect m_PrevKeyboardRect;
	
	/// Is triggered on begin editing the field
	public Action BeginChanges { get; set; }

	/// Is triggered after user press Commit or KbCommit for this text field.
	public Action<string> OnCommitChanges { get; set; }
	public delegate void CommitChangesEventHandler(string _Text);

	/// Is triggered after user press reset when he edits text field
	public Action<string> OnRevertChanges { get; set; }
	public delegate void RevertChangesEventHandler(string _Text);

	/// Is triggered after keyboard was hided by user (state is normal, it is not canceleded or restarted).
	public Action ConfirmChanges { get; set; }

	public Action GotoNextControl { get; set; }

	/// Is triggered when keyboard rect changed
	public delegate void KeyboardRectChangedHandler(Rect _NewKeyboardRect);
	public event KeyboardRectChangedHandler KeyboardRectChanged;

	/// <summary>
	/// Builds the node under the group and then runs the instance Create, so fields are set before
	/// the base button is built.
	/// </summary>
	public static UITextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit = true, UIKeyboardType _KeyboardType = UIKeyboardType.Text, bool _CutInitialString = true) {
		var textField = UITools.CreateObject<UITextField>(_Group, _ID);

		textField.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _Commit, _KeyboardType, _CutInitialString);

		return textField;
	}

	public override UIEventType SupportEvents {
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.Input; }
	}

	/// <summary>
	/// Setting the same text again returns early, so no commit callback fires. Null becomes empty,
	/// and the new value is cut to the maximum length.
	/// </summary>
	public override string Text {
		get { return m_TextString.ToString(); }
		set { 
			if (m_TextString.ToString() == value) return;

			if (value == null) value = string.Empty;

			m_TextString = new UIString(value, m_MaxLength);
			m_Edited = m_TextString;
			base.Text = value;

			// Pushes the text to the keyboard only while this field owns it, so another field's
			// keyboard is left alone.
			if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) {
				UIKeyboard.Instance.Text = value;
			}
			// Passing IsEditing keeps an open edit session open; otherwise the keyboard is hidden
			// and the label is rebuilt.
			CommitChanges(IsEditing);
		}
	}

	public bool VisibilityOfTextAndCursor {
		set {
			if (value) {
				if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) {
					UIKeyboard.Instance.NativeTextFieldAndCursorVisibility = value;
				}

				m_Image.gameObject.SetActive(value);
				m_Text.gameObject.SetActive(value);
			}
			else {
				if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) {
					UIKeyboard.Instance.NativeTextFieldAndCursorVisibility = value;
				}

				m_Image.gameObject.SetActive(value);
				m_Text.gameObject.SetActive(value);
			}
		}
	}

	// Placeholder (text is that be shown when text is empty)
	public string PlaceHolder {
		get { return m_Placeholder; }
		set { m_Placeholder = value; UpdateDisplayedText(true); }
	}

	/// <summary>
	/// Keyboard rect and focus are checked every frame before the text, so a lost focus hides the
	/// keyboard before its text is read.
	/// </summary>
	private void LateUpdate() {
		CheckKbRectChanged();
		CheckFocus();

		if (IsEditing) 
			CheckTextState();
	}

	private void CheckFocus() {
		if (IsEditing && !DontCheckFocus && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) {
			// Если курсор за пределами контрола и клавиатуры - Завершить редактирование и скрыть клаву.
			int OldHotControl = UIRender.HotControl;
			int OldFocusControl = UIRender.FocusControl;

			// Runs a fake touch-down at the field's centre to learn whether this control would
			// still take focus. Hot and focus controls are restored after, so the probe leaves no
			// trace.
			UIRender.instance.Check(RectInWCS.center, UIEventType.TouchDown);
			if (UIRender.HotControl != UniqueID) {
				UIRender.HotControl = OldHotControl;
				UIRender.FocusControl = OldFocusControl;
				UIKeyboard.Instance.Hide();
			} else {
				UIRender.HotControl = OldHotControl;
				UIRender.FocusControl = OldFocusControl;
			}
		}
	}

	protected override void DoDisable() {
		base.DoDisable();

		if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(UniqueID)) UIKeyboard.Instance.Hide();
	}

	public override void OnProcessEvent(UIEvent _Event) {
		if (IsEditing && _Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape) {
			UIKeyboard.Instance.Hide();
			UseEvent(_Event);
		}

		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// A password keyboard type also turns on star masking. With _CutInitialString false, the
	/// initial text may be kept whole instead of being cut to _MaxLength.
	/// </summary>
	public virtual void Create(Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType, bool _CutInitialString) {
		// Save properties
		m_Placeholder = _Placeholder;
		m_Commit = _Commit;
		m_MaxLength = _MaxLength;
		m_Secure = _KeyboardType == UIKeyboardType.Password;
		m_KeyboardType = _KeyboardType;
		m_PrevKeyboardRect = UIKeyboard.Instance.Rect;

		if (_Text == null) _Text = string.Empty;
		m_TextString = new UIString(_Text, _MaxLength, _CutInitialString);

		// Call the base widget creation
		Create(_Rect, null, ConvertTextToLabel(m_TextString.ToString()), null, UIStyleStateType.Normal, true, _Style, () => {
			if (!IsEditing) BeginEditing();
		});
	}

	/// Focus the control and show the keyboard
	public void BeginEditing() {
		// Focus is taken even when editing can't begin, so a CantBeginEditing field still becomes
		// the hot control.
		if (gameObject.activeInHierarchy) SetHotControlAndFocusControl();

		if (!IsEditing && gameObject.activeInHierarchy && !CantBeginEditing) {
			IsEditing = true;
			// Edits go into a copy, so a revert can return to m_TextString unchanged.
			m_Edited = new UIString(m_TextString.ToString(), m_MaxLength);

			UIKeyboard.Instance.Show(this, m_KeyboardType, m_Edited.ToString(), string.Empty, m_MaxLength);
			if (BeginChanges != null) BeginChanges();
		}

		CheckFocus();
	}

	/// Good only if you sure that you stop editing from outside
	public void StopEditing() {
		CommitChanges(false);
	}

	// Update edited text based on custom keyboard input
	private void CheckTextState() {
		UpdateDisplayedText();

		if (OutOfFocusAndIsTopFocusController()) 
			RevertChanges();
		else {
			if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) {
				// If its from KB
				string kbText = UIKeyboard.Instance.Text;
				bool changed = kbText != m_LastKbText;
				if (changed) {
					m_LastKbText = kbText;

					UIString normalized = new UIString(kbText, m_MaxLength);
					// Without m_Commit, typed text is not stored during typing; only the final
					// text is taken when the keyboard is done.
					if (m_Commit) {
						m_Edited = normalized;
					}

					string normalizedString = normalized.ToString();
					if (kbText != normalizedString) {
						UIKeyboard.Instance.Text = normalizedString;
					}
				}

				if (UIKeyboard.Instance.Done) {
					if (!UIKeyboard.Instance.WasCancelled) {
						// Keyboard was commited
						m_Edited = new UIString(UIKeyboard.Instance.Text, null, true);
						CommitChanges(false);
						if (ConfirmChanges != null) ConfirmChanges();
					} else {
						// Keyboard was cancelled, revert changes
						RevertChanges();
					}
				} else if (m_Commit && changed) {
					CommitChanges(true);
				}
			} else {
				// Another node owns the keyboard, so editing ends here without a commit. The top
				// focus controller also clears its text.
				UIRender.HotControl = 0;
				IsEditing = false;
				if (IsTopFocusController()) Text = string.Empty;
			}
		}
	}

	// Called after the end of character input for display machinery to work
	private void UpdateDisplayedText(bool _Force = false) {
		// Only the placeholder shows through the base label; typed text is shown by the keyboard's
		// native field. An empty string hides the placeholder.
		if (_Force || (m_Edited != null && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))) {
			string text = UIKeyboard.Instance.Done ? Text : UIKeyboard.Instance.Text;
			base.Text = string.IsNullOrEmpty(text) ? m_Placeholder : string.Empty;
		}
	}

	private void CheckKbRectChanged() {
		if (m_PrevKeyboardRect != UIKeyboard.Instance.Rect) {
			// Only the last keyboard owner records the new rect, so other fields keep reporting
			// the change until they own the keyboard.
			if (UIKeyboard.Instance.NodeIsLasOwner(ControlFocusID)) {
				m_PrevKeyboardRect = UIKeyboard.Instance.Rect;
				if (KeyboardRectChanged != null) KeyboardRectChanged(UIKeyboard.Instance.Rect);
			}
		}
	}

	private string ConvertTextToLabel(string _Text) {
		// Display placeholder if empty
		if (string.IsNullOrEmpty(_Text)) return m_Placeholder;
		if (m_Secure) return new String('*', _Text.Length);
		return _Text;
	}

	/// <summary>
	/// m_Edited is copied in only while editing, so a Text set outside a session keeps the value
	/// just assigned. OnCommitChanges fires in both cases.
	/// </summary>
	protected virtual void CommitChanges(bool _KeepEditing) {
		// Commit changes
		if (IsEditing) m_TextString = new UIString(m_Edited, true);

		// End editing
		if (!_KeepEditing) {
			// Only the field that was editing with the keyboard closes it; another field of the same focus scope may have just opened it.
			if (IsEditing && UIKeyboard.Instance.Field == this && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && IsTopFocusController()) {
				UIKeyboard.Instance.Hide();
				// Clear HotControl
				UIRender.HotControl = 0;
			}
			IsEditing = false;
			base.Text = ConvertTextToLabel(m_TextString.ToString());
		} 

		if (OnCommitChanges != null) OnCommitChanges(m_TextString.ToString());
	}

	/// <summary>
	/// Restores the label and the keyboard text from the last committed value, then tells listeners
	/// that value.
	/// </summary>
	private void RevertChanges() {		
		if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && IsTopFocusController()) {
			UIKeyboard.Instance.Hide();
			// Clear HotControl
			if (UIRender.HotControl == UniqueID) 
				UIRender.HotControl = 0;
		}

		if (IsTopFocusController()) 
			IsEditing = false;
		
		base.Text = ConvertTextToLabel(m_TextString.ToString());

		if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) 
			if (IsTopFocusController()) 
				UIKeyboard.Instance.Text = m_TextString.ToString();

		if (OnRevertChanges != null) OnRevertChanges(m_TextString.ToString());
	}
}
