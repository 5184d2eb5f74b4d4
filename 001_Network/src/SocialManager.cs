using System;
using Promises;
using UnityEngine;

/// <summary>
/// Base of the social network the game signs in with. The social sign-in is cached: a pending or
/// successful one is shared by later calls until the session stops being valid.
/// </summary>
public abstract class SocialManager : MonoBehaviour
{
	private static SocialManager m_Instance;
	private Deferred<string> m_Login;

	public static SocialManager Instance
	{
		get { return m_Instance; }
		set { m_Instance = value; }
	}

	public abstract double Bonus { get; }

	public abstract string SocialName { get; }

	public abstract AccountType AccountType { get; }

	public abstract bool IsLoginValid { get; }

	public virtual void OpenUrl(string _Url, bool _NewTab)
	{
		Application.OpenURL(_Url);
	}

	public virtual void OnCreateAccount(Network.Packets.Login.ResponseArgs _Response) { }

	public abstract void ValidateLogin(Action<string, string> _Callback);

	/// <summary>
	/// Signs in to the social network; the result is the network's access token (or its error).
	/// </summary>
	public Deferred<string> Login()
	{
		if (m_Login == null || m_Login.IsFailed || (m_Login.IsResolved && !m_Login.IsSuccess) || (m_Login.IsSuccess && !IsLoginValid))
			m_Login = DoLogin();
		return m_Login;
	}

	/// <summary>
	/// Logs in to the game server with the social account.
	/// </summary>
	public Deferred<Network.Packets.Login.ResponseArgs> GameLogin()
	{
		return DoGameLogin();
	}

	public void Logout(bool _Quit)
	{
		m_Login = null;
		DoLogout(_Quit);
	}

	// The same invitation text as the SMS invite.
	public string GetInviteSocialText(string _Redeem)
	{
		return Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_SMS_TEXT"), _Redeem, AppConfig.LOCALIZED_TITLE_NAME);
	}

	protected abstract Deferred<string> DoLogin();

	protected abstract Deferred<Network.Packets.Login.ResponseArgs> DoGameLogin();

	protected abstract void DoLogout(bool _Quit);
}
