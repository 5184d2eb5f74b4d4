// The game's façade over the settings its sibling apps share (a native shared store on a phone): here only this app
// exists, so they are kept in this app's prefs (PlayerPrefsController) under a "MUTUAL_" prefix.
public static class MutualPlayerPrefs
{
	/// <summary>
	/// Every key reaches PlayerPrefsController as this prefix plus the name the accessor passes, so
	/// "AuthToken" is stored as "MUTUAL_AuthToken"; changing the prefix leaves values saved under
	/// the old one unread.
	/// </summary>
	private const string PREFIX = "MUTUAL_";

	/// <summary>
	/// Read helper behind the string getters below; _Default is handed through unchanged as the
	/// default for the prefixed key.
	/// </summary>
	private static string GetString(string _Key, string _Default)
	{
		return PlayerPrefsController.GetString(PREFIX + _Key, _Default);
	}

	private static void SetString(string _Key, string _Value)
	{
		// A null value is written as an empty string, so PlayerPrefsController is always given a
		// non-null value.
		PlayerPrefsController.SetString(PREFIX + _Key, _Value ?? string.Empty);
	}

	/// <summary>
	/// Int counterpart of GetString, used by the login bonus, feature switch and poker accessors.
	/// </summary>
	private static int GetInt(string _Key, int _Default)
	{
		return PlayerPrefsController.GetInt(PREFIX + _Key, _Default);
	}

	private static void SetInt(string _Key, int _Value)
	{
		PlayerPrefsController.SetInt(PREFIX + _Key, _Value);
	}

	// Login
	public static string GetAuthToken(string _Default) { return GetString("AuthToken", _Default); }
	/// <summary>
	/// Each getter and setter names its key on its own, so both methods of a pair must spell the
	/// key identically, or the setter writes a key the getter never reads.
	/// </summary>
	public static void SetAuthToken(string _Value) { SetString("AuthToken", _Value); }
	public static string GetLogin(string _Default) { return GetString("Login", _Default); }
	public static void SetLogin(string _Value) { SetString("Login", _Value); }
	public static string GetLoginType(string _Default) { return GetString("LoginType", _Default); }
	public static void SetLoginType(string _Value) { SetString("LoginType", _Value); }
	public static string GetPassword(string _Default) { return GetString("Password", _Default); }
	public static int GetUseBonus(int _Default) { return GetInt("UseBonus", _Default); }
	public static void SetUseBonus(int _Value) { SetInt("UseBonus", _Value); }

	// Settings
	public static float GetVolume(float _Default) { return PlayerPrefsController.GetFloat(PREFIX + "Volume", _Default); }
	public static void SetVolume(float _Value) { PlayerPrefsController.SetFloat(PREFIX + "Volume", _Value); }
	/// <summary>
	/// The feature switches are kept as ints, not bools; each getter returns the stored int as it
	/// is, with no range check, so callers decide which values mean on and off.
	/// </summary>
	public static int GetVREnabled(int _Default) { return GetInt("VREnabled", _Default); }
	public static void SetVREnabled(int _Value) { SetInt("VREnabled", _Value); }
	public static int GetEnableMultiview(int _Default) { return GetInt("EnableMultiview", _Default); }
	public static void SetEnableMultiview(int _Value) { SetInt("EnableMultiview", _Value); }
	public static int GetEnableFriendsOnlineStatuses(int _Default) { return GetInt("EnableFriendsOnlineStatuses", _Default); }
	public static void SetEnableFriendsOnlineStatuses(int _Value) { SetInt("EnableFriendsOnlineStatuses", _Value); }
	public static int GetEnableGifts(int _Default) { return GetInt("EnableGifts", _Default); }
	public static void SetEnableGifts(int _Value) { SetInt("EnableGifts", _Value); }
	public static int GetEnableVibration(int _Default) { return GetInt("EnableVibration", _Default); }
	public static void SetEnableVibration(int _Value) { SetInt("EnableVibration", _Value); }
	public static int GetEnableCardHints(int _Default) { return GetInt("EnableCardHints", _Default); }
	public static void SetEnableCardHints(int _Value) { SetInt("EnableCardHints", _Value); }

	// Poker
	public static int GetPokerTableFull(int _Default) { return GetInt("PokerTableFull", _Default); }
	public static void SetPokerTableFull(int _Value) { SetInt("PokerTableFull", _Value); }
	public static int GetPokerTableSeats(int _Default) { return GetInt("PokerTableSeats", _Default); }
	public static void SetPokerTableSeats(int _Value) { SetInt("PokerTableSeats", _Value); }
	public static int GetPokerTableSpeed(int _Default) { return GetInt("PokerTableSpeed", _Default); }
	public static void SetPokerTableSpeed(int _Value) { SetInt("PokerTableSpeed", _Value); }
	public static int GetPokerTableVIP(int _Default) { return GetInt("PokerTableVIP", _Default); }
	public static void SetPokerTableVIP(int _Value) { SetInt("PokerTableVIP", _Value); }
	public static int GetPokerTableDifficulty(int _Default) { return GetInt("PokerTableDifficulty", _Default); }
	public static void SetPokerTableDifficulty(int _Value) { SetInt("PokerTableDifficulty", _Value); }
	public static int GetPokerDeskCategory(int _Default) { return GetInt("PokerDeskCategory", _Default); }
	public static void SetPokerDeskCategory(int _Value) { SetInt("PokerDeskCategory", _Value); }

	// Once logged in, a phone drops the older per-app prefs kept for the first launch after the shared store came in;
	// no such older store exists on this machine, so there is nothing to drop.
	public static void DeleteFirstLaunchWithOldPrefs()
	{
		// It only logs, so any number of calls leave every stored value as it was.
		Print.Log("MutualPlayerPrefs: no old prefs to delete");
	}
}
