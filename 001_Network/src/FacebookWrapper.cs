using System;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Thin interface for Facebook interaction inside Unity, so calls into the native Facebook plugin
/// only need to change in this single class.
/// </summary>
public class FacebookWrapper {
	
	public static void init() {
		FacebookAndroid.init( true);
	}

	/// <summary>
	/// Logs the current user out of his/her facebook account
	/// </summary>
	public static void logout() {
		FacebookAndroid.logout();
	}

	public static string getAccessToken()
	{
			return FacebookAndroid.getAccessToken();
	}
	
	public static bool isSessionValid()
	{
			return FacebookAndroid.isSessionValid();
	}
	
	
	/// <summary>
	/// Logs the user in with the read permissions from the remote config, falling back to email and user_friends.
	/// Call this method to prompt the login screen.
	/// </summary>
	public static void login() {
		// The remote list is used only if it has at least one non-empty entry, so a remote list of
		// {"", ""} falls back to the two defaults.
		string[] permissions = RemoteConfig.FBReadPermissionList != null && Utility.RemoveEmptyStrings( RemoteConfig.FBReadPermissionList).Length > 0 ? RemoteConfig.FBReadPermissionList : new[] { "email", "user_friends" };
		// The remote list chosen above can still hold empty entries beside valid ones, so they are
		// stripped again before use.
		permissions = Utility.RemoveEmptyStrings( permissions);
			//No valid local session: prompt the login screen.
			if ( !isSessionValid())
				FacebookAndroid.loginWithReadPermissions( permissions);
			else{//Checking the session on the game server. If it is not valid there, log in again.
				// A session that is valid locally can still be rejected by the game server; in
				// that case the login screen is shown with the same permissions.
				Facebook.instance.checkSessionValidityOnServer( (isValid) => {
					Print.LogError("Facebook session is valid on server " + isValid);
					if ( isValid){
						FacebookManager.instance.sessionOpened( getAccessToken());
					}						
					else FacebookAndroid.loginWithReadPermissions( permissions);
				});
			}
	}


	/// <summary>
	/// Gets all the current session permissions.
	/// </summary>
	public static List<object> getSessionPermissions()
	{
			return FacebookAndroid.getSessionPermissions();
	}
	
	public static void reauthorizeWithReadPermissions( string[] _Permissions) {
		// Remote write permissions come first, then the requested ones, with empty entries
		// dropped; for example remote {"a"} plus {"b", ""} gives {"a", "b"}.
		string[] permissions = RemoteConfig.FBWritePermissionList != null && RemoteConfig.FBWritePermissionList.Length > 0 ? RemoteConfig.FBWritePermissionList : new string[0];
		permissions = Utility.Concat( permissions, _Permissions);
			FacebookAndroid.reauthorizeWithReadPermissions( Utility.RemoveEmptyStrings( permissions));
	}


	/// <summary>
	/// Invokes the callback with empty results.
	/// </summary>
	public static void validateAccessToken( Action<string,string> _Callback) {
		Print.Log( "FacebookWrapper.validateAccessToken");
			if ( _Callback != null)
				_Callback( string.Empty, string.Empty);
	}		


	public static void showDialog( string _DialogType, Dictionary<string,string> _Parameters, Action<string> _CompletionHandler = null) {
		Print.Log( "FacebookWrapper.showDialog _DialogType " + _DialogType + " _Parameters " + _Parameters);
			// A null parameter set is sent as an empty dictionary, and the completion handler is
			// never invoked here.
			FacebookAndroid.showDialog( _DialogType, _Parameters ?? new Dictionary<string, string>());
	}
	
	
	public static void graphRequest( string path, HTTPVerb verb, Action<string,object> completionHandler) {
		// Passes null parameters to the full overload.
		FacebookWrapper.graphRequest( path, verb, null, completionHandler);
	}


	public static void graphRequest( string path, HTTPVerb verb, Dictionary<string,object> parameters, Action<string,object> completionHandler) {
			Facebook.instance.graphRequest( path, verb, parameters, completionHandler);
	}
	
	public static void post( string path, Dictionary<string, object> parameters, Action<string, object> completionHandler) {
			((P31RestKit)Facebook.instance).post( path, parameters, completionHandler);
	}
	
}
