using System;
using Network.Packets;
using Promises;

// Logs the player in: connects GameClient when needed, sends the login packet, hands the reply to
// Account.DoLogin and then resolves the promise the login menu waits on.
public class LoginManager
{
    public enum LoginWorkflow
    {
        Manual,     // the login form only
        Auto,       // the form, and a login with the saved token at once
        OnlyAuto    // no form: the saved token or nothing
    }

    private static LoginManager m_Instance = null;

    public static LoginManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new LoginManager();
            return m_Instance;
        }
    }

    // Auto-login needs it allowed (signing out turns it off) and a saved token; builds without a
    // login form of their own (Tango) never show the form.
    public LoginWorkflow Workflow
    {
        get
        {
            if (!Account.AutoLogin || string.IsNullOrEmpty(Account.instance.AuthToken))
                return LoginWorkflow.Manual;
            return AppConfig.IS_TANGO ? LoginWorkflow.OnlyAuto : LoginWorkflow.Auto;
        }
    }

    public Promise<Login.ResponseArgs> AutoLogin()
    {
        string token = Account.instance.AuthToken;
        return DoLogin(_Deferred => new LoginToken(token, _Deferred.Success, _Deferred.Fail, _Deferred.Cancel));
    }

    public Promise<Login.ResponseArgs> PokerLogin(string _Login, string _Password)
    {
        Account.instance.Login = _Login;
        Account.instance.SetAuthData(string.Empty, AccountType.Roulette);
        return DoLogin(_Deferred => new Login(_Login, _Password, _Deferred.Success, _Deferred.Fail, _Deferred.Cancel));
    }

    // A returning guest sends the guest login the server gave last time, so it gets the same account.
    public Promise<Login.ResponseArgs> GuestLogin()
    {
        string nick = Account.instance.LoginType == AccountType.Guest ? Account.instance.Login : null;
        Account.instance.SetAuthData(string.Empty, AccountType.Guest);
        return DoLogin(_Deferred => new LoginGuest(nick ?? string.Empty, _Deferred.Success, _Deferred.Fail, _Deferred.Cancel));
    }

    // The social network signs in first (the stand-in refuses), then the game server login.
    public Promise<Login.ResponseArgs> SocialLogin()
    {
        return Accept(SocialManager.Instance.GameLogin());
    }

    // Sends the login once GameClient is connected, connecting first when it is not. A connection
    // that cannot be made cancels the login.
    public static Deferred<T> LoginConnect<T>(Func<Deferred<T>> _Send)
    {
        if (GameClient.instance.IsConnected)
            return _Send();

        Deferred connected = new Deferred();
        ConnectionSuccessEventHandler onSuccess = null;
        ConnectionFailedEventHandler onFailed = null;
        onSuccess = () =>
        {
            EventSink.ConnectionSuccess -= onSuccess;
            EventSink.ConnectionFailed -= onFailed;
            connected.Success();
        };
        onFailed = () =>
        {
            EventSink.ConnectionSuccess -= onSuccess;
            EventSink.ConnectionFailed -= onFailed;
            connected.Cancel();
        };
        EventSink.ConnectionSuccess += onSuccess;
        EventSink.ConnectionFailed += onFailed;

        GameClient.instance.Connect(false);
        return connected.Then<T>(() => _Send());
    }

    // The account takes the reply before the promise resolves, so the menu's handlers find the
    // player logged in.
    private Promise<Login.ResponseArgs> DoLogin(Func<Deferred<Login.ResponseArgs>, LoginBase> _Packet)
    {
        return Accept(LoginConnect<Login.ResponseArgs>(() =>
        {
            Deferred<Login.ResponseArgs> login = new Deferred<Login.ResponseArgs>();
            GameClient.instance.Send(_Packet(login));
            return login;
        }));
    }

    private Promise<Login.ResponseArgs> Accept(Promise<Login.ResponseArgs> _Login)
    {
        Deferred<Login.ResponseArgs> result = new Deferred<Login.ResponseArgs>();

        _Login.OnSuccess((Login.ResponseArgs _Response) =>
        {
            try
            {
                Account.instance.DoLogin(_Response);
            }
            catch (Exception e)
            {
                Print.LogException(e);
                result.Fail(e.Message);
                return;
            }
            result.Success(_Response);
        })
        .OnFail((string _Error) => result.Fail(_Error))
        .OnCancel((string _Error) => result.Cancel(_Error));

        return result;
    }
}
