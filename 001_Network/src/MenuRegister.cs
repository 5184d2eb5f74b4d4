using System.Collections;
using Network.Packets;
using Promises;
using UnityEngine;

/// <summary>
/// The registration page: the login page with a form for e-mail, password and nick in place of the
/// login form. Register sends CreateProfile and, once the account exists, logs in with it through
/// the login page's own path (so the player lands where a login lands). The server's refusal is
/// shown on the form; Back returns to the login page.
/// </summary>
[AddComponentMenu("Scripts/Menu/Register")]
public class MenuRegister : MenuLogin
{
	private UINode m_Form;
	private UITextField m_EmailTF;
	private UITextField m_PassTF;
	private UITextField m_NickTF;
	private UIButton m_Register;
	private UIText m_Error;
	// The form's own values: the hidden login fields commit theirs into m_Login/m_Password when the focus moves.
	private string m_Email = string.Empty;
	private string m_Pass = string.Empty;
	private string m_Nick = string.Empty;

	public static new void Instantiate()
	{
		// A new account: the saved one is not logged in automatically under the form.
		Account.AutoLogin = false;
		MenuUtils.DetachAllAndAttachNew<MenuRegister>(MultiviewSlot.TopLeft);
		GoogleAnalitics.TrackScreen("MenuRegister");
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);
		if (!StopDefaultLogin)
		{
			StartCoroutine(CreateForm());
		}
	}

	private IEnumerator CreateForm()
	{
		// The login page builds its view once the social manager exists; the form replaces it.
		while (SocialManager.Instance == null)
		{
			yield return null;
		}
		yield return null;

		foreach (UINode child in GetChilds())
		{
			child.gameObject.SetActive(false);
		}

		m_Form = UINode.Create(this, "register", RectInLCS, false);
		UIUtils.CreateBackground(m_Form, UIUtils.EBackroundType.Main).IgnoreEvents = true;
		UIText.Create(m_Form, "title", new Rect(0, 12, RectInLCS.width, 70), Language.Get("REGISTER_TITLE"), UIRender.GetStyle("menu_login_title"));

		float x = RectInLCS.width * 0.5f - 242;
		m_Email = m_Login;
		m_EmailTF = UITextField.Create(m_Form, "register_email", new Rect(x, 120, 480, 53), m_Email, Language.Get("LOGIN_EMAIL"),
			UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email);
		m_PassTF = UIPassField.Create(m_Form, "register_password", new Rect(x, 185, 480, 53), string.Empty, Language.Get("LOGIN_PASSWORD"),
			UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
		m_NickTF = UITextField.Create(m_Form, "register_nick", new Rect(x, 250, 480, 53), string.Empty, Language.Get("REGISTER_NICK"),
			UIRender.GetStyle("textfield_email"), AppConfig.NICK_MAX_LENGTH, true, UIKeyboardType.Text);

		m_EmailTF.OnCommitChanges += _Text => { m_Email = _Text; UpdateCondition(); };
		m_PassTF.OnCommitChanges += _Text => { m_Pass = _Text; UpdateCondition(); };
		m_NickTF.OnCommitChanges += _Text => { m_Nick = _Text; UpdateCondition(); };
		m_EmailTF.ConfirmChanges += () => { m_EmailTF.StopEditing(); m_PassTF.BeginEditing(); };
		m_PassTF.ConfirmChanges += () => { m_PassTF.StopEditing(); m_NickTF.BeginEditing(); };
		// One keyboard serves the form: a field that begins editing ends the others' editing.
		m_EmailTF.BeginChanges += () => { m_PassTF.StopEditing(); m_NickTF.StopEditing(); };
		m_PassTF.BeginChanges += () => { m_EmailTF.StopEditing(); m_NickTF.StopEditing(); };
		m_NickTF.BeginChanges += () => { m_EmailTF.StopEditing(); m_PassTF.StopEditing(); };

		m_Error = UIText.Create(m_Form, "register_error", new Rect(x, 315, 480, 60), string.Empty, UIRender.GetStyle("error_label"));

		UIButton.Create(m_Form, "button_back", new Rect(RectInLCS.width * 0.5f - 248, 390, 228, 51), true, false, false,
			Language.Get("REGISTER_BACK"), UIRender.GetStyle("dialog_button_neutral"), () => MenuLogin.Instantiate(), UIButtonHoverModificator.AppearingEffect);
		m_Register = UIButton.Create(m_Form, "button_register_send", new Rect(RectInLCS.width * 0.5f + 20, 390, 228, 51), true, false, false,
			Language.Get("LOGIN_REGISTER_BUTTON"), UIRender.GetStyle("dialog_button_positive"), Register, UIButtonHoverModificator.AppearingEffect);

		UpdateCondition();
	}

	/// <summary>
	/// Register is enabled for a valid e-mail, a password and an acceptable nick.
	/// </summary>
	private void UpdateCondition()
	{
		bool cond = Utility.IsEmailAddressValid(m_Email) && !string.IsNullOrEmpty(m_Pass) && Utility.CheckNick(m_Nick);
		if (IsNotNULL(m_Register))
		{
			m_Register.Condition = cond;
			m_Register.Color = cond ? Color.white : new Color(1f, 1f, 1f, 0.7f);
		}
	}

	private void ShowError(string _Error)
	{
		if (IsNotNULL(m_Error))
		{
			m_Error.Text = _Error ?? string.Empty;
		}
	}

	private void Register()
	{
		ShowError(string.Empty);
		UIProcessing.Instantiate();
		string login = m_Email, password = m_Pass, nick = m_Nick;
		LoginManager.LoginConnect<string>(() =>
		{
			Deferred<string> created = new Deferred<string>();
			GameClient.instance.Send(new CreateProfile(login, password, nick, () => created.Success(login), created.Fail, () => created.Cancel()));
			return created;
		})
		.OnSuccess((string _Login) =>
		{
			UIProcessing.DestroyInstance();
			if (this.IsNULL())
			{
				return;
			}
			// The account exists: the login page comes back and logs in with it.
			Account.instance.Login = _Login;
			m_Login = _Login;
			m_Password = password;
			foreach (UINode child in GetChilds())
			{
				if (child != m_Form)
					child.gameObject.SetActive(true);
			}
			m_Form.Remove();
			PokerLogin();
		})
		.OnFail((string _Error) =>
		{
			UIProcessing.DestroyInstance();
			ShowError(string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_CANT_CONNECT_TO_SERVER") : _Error);
		})
		.OnCancel((string _Error) =>
		{
			UIProcessing.DestroyInstance();
			ShowError(Language.Get("ERROR_CANT_CONNECT_TO_SERVER"));
		});
	}
}
