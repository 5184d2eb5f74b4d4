/*
 * Connects the game to Facebook through FacebookWrapper and FacebookManager events. It initializes
 * the SDK, logs in, gets the access token and user id, and sends them to the game server in a
 * LoginFacebook packet. Nearly every operation is a chain of Deferred promises that begins with
 * Init() or Login(). Several results (m_Me, m_Id, m_FriendsJson, m_InviteFriends and the
 * permission request) are cached in fields, so callers arriving while one is pending share it, and
 * a new request starts only after it resolves. Invited friends are remembered with expiry times in
 * PlayerPrefs under FACEBOOK_INVITED_FRIENDS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AltLinq;
using Network;
using Network.Packets;
using Prime31;
using Promises;
using UnityEngine;

public class FacebookSocialManager : FriendListProviderSocialManager, IScreenshotPublisher, IFriendsInviter, IFriendListProvider, ILoginInterfaceProvider {
    public const string FACEBOOK_API_VERSION = "v2.4";
    
    private Deferred<string> m_PublishPermissions;
    private Deferred<string> m_InviteFriends;
    private Deferred<object> m_Me;
    private Deferred<object> m_FriendsJson;
    private Deferred<string> m_Id;
    private Deferred<string> m_Token;
    private Deferred<string> m_UserFriendsPermissions;
    private Deferred m_Init;

    /// <summary>
    /// Maps a friend's picture URL to the time their invite cooldown ends. An entry whose time is
    /// not later than HWUtils.getTime() counts as not invited.
    /// </summary>
    private Dictionary<string, DateTime> m_InvitedFriends;
    public override double Bonus {
        get {
            return Account.instance.FBBonus;
        }
    }

    public override string SocialName {
        get { return "Facebook"; }
    }

    public override AccountType AccountType {
        get { return AccountType.Facebook; }
    }

    public override bool IsLoginValid {
        get { return FacebookWrapper.isSessionValid(); }
    }

    public override bool CanGetFriends {
        // Matches "user_friends" case-insensitively without trimming. GetTokenForPermissions
        // instead trims each entry and compares with exact case.
        get { return FacebookWrapper.getSessionPermissions().FindAll(delegate(object x) {
        return x.ToString().ToLower() == "user_friends";
    }).Any(); }
    }

    /// <summary>
    /// Does nothing when the saved string is empty. When the JSON is not an object, it logs an
    /// error and leaves the in-memory dictionary as it was; otherwise it rebuilds the dictionary
    /// from entries that have not yet expired.
    /// </summary>
    public override void LoadInvitedFriendsCache() {
        var invitedFriendsCache = PlayerPrefsController.GetString("FACEBOOK_INVITED_FRIENDS", string.Empty);
        if (!string.IsNullOrEmpty(invitedFriendsCache)) {
            object deserialized = MiniJSON.Deserialize(invitedFriendsCache);
            var _dictionary = deserialized as Dictionary<string, object>;
            if (_dictionary != null) {
                if (m_InvitedFriends == null) {
                    m_InvitedFriends = new Dictionary<string, DateTime>();
                } else {
                    m_InvitedFriends.Clear();
                }
                foreach (var item in _dictionary) {
                    var key = item.Key;
                    var value = DateTime.MinValue;
                    // A value that fails to parse leaves DateTime.MinValue, which is never later
                    // than now, so that entry is dropped.
                    DateTime.TryParse(item.Value.ToString(), out value);
                    if (value > HWUtils.getTime()) {
                        m_InvitedFriends.Add(key, value);
                    }
                }
            } else {
                Print.LogError("Cannot deserialize friends cache");
            }
        }
    }

    /// <summary>
    /// Looks friends up by picture URL rather than by Id. An expired entry is removed from memory
    /// only; PlayerPrefs keeps it until the next save rewrites the whole dictionary.
    /// </summary>
    public override bool FriendIsInvited(SocialFriend _Friend) {
        var _facebookFriend = _Friend as FacebookSocialFriend;
        if (_facebookFriend == null || m_InvitedFriends == null) {
            return false;
        }

        var value = DateTime.MinValue;
        var pictureUrl = _facebookFriend.PictureUrl;
        if (m_InvitedFriends.TryGetValue(pictureUrl, out value)) {
            if (value > HWUtils.getTime()) {
                return true;
            } else {
                m_InvitedFriends.Remove(pictureUrl);
                return false;
            }
        }
        return false;
    }

    public override void AddInvitedFriendToCache(SocialFriend _Friend) {
        var _facebookFriend = _Friend as FacebookSocialFriend;
        if (_facebookFriend == null) {
            return;
        }

        if (m_InvitedFriends == null) {
            m_InvitedFriends = new Dictionary<string, DateTime>();
        }

        var pictureUrl = _facebookFriend.PictureUrl;
        // An existing entry keeps its original expiry, so inviting again does not extend it. With
        // a timeout of 86400, a new entry expires one day after the current time.
        if (!m_InvitedFriends.ContainsKey(pictureUrl)) {
            m_InvitedFriends.Add(pictureUrl, HWUtils.getTime().AddSeconds((double) RemoteConfig.SocialInviteTimeout));
        }

        if (m_InvitedFriends == null || m_InvitedFriends.Count == 0) {
            return;
        }
        PlayerPrefsController.SetString("FACEBOOK_INVITED_FRIENDS", MiniJSON.Serialize(m_InvitedFriends));
        PlayerPrefsController.Save();
    }

    public override Promise DoInit() {
        return Init();
    }

    public override void OpenUrl(string _Url, bool _NewTab) {
        Application.OpenURL(_Url);
    }

    public override void OnCreateAccount(Network.Packets.Login.ResponseArgs _Response) {
        if (!string.IsNullOrEmpty(_Response.SocNetworkAvatar)) {
            GameManager.instance.UpdateAvatar(_Response.SocNetworkAvatar);
        }
    }

    /// <summary>
    /// Once Init resolves, this waits for either the session-opened or the login-failed event. Both
    /// handlers are detached when the promise resolves, so a later login attempt cannot resolve
    /// this one.
    /// </summary>
    protected override Deferred<string> DoLogin() {
        return Init().Then<string>(() => {
            var login = new Deferred<string>();
            Action<P31Error> p31fail = delegate (P31Error _Error) {
                // LoginErrorMessage turns a user cancel into the raw key USER_CANCELLED_LOGIN;
                // every other failure becomes the localized login error.
                login.Fail(LoginErrorMessage(_Error));
            };

            FacebookManager.sessionOpenedEvent += login.Success;
            FacebookManager.loginFailedEvent += p31fail;

            login.OnResolved(delegate () {
                FacebookManager.sessionOpenedEvent -= login.Success;
                FacebookManager.loginFailedEvent -= p31fail;
            });

            // The handlers are attached before the call, so an event raised during login() is not
            // missed.
            FacebookWrapper.login();
            return login;
        });
    }

    public override void ValidateLogin(Action<string, string> _Callback) {
        FacebookWrapper.validateAccessToken(_Callback);
    }

    protected override Deferred<Network.Packets.Login.ResponseArgs> DoGameLogin() {
        Account.instance.SetAuthData(string.Empty, AccountType.Facebook);
        string token = null;
        string userId = null;
        // Clearing m_Id makes GetId request "me" again, so an id cached from an earlier session is
        // not sent.
        m_Id = null;
        
        // The Then callbacks take no argument, so the token and id are captured into locals by
        // OnSuccess before the packet is built. Order: token, then id, then the server login
        // inside LoginManager.LoginConnect.
        return GetToken().OnSuccess((t) => token = t).Then<string>(GetId).OnSuccess((id) => userId = id).Then<Network.Packets.Login.ResponseArgs>(delegate () {
            return LoginManager.LoginConnect<Network.Packets.Login.ResponseArgs>(delegate () {
                var _LoginDeferred = new Deferred<Network.Packets.Login.ResponseArgs>();
                // The packet's success, fail and cancel callbacks resolve _LoginDeferred, which
                // becomes the result of the whole chain.
                GameClient.instance.Send(new LoginFacebook(
                    token,
                    userId,
                    _LoginDeferred.Success,
                    _LoginDeferred.Fail,
                    _LoginDeferred.Cancel
                ));
                return _LoginDeferred;
            });
        });
    }

    protected override void  DoLogout(bool _Quit) {
        // Only a logout that quits ends the Facebook session; any other logout leaves it open.
        if (!_Quit){
            return;
        }

        FacebookWrapper.logout();
    }

    /// <summary>
    /// Requests the user_friends permission, then the user id, then the invitable_friends Graph
    /// path with 120x120 pictures. The error text is built when the chain is created, with the
    /// current SocialName.
    /// </summary>
    private Deferred<object> GetFriendsJson() {
        var requestString = new StringBuilder();
        requestString.Append("me/invitable_friends?fields=name,id,picture.height(120).width(120),first_name,last_name");

        // While a request is pending it is reused; once resolved, the next call fetches a fresh
        // list.
        if (m_FriendsJson == null || m_FriendsJson.IsResolved) {
            var UserId = string.Empty;
            var CustomError = Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName);
            m_FriendsJson = GetPermissionsForUserFriends().Then<string>(GetId).OnSuccess((s) => UserId = s).Then<object>(delegate() {
                return GraphRequest(requestString.ToString(), CustomError);
            });
        }
        return m_FriendsJson;
    }

    public override Deferred<List<SocialFriend>> GetFriends() {
        object response = null;

        // The AddFacebookFriends packet is sent with the current access token without waiting for
        // its reply. Its success refreshes FriendManager if one exists, and its error is only
        // logged.
        return GetFriendsJson().OnSuccess((o) => response = o).Then<List<SocialFriend>>(delegate () {
            var fg = new Deferred<List<SocialFriend>>();
            GameClient.instance.Send(new AddFacebookFriends(
                FacebookWrapper.getAccessToken(),
                () => {
                    if (FriendManager.instance != null){
                        FriendManager.instance.RefreshFriends(false);
                    }
                }, 
                (_Error) => Print.LogError(_Error)
            ));

            var dictionary = (IDictionary) response;

            // Each entry must contain id, name, first_name, last_name and picture.data.url. If a
            // field is missing, the IDictionary indexer yields null and ToString throws.
            var data = ((IEnumerable) dictionary["data"]).OfType<object>();
            var friends = new List<FacebookSocialFriend>();
            foreach (var _entry in data) {
                var friend_entry = (IDictionary) _entry;
                var entry_id = friend_entry["id"].ToString();
                var entry_name = friend_entry["name"].ToString();
                var entry_first_name = friend_entry["first_name"].ToString();
                var entry_last_name = friend_entry["last_name"].ToString();
                var entry_picture = (IDictionary) friend_entry["picture"];
                var entry_picture_data = (IDictionary) entry_picture["data"];
                var entry_picture_url = entry_picture_data["url"].ToString();
                // InstalledApp is always false here, so GetFriendsWithoutApp keeps every friend
                // from this list.
                friends.Add(new FacebookSocialFriend(entry_name, entry_first_name, entry_last_name, entry_id, entry_picture_url, false));
            }
            fg.Success(
                friends.Cast<SocialFriend>().ToList()
            );
            return fg;
        });
    }

    public override int? InviteLimit { get { return 50; } }

    public override Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null) {
        Print.Log("FacebookSocialManager.InviteFriends _Redeem " + _Redeem + " _Friends " + (_Friends != null ? _Friends.Count : 0));

        // A call made while a dialog is pending returns the first call's promise, and its own
        // _Redeem and _Friends are ignored.
        if (m_InviteFriends == null || m_InviteFriends.IsResolved) {
            var userId = string.Empty;
            m_InviteFriends = Login()
                .Then<string>(GetId)
                .OnSuccess(s => userId = s)
                .Then<string>(delegate () {
                    var showDialog = new Deferred<string>();
                    var _params = new Dictionary<string, string> {
                        {"message", GetInviteSocialText(_Redeem)}, 
                        {"title", Language.Get("FRIENDS_LIST_DIALOG_INVITE")}
                    };
                    if (_Friends != null) {
                        // Only FacebookSocialFriend entries are kept, so ids "11" and "22" give
                        // to=11,22, and friends of other types are silently skipped.
                        _params["to"] = string.Join(",", _Friends.OfType<FacebookSocialFriend>().Select(friend => friend.Id.ToString()).ToArray());
                    }

                    Action<P31Error> p31fail = delegate (P31Error _Error) {
                        // An error with code 0 cancels the promise instead of failing it, so no
                        // error message reaches the caller.
                        if (_Error.code == 0) {
                            showDialog.Cancel(string.Empty);
                        } else {
                           showDialog.Fail(Language.Get("ERROR_INVITE_FACEBOOK"));
                        }
                    };

                    Action<string> completeDelegate = (url) => {
                        // The dialog counts as sent only when the returned URL contains "request".
                        // Any other URL cancels the promise and passes the URL along.
                        if (!url.Contains("request")) {
                            showDialog.Cancel(url);
                        } else {
                            showDialog.Success(url);
                        }
                    };

                    FacebookManager.dialogCompletedWithUrlEvent += completeDelegate;
                    FacebookManager.dialogFailedEvent += p31fail;

                    showDialog.OnResolved(delegate () {
                        FacebookManager.dialogCompletedWithUrlEvent-=completeDelegate;
                        FacebookManager.dialogFailedEvent -= p31fail;
                    });

                    FacebookWrapper.showDialog("apprequests", _params);
                    return showDialog;
                });
        }
        return m_InviteFriends;
    }

    /// <summary>
    /// Builds a new request when none exists or the last one failed. It also does so when Login()
    /// is not currently successful and the last attempt resolved. Otherwise, including while
    /// pending, the cached id is returned.
    /// </summary>
    private new Promises.Deferred<string> GetId() {
        if (m_Id == null || m_Id.IsFailed || (!Login().IsSuccess && m_Id.IsResolved)) {
            object userObject = null;
            // The id comes from the "id" field of the "me" object. The promise fails when that
            // object is not a dictionary or the field is missing or empty.
            m_Id = GetMe().OnSuccess(o => userObject = o).Then<string>(delegate () {
                var id = new Deferred<string>();
                var ht = userObject as IDictionary;
                if (ht == null) {
                    id.Fail("_UserObject isn't an IDictionary!");
                } else if (ht.Contains("id")) {
                    string _Id = ht["id"].ToString();
                    if (!string.IsNullOrEmpty(_Id)) {
                        id.Success(_Id);
                    } else {
                        id.Fail("ht[id] is null or empty: " + ht["id"]);
                    }
                } else {
                    id.Fail("ht[id] doesn't exist!");
                }
                return id;
            });
            m_Id.OnFail(() => Print.Log("m_Id fail"));
            m_Id.OnCancel(() => Print.Log("m_Id cancel"));
            m_Id.OnSuccess(id => Print.Log("m_Id Success " + id));
        }
        return m_Id;
    }


    /// <summary>
    /// Pending requests are shared, but a call after resolution sends a new "me" request. Lasting
    /// reuse of the id is handled by GetId's cache of m_Id.
    /// </summary>
    private Deferred<object> GetMe() {
        if (m_Me == null || m_Me.IsResolved) {
            m_Me = GraphRequest("me", Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"));
        }
        return m_Me;
    }


    private Deferred<string> GetPermissionsForUserFriends () {
        return GetTokenForPermissions(
            "user_friends",
            Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName),
            ref m_UserFriendsPermissions
        );
    }

    /// <summary>
    /// The ref parameter keeps the cached promise in the caller's field, for example
    /// m_UserFriendsPermissions. After login, the promise succeeds at once when the permission is
    /// already granted. Otherwise it asks for read reauthorization and resolves on the
    /// reauthorization events, failing with _CustomErrorm.
    /// </summary>
    private Deferred<string> GetTokenForPermissions(string _RequestPermission, string _CustomErrorm, ref Deferred<string> _Deferred) {
        if (_Deferred == null || _Deferred.IsResolved) {
            _Deferred = Login().Then<string>(delegate () {
                var GetPermissions = new Deferred<string>();

                var showGetPermissions = false;
                Print.LogError("Session permissions: ");
                foreach (var permission in FacebookWrapper.getSessionPermissions()) {
                    Print.LogError("'"+permission+"'");
                    if (((string)permission).Trim().Equals(_RequestPermission)) {
                        showGetPermissions = true;
                        GetPermissions.Success();
                        break;
                    }
                }

                if (!showGetPermissions) {
                    Action<P31Error> p31fail = _Error => GetPermissions.Fail(_CustomErrorm);

                    FacebookManager.reauthorizationSucceededEvent += GetPermissions.Success;
                    FacebookManager.reauthorizationFailedEvent += p31fail;

                    GetPermissions.OnResolved(delegate () {
                        FacebookManager.reauthorizationSucceededEvent -= GetPermissions.Success;
                        FacebookManager.reauthorizationFailedEvent -= p31fail;
                    });

                    FacebookWrapper.reauthorizeWithReadPermissions(new string[]{_RequestPermission});
                }

                return GetPermissions;
            });
        }
        return _Deferred;
    }

    /// <summary>
    /// For example, "me" becomes "/v2.4/me".
    /// </summary>
    private string GetGraphPathWithApiVersion(string path) {
        return string.Format("/{0}/{1}", FACEBOOK_API_VERSION, path);
    }


    /// <summary>
    /// Each call overwrites m_Token with a promise already resolved to the token read after login,
    /// so the token is never reused from an earlier call.
    /// </summary>
    private Deferred<string> GetToken() {
        return Login().Then<string>(() => {
            m_Token = new Deferred<string>();
            m_Token.Success(FacebookWrapper.getAccessToken());
            return m_Token;
        });
    }

    #region Init
    /// <summary>
    /// m_Init is never reset, so FacebookWrapper.init() runs once. The promise resolves right away,
    /// without waiting for any SDK callback.
    /// </summary>
    private Promise Init() {
        if (m_Init == null) {
            m_Init = new Deferred();
            FacebookWrapper.init();
            m_Init.Success();
            m_Init.OnSuccess(() => Print.Log("FacebookSocialManager.Init"));
        }
        return m_Init;
    }
    #endregion

    #region FriendList

    private Deferred<object> GraphRequest(string _Request, string _CustomError) {
        _Request = GetGraphPathWithApiVersion(_Request);
        return Login()
            .Then<object>(() => {
                var getGraph = new Deferred<object>();
                FacebookWrapper.graphRequest(_Request, 
                HTTPVerb.GET, (_Error, _Object) => {
                    Print.Log(_Error);
                    // An error string or a null result fails with the caller's localized message;
                    // the SDK's own error text is only logged.
                    if (!string.IsNullOrEmpty(_Error) || _Object == null) {
                        getGraph.Fail(_CustomError);
                    } else {
                        getGraph.Success(_Object);
                    }
                });
                return getGraph;
            });
    }
    #endregion

    #region Login
    private string LoginErrorMessage(P31Error _Error) {
        var message = Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK");
        // Code 2 or the cancel text returns the raw key rather than localized text, so a cancel
        // can be told apart from other login failures.
        if (_Error.code == 2 || _Error.ToString().Contains("User canceled log in.")) {
            message = "USER_CANCELLED_LOGIN";
        }
        return message;
    }

    private string LoginErrorMessage(string _Error) {
        var message = Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK");
        // This string version recognizes a cancel only by the substring "user cancel
        // authorization".
        if (_Error.Contains("user cancel authorization")) {
            message = "USER_CANCELLED_LOGIN";
        }
        return message;
    }
    #endregion

    /// <summary>
    /// Waits one frame, then runs the action if both it and this object are still non-null.
    /// </summary>
    private IEnumerator UpdateCoroutine(Action _Action){
        yield return null;

        if (this != null && _Action != null){
            _Action();
        }
    }

    public override UIStyle InviteFriendsIcon {
        get { return UIRender.GetStyle("friends_invite_dialog_button_fb_icon"); }
    }

    public override UIStyle InviteFriendsStyle {
        get { return UIRender.GetStyle("friends_invite_dialog_button_fb"); }
    }

    public override string InviteFriendsLabel {
        get { return "Facebook"; }
    }

    #region IScreenshotPublisher implementation

    /// <summary>
    /// After login, the screenshot is uploaded through ScreenshotManager, and a non-empty link
    /// opens a feed dialog with it as the picture. The promise succeeds as soon as the dialog is
    /// shown, not when the post is made. An empty link fails with no message.
    /// </summary>
    public Promise<string> UploadScreenshot (Texture2D _Screenshot) {
        var imageLink = string.Empty;
        return Login()
            .Then<string>(() => ScreenshotManager.instance.UploadScreenshot(_Screenshot))
            .OnSuccess(s => imageLink = s)
            .Then<string>(() => {
            var d = new Deferred<string>();
            if (!string.IsNullOrEmpty(imageLink)) {
                var message = string.Format(Language.Get("SCREENSHOT_DIALOG_FACEBOOK_TEXT"), Utility.GetDeviceName(), AppConfig.LOCALIZED_TITLE_NAME);
                var args = new Dictionary<string, string>();
                args.Add("name", Language.Get("SCREENSHOT_DIALOG_PERFECT_SCREENSHOT"));
                // The caption is a single space rather than empty.
                args.Add("caption", " ");
                args.Add("description", message);
                args.Add("picture", imageLink);
                FacebookWrapper.showDialog("feed", args);
                d.Success();
            } else {
                d.Fail();
            }
            return d;
        });
    }

    public string UploadScreenshotLabel {
        get { return Language.Get("SCREENSHOT_DIALOG_FACEBOOK_BUTTON_TEXT"); }
    }

    #endregion

    #region ILoginInterfaceProvider implementation

    public string LoginLabel {
        get { return Language.Get("LOGIN_FACEBOOK"); }
    }

    public string LoginIcon {
        get { return "button_login_facebook_icon"; }
    }

    public UIStyle LoginButton {
        get { return UIRender.GetStyle("button_login_facebook"); }
    }
    #endregion
}
