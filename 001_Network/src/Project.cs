/*
 * Turns one PROJECT XML element into typed, read-only settings, all read once in the constructor.
 * Each key is a child element whose trimmed text goes through one of the private readers: Str for
 * text, Bool, Long and EnumValue for typed values, and Items for keys whose children form a list.
 * m_Node has to be set before any reader runs, since they all read from it. Missing keys fall back
 * to an empty string, false, 0, an enum default or an empty array; a malformed number or enum name
 * throws and stops construction.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

// The project settings read from the PROJECT resource: one child element of <PROJECT> per key,
// lists as child elements, BUNDLE_ID as the attributes BundleID.Parse reads.
public class Project
{
	/// <summary>
	/// Name of the PROJECT resource; this class does not read it itself and parses whatever element
	/// the caller passes.
	/// </summary>
	public const string PROJECT_FILE_NAME = "PROJECT";

	/// <summary>
	/// Parsed from MULTIVIEW_MODE by name, ignoring case; a missing key gives Disable.
	/// </summary>
	public enum MultiviewMode
	{
		Disable,
		Mode1,
		Mode2
	}

	// One enum for the send-chips setting; callers name the "off" state three ways.
	public enum SendChipsMode
	{
		/// <summary>
		/// None and No share Disable's value 0, so EnumValue maps the texts Disable, None and No
		/// all to Disable; Send is 1 and SendAndBuy 2.
		/// </summary>
		Disable,
		None = Disable,
		No = Disable,
		Send,
		SendAndBuy
	}

	public enum Definition
	{
		HD,
		SD,
		Both
	}

	// A product id rewritten before it goes to the store (From -> To).
	public class Replacement
	{
		/// <summary>
		/// Both sides come from the FROM and TO attributes; a missing attribute gives an empty
		/// string, not null.
		/// </summary>
		public string From;
		public string To;
	}

	public class UrlScheme
	{
		/// <summary>
		/// The trimmed text of one child of URL_SCHEMES.
		/// </summary>
		public string Scheme;
	}

	// A sibling application bundle.
	public class Bundle
	{
		public string ID;
	}

	// A content provider sharing login data between sibling applications.
	public class ContentProvider
	{
		public string Uri;
	}

	#region servers
	/// <summary>
	/// Every string setting in these regions is trimmed text set once by the constructor and is
	/// never null: a missing element gives an empty string.
	/// </summary>
	public string CM4_SERVER_HOST { get; private set; }
	public string STATISTIC_HOST { get; private set; }
	public string PUBLIC_DOMAIN_NAME { get; private set; }
	public string SCREENSHOT_URL { get; private set; }
	public string DOWNLOAD_APP_LINK { get; private set; }
	public string LOTTERY_HELP_DOMAIN { get; private set; }
	public string AUTOMATION_DOMAIN_NAME { get; private set; }
	public string STORE_HOST { get; private set; }
	public string SUPPORT_DOMAIN_NAME { get; private set; }
	public string SUPPORT_EMAIL { get; private set; }
	public string METRICS_URL { get; private set; }
	public string DOWNLOAD_OLD_VERSION_URL { get; private set; }
	#endregion

	#region identity
	public GameID GAME_ID { get; private set; }
	public string VERSION { get; private set; }
	public string TITLE_NAME { get; private set; }
	public BundleID BUNDLE_ID { get; private set; }
	public string COMPANY_NAME { get; private set; }
	public string COPYRIGHTING { get; private set; }
	public string PROJECT_NAME { get; private set; }
	public string CLIENT_TYPE { get; private set; }
	public int REMOTE_TYPE_ID { get; private set; }
	public long NEEDED_TOTAL_MEMORY { get; private set; }
	public string CLIPBOARD_NAME { get; private set; }
	public string CLIPBOARD_KEY { get; private set; }
	public Replacement[] REPLACE_PRODUCT_ID { get; private set; }
	#endregion

	#region sdk
	public string ITUNES_APP_ID { get; private set; }
	public string STATISTIC_PPID { get; private set; }
	public string STATISTIC_SECRET_ID { get; private set; }
	public string GOOGLE_ANALITICS { get; private set; }
	public string TAPJOY_APP_ID { get; private set; }
	public string TAPJOY_APP_SECRET { get; private set; }
	public string MAT_APP_ID { get; private set; }
	public string MAT_APP_SECRET { get; private set; }
	public string FLURRY_ID { get; private set; }
	public string COOLDATA_APPKEY { get; private set; }
	public string ADVENTIZE_APP_ID { get; private set; }
	public string ADVENTIZE_APP_SECRET { get; private set; }
	public string TUTORIAL_NAME { get; private set; }
	public string ADX_CLIENT_ID { get; private set; }
	public string HOCKEY_APP_ID { get; private set; }
	public string FYBER_APP_ID { get; private set; }
	public string FYBER_SECURITY_TOKEN { get; private set; }
	public string FYBER_APPLOVIN_KEY { get; private set; }
	public string GCM_SENDER_ID { get; private set; }
	public string PLAYPHONE_APP_SECRET { get; private set; }
	public string PPE_FIN_3_SPINS { get; private set; }
	public string PPE_WIN_3_SPINS { get; private set; }
	#endregion

	#region social
	public bool IS_TANGO { get; private set; }
	public bool IS_ODNOKLASSNIKI { get; private set; }
	public string FACEBOOK_APP_ID { get; private set; }
	public string FACEBOOK_APP_SUFFIX { get; private set; }
	public string FACEBOOK_APP_SECRET { get; private set; }
	public string TANGO_APP_ID { get; private set; }
	public string YAHOO_APP_ID { get; private set; }
	public string AIPIN_QQ_APP_ID { get; private set; }
	public string IAPPPAY_APP_ID { get; private set; }
	public string IAPPPAY_APP_KEY { get; private set; }
	public string ODNOKLASSNIKI_APP_ID { get; private set; }
	public string ODNOKLASSNIKI_SCHEME { get; private set; }
	public string AVAIBLE_LOGIN_TYPES { get; private set; }
	public UrlScheme[] URL_SCHEMES { get; private set; }
	#endregion

	#region features
	public Type SPLASH_TYPE { get; private set; }
	public bool SUPPORT_VIP { get; private set; }
	public MultiviewMode MULTIVIEW_MODE { get; private set; }
	public int MULTIVIEW_LEVEL_RESTRICTION { get; private set; }
	public bool MULTIVIEW_DEFAULT_STATE { get; private set; }
	public bool SUPPORT_LOTTERY { get; private set; }
	public SendChipsMode SEND_CHIPS_MODE { get; private set; }
	public bool SUPPORT_SUPPORT { get; private set; }
	public bool SUPPORT_OFFERWALL { get; private set; }
	public bool SUPPORT_VIDEOOFFERS { get; private set; }
	public bool SUPPORT_DAILY_BONUS { get; private set; }
	public bool SUPPORT_DAILYQUESTS { get; private set; }
	public Definition SUPPORT_DEFINITION { get; private set; }
	public Bundle[] BUNDLES { get; private set; }
	public ContentProvider CONTENT_PROVIDER { get; private set; }
	public ContentProvider[] AVAILABLE_CONTENT_PROVIDERS { get; private set; }
	public SharedPreferenceNames SHARED_PREFERENCE_NAMES { get; private set; }
	#endregion

	/// <summary>
	/// The PROJECT element the readers look keys up in; only its direct children are searched.
	/// </summary>
	private readonly XElement m_Node;

	/// <summary>
	/// Throws ArgumentNullException on a null node before anything else runs, because every reader
	/// dereferences m_Node.
	/// </summary>
	public Project(XElement _Node)
	{
		if (_Node == null)
		{
			throw new ArgumentNullException("_Node", "No PROJECT element");
		}
		m_Node = _Node;

		CM4_SERVER_HOST = Str("CM4_SERVER_HOST");
		STATISTIC_HOST = Str("STATISTIC_HOST");
		PUBLIC_DOMAIN_NAME = Str("PUBLIC_DOMAIN_NAME");
		SCREENSHOT_URL = Str("SCREENSHOT_URL");
		DOWNLOAD_APP_LINK = Str("DOWNLOAD_APP_LINK");
		LOTTERY_HELP_DOMAIN = Str("LOTTERY_HELP_DOMAIN");
		AUTOMATION_DOMAIN_NAME = Str("AUTOMATION_DOMAIN_NAME");
		STORE_HOST = Str("STORE_HOST");
		SUPPORT_DOMAIN_NAME = Str("SUPPORT_DOMAIN_NAME");
		SUPPORT_EMAIL = Str("SUPPORT_EMAIL");
		METRICS_URL = Str("METRICS_URL");
		DOWNLOAD_OLD_VERSION_URL = Str("DOWNLOAD_OLD_VERSION_URL");

		// GAME_ID falls back to POKER only when the key is empty or missing; a name that is not a
		// GameID member throws.
		GAME_ID = EnumValue<GameID>("GAME_ID", GameID.POKER);
		VERSION = Str("VERSION");
		TITLE_NAME = Str("TITLE_NAME");
		// BUNDLE_ID is the one key not read as text: its element, null when the key is missing,
		// goes straight to BundleID.Parse.
		BUNDLE_ID = BundleID.Parse(m_Node.Element("BUNDLE_ID"));
		COMPANY_NAME = Str("COMPANY_NAME");
		COPYRIGHTING = Str("COPYRIGHTING");
		PROJECT_NAME = Str("PROJECT_NAME");
		CLIENT_TYPE = Str("CLIENT_TYPE");
		REMOTE_TYPE_ID = (int) Long("REMOTE_TYPE_ID");
		NEEDED_TOTAL_MEMORY = Long("NEEDED_TOTAL_MEMORY");
		CLIPBOARD_NAME = Str("CLIPBOARD_NAME");
		CLIPBOARD_KEY = Str("CLIPBOARD_KEY");
		// Each child of REPLACE_PRODUCT_ID becomes one Replacement, in document order; the child's
		// element name is not checked.
		REPLACE_PRODUCT_ID = Items("REPLACE_PRODUCT_ID", _E => new Replacement { From = (string) _E.Attribute("FROM") ?? string.Empty, To = (string) _E.Attribute("TO") ?? string.Empty });

		ITUNES_APP_ID = Str("ITUNES_APP_ID");
		STATISTIC_PPID = Str("STATISTIC_PPID");
		STATISTIC_SECRET_ID = Str("STATISTIC_SECRET_ID");
		GOOGLE_ANALITICS = Str("GOOGLE_ANALITICS");
		TAPJOY_APP_ID = Str("TAPJOY_APP_ID");
		TAPJOY_APP_SECRET = Str("TAPJOY_APP_SECRET");
		MAT_APP_ID = Str("MAT_APP_ID");
		MAT_APP_SECRET = Str("MAT_APP_SECRET");
		FLURRY_ID = Str("FLURRY_ID");
		COOLDATA_APPKEY = Str("COOLDATA_APPKEY");
		ADVENTIZE_APP_ID = Str("ADVENTIZE_APP_ID");
		ADVENTIZE_APP_SECRET = Str("ADVENTIZE_APP_SECRET");
		TUTORIAL_NAME = Str("TUTORIAL_NAME");
		ADX_CLIENT_ID = Str("ADX_CLIENT_ID");
		HOCKEY_APP_ID = Str("HOCKEY_APP_ID");
		FYBER_APP_ID = Str("FYBER_APP_ID");
		FYBER_SECURITY_TOKEN = Str("FYBER_SECURITY_TOKEN");
		FYBER_APPLOVIN_KEY = Str("FYBER_APPLOVIN_KEY");
		GCM_SENDER_ID = Str("GCM_SENDER_ID");
		PLAYPHONE_APP_SECRET = Str("PLAYPHONE_APP_SECRET");
		PPE_FIN_3_SPINS = Str("PPE_FIN_3_SPINS");
		PPE_WIN_3_SPINS = Str("PPE_WIN_3_SPINS");

		IS_TANGO = Bool("IS_TANGO");
		IS_ODNOKLASSNIKI = Bool("IS_ODNOKLASSNIKI");
		FACEBOOK_APP_ID = Str("FACEBOOK_APP_ID");
		FACEBOOK_APP_SUFFIX = Str("FACEBOOK_APP_SUFFIX");
		FACEBOOK_APP_SECRET = Str("FACEBOOK_APP_SECRET");
		TANGO_APP_ID = Str("TANGO_APP_ID");
		YAHOO_APP_ID = Str("YAHOO_APP_ID");
		AIPIN_QQ_APP_ID = Str("AIPIN_QQ_APP_ID");
		IAPPPAY_APP_ID = Str("IAPPPAY_APP_ID");
		IAPPPAY_APP_KEY = Str("IAPPPAY_APP_KEY");
		ODNOKLASSNIKI_APP_ID = Str("ODNOKLASSNIKI_APP_ID");
		ODNOKLASSNIKI_SCHEME = Str("ODNOKLASSNIKI_SCHEME");
		AVAIBLE_LOGIN_TYPES = Str("AVAIBLE_LOGIN_TYPES");
		// URL_SCHEMES, BUNDLES and AVAILABLE_CONTENT_PROVIDERS each take a child's trimmed text
		// and ignore its attributes.
		URL_SCHEMES = Items("URL_SCHEMES", _E => new UrlScheme { Scheme = _E.Value.Trim() });

		// A type name the program cannot resolve leaves SPLASH_TYPE null.
		string splash = Str("SPLASH_TYPE");
		SPLASH_TYPE = string.IsNullOrEmpty(splash) ? null : Type.GetType(splash);
		// An empty key is not an error: SPLASH_TYPE is null and nothing is logged. Only a
		// non-empty name that fails to resolve is logged.
		if (SPLASH_TYPE == null && !string.IsNullOrEmpty(splash))
		{
			Print.LogError("Unknown SPLASH_TYPE: " + splash);
		}
		SUPPORT_VIP = Bool("SUPPORT_VIP");
		MULTIVIEW_MODE = EnumValue<MultiviewMode>("MULTIVIEW_MODE", MultiviewMode.Disable);
		MULTIVIEW_LEVEL_RESTRICTION = (int) Long("MULTIVIEW_LEVEL_RESTRICTION");
		MULTIVIEW_DEFAULT_STATE = Bool("MULTIVIEW_DEFAULT_STATE");
		SUPPORT_LOTTERY = Bool("SUPPORT_LOTTERY");
		SEND_CHIPS_MODE = EnumValue<SendChipsMode>("SEND_CHIPS_MODE", SendChipsMode.Disable);
		SUPPORT_SUPPORT = Bool("SUPPORT_SUPPORT");
		SUPPORT_OFFERWALL = Bool("SUPPORT_OFFERWALL");
		SUPPORT_VIDEOOFFERS = Bool("SUPPORT_VIDEOOFFERS");
		SUPPORT_DAILY_BONUS = Bool("SUPPORT_DAILY_BONUS");
		SUPPORT_DAILYQUESTS = Bool("SUPPORT_DAILYQUESTS");
		// A missing SUPPORT_DEFINITION gives HD, not Both.
		SUPPORT_DEFINITION = EnumValue<Definition>("SUPPORT_DEFINITION", Definition.HD);
		BUNDLES = Items("BUNDLES", _E => new Bundle { ID = _E.Value.Trim() });
		// CONTENT_PROVIDER is a single text value, not a list: empty gives null, unlike the list
		// settings, which are never null.
		string provider = Str("CONTENT_PROVIDER");
		CONTENT_PROVIDER = string.IsNullOrEmpty(provider) ? null : new ContentProvider { Uri = provider };
		AVAILABLE_CONTENT_PROVIDERS = Items("AVAILABLE_CONTENT_PROVIDERS", _E => new ContentProvider { Uri = _E.Value.Trim() });
		// SharedPreferenceNames gets a string array, which is empty when the key is missing.
		SHARED_PREFERENCE_NAMES = new SharedPreferenceNames(Items("SHARED_PREFERENCE_NAMES", _E => _E.Value.Trim()));
	}

	// A missing element reads as empty.
	private string Str(string _Name)
	{
		// For example, <VERSION> 1.2 </VERSION> reads as "1.2". Value joins all descendant text,
		// so a list key read here would give its children's texts run together.
		XElement element = m_Node.Element(_Name);
		return element == null ? string.Empty : element.Value.Trim();
	}

	private bool Bool(string _Name)
	{
		// Only "1" and "true" in any case count as true; "yes", "0", empty or a missing key all
		// give false.
		string value = Str(_Name);
		return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
	}

	private long Long(string _Name)
	{
		// Parsed with the invariant culture and integer style: "-5" gives -5, while "1,000" or
		// "abc" throws FormatException and a value beyond the long range throws OverflowException.
		// An empty or missing key gives 0.
		string value = Str(_Name);
		return value.Length == 0 ? 0 : long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	private T EnumValue<T>(string _Name, T _Default) where T : struct
	{
		// Enum.Parse ignores case, so "mode1" gives Mode1. It also takes a numeric string such as
		// "2", and even an undefined number such as "7" is kept as is, while an unknown name
		// throws ArgumentException out of the constructor.
		string value = Str(_Name);
		return value.Length == 0 ? _Default : (T) System.Enum.Parse(typeof(T), value, true);
	}

	// Every child element of the key's element, in order.
	private T[] Items<T>(string _Name, Func<XElement, T> _Parse)
	{
		// A missing key gives an empty array, never null, so callers can loop without a check; a
		// present but childless element also gives an empty array.
		XElement element = m_Node.Element(_Name);
		return element == null ? new T[0] : element.Elements().Select(_Parse).ToArray();
	}
}
