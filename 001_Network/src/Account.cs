/// <summary>
/// Object for store client account.
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Linq;
using System.Globalization;
using Network.Packets;
using Object = UnityEngine.Object;


/// <summary>
/// Per-player account state kept as a lazily created singleton. Settings are cached in fields and
/// persisted through PlayerPrefsController or MutualPlayerPrefs, so each setter writes storage
/// before or while updating its field. Construction restores the login type and auth token,
/// possibly from login data shared by other apps. DoLogin then fills player data from the server
/// response and reloads the remaining settings, and DoLogout clears them.
/// </summary>
public class Account
{
	#region Static

	public const int SECONDS_IN_DAY = 86400;

	private static Account m_instance;

	private static readonly string BLACKJACK_TUTORIAL_PASSED = "BlackjackTutorialPassed";
	private static readonly string ENABLE_BLACKJACK_RAISE = "EnableBlackjackRaise";
	private static readonly string LOGIN_COUNTER_KEY = "LoginCounter";
	private static readonly string ENABLE_BLOCK_CHAT_KEY = "EnableBlockChat";

	private static readonly string MULTIPLAY_TOGGLE_KEY = "MultiPlayToggle";
	private static readonly string ROULETTE_TYPE_CHOOSE_KEY = "RouletteTypeChoose";
	private static readonly string ROULETTE_CATEGORY_ID_KEY = "RouletteCategoryID";
	private static readonly string BLACKJACK_CATEGORY_ID_KEY = "BlackjackCategoryID";
	private static readonly string ROULETTE_TABLE_FULL = "FullTableToggle";
	private static readonly string ROULETTE_TABLE_EMPTY = "EmptyTableToggle";
	private static readonly string AUTOLOGIN_KEY = "Autologin";
	private static readonly string STARUP_DATE_KEY = "STARUP_DATE_KEY";
	private static readonly string FIRST_LOGIN_KEY = "FirstLoginKey";
	
	private static readonly string POKER_TABLE_EMPTY = "POKER_TABLE_EMPTY";

	private static readonly string ENABLE_VIP_SKIN_KEY = "ENABLE_VIP_SKIN_KEY";

	private static readonly string RATEME_MAXAMOUNT_KEY = "RATEME_MAXAMOUNT";
	private static readonly string RATEME_AVAIBLE_KEY = "RATEME_AVAIBLE";
	private static readonly string RATEME_LAST_ASK_DATE = "RATEME_LAST_ASK_DATE";
	private static readonly string RATEME_SHOW_NUM_KEY = "RATEME_SHOW_NUM_KEY";

	private static readonly string POKER_RATEME_MAX_USER_MONEY_KEY = "POKER_RATEME_MAX_USER_MONEY";
	private static readonly string POKER_RATEME_COUNT_KEY = "POKER_RATEME_COUNT";
	private static readonly string BLACKJACK_RATEME_ENABLED_KEY = "BLACKJACK_RATEME_ENABLED";
	private static readonly string BLACKJACK_RATEME_MAX_USER_MONEY_KEY = "BLACKJACK_RATEME_MAX_USER_MONEY";

	private static readonly string LAST_UID_KEY = "LAST_UID";
	
	private static readonly string POKER_NOVICE_KEY = "POKER_NOVICE_KEY";

	private static readonly string HAS_PURCHASES_KEY = "HAS_PURCHASES_KEY";
	
	/// <summary>
	/// Created on first access; the constructor reads the stored login type and token and
	/// subscribes to the EventSink events, so the first touch of this property has those side
	/// effects.
	/// </summary>
	public static Account instance {
		get {
			if (m_instance == null) {
				m_instance = new Account();
			}
			return m_instance;
		}
	}

	public static WebPlatform WebPlatform { get; set; }

	public static string WebToken { get; set; }
	#endregion
	
	#region Poker
	
	/// <summary>
	/// Tri-state per player: null until a value has been stored under the key combined with ID.
	/// Storage is inverted, with true written as 0 and false as 1, so the getter's "== 0" matches
	/// the setter. Assigning null stores nothing.
	/// </summary>
	public bool? PokerNovice {
		get {
			var key = Utility.CombineKey(POKER_NOVICE_KEY, ID.ToString());
			
			if (!PlayerPrefsController.HasKey(key))
				return null;
			
			return PlayerPrefsController.GetInt(key, 0) == 0;
		}
		set {
			if(value != null)
				PlayerPrefsController.SetInt(Utility.CombineKey(POKER_NOVICE_KEY, ID.ToString()), value.Value ? 0 : 1);
		}
	}
	
	/// <summary>
	/// Keyed per player ID; a missing key reads as false. Like PokerNovice, true is stored as 0.
	/// </summary>
	public bool HasPurchases {
		get {
			var key = Utility.CombineKey(HAS_PURCHASES_KEY, ID.ToString());
			return PlayerPrefsController.HasKey(key) ? PlayerPrefsController.GetInt(key, 0) == 0 : false;
		}
		set {
			PlayerPrefsController.SetInt(Utility.CombineKey(HAS_PURCHASES_KEY, ID.ToString()), value ? 0 : 1);
		}
	}

	/// <summary>
	/// A missing key or a stored string that will not parse as a double reads as 0.
	/// </summary>
	public double PokerMaxUserMoney {
		get {
			double result;

			if (double.TryParse(PlayerPrefsController.GetString(POKER_RATEME_MAX_USER_MONEY_KEY, 0.ToString()),
			                    NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;

			return 0;
		}
		set { PlayerPrefsController.SetString(POKER_RATEME_MAX_USER_MONEY_KEY, value.ToString()); }
	}

	/// <summary>
	/// Inverted encoding with default 0, so the prompt counts as enabled until false (1) is stored.
	/// </summary>
	public bool PokerRateMeEnabled {
		get { return PlayerPrefsController.GetInt(POKER_RATEME_COUNT_KEY, 0) == 0; }
		set { PlayerPrefsController.SetInt(POKER_RATEME_COUNT_KEY, value ? 0 : 1); }
	}

	/// <summary>
	/// Unlike the poker flag, this uses 1 for enabled and defaults to 1.
	/// </summary>
	public bool RouletteRateMeEnabled {
		get { return PlayerPrefsController.GetInt(RATEME_AVAIBLE_KEY, 1) != 0; }
		set { PlayerPrefsController.SetInt(RATEME_AVAIBLE_KEY, value ? 1 : 0); }
	}

	/// <summary>
	/// Highest balance recorded for the roulette rate prompt. TryChangeRouletteMaxAmount only ever
	/// raises it; parse failure reads as 0.
	/// </summary>
	public double RouletteMaxAmount {
		get {
			double result;
			return double.TryParse(PlayerPrefsController.GetString(RATEME_MAXAMOUNT_KEY, 0.ToString()),
			                       NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
		}
		set { PlayerPrefsController.SetString(RATEME_MAXAMOUNT_KEY, value.ToString()); }
	}

	public bool BlackjackRateMeEnabled {
		get { return PlayerPrefsController.GetInt(BLACKJACK_RATEME_ENABLED_KEY, 1) != 0; }
		set { PlayerPrefsController.SetInt(BLACKJACK_RATEME_ENABLED_KEY, value ? 1 : 0); }
	}

	public double BlackjackMaxUserMoney {
		get {
			double result;

			if (double.TryParse(PlayerPrefsController.GetString(BLACKJACK_RATEME_MAX_USER_MONEY_KEY, 0.ToString()),
			                    NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;

			return 0;
		}
		set { PlayerPrefsController.SetString(BLACKJACK_RATEME_MAX_USER_MONEY_KEY, value.ToString()); }
	}

	/// <summary>
	/// With nothing stored, this falls back to the 1970-01-01 value from InitTime.
	/// </summary>
	public DateTime RouletteLastRateMeShowTime {
		get { return DateTime.Parse(PlayerPrefsController.GetString(RATEME_LAST_ASK_DATE, InitTime().ToString())); }
		set { PlayerPrefsController.SetString(RATEME_LAST_ASK_DATE, value.ToString()); }
	}

	public int RouletteRateMeShowCount {
		get { return PlayerPrefsController.GetInt(RATEME_SHOW_NUM_KEY, 0); }
		set { PlayerPrefsController.SetInt(RATEME_SHOW_NUM_KEY, value); }
	}

	/// <summary>
	/// Per-player date written with the invariant culture. A missing key parses DateTime.Now, and a
	/// parse exception also yields now. DoLogin sets it on the player's first login.
	/// </summary>
	public DateTime StartUpDate {
		get {
			try {
				return DateTime.Parse(PlayerPrefsController.GetString(Utility.CombineKey(STARUP_DATE_KEY, ID.ToString()), DateTime.Now.ToString()), CultureInfo.InvariantCulture);
			} catch {
				return DateTime.Now;
			}
		}
		set {
			PlayerPrefsController.SetString(Utility.CombineKey(STARUP_DATE_KEY, ID.ToString()), value.ToString(CultureInfo.InvariantCulture));
		}
	}
	
	/// <summary>
	/// Static and not per player; a missing key (default 1) means auto-login is on.
	/// </summary>
	public static bool AutoLogin {
		get { return PlayerPrefsController.GetInt(AUTOLOGIN_KEY, 1) == 1; }
		set { PlayerPrefsController.SetInt(AUTOLOGIN_KEY, value ? 1 : 0);}
	}

	public PushTokenType PushTokenType {
		get { return m_PushTokenType; }
		set { m_PushTokenType = value; }
	}

	/// <summary>
	/// Shared storage is written only when the value actually changes; the field is assigned either
	/// way.
	/// </summary>
	public bool UseBonus {
		get {
			return m_UseBonus;
		}
		set {
			if (m_UseBonus != value) {
				MutualPlayerPrefs.SetUseBonus(value ? 1 : 0);
			}
			m_UseBonus = value;
		}
	}

	#endregion
	
	#region Login

	/// <summary>
	/// Type of account.
	/// </summary>
	private AccountType m_Type = AccountType.Guest;

	/// <summary>
	/// Switch type of account.
	/// </summary>
	public AccountType LoginType {
		get {
			return m_Type;
		}
		// Persists the enum name as a string, which the constructor later reads back with
		// Enum.Parse.
		private set {
			MutualPlayerPrefs.SetLoginType(value.ToString());
			m_Type = value;
		}
	}

	/// <summary>
	/// Player info.
	/// </summary>
	public PlayerInfo Info { get; set; }

	/// <summary>
	/// Value of maximal available lottery win.
	/// This take by biggest bank of games.
	/// </summary>
	public double MaxLotteryWin { get; set; }

	/// <summary>
	/// Player's ID.
	/// </summary>
	public ulong ID {
		// Falls back to PlayerInfo.INVALID_ID while Info is null (before DoLogin or after
		// DoLogout), so per-player keys built from ID point at that shared invalid slot at those
		// times.
		get {
			if (Info != null) {
				return Info.ID;
			}
			return PlayerInfo.INVALID_ID;
		}
	}

	/// <summary>
	/// Player's buyins through categories with index
	/// </summary>
	public Buyin[] Buyins { get; set; }

	private ABTest m_ABTest = ABTest.Default;

	public ABTest ABTest {
		get { return m_ABTest; }
		set { m_ABTest = value; }
	}

	#endregion

	#region Categories

	/// <summary>
	/// Replaced wholesale in DoLogin with the server's categories and reset in DoLogout; the
	/// category lookups below all delegate to it.
	/// </summary>
	private DeskCategoriesGroup m_DeskCategoriesGroup = new DeskCategoriesGroup();

	public Hashtable RouletteCategories { get { return m_DeskCategoriesGroup.RouletteCategories; } }
	public Hashtable BlackjackCategories {
		get { return m_DeskCategoriesGroup.BlackjackCategories; }
		set { m_DeskCategoriesGroup.BlackjackCategories = value; }
	}

	/// <summary>
	/// Desk's types
	/// </summary>
	public DeskType[] PokerDeskTypes { get { return m_DeskCategoriesGroup.PokerDeskTypes; } }

	public string GetDeskBetsStringByCategoryID(GameID _GameID, int _CategoryID)
	{
		return m_DeskCategoriesGroup.GetBetsStringByCategoryID(_GameID, _CategoryID);
	}

	/// <summary>
	/// Returns the highest category the given amount qualifies for, as decided by
	/// DeskCategoriesGroup; UpdatePersonalArguments feeds it the player's balance.
	/// </summary>
	public int GetMaxAvailableDeskCategoryID(GameID _GameID, double _Amount)
	{
		return m_DeskCategoriesGroup.GetMaxAvailableForAmount(_GameID, _Amount);
	}

	/// <summary>
	/// List of available games
	/// </summary>
	public GameInfo[] Games { get; private set; }
	
	/// <summary>
	/// List of available sitNGo tournraments desk type
	/// </summary>
	public SitNGoTournamentDeskType[] SitNGoTournamentDeskTypes { get; private set; }
	
	/// <summary>
	/// List of available shootout tournraments desk type
	/// </summary>
	public ShootoutTournamentDeskType[] ShootoutTournamentDeskTypes {
		get; private set;
	}
	
	public DailyBonusInfo DailyBonusInfo { get; set; }

	/// <summary>
	/// When VIP is supported, empty tables are always shown and the setter ignores assignments.
	/// Otherwise the value is stored under the poker or roulette key; for other games only the
	/// field changes.
	/// </summary>
	public bool ShowEmptyTables {
		get { return AppConfig.SUPPORT_VIP || m_ShowEmptyTables; }
		set {
			if (!AppConfig.SUPPORT_VIP) {
				if (AppConfig.IS_POKER) {
					PlayerPrefsController.SetInt(POKER_TABLE_EMPTY, value ? 1 : 0);
				} else if (AppConfig.IS_ROULETTE) {
					PlayerPrefsController.SetInt(ROULETTE_TABLE_EMPTY, value ? 1 : 0);
				}
				
				m_ShowEmptyTables = value;
			}
		}
	}

	public RouletteType RouletteTypeChoose {
		get { return m_RouletteTypeChoose; }
		set {
			PlayerPrefsController.SetString(ROULETTE_TYPE_CHOOSE_KEY, value.ToString());
			m_RouletteTypeChoose = value;
		}
	}

	private int m_RouletteCategoryID = Category.INVALID_ID;
	private int m_BlackjackCategoryID= Category.INVALID_ID;

	private int BlackjackCategoryID
	{
		get { return m_BlackjackCategoryID; }
		set
		{
			PlayerPrefsController.SetInt(BLACKJACK_CATEGORY_ID_KEY, value);
			m_BlackjackCategoryID = value;
		}
	}

	private int RouletteCategoryID
	{
		get { return m_RouletteCategoryID; }
		set
		{
			PlayerPrefsController.SetInt(ROULETTE_CATEGORY_ID_KEY, value);
			m_RouletteCategoryID = value;
		}
	}
	

	/// <summary>
	/// Show/Hide tables with zero bets?
	/// </summary>
	private bool m_ShowEmptyTables = true;

	/// <summary>
	/// Games other than poker, roulette and blackjack read as category 0.
	/// </summary>
	public int GetDeskCategoryID(GameID _GameID)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				return PokerDeskCategoryID;

			case GameID.ROULETTE:
				return RouletteCategoryID;

			case GameID.BLACKJACK:
				return BlackjackCategoryID;

			default:
				return 0;
		}
	}

	/// <summary>
	/// Other games are ignored; each branch persists through its property setter.
	/// </summary>
	public void SetDeskCategoryID(GameID _GameID, int _CategoryID)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				PokerDeskCategoryID = _CategoryID;
				break;

			case GameID.ROULETTE:
				RouletteCategoryID = _CategoryID;
				break;

			case GameID.BLACKJACK:
				BlackjackCategoryID = _CategoryID;
				break;
		}
	}

	private int m_MaxPlayedRouletteDeskCategoryID = Category.INVALID_ID;
	private int m_MaxPlayedPokerDeskCategoryID = DeskType.INVALID_ID;
	private int m_MaxPlayedBlackjackCategoryID = Category.INVALID_ID;

	/// <summary>
	/// Other games read as 0.
	/// </summary>
	public int GetMaxPlayedDeskCategoryID(GameID _GameID)
	{
		switch(_GameID)
		{
		case GameID.POKER:
			return MaxPlayedPokerDeskCategoryID;

		case GameID.ROULETTE:
			return MaxPlayedRouletteCategoryID;

		case GameID.BLACKJACK:
			return MaxPlayedBlackjackCategoryID;
		}

		return 0;
	}

    /// <summary>
    /// Converts the buy-in to a category ID for that game, then goes through the int overload,
    /// which only ever raises the stored maximum. GameID.INVALID is ignored.
    /// </summary>
    public void SetMaxPlayedDeskCategoryID(GameID _GameID, Buyin _BuyIn)
    {
        if (_GameID == GameID.INVALID)
        {
            return;
        }

        var categoryID = m_DeskCategoriesGroup.GetCategoryIDByBuyIn(_GameID, _BuyIn);
        Print.Log(string.Format("[Account] -> SetMaxPlayedDeskCategorID _GameID = {0}, CategoryID = {1}", _GameID, categoryID));
        instance.SetMaxPlayedDeskCategoryID(_GameID, categoryID);
    }

	public void SetMaxPlayedDeskCategoryID(GameID _GameID, int _CategoryID)
	{
		switch(_GameID)
		{
		case GameID.POKER:
			MaxPlayedPokerDeskCategoryID = _CategoryID;
			break;

		case GameID.ROULETTE:
			MaxPlayedRouletteCategoryID = _CategoryID;
			break;

		case GameID.BLACKJACK:
			MaxPlayedBlackjackCategoryID = _CategoryID;
			break;
		}
	}

	/// <summary>
	/// Monotonic: values not greater than the current maximum are dropped without touching storage.
	/// For example, with 3 stored, assigning 2 does nothing, while 5 writes and caches 5. The
	/// storage key embeds the player ID.
	/// </summary>
	private int MaxPlayedBlackjackCategoryID
	{
		get{return m_MaxPlayedBlackjackCategoryID;}
		set
		{
			if(value > m_MaxPlayedBlackjackCategoryID)
			{
				PlayerPrefsController.SetInt(MaxPlayedBlackjackCategoryIDKey, value);
				m_MaxPlayedBlackjackCategoryID = value;
			}
		}
	}

	/// <summary>
	/// Same only-increase rule as the blackjack maximum, under a per-player roulette key.
	/// </summary>
	private int MaxPlayedRouletteCategoryID
	{
		get{return m_MaxPlayedRouletteDeskCategoryID;}
		set
		{
			if(value > m_MaxPlayedRouletteDeskCategoryID)
			{
				PlayerPrefsController.SetInt(MaxPlayedRouletteCategoryIDKey, value);
				m_MaxPlayedRouletteDeskCategoryID = value;
			}
		}
	}
	
	/// <summary>
	/// Same only-increase rule, starting from DeskType.INVALID_ID rather than Category.INVALID_ID.
	/// </summary>
	private int MaxPlayedPokerDeskCategoryID
	{
		get { return m_MaxPlayedPokerDeskCategoryID; }
		set
		{
			if (value > m_MaxPlayedPokerDeskCategoryID)
			{
				PlayerPrefsController.SetInt(MaxPlayedPokerCategoryIDKey, value);
				m_MaxPlayedPokerDeskCategoryID = value;
			}
		}
	}

	#endregion

	#region Marathon daily bonus

	private MarathonDailyBonus m_MarathnDailyBonus = new MarathonDailyBonus();

	public MarathonDailyBonus MarathonDailyBonus
	{
		get { return m_MarathnDailyBonus; }
	}

	#endregion

	#region Additional data
	public double LotteryPrize { get; set; }
	public double FBBonus { get; set; }
	#endregion

	#region
	public UINodeObserver DialogHolder {
		get {
			return m_DialogHolder;
		}
	}

	private UINodeObserver m_DialogHolder;
	#endregion

	public AccountStatus Status
	{
		get { return m_Status; }
		set
		{
			m_Status = value;
		}
	}

	private AccountStatus m_Status;

	#region Poker
	
	public LevelInfo[] LevelTables { get; set; }

	/// <summary>
	/// Indexes PokerDeskTypes directly by the stored category, so that ID must stay within the
	/// array bounds.
	/// </summary>
	public DeskType CurrentPokerDeskCategory { get { return PokerDeskTypes[PokerDeskCategoryID]; } }

	private int m_PokerDeskCategory = 0;

	private int PokerDeskCategoryID
	{
		get{return m_PokerDeskCategory;}
		set
		{
			MutualPlayerPrefs.SetPokerDeskCategory(value);
			m_PokerDeskCategory = value;
		}
	}

	/// <summary>
	/// Default seats for MTT and One6One
	/// Max - 9, Min - 2
	/// </summary>
	private PokerTableSeats m_PokerTableSeats;
	
	public PokerTableSeats PokerTableSeats
	{
		get{ return m_PokerTableSeats;}
		set
		{
			MutualPlayerPrefs.SetPokerTableSeats((int)value);
			m_PokerTableSeats = value;
		}
	}

	/// <summary>
	/// Default speed for MTT and One6One
	/// Normal - default value, Turbo - release earlier
	/// </summary>
	private PokerTableSpeed m_PokerTableSpeed;

	public PokerTableSpeed PokerTableSpeed
	{
		get { return m_PokerTableSpeed; }
		set
		{
			MutualPlayerPrefs.SetPokerTableSpeed((int)value);
			m_PokerTableSpeed = value;
		}
	}

	/// <summary>
	/// VIP table contains 3 seats only for sng and 2 for real
	/// </summary>
	private PokerTableVIP m_PokerTableVIP;

	/// <summary>
	/// The setter is private; callers go through TrySetPokerTableVIP, and DoLogin forces
	/// DoNotShowVIP for non-VIP players.
	/// </summary>
	public PokerTableVIP PokerTableVIP
	{
		get { return m_PokerTableVIP; }
		private set
		{
			MutualPlayerPrefs.SetPokerTableVIP((int)value);
			m_PokerTableVIP = value;
		}
	}

	/// <summary>
	/// DoNotShowVIP is always accepted. Any other choice is accepted only when EnableVip holds,
	/// i.e. VIP is supported and the player is VIP. Returns whether the value was stored.
	/// </summary>
	public bool TrySetPokerTableVIP(PokerTableVIP _Value)
	{
		if(_Value == PokerTableVIP.DoNotShowVIP || EnableVip)
		{
			PokerTableVIP = _Value;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Default difficulty for AI desks
	/// </summary>
	private PokerTableDifficulty m_PokerTableDifficulty;
	
	public PokerTableDifficulty PokerTableDifficulty
	{
		get { return m_PokerTableDifficulty; }
		set
		{
			MutualPlayerPrefs.SetPokerTableDifficulty((int)value);
			m_PokerTableDifficulty = value;
		}
	}
#endregion
	
	#region Personal arguments

	/// <summary>
	/// Keyed by the device identifier, so the magic value is per device rather than per player.
	/// </summary>
	private string MagicNumberPrefsKey
	{
		get { return string.Format("MAGIC_NUMBER_FOR_LOGIN_{0}", SystemInfo.deviceUniqueIdentifier); }
	}

	private string m_Login;

	private int m_LoginCounter;

	private string m_AuthToken;

    private string m_Magic;

    /// <summary>
    /// Value that stores last player's UID
    /// 
    /// Value in needed for correct login process
    /// We shouldn't send SetDeviceTrackInfo with
    /// one player info 2 or more times
    /// In other case banner and interstitial show
    /// wont work, because user will send false UID.
    /// </summary>
    private static ulong? m_LastUID = null;

	private bool m_UseBonus = false;

	private bool m_EnableSpeechKit = true;

	private bool m_EnableMultiview = true;

	private bool m_EnableVIPSkin = false;

	/// <summary>
	/// Reads false whenever VIP is unsupported, regardless of the stored flag; the setter does
	/// nothing in that case.
	/// </summary>
	public bool EnableVipSkin
	{
		get { return AppConfig.SUPPORT_VIP && m_EnableVIPSkin; }
		set
		{
			if(AppConfig.SUPPORT_VIP)
			{
				m_EnableVIPSkin = value;
				PlayerPrefsController.SetInt(ENABLE_VIP_SKIN_KEY, m_EnableVIPSkin ? 1 : 0);
			}
		}
	}
	
	private bool m_EnableGifts = true;

	private bool m_EnableBlackjackRaise = true;

	private bool m_EnableVibration = true;

	private bool m_EnableCardHints = true;

	private bool m_EnableFriendsOnlineStatuses = true;

	private bool m_BlackjackTutorialPassed = false;

	private UILobbyController.GameMode m_MultiPlayToggle = UILobbyController.GameMode.MultiPlay;

	private RouletteType m_RouletteTypeChoose = RouletteType.European;

	private bool m_ShowFullTables = true;

	private bool m_EnableBlockChat = false;

	private PushTokenType m_PushTokenType = PushTokenType.None;

	public string Login {
		get { return m_Login; }
		set {
			MutualPlayerPrefs.SetLogin(value);
			m_Login = value;
		}
	}

	public string Password {
		get { return MutualPlayerPrefs.GetPassword(string.Empty); }
	}

	public int LoginCounter {
		get { return m_LoginCounter; }
		private set {
			PlayerPrefsController.SetInt(LOGIN_COUNTER_KEY, value);
			m_LoginCounter = value;
		}
	}

	public string AuthToken {
		get { return m_AuthToken; }
		private set {
			MutualPlayerPrefs.SetAuthToken(value);
			m_AuthToken = value;
			
			if (!String.IsNullOrEmpty(value))
			{
				MutualPlayerPrefs.DeleteFirstLaunchWithOldPrefs();
			}
		}
	}

    /// <summary>
    /// Resolved lazily on first read. The order tries the shared magic, then the per-device prefs
    /// value with the shared one as default, then a freshly generated one. The result goes through
    /// the setter, so a new value is persisted.
    /// </summary>
    public string Magic
    {
        get 
        {
            if (String.IsNullOrEmpty(m_Magic)) {
                var sharedMagic = string.Empty;
                TryGetSharedMagic(ref sharedMagic);
                LogSharedLogin("shared magic: " + sharedMagic);
                var magic = PlayerPrefsController.GetString(MagicNumberPrefsKey, sharedMagic);
                LogSharedLogin("prefs magic: " + magic);
                if (String.IsNullOrEmpty(magic))
                {
                    magic = GenerateMagic();
                }
                Magic = magic;
            }
            return m_Magic; 
        }
        private set 
        {                
            // Skips the prefs write when the value is unchanged.
            if (m_Magic != value) 
            {
                PlayerPrefsController.SetString(MagicNumberPrefsKey, value);
            }
            m_Magic = value;
        }
    }
	
	/// <summary>
	/// Cached in the static field after the first read. A missing or unparsable stored string
	/// becomes UInt64.MaxValue, which no real player ID is compared against in DoLogin as equal
	/// unless it is that exact value.
	/// </summary>
	public static ulong LastUID {
		get {

			ulong result = 0ul;

			if (!m_LastUID.HasValue) {
				if (!UInt64.TryParse(PlayerPrefsController.GetString(LAST_UID_KEY, String.Empty), out result)) {
					m_LastUID = UInt64.MaxValue;
				} else {
					m_LastUID = result;
				}
			}

			return m_LastUID.Value;
		}
		set {
			// Writes storage only on change; the nullable comparison also treats the first
			// assignment after startup as a change.
			if (m_LastUID != value) {
				PlayerPrefsController.SetString(
				                                LAST_UID_KEY, 
				                                value.ToString());
			}
			m_LastUID = value;

		}
	}

	public bool EnableSpeechKit {
		get { return m_EnableSpeechKit; }
		set {
			if (m_EnableSpeechKit != value) {
				MutualPlayerPrefs.SetVREnabled(value ? 1 : 0);
			}
			m_EnableSpeechKit = value;
		}
	}

	public bool EnableMultiview {
		get {
			// Always false when multiview is unsupported, whatever is stored.
			if(AppConfig.SUPPORT_MULTIVIEW) {
				return m_EnableMultiview;
			} else {
				return false;
			}
		}
		set {
			if(AppConfig.SUPPORT_MULTIVIEW) {
				m_EnableMultiview = value;
				MutualPlayerPrefs.SetEnableMultiview(value ? 1 : 0);
			}
			// Runs after the assignment, so turning multiview off resets the multiview lock button
			// when a MultiviewManager exists.
			if(!m_EnableMultiview && ExtensionUINode.IsNotNULL(MultiviewManager.instance)) {
				MultiviewManager.instance.ResetLockButton();
			}
		}
	}

	/// <summary>
	/// Short-circuits on SUPPORT_VIP, so Info is only dereferenced when VIP is supported; in that
	/// case Info must be set.
	/// </summary>
	public bool EnableVip {
		get { return AppConfig.SUPPORT_VIP && Info.Vip; }
	}

	public bool EnableFriendsOnlineStatuses {
		get { return m_EnableFriendsOnlineStatuses; }
		set {
			MutualPlayerPrefs.SetEnableFriendsOnlineStatuses(value ? 1 : 0);
			m_EnableFriendsOnlineStatuses = value;
		}
	}

	public bool BlackjackTutorialPassed {
		get { return m_BlackjackTutorialPassed; }
		set {
			PlayerPrefsController.SetInt(BLACKJACK_TUTORIAL_PASSED, value ? 1 : 0);
			m_BlackjackTutorialPassed = value;
		}
	}

	public bool EnableBlackjackRaise {
		get { return m_EnableBlackjackRaise; }
		set {
			PlayerPrefsController.SetInt(ENABLE_BLACKJACK_RAISE, value ? 1 : 0);
			m_EnableBlackjackRaise = value;
		}
	}

	public bool EnableBlockChat {
		get { return m_EnableBlockChat; }
		set {
			PlayerPrefsController.SetInt(ENABLE_BLOCK_CHAT_KEY, value ? 1 : 0);
			m_EnableBlockChat = value;
		}
	}

	public bool EnableVibration {
		// Also false on devices without vibration support, while the stored preference is kept.
		get { return SystemInfo.supportsVibration && m_EnableVibration; }
		set {
			MutualPlayerPrefs.SetEnableVibration(value ? 1 : 0);
			m_EnableVibration = value;
		}
	}
	
	public bool EnableGifts {
		get { return m_EnableGifts; }
		set {
			MutualPlayerPrefs.SetEnableGifts(value ? 1 : 0);
			m_EnableGifts = value;
		}
	}

	public bool EnableCardHints {
		get { return m_EnableCardHints; }
		set {
			MutualPlayerPrefs.SetEnableCardHints(value ? 1 : 0);
			m_EnableCardHints = value;
		}
	}

	public UILobbyController.GameMode ToggleMultiPlay {
		get { return m_MultiPlayToggle; }
		set {
			PlayerPrefsController.SetString(MULTIPLAY_TOGGLE_KEY, value.ToString());
			m_MultiPlayToggle = value;
		}
	}

	/// <summary>
	/// Poker stores through MutualPlayerPrefs and roulette through PlayerPrefsController; for other
	/// games only the field changes.
	/// </summary>
	public bool ShowFullTables
	{
		get { return m_ShowFullTables; }
		set
		{
			if (AppConfig.IS_POKER)
			{
				MutualPlayerPrefs.SetPokerTableFull(value ? 1 : 0);
			}
			else if (AppConfig.IS_ROULETTE)
			{
				PlayerPrefsController.SetInt(ROULETTE_TABLE_FULL, value ? 1 : 0);
			}

			m_ShowFullTables = value;
		}
	}
	#endregion

	#region Constructors

	/// <summary>
	/// Subscribed once per instance; because of the singleton, the handlers live as long as the
	/// process.
	/// </summary>
	public Account() {
		// Register event handling
		EventSink.ProfileUpdate += EventSink_ProfileUpdate;
		EventSink.BalanceUpdate += EventSink_BalanceUpdate;
		EventSink.LevelEarned += EventSink_LevelEarned;
		EventSink.AchievementGot += EventSink_AchievementGot;
		
		// Shared login data is used only if every check passes. A login type must be readable,
		// allowed by RemoteConfig, a token must be readable, and that token must be non-empty.
		// Each "&=" keeps an earlier false.
		bool useSharedData = true;
		
		var sharedLoginType = m_Type;
		var sharedToken = string.Empty;
		
		useSharedData &= TryGetSharedLoginType(ref sharedLoginType);
		LogSharedLogin("useSharedData1: " + useSharedData);
		useSharedData &= RemoteConfig.AvaibleLoginTypes.Contains(sharedLoginType);
		LogSharedLogin("useSharedData2: " + useSharedData);
		useSharedData &= TryGetSharedAuthToken(ref sharedToken);
		LogSharedLogin("useSharedData3: " + useSharedData);
		useSharedData &= !String.IsNullOrEmpty(sharedToken);
		LogSharedLogin("useSharedData4: " + useSharedData);
		
		LogSharedLogin("useSharedData final: " + useSharedData);
		
		try {
			// The shared type serves only as the default when no local login type is stored; a
			// stored local value wins. An unparsable stored name throws ArgumentException and
			// falls back to Guest.
			m_Type = (AccountType) Enum
				.Parse(typeof(AccountType), MutualPlayerPrefs
						.GetLoginType(
							(useSharedData ? sharedLoginType : m_Type).ToString()));
		} catch (ArgumentException exception) {
			Print.Log(exception);
			m_Type = AccountType.Guest;
			useSharedData = false;
		}
		
		// Even a successfully parsed type is rejected if RemoteConfig no longer allows it. A
		// rejection also stops the shared token from being used below.
		if (!RemoteConfig.AvaibleLoginTypes.Contains(m_Type)) {
			Print.LogError("Incompatible login type: " + m_Type);
			m_Type = AccountType.Guest;
			useSharedData = false;
		}

		LogSharedLogin("m_Type final: " + m_Type);
		
		LogSharedLogin("useSharedData for token: " + useSharedData);
		
		// The locally stored token wins; the shared token is only the default. SetAuthData then
		// writes both values back through the property setters, persisting whatever was chosen.
		m_AuthToken = MutualPlayerPrefs.GetAuthToken((useSharedData ? sharedToken : string.Empty));
		
		SetAuthData(m_AuthToken, m_Type);
		
		LogSharedLogin("m_AuthToken present: " + !String.IsNullOrEmpty(m_AuthToken));
		
		m_Login = MutualPlayerPrefs.GetLogin(String.Empty);
		m_EnableVIPSkin = PlayerPrefsController.GetInt(ENABLE_VIP_SKIN_KEY, 0) == 1;
	}

	#endregion

	#region Public methods

    /// <summary>
    /// Repeats the constructor's four checks but, when all pass, overwrites the current token and
    /// type with the shared ones and turns AutoLogin on. Nothing changes if any check fails.
    /// </summary>
    public void TryToUseSharedLoginData()
    {

		bool useSharedData = true;
		
		var sharedLoginType = m_Type;
		var sharedToken = string.Empty;

		useSharedData &= TryGetSharedLoginType(ref sharedLoginType);
		LogSharedLogin("useSharedData1: " + useSharedData);
		useSharedData &= RemoteConfig.AvaibleLoginTypes.Contains(sharedLoginType);
		LogSharedLogin("useSharedData2: " + useSharedData);
		useSharedData &= TryGetSharedAuthToken(ref sharedToken);
		LogSharedLogin("useSharedData3: " + useSharedData);
		useSharedData &= !String.IsNullOrEmpty(sharedToken);
		LogSharedLogin("useSharedData4: " + useSharedData);

		if (useSharedData) {
			AutoLogin = true;
			SetAuthData(sharedToken, sharedLoginType);
		}
    }

	/// <summary>
	/// Token first, then type; each setter persists its value, and a non-empty token also clears
	/// the first-launch old-prefs marker.
	/// </summary>
	public void SetAuthData(string _Token, AccountType _Type)
	{
		AuthToken = _Token;
		LoginType = _Type;
	}

	private void EventSink_BalanceUpdate(BalanceUpdateEventsArgs _Args)
    {
		if (Info != null) 
        {
			Info.Amount = _Args.Amount;
			// The real amount excludes DAmount; for example, Amount 1500 with DAmount 500 gives
			// RealAmount 1000.
			Info.RealAmount = _Args.Amount - Info.DAmount;
		}
	}

	private void EventSink_ProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
		// Profile updates for other players are ignored.
		if (Info != null && _Args.Profile.ID == Info.ID)
		{
			Print.Log("EventSink_ProfileUpdate");
			var wasLocated = Info.IsLocate;
			var wasVip = Info.Vip;
			Info.CopyFrom(_Args.Profile);
			// Keeps the located flag if the copied profile arrives with an empty location.
			if (wasLocated && string.IsNullOrEmpty(Info.Location))
			{
				Info.IsLocate = true;
			}

			// A VIP status change switches the VIP skin to match and restarts the app.
			if (wasVip != Info.Vip && AppConfig.SUPPORT_VIP)
			{
				EnableVipSkin = Info.Vip;
				GameManager.instance.RestartApp();
			}
		}
	}

	private void EventSink_LevelEarned(LevelEarnedEventArgs _Args) {
		if (Info == null) return;

		Info.Level = _Args.Level;

		// Levels are reported to the tracker only up to RemoteConfig.MATLevelTracking, and not at
		// all when tracking is disabled.
		if (!RemoteConfig.MATDisabled && _Args.Level <= RemoteConfig.MATLevelTracking) {
			MobileAppTracker.levelAchieved(Info.ID, _Args.Level);
		}
	}

	private void EventSink_AchievementGot(AchievementGotEventArgs _Args) {
		if (Info == null) return;

		if (!RemoteConfig.MATDisabled) {
			// Only achievements with IDs 1, 2 and 5 are forwarded to the tracker.
			if (_Args.Achievement.ID == 1ul 
				|| _Args.Achievement.ID == 2ul 
				|| _Args.Achievement.ID == 5ul) {
				MobileAppTracker.achievement(Info.ID, _Args.Achievement.ID);
			}
		}
	}

	#endregion

	#region Logging
	
	/// <summary>
	/// Initializes account with login response from server.
	/// </summary>
	/// <param name="_Response">Login response from server.</param>
	public void DoLogin(Network.Packets.Login.ResponseArgs _Response)
	{
		m_DialogHolder = new GameObject("DialogHolder").AddComponent<UINodeObserver>();
		
		Print.Log(string.Format("Logged player with ID={0} to server ID={1}", _Response.Player.ID, _Response.ServerID));
		// Device track info is sent only when the player differs from the last stored UID, so
		// repeated logins of the same player do not resend it.
		if(LastUID != _Response.Player.ID) {
			GameManager.instance.SendDeviceTrackInfo();
		}

		LastUID = _Response.Player.ID;

		m_DeskCategoriesGroup = new DeskCategoriesGroup(
			_Response.RouletteCategories, 
			_Response.BlackjackCategories,
			_Response.DeskTypes);

		// Info must be assigned before the steps below that read Info, ID or the per-player keys,
		// including UpdatePersonalArguments.
		Info = _Response.Player;
		LotteryPrize = _Response.Lottery;
		FBBonus = _Response.FBBonus;
		AuthToken = _Response.AuthToken;
        Games = _Response.Games;
		SitNGoTournamentDeskTypes = _Response.SitnGoTournamentDeskType;
		ShootoutTournamentDeskTypes = _Response.ShootoutTournamentDeskType;
		LastUID = _Response.Player.ID;
		MaxLotteryWin = _Response.MaxLotteryWin;
		DailyBonusInfo = _Response.DailyBonusInfo;
		ABTest = _Response.ABTest;
		
		// Guest accounts take their login name from the server response.
		if(LoginType == AccountType.Guest) {
			Login = _Response.Player.Login;
		}

		// A player with no stored novice flag but at least one recorded game is marked as not a
		// novice; an existing stored value is left alone.
		if(PokerNovice == null && Info.PlayerStats != null && Info.PlayerStats.Games > 0) {
			PokerNovice = false;
		}
		
		if(!_Response.Player.Vip){
			PokerTableVIP = PokerTableVIP.DoNotShowVIP;
		}
		
		var facebookManager = SocialManager.Instance as FriendListProviderSocialManager;
		if(facebookManager != null)
		{
			facebookManager.LoadInvitedFriendsCache();
		}

		// Create interface
		ShopManager.instance.Init(_Response.ShopGroups, _Response.SellCoeff);
		GameManager.instance.CreateConnector();
		FriendManager.instance.Initialize();
		if(PaymentManager.instance != null)
		{
			PaymentManager.instance.Initialize();
		}

		MetricsManager.instance.Send(MetricsEventType.LOGIN, new Dictionary<string, string>() {
			{ "uid", LastUID.ToString() }
		});
		EventManager.instance.LoadHistory();
		GameClient.instance.Send(new GetUserEvents(true));

		RemoteConfig.Load(LoginType == AccountType.Guest);

		RemoteNotificationManager.StartRemoteNotifications();

		// New-account handling is delegated to the social manager only when its account type
		// matches LoginType (see OnAccountCreated).
		if (_Response.AccountCreated) {
			OnAccountCreated(_Response);
		}

		ShareLoginData();

		// Raises the roulette rate-prompt maximum if the current balance exceeds it.
		TryChangeRouletteMaxAmount(Info.Amount);

        AutoLogin = true;

        // The per-player first-login flag defaults to 1. On the first login it records the
        // start-up date, clears the flag, and requests the play-now tutorial for players at level
        // 10 or below.
        if (PlayerPrefsController.GetInt(Utility.CombineKey(FIRST_LOGIN_KEY, ID.ToString()), 1) == 1) {
			StartUpDate = DateTime.Now;
			PlayerPrefsController.SetInt(Utility.CombineKey(FIRST_LOGIN_KEY, ID.ToString()), 0);
			UIPlayNowTutorial.NeedToShow = Info.Level <= 10;
		}

		StatisticManager.LogDiffData();
		if (RemoteConfig.LogInstalledApps)
		{
			StatisticManager.LogInstalledApps();
		}

		OffersManager.SetUserID(ID);
		
		CoolaDataPlugin.SetUserId(ID.ToString());
		
		// Reloads all cached settings now that Info is known; several of them depend on the
		// player's ID, balance or level.
		UpdatePersonalArguments();
		
		// A stored VIP skin is dropped for a player who is no longer VIP, and the atlases are
		// defragmented.
		if(_Response.Player != null
			&& AppConfig.SUPPORT_VIP
			&& EnableVipSkin
			&& !_Response.Player.Vip) {
			EnableVipSkin = false;
			AtlasManager.Instance.Defragmentation(true);
		}
		
		DailyQuestManager.Init(_Response.Quests);
		
		UIMultiviewTutorial.Restore();
	}
	
	/// <summary>
	/// Unload all users data.
	/// </summary>
	public void DoLogout(bool _Quit = false)
    {
		Print.Log("Logout player with ID=" + ID);

		EventManager.instance.ClearEventQueue();

		// The dialog holder created in DoLogin is destroyed immediately.
		if (m_DialogHolder != null) {
			Object.DestroyImmediate(m_DialogHolder.gameObject);
		}

		// Logs out of the social network only if the account used that network's type.
		if(SocialManager.Instance != null && LoginType == SocialManager.Instance.AccountType) {
			SocialManager.Instance.Logout(_Quit); 
		}
		
		RemoteNotificationManager.StopRemoteNotifications();

		if(FriendManager.instance != null)
		{
			FriendManager.instance.Unitialize();
		}
		if(PaymentManager.instance != null)
		{
			PaymentManager.instance.Uninitialize();
		}

		if(OffersManager.instance != null) {
			OffersManager.instance.Uninitialize();
		}

		
		MultiviewManager.instance.ResetLockButton();

		switch(LoginType) {
			case AccountType.Guest:
				//do nothing
			break;
			// Facebook and Roulette accounts lose the Facebook bonus; guests keep theirs.
			case AccountType.Roulette:
			case AccountType.Facebook:
				FBBonus = 0;
			break;
		}
		
		if(Connector.instance != null) {
			Object.DestroyImmediate(Connector.instance.gameObject);
		}

		// After this, ID reads as INVALID_ID, and the desk categories are emptied until the next
		// DoLogin.
		Info = null;
		ABTest = ABTest.Default;
		m_DeskCategoriesGroup.Reset();
		// On quit, LastUID becomes 0, so the next login with any nonzero player ID sends device
		// track info again.
		if (_Quit) {
			LastUID = 0;
		}
	}

	/// <summary>
	/// Linear search over Games that returns the first entry with a matching ID, or null.
	/// </summary>
	public GameInfo GetInfoByGameID(GameID _ID)
	{
		foreach(GameInfo info in Games)
			if(info.ID == _ID)
		{
			return info;
		}

		return null;
	}

	public GameInfo GetInfoByGameName(string _Name)
	{
		foreach(GameInfo info in Games)
		{
			// Compares both names lower-cased with the invariant culture, so the match ignores
			// case.
			if(info.Name.ToLowerInvariant() == _Name.ToLowerInvariant())
			{
				return info;
			}
		}

		return null;
	}

	public bool GotoExternalApp(TableInfo _Info)
	{
		return GotoExternalApp(_Info.GameID, _Info.ServerID, _Info.ID);
	}

	public bool GotoExternalApp(GameID _GameID, string _ServerID = null, ulong _DeskID = UInt64.MaxValue)
	{
		GameInfo i = instance.GetInfoByGameID(_GameID);
		if(i == null)
		{
			return false;
		}

		var links = i.LaunchURL.Split(',');

		string url = "";
		foreach (var l in links) {

			var strToCheck = l + "://";

			if (HWUtils.canOpenUrl(strToCheck))
			{
				url = strToCheck;
				break;
			}
		}

		Print.Log("Check url to open: " + url);

		// If a scheme can be opened, the login data is shared first so the other app can pick it
		// up.
		if (!string.IsNullOrEmpty(url))
		{
			ShareLoginData();
			
			// Если игру нужно запустить сразу на определённом столе
			if(_DeskID != UInt64.MaxValue)
			{
				string urlParams = string.Format("?cmd=playnow&server_id={0}&desk_id={1}", _ServerID + "", _DeskID);
				url = string.Format("{0}{1}", url, urlParams);
			}
			
			Print.Log("Try to open external app: " + url);
			
			GameManager.instance.OpenURL(url, true, false);
		}

		else
		{
			// With no installable scheme found, the game's store page is opened instead.
			string urlAppInItunes = i.AppURL;
			Print.Log("Open app in iTunes: ");
			GameManager.instance.OpenURL(urlAppInItunes, true, false);
		}

		// Returns false only when the game is unknown; both the launch and the store fallback
		// count as success.
		return true;
	}

	public void IncreaseLoginCounter() {
		// Stops at Int32.MaxValue so the counter never wraps around.
		if (m_LoginCounter < Int32.MaxValue) {
			LoginCounter = m_LoginCounter + 1;
		}
	}

	/// <summary>
	/// Chooses the poker desk type whose small blind is closest to one thousandth of the real
	/// balance. For example, RealAmount 50000 gives 50; blinds of 10, 40 and 100 differ by 40, 10
	/// and 50, so index 1 is chosen. Strict "&lt;" keeps the earlier index on ties, and an empty
	/// array leaves 0.
	/// </summary>
	public void SetDefaultDifficulty()
	{
		var difference = Double.PositiveInfinity;
		var index = 0;
        
        for (int i = 0; i < PokerDeskTypes.Length; i++)
        {
            var d = Math.Abs(PokerDeskTypes[i].SmallBlind - Info.RealAmount/1000);
            if (d < difference)
            {
                difference = d;
                index = i;
            }
        }

		PokerDeskCategoryID = index;
	}

	#endregion

	#region Private methods

	private void ShareLoginData() {
		// Shared only when a content provider is configured. Names mirror TryGetSharedLoginType
		// ("normal" is Roulette); other login types are shared with an empty type string.
		if (AppConfig.CONTENT_PROVIDER != null) {

			var loginType = String.Empty;

			switch (Account.instance.LoginType) {
			case AccountType.Facebook:
				loginType = "facebook";
				break;
			case AccountType.Guest:
				loginType = "guest";
				break;
			case AccountType.Roulette:
				loginType = "normal";
				break;
			}

			HWUtils.setLastLoginInfo(Account.instance.AuthToken, loginType);
		}
	}

	public void TryChangeRouletteMaxAmount(double _NewValue)
	{
		// Only ever raises the stored maximum; equal or smaller values are ignored.
		if (_NewValue <= RouletteMaxAmount)
		{
			return;
		}

		RouletteMaxAmount = _NewValue;
	}

	void LogSharedLogin(string _L) {
		Print.Log("[LL] " + _L);
	}

	private bool TryGetSharedAuthToken(ref string _Token) {
		LogSharedLogin("TryGetSharedAuthToken");
		// Any exception makes this return false. An empty token still returns true; the callers
		// reject that case separately.
		try {

			var uriList = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; i++) {
				uriList[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			}

			_Token = HWUtils.getLastLoginToken(uriList);

			return true;

		} catch (Exception e) {
			Print.Log("TryGetSharedAuthToken exception: " + e.Message);	
		}
		LogSharedLogin("try failed");
		return false;
	}

	private bool TryGetSharedLoginType(ref AccountType _AccountType)
    {
		LogSharedLogin("TryGetSharedLoginType");
		try {

			var uriList = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; i++) {
				uriList[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			}

			var loginType = HWUtils.getLastLoginType(uriList);

			// Matching ignores case. "facebook" is accepted only when Facebook is supported.
			// Unknown names fall through to false and leave _AccountType unchanged.
			switch (loginType.ToLowerInvariant())
            {
				case "facebook":
					if(AppConfig.SUPPORT_FACEBOOK) {
						_AccountType = AccountType.Facebook;
						return true;
					}
					break;
                case "guest":
                    _AccountType = AccountType.Guest;
                    return true;
                case "normal":
                    _AccountType = AccountType.Roulette;
                    return true;
				case "odnoklassniki":
                    _AccountType = AccountType.Odnoklassniki;
                    return true;
            }
		} catch (Exception e) {
			Print.Log("GetSharedLoginType exception: " + e.Message);	
		}
		LogSharedLogin("try failed");
		return false;
	}

    /// <summary>
    /// Leaves _Magic as it was, so Magic falls back to the prefs value and then to GenerateMagic.
    /// </summary>
    private void TryGetSharedMagic(ref string _Magic)
    {
		LogSharedLogin("TryGetSharedMagic");
		LogSharedLogin("try failed");
    }

	private void OnAccountCreated(Network.Packets.Login.ResponseArgs _Response)
    {
		if(SocialManager.Instance.AccountType == LoginType)
        {
			SocialManager.Instance.OnCreateAccount(_Response);
		}
	}

	#endregion

	#region Privates constants
	/// <summary>
	/// Per-player key built from Info.ID; it is read while Info is set, in UpdatePersonalArguments
	/// and the max-played setters.
	/// </summary>
	private static string MaxPlayedBlackjackCategoryIDKey { get { return string.Format("MAX_PLAYED_BLACKJACK_CATEGORY_{0}_ID_KEY", (ulong)(instance == null ? 0 : instance.Info.ID)); } }
	
	private static string MaxPlayedRouletteCategoryIDKey { get { return string.Format("MAX_PLAYED_ROULETTE_CATEGORY_{0}_ID_KEY", (ulong)(instance == null ? 0 : instance.Info.ID)); } }
	
	private static string MaxPlayedPokerCategoryIDKey { get { return string.Format("MAX_PLAYED_POKER_CATEGORY_{0}_ID_KEY", (ulong)(instance == null ? 0 : instance.Info.ID)); } }

	#endregion

	#region Privates methods

	/// <summary>
	/// Seconds elapsed since 1970-01-01; for example, 1970-01-02 gives 86400, i.e. SECONDS_IN_DAY.
	/// </summary>
	private double GetSeconds(DateTime _DateTime) {
		return (_DateTime - InitTime()).TotalSeconds;
	}

	private DateTime InitTime() {
		return new DateTime(1970, 1, 1);
	}

	/// <summary>
	/// Update personal arguments from Web or PlayerPrefs storage
	/// </summary>
	private void UpdatePersonalArguments() {
		// Each setting is reloaded from storage with its current field value as the default, so
		// missing keys keep the in-memory value.
		m_LoginCounter = PlayerPrefsController.GetInt(LOGIN_COUNTER_KEY, m_LoginCounter);
		m_EnableSpeechKit = MutualPlayerPrefs.GetVREnabled(m_EnableSpeechKit ? 1 : 0) == 1;
		// Multiview stays off unless the stored flag is on, Info is set, and the player's level is
		// at least RemoteConfig.MultiscreenLevelRestriction.
		m_EnableMultiview = MutualPlayerPrefs.GetEnableMultiview(AppConfig.MULTIVIEW_DEFAULT_STATE ? 1 : 0) == 1
			&& Info != null && !(Info.Level < RemoteConfig.MultiscreenLevelRestriction);
		m_EnableFriendsOnlineStatuses = MutualPlayerPrefs.GetEnableFriendsOnlineStatuses(m_EnableFriendsOnlineStatuses ? 1 : 0) == 1;
		m_EnableGifts = MutualPlayerPrefs.GetEnableGifts(m_EnableGifts ? 1 : 0) == 1;
		m_EnableVibration = MutualPlayerPrefs.GetEnableVibration(m_EnableVibration ? 1 : 0) == 1;
		m_EnableBlackjackRaise = PlayerPrefsController.GetInt(ENABLE_BLACKJACK_RAISE, m_EnableBlackjackRaise ? 1 : 0) == 1;
		m_BlackjackTutorialPassed = PlayerPrefsController.GetInt(BLACKJACK_TUTORIAL_PASSED, m_BlackjackTutorialPassed ? 1 : 0) == 1;
		m_EnableBlockChat = PlayerPrefsController.GetInt(ENABLE_BLOCK_CHAT_KEY, m_EnableBlockChat ? 1 : 0) == 1;
		m_EnableCardHints = MutualPlayerPrefs.GetEnableCardHints(m_EnableCardHints ? 1 : 0) == 1;
		// Stored enum names are parsed back here; a name that does not parse makes Enum.Parse
		// throw.
		m_MultiPlayToggle = (UILobbyController.GameMode) Enum
			.Parse(typeof(UILobbyController.GameMode), PlayerPrefsController.GetString(MULTIPLAY_TOGGLE_KEY, 
			                                                                           m_MultiPlayToggle.ToString()));
		m_RouletteTypeChoose = (RouletteType) Enum
			.Parse(typeof(RouletteType),
			       PlayerPrefsController.GetString(ROULETTE_TYPE_CHOOSE_KEY, m_RouletteTypeChoose.ToString()));
		m_RouletteCategoryID = PlayerPrefsController.GetInt(ROULETTE_CATEGORY_ID_KEY, Category.INVALID_ID);
		m_BlackjackCategoryID = PlayerPrefsController.GetInt(BLACKJACK_CATEGORY_ID_KEY, Category.INVALID_ID);

		// The per-player maxima must be loaded before the call below, because their setters only
		// accept values above what is loaded.
		m_MaxPlayedBlackjackCategoryID = PlayerPrefsController.GetInt(MaxPlayedBlackjackCategoryIDKey, Category.INVALID_ID);
		m_MaxPlayedRouletteDeskCategoryID = PlayerPrefsController.GetInt(MaxPlayedRouletteCategoryIDKey, Category.INVALID_ID);
		m_MaxPlayedPokerDeskCategoryID = PlayerPrefsController.GetInt(MaxPlayedPokerCategoryIDKey, DeskType.INVALID_ID);

		// Raises the current game's max played category to the highest one the balance can afford,
		// if that is higher than the stored maximum.
		SetMaxPlayedDeskCategoryID(AppConfig.GAME_ID, GetMaxAvailableDeskCategoryID(AppConfig.GAME_ID, Info.Amount));

		// Roulette and poker read their own full-table keys; any other game reads "DefaultKey".
		var showFull = (AppConfig.IS_ROULETTE)
			? PlayerPrefsController.GetInt(ROULETTE_TABLE_FULL, m_ShowFullTables ? 1 : 0)
			: (AppConfig.IS_POKER)
				? MutualPlayerPrefs.GetPokerTableFull(m_ShowFullTables ? 1 : 0)
				: PlayerPrefsController.GetInt("DefaultKey", m_ShowFullTables ? 1 : 0);
		m_ShowFullTables = (showFull == 1);
		if (AppConfig.IS_POKER) {
			m_ShowEmptyTables = PlayerPrefsController.GetInt(POKER_TABLE_EMPTY, m_ShowEmptyTables ? 1 : 0) == 1;
		} else if (AppConfig.IS_ROULETTE) {
			m_ShowEmptyTables = PlayerPrefsController.GetInt(ROULETTE_TABLE_EMPTY, m_ShowEmptyTables ? 1 : 0) == 1;
		}
		m_UseBonus = MutualPlayerPrefs.GetUseBonus(m_UseBonus ? 1 : 0) == 1;

		m_PokerTableSeats = (PokerTableSeats) MutualPlayerPrefs.GetPokerTableSeats(0);
		m_PokerTableSpeed = (PokerTableSpeed) MutualPlayerPrefs.GetPokerTableSpeed(0);
		// Defaults to DoNotShowVIP when nothing is stored; the other poker table options default
		// to enum value 0.
		m_PokerTableVIP = (PokerTableVIP) MutualPlayerPrefs.GetPokerTableVIP((int)PokerTableVIP.DoNotShowVIP);
		m_PokerTableDifficulty = (PokerTableDifficulty) MutualPlayerPrefs.GetPokerTableDifficulty(0);

		m_PokerDeskCategory = MutualPlayerPrefs.GetPokerDeskCategory(0);

		// Runs last, after every other setting has been restored.
		MarathonDailyBonus.Init();
	}

	/// <summary>
	/// Gets the default language.
	/// </summary>
	/// <returns>The default language.</returns>
	private string GetDefaultLanguage() {
		// Get native language
		var defSelectable = HWUtils.getLanguageCode().ToLowerInvariant() + "_" +
							  HWUtils.getCountryCode().ToUpperInvariant();

		// Check support for this language
		var isSupport = false;
		// The device language and country form a code such as "en_US", which must exactly match a
		// supported code; otherwise the first entry of SUPPORT_LANGUAGES is used.
		foreach (var l in SpeechKit.SUPPORT_LANGUAGES) {
			if (l.Code == defSelectable) {
				isSupport = true;
				break;
			}
		}

		if (!isSupport) {
			defSelectable = SpeechKit.SUPPORT_LANGUAGES[0].Code;
		}
		
		return defSelectable;
	}

    /// <summary>
    /// SHA-1 of the device identifier, written as lower-case hex with each byte padded to two
    /// digits (0x0a becomes "0a") after the "U_" prefix, for 42 characters in all. The same device
    /// always yields the same value.
    /// </summary>
    private string GenerateMagic()
    {
        var deviceIdentifier = SystemInfo.deviceUniqueIdentifier;
        var sha = new SHA1CryptoServiceProvider();
        var hashArray = sha.ComputeHash(Encoding.Default.GetBytes(deviceIdentifier));
        var sb = "U_";
        for (int i = 0; i < hashArray.Length; i++)
            sb += Convert.ToString(hashArray[i], 16).PadLeft(2, '0');
        Print.Log(String.Format("Generated magic number: {0}", sb));
        return sb;
    }

	#endregion
}
