using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Localized strings. Localization/LocalizationSettings names the sheets; each language and sheet is a
// text resource Localization/{code}/{SHEET} of "KEY=Text" lines ('#' starts a comment line, "\n" in a
// text is a line break). Sheetless lookups use the first sheet. A key missing in the current language
// is looked up in the default code's table, then the key (or the caller's default) is returned.
// The chosen language is kept in PlayerPrefs for the next start.
public static class Language
{
	private const string SETTINGS_PATH = "Localization/LocalizationSettings";
	private const string TABLE_PATH = "Localization/{0}/{1}";
	private const string LANGUAGE_KEY = "LANGUAGE";

	private static LocalizationSettings m_Settings;
	private static List<string> m_All;
	private static string m_Current;
	// sheet -> key -> text
	private static Dictionary<string, Dictionary<string, string>> m_Tables;
	private static Dictionary<string, Dictionary<string, string>> m_FallbackTables;

	private static LocalizationSettings Settings
	{
		get
		{
			if (m_Settings == null)
			{
				m_Settings = Resources.Load(SETTINGS_PATH, typeof(LocalizationSettings)) as LocalizationSettings;
				if (m_Settings == null)
				{
					Print.LogError("Cant load localization settings: " + SETTINGS_PATH);
					m_Settings = new LocalizationSettings();
				}
				if (m_Settings.sheetTitles == null)
				{
					m_Settings.sheetTitles = new string[0];
				}
			}
			return m_Settings;
		}
	}

	private static string MainSheet
	{
		get { return Settings.sheetTitles.Length > 0 ? Settings.sheetTitles[0] : string.Empty; }
	}

	// The codes that ship a table for the main sheet.
	public static ICollection<string> All
	{
		get
		{
			if (m_All == null)
			{
				m_All = LanguageCodes.GetAll(Application.platform)
					.Select(_Code => _Code.Name)
					.Where(_Code => Resources.Load(string.Format(TABLE_PATH, _Code, MainSheet), typeof(TextAsset)) != null)
					.ToList();
			}
			return m_All;
		}
	}

	// The system language when the settings ask for it and a table exists, else the default code.
	public static string Default
	{
		get
		{
			if (Settings.useSystemLanguagePerDefault)
			{
				string system = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
				if (All.Contains(system))
				{
					return system;
				}
			}
			return DefaultCode;
		}
	}

	private static string DefaultCode
	{
		get { return (Settings.defaultLangCode ?? "en").ToLowerInvariant(); }
	}

	public static string Current
	{
		get
		{
			EnsureLoaded();
			return m_Current;
		}
	}

	// The first use loads the stored choice, or the default language.
	private static void EnsureLoaded()
	{
		if (m_Current == null)
		{
			string saved = PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty);
			Load(All.Contains(saved) ? saved : Default);
		}
	}

	// Stores the choice for the next start and loads its tables now (again if _Force, even when it is current).
	public static void SwitchLanguage(string _Code, bool _Force)
	{
		string code = (_Code ?? string.Empty).ToLowerInvariant();
		if (!All.Contains(code))
		{
			Print.LogError("Unknown language: " + _Code);
			return;
		}
		PlayerPrefs.SetString(LANGUAGE_KEY, code);
		PlayerPrefs.Save();
		if (_Force || code != m_Current)
		{
			Load(code);
		}
	}

	public static string GetLocalizedName(string _Code)
	{
		LanguageCodes.Code code = LanguageCodes.GetAll(Application.platform).FirstOrDefault(_Item => _Item.Name == _Code);
		return code != null ? code.NativeName : _Code;
	}

	public static string Get(string _Key)
	{
		return Get(_Key, MainSheet, false, null);
	}

	public static string Get(string _Key, bool _UseDefault, string _Default = null)
	{
		return Get(_Key, MainSheet, _UseDefault, _Default);
	}

	// A missing key gives _Default when _UseDefault is set, else the key itself.
	public static string Get(string _Key, string _Sheet, bool _UseDefault, string _Default)
	{
		EnsureLoaded();
		string text;
		if (TryGet(m_Tables, _Sheet, _Key, out text) || TryGet(m_FallbackTables, _Sheet, _Key, out text))
		{
			return text;
		}
		return _UseDefault ? _Default : _Key;
	}

	private static bool TryGet(Dictionary<string, Dictionary<string, string>> _Tables, string _Sheet, string _Key, out string _Text)
	{
		_Text = null;
		Dictionary<string, string> sheet;
		return _Tables != null && !string.IsNullOrEmpty(_Key) && _Sheet != null
			&& _Tables.TryGetValue(_Sheet, out sheet) && sheet.TryGetValue(_Key, out _Text);
	}

	private static void Load(string _Code)
	{
		m_Current = _Code;
		m_Tables = LoadTables(_Code);
		m_FallbackTables = _Code == DefaultCode ? null : LoadTables(DefaultCode);
		Print.Log("Language: " + _Code);
	}

	private static Dictionary<string, Dictionary<string, string>> LoadTables(string _Code)
	{
		var tables = new Dictionary<string, Dictionary<string, string>>();
		foreach (string sheet in Settings.sheetTitles)
		{
			var asset = Resources.Load(string.Format(TABLE_PATH, _Code, sheet), typeof(TextAsset)) as TextAsset;
			tables[sheet] = asset != null ? Parse(asset.text) : new Dictionary<string, string>();
		}
		return tables;
	}

	private static Dictionary<string, string> Parse(string _Text)
	{
		var table = new Dictionary<string, string>();
		foreach (string raw in _Text.Split('\n'))
		{
			string line = raw.Trim();
			int separator = line.IndexOf('=');
			if (line.Length == 0 || line[0] == '#' || separator <= 0)
			{
				continue;
			}
			table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
		}
		return table;
	}
}
