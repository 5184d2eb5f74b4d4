/// <summary>
/// Gives read and delete access to stored user preferences: login data, the auth token, the sound
/// volume, poker table filter choices, the login type, and switches for VR, VR speech language,
/// multiview, card hints, gifts, friends online statuses and vibration. Each value has a getter and
/// a matching Delete method, and the interface declares no setters. Numeric values are nullable, so
/// an implementation can report a setting with nothing stored. Several on/off options are typed as
/// int? rather than bool.
/// </summary>
public interface IMutualPlayerPrefs
{
	//=====================================
	// LOGIN SETTINGS
	//=====================================
	int? BonusEarned { get; }

	void DeleteBonusEarned();

	string AuthToken { get; }

	void DeleteAuthToken();

	string Login { get; }

	void DeleteLogin();

	string Password { get; }

	void DeletePassword();

	//================================================
	// SETTINGS
	//================================================

	// Sound volume setting value
	float? Volume { get; }

	void DeleteVolume();

	//================================================
	// POKER
	//================================================
	int? PokerTableSeats { get; }

	void DeletePokerTableSeats();

	int? PokerTableSpeed { get; }

	void DeletePokerTableSpeed();

	int? PokerTableFull { get; }

	void DeletePokerTableFull();

	int? PokerTableDifficulty { get; }

	void DeletePokerTableDifficulty();

	int? PokerDeskCategory { get; }

	void DeletePokerDeskCategory();

	int? PokerTableVIP { get; }

	void DeletePokerTableVIP();

	int? LoginType { get; }

	void DeleteLoginType();

	string VRSpeechLanguage { get; }

	void DeleteVRSpeechLanguage();

	int? VREnabled { get; }

	void DeleteVREnabled();

	int? EnableMultiview { get; }

	void DeleteEnableMultiview();

	int? EnableCardHints { get; }

	void DeleteEnableCardHints();

	int? EnableGifts { get; }
	void DeleteEnableGifts();
	int? EnableFriendsOnlineStatuses { get; }
	void DeleteEnableFriendsOnlineStatuses();

	//================================================
	// SETTINGS_NOTIFICATIONS
	//================================================
	int? EnableVibration { get; }
	void DeleteEnableVibration();
}
