/*
 * Create lays out fixed rows from the given width, prefills the field with the account login and
 * feeds the field's committed text into m_Email and the send button's state; keyboard rect changes
 * are passed on to the caller. Send goes through LoginManager.LoginConnect with a deferred that
 * the ResetPassword packet's callbacks settle, and each outcome removes the processing overlay.
 */
using System;
using Network.Packets;
using Promises;
using UnityEngine;

/// <summary>
/// The content of the reset-password dialog: a title, a hint, the e-mail field and the send
/// button (enabled for a valid e-mail). Sending asks the server to mail a new password; success
/// closes the dialog and says so, a refusal shows the server's text under the field.
/// </summary>
public class UIResetPassword : UINode
{
	private UITextField m_EmailTF;
	private UIButton m_Send;
	private UIText m_Status;
	/// <summary>
	/// The last committed text, not the live field text; Send and the button state both read it.
	/// </summary>
	private string m_Email = string.Empty;
	private Action m_Close;

	public static string ID
	{
		get { return "UIResetPassword"; }
	}

	/// <summary>
	/// The e-mail field's rect in this node's space (the dialog keeps it above the keyboard).
	/// </summary>
	public Rect TextFieldRect
	{
		get { return m_EmailTF.IsNotNULL() ? m_EmailTF.Rect : new Rect(); }
	}

	public static UIResetPassword Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action<Rect> _OnKeyboardRectChanged)
	{
		UIResetPassword node = UITools.CreateObject<UIResetPassword>(_Group, _ID);
		node.Create(_Rect, _Close, _OnKeyboardRectChanged);
		return node;
	}

	private void Create(Rect _Rect, Action _Close, Action<Rect> _OnKeyboardRectChanged)
	{
		base.Create(_Rect);
		m_Close = _Close;
		// A null login becomes empty, so the validity check always gets a string.
		m_Email = Account.instance.Login ?? string.Empty;

		float width = RectInLCS.width;
		UIText.Create(this, "title", new Rect(0, 0, width, 40), Language.Get("RESET_PASSWORD_TITLE"), UIRender.GetStyle("dialog_title"));
		UIText.Create(this, "text", new Rect(20, 45, width - 40, 50), Language.Get("RESET_PASSWORD_TEXT"), UIRender.GetStyle("dialog_text"));

		m_EmailTF = UITextField.Create(this, "reset_email", new Rect(20, 100, width - 40, 53), m_Email, Language.Get("LOGIN_EMAIL"),
			UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email);
		// Only committed edits count, so the button state changes on commit, not per keystroke.
		m_EmailTF.OnCommitChanges += _Text => { m_Email = _Text; UpdateCondition(); };
		m_EmailTF.KeyboardRectChanged += _KeyboardRect =>
		{
			if (_OnKeyboardRectChanged != null)
			{
				_OnKeyboardRectChanged(_KeyboardRect);
			}
		};

		m_Status = UIText.Create(this, "reset_status", new Rect(20, 155, width - 40, 30), string.Empty, UIRender.GetStyle("error_label"));
		m_Send = UIButton.Create(this, "button_reset_send", new Rect(width * 0.5f - 114, 190, 228, 51), true, false, false,
			Language.Get("RESET_PASSWORD_BUTTON"), UIRender.GetStyle("dialog_button_positive"), Send, UIButtonHoverModificator.AppearingEffect);

		// Runs after m_Send exists, since UpdateCondition skips a missing button; this sets the
		// initial enabled state.
		UpdateCondition();
	}

	private void UpdateCondition()
	{
		bool cond = Utility.IsEmailAddressValid(m_Email);
		if (m_Send.IsNotNULL())
		{
			m_Send.Condition = cond;
			// An invalid address leaves the button at 70% alpha.
			m_Send.Color = cond ? Color.white : new Color(1f, 1f, 1f, 0.7f);
		}
	}

	private void Send()
	{
		// Captured now, so the success text names the address actually sent even if the field
		// changes meanwhile.
		string email = m_Email;
		m_Status.Text = string.Empty;
		UIProcessing.Instantiate();
		LoginManager.LoginConnect<string>(() =>
		{
			Deferred<string> reset = new Deferred<string>();
			// Success resolves with the sent address, failure passes the server's error, and
			// cancel carries no text.
			GameClient.instance.Send(new ResetPassword(email, () => reset.Success(email), reset.Fail, () => reset.Cancel()));
			return reset;
		})
		.OnSuccess((string _Email) =>
		{
			UIProcessing.DestroyInstance();
			if (m_Close != null)
			{
				m_Close();
			}
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("RESET_PASSWORD_TITLE"), Utility.StringFormat(Language.Get("RESET_PASSWORD_SENT"), _Email));
		})
		.OnFail((string _Error) =>
		{
			UIProcessing.DestroyInstance();
			// The reply comes later, so the status label is checked before use.
			if (m_Status.IsNotNULL())
			{
				// An empty error falls back to the generic connection message.
				m_Status.Text = string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_CANT_CONNECT_TO_SERVER") : _Error;
			}
		})
		.OnCancel((string _Error) =>
		{
			UIProcessing.DestroyInstance();
			if (m_Status.IsNotNULL())
			{
				m_Status.Text = Language.Get("ERROR_CANT_CONNECT_TO_SERVER");
			}
		});
	}
}
