using UnityEngine;

/// <summary>
/// The soft keyboard behind UITextField. One keyboard serves the whole UI; it belongs to the focus
/// id of the field that showed it (no owner = orphan). Text comes from the engine's Input: typed
/// characters (Input.inputString, '\b' deletes), Return or Enter finishes, Escape (the back key)
/// cancels. UIRender reads the keys before it dispatches the frame's events, so a key the open
/// keyboard takes does not reach the nodes. This device has no native text field and no speech
/// recognition.
/// </summary>
public class UIKeyboard : MonoBehaviour
{
	// Share of the virtual screen height the open keyboard covers.
	private const float HEIGHT_SHARE = 0.4f;

	private static UIKeyboard m_Instance;

	private int m_Owner;
	private int m_LastOwner;
	private bool m_Visible;
	private bool m_Done = true;
	private bool m_WasCancelled;
	private string m_Text = string.Empty;
	private int m_MaxLength;
	private UIKeyboardType m_Type;
	private bool m_NativeTextFieldAndCursorVisibility = true;

	public static UIKeyboard Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject holder = new GameObject("UIKeyboard");
				DontDestroyOnLoad(holder);
				m_Instance = holder.AddComponent<UIKeyboard>();
			}
			return m_Instance;
		}
	}

	// The keyboard if one was made, without making one.
	internal static UIKeyboard Existing { get { return m_Instance; } }

	public string Text
	{
		get { return m_Text; }
		set { m_Text = value ?? string.Empty; }
	}

	public bool Done { get { return m_Done; } }

	// The field that showed the keyboard last (fields of one focus scope share its owner id).
	public UITextField Field { get; private set; }

	public bool WasCancelled { get { return m_WasCancelled; } }

	/// <summary>
	/// The area the keyboard covers, in UI points; zero height along the bottom edge when hidden.
	/// </summary>
	public Rect Rect
	{
		get
		{
			if (!m_Visible)
				return new Rect(0, UICamera.height, UICamera.width, 0);
			float height = Mathf.Round(UICamera.height * HEIGHT_SHARE);
			return new Rect(0, UICamera.height - height, UICamera.width, height);
		}
	}

	public bool NativeTextFieldAndCursorVisibility
	{
		set { m_NativeTextFieldAndCursorVisibility = value; }
	}

	public bool IsRecognitionAvailable { get { return false; } }

	private void Awake()
	{
		if (m_Instance == null)
			m_Instance = this;
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	public bool NodeIsOwnerOrKbOrphan(int _FocusID)
	{
		return m_Owner == 0 || m_Owner == _FocusID;
	}

	public bool NodeIsLasOwner(int _FocusID)
	{
		return m_LastOwner == _FocusID;
	}

	public void Show(UITextField _Owner, UIKeyboardType _Type, string _Text, string _Placeholder, int _MaxLength)
	{
		m_Owner = m_LastOwner = _Owner != null ? _Owner.ControlFocusID : 0;
		Field = _Owner;
		m_Type = _Type;
		m_MaxLength = _MaxLength;
		m_Text = _Text ?? string.Empty;
		m_Visible = true;
		m_Done = false;
		m_WasCancelled = false;
		m_NativeTextFieldAndCursorVisibility = true;
	}

	/// <summary>
	/// Closes the keyboard keeping its text (not a cancel) and leaves it without an owner.
	/// </summary>
	public void Hide()
	{
		m_Visible = false;
		m_Done = true;
		m_Owner = 0;
	}

	/// <summary>
	/// Takes this frame's keys and text while open; true when Escape was taken (it closed the keyboard).
	/// </summary>
	internal bool ProcessInput()
	{
		if (!m_Visible)
			return false;
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			m_WasCancelled = true;
			Hide();
			return true;
		}
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (m_Text.Length > 0)
					m_Text = m_Text.Substring(0, m_Text.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				// A message keyboard keeps line breaks; the others finish on Enter.
				if (m_Type != UIKeyboardType.Message)
				{
					Hide();
					return false;
				}
				Append(c);
			}
			else if (!char.IsControl(c))
			{
				Append(c);
			}
		}
		if (Input.GetKeyDown(KeyCode.Backspace) && Input.inputString.IndexOf('\b') < 0 && m_Text.Length > 0)
			m_Text = m_Text.Substring(0, m_Text.Length - 1);
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			Hide();
		return false;
	}

	private void Append(char _Char)
	{
		if (m_MaxLength <= 0 || m_Text.Length < m_MaxLength)
			m_Text += _Char;
	}
}
