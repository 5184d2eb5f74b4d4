/*
 * Holds the settings as static properties: the static constructor seeds them from AppConfig, then
 * Load overwrites them. Load builds the request URL from DomainName and the guest flag. Apply
 * looks up each key of the reply by reflection among the public static properties and hands the
 * value to Convert for that property's type. OnUpdateConfig is raised after the reply is handled,
 * whatever the outcome, and at once when no request can be made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Server-driven flags and values. Defaults come from the PROJECT settings; Load fetches
// {PUBLIC_DOMAIN_NAME}/remote_config.php?json=1&guest=0|1, a JSON object whose keys are the property
// names below (e.g. {"Logging": true, "AvaibleLoginTypes": ["Guest"], "SendChipsMode": "SendAndBuy"}),
// overrides the values it names and raises OnUpdateConfig. A failed fetch keeps the current values.
public static class RemoteConfig
{
	public static event Action OnUpdateConfig;

	public static bool DailyBonusUnavailable { get; private set; }
	public static bool DailyQuestsAvaliable { get; private set; } = true;
	public static bool LotteryUnavailable { get; private set; }
	public static bool Logging { get; private set; } = true;
	public static bool HttpPredictionDisabled { get; private set; }
	// The proxy is off: every request goes straight to its host.
	public static bool IgnoreProxy { get; private set; } = true;
	public static bool LogInstalledApps { get; private set; }
	public static bool MATDisabled { get; private set; } = true;
	public static bool PendingAndBannedAvatarsEnabled { get; private set; } = true;
	public static bool ServerAltForce { get; private set; }
	public static bool SupportStoreOther { get; private set; } = true;

	public static int MATLevelTracking { get; private set; } = 10;
	public static int MultiscreenLevelRestriction { get; private set; }
	public static int UploadAvatarSize { get; private set; } = 256;
	public static double SocialInviteTimeout { get; private set; } = 86400;

	public static string DomainName { get; private set; } = string.Empty;
	public static string OldVersionUrl { get; private set; } = string.Empty;
	public static string ProxyURL { get; private set; } = string.Empty;
	public static string ScreenshotUrl { get; private set; } = string.Empty;
	public static string ServerAltAddress { get; private set; } = string.Empty;
	public static string SupportEmail { get; private set; } = string.Empty;

	public static ICollection<AccountType> AvaibleLoginTypes { get; private set; } = new HashSet<AccountType> { AccountType.Guest };
	public static string[] FBReadPermissionList { get; private set; } = new string[0];
	public static string[] FBWritePermissionList { get; private set; } = new string[0];
	public static Project.SendChipsMode SendChipsMode { get; private set; } = Project.SendChipsMode.Disable;

	private const string CONFIG_PATH = "/remote_config.php?json=1&guest=";

	/// <summary>
	/// Runs once, before the first use of the class. If an AppConfig read throws midway, the values
	/// set before it keep their AppConfig form and the rest keep the initialisers above.
	/// </summary>
	static RemoteConfig()
	{
		try
		{
			DailyBonusUnavailable = !AppConfig.SUPPORT_DAILY_BONUS;
			DailyQuestsAvaliable = AppConfig.SUPPORT_DAILYQUESTS;
			LotteryUnavailable = !AppConfig.SUPPORT_LOTTERY;
			MATDisabled = string.IsNullOrEmpty(AppConfig.MAT_APP_ID);
			MultiscreenLevelRestriction = AppConfig.MULTIVIEW_LEVEL_RESTRICTION;
			DomainName = AppConfig.PUBLIC_DOMAIN_NAME;
			OldVersionUrl = AppConfig.DOWNLOAD_OLD_VERSION_URL;
			ProxyURL = AppConfig.PUBLIC_DOMAIN_NAME + "/proxy/";
			ScreenshotUrl = AppConfig.SCREENSHOT_URL;
			SupportEmail = AppConfig.SUPPORT_EMAIL;
			// Names may be separated by commas, spaces or semicolons, and empty pieces are
			// dropped, so "A, B;;C" yields A, B and C before parsing.
			AvaibleLoginTypes = ParseLoginTypes(AppConfig.AVAIBLE_LOGIN_TYPES.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries));
			SendChipsMode = AppConfig.SEND_CHIPS_MODE;
		}
		catch (Exception _Exception)
		{
			// No PROJECT settings: the built-in defaults above stay.
			Print.LogException(_Exception);
		}
	}

	public static void Load()
	{
		Load(false);
	}

	public static void Load(bool _IsGuest)
	{
		// Without an HttpManager or a domain nothing is fetched, but subscribers are still told,
		// so they can rely on the event to go on.
		if (HttpManager.instance == null || string.IsNullOrEmpty(DomainName))
		{
			RaiseUpdate();
			return;
		}

		HttpManager.GET("remote config", DomainName + CONFIG_PATH + (_IsGuest ? "1" : "0"), delegate(WWW _WWW)
		{
			if (string.IsNullOrEmpty(_WWW.error))
			{
				Apply(_WWW.text);
			}
			else
			{
				Print.LogWarning("[RemoteConfig] Keeping current values: " + _WWW.error);
			}
			// Raised on both branches, so a failed fetch still releases anything waiting on the
			// event.
			RaiseUpdate();
		}, true);
	}

	// Sets each property the JSON object names; an unknown key or a bad value is skipped.
	private static void Apply(string _Json)
	{
		IDictionary<string, object> config = MiniJSON.Deserialize(_Json) as IDictionary<string, object>;
		// Anything but a JSON object, such as an array or a bare number, is rejected whole, and no
		// property changes.
		if (config == null)
		{
			Print.LogWarning("[RemoteConfig] Bad response: not a JSON object");
			return;
		}
		foreach (KeyValuePair<string, object> item in config)
		{
			// The lookup is by exact, case-sensitive name, so a key "logging" matches nothing and
			// is skipped. OnUpdateConfig is an event, not a property, so it cannot be hit.
			PropertyInfo property = typeof(RemoteConfig).GetProperty(item.Key, BindingFlags.Public | BindingFlags.Static);
			if (property == null)
			{
				continue;
			}
			try
			{
				// A wrong JSON type makes Convert throw, and only that key is skipped while the
				// others still apply.
				property.SetValue(null, Convert(item.Value, property.PropertyType));
			}
			catch (Exception _Exception)
			{
				Print.LogWarning("[RemoteConfig] Bad value for " + item.Key + ": " + _Exception.Message);
			}
		}
	}

	// MiniJSON gives numbers as double, arrays as List<object>.
	private static object Convert(object _Value, Type _Type)
	{
		if (_Type == typeof(bool))
		{
			// A number counts as a flag: 0 gives false, 1 or 2 give true. A string value fails the
			// cast.
			return _Value is double ? (double)_Value != 0 : (bool)_Value;
		}
		if (_Type == typeof(int))
		{
			// Fractions are cut toward zero: 10.9 becomes 10, and -1.5 becomes -1.
			return (int)(double)_Value;
		}
		if (_Type == typeof(double))
		{
			return (double)_Value;
		}
		if (_Type == typeof(string))
		{
			// JSON null becomes the empty string, matching the initial values.
			return (string)_Value ?? string.Empty;
		}
		if (_Type == typeof(string[]))
		{
			// Every element must be a string, so one number in the list fails the whole key.
			return ((IList)_Value).Cast<string>().ToArray();
		}
		if (_Type == typeof(Project.SendChipsMode))
		{
			// Case is ignored, so "sendandbuy" sets SendAndBuy. An unknown name throws, and the
			// key is skipped.
			return Enum.Parse(typeof(Project.SendChipsMode), (string)_Value, true);
		}
		if (_Type == typeof(ICollection<AccountType>))
		{
			return ParseLoginTypes(((IList)_Value).Cast<string>());
		}
		// A property type with no branch above throws here, which Apply logs as a bad value.
		throw new NotSupportedException(_Type.Name);
	}

	// AccountType names; Guest is always allowed.
	private static ICollection<AccountType> ParseLoginTypes(IEnumerable<string> _Names)
	{
		// Guest is seeded before parsing, so even an empty list leaves guest login possible.
		var types = new HashSet<AccountType> { AccountType.Guest };
		foreach (string name in _Names)
		{
			AccountType type;
			if (Enum.TryParse(name.Trim(), true, out type))
			{
				types.Add(type);
			}
			else
			{
				Print.LogWarning("[RemoteConfig] Unknown login type: " + name);
			}
		}
		return types;
	}

	private static void RaiseUpdate()
	{
		if (OnUpdateConfig != null)
		{
			OnUpdateConfig();
		}
	}
}
