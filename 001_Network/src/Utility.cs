using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

// Helpers shared across the game: text and number formatting, ids, time, colours, images.
public static class Utility
{
	#region text

	// string.Format that never throws: a null format gives an empty string, a format the arguments
	// do not fit is logged and returned as it is. Also callable as "fmt".StringFormat(args).
	public static string StringFormat(this string _Format, params object[] _Args)
	{
		if (_Format == null)
			return string.Empty;
		if (_Args == null)
			_Args = new object[0];
		try
		{
			return string.Format(_Format, _Args);
		}
		catch (FormatException e)
		{
			Print.LogError("StringFormat: bad format '" + _Format + "': " + e.Message);
			return _Format;
		}
	}

	// Chips are shown with this format: "$" sign, grouped digits, no decimals ("C" and "N" formats).
	private static NumberFormatInfo m_CurrencyFormatInfo;

	public static NumberFormatInfo CurrencyFormatInfo
	{
		get
		{
			if (m_CurrencyFormatInfo == null)
			{
				NumberFormatInfo info = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
				info.CurrencySymbol = "$";
				info.CurrencyDecimalDigits = 0;
				info.CurrencyPositivePattern = 0;
				info.CurrencyNegativePattern = 1;
				info.NumberDecimalDigits = 0;
				m_CurrencyFormatInfo = NumberFormatInfo.ReadOnly(info);
			}
			return m_CurrencyFormatInfo;
		}
	}

	// Chip amount as text: "$1,250" by default; _Compact gives "$1.25K", _Cents keeps two decimals,
	// _NoSymbol drops the "$". Chips have no exchange rate anywhere in the game, so amounts are shown
	// as they are whether or not ignoreExchangeRate is set.
	public static string ToDisplayCurrencyString(double _Value, bool _Compact = false, bool _Cents = false, bool _NoSymbol = false, bool ignoreExchangeRate = false)
	{
		string text = _Compact ? CashToCompactString(Math.Abs(_Value)) : Math.Abs(_Value).ToString(_Cents ? "N2" : "N0", CurrencyFormatInfo);
		if (!_NoSymbol)
			text = CurrencyFormatInfo.CurrencySymbol + text;
		return _Value < 0 ? "-" + text : text;
	}

	private static readonly string[] COMPACT_SUFFIXES = { string.Empty, "K", "M", "B", "T" };

	// 950 -> "950", 1500 -> "1.5K", 2000000 -> "2M", 1234567890 -> "1.23B".
	public static string CashToCompactString(double _Value)
	{
		double value = Math.Abs(_Value);
		int index = 0;
		while (value >= 1000 && index < COMPACT_SUFFIXES.Length - 1)
		{
			value /= 1000;
			index++;
		}
		// 999999 rounds to "1000K"; show it as "1M".
		if (Math.Round(value, 2) >= 1000 && index < COMPACT_SUFFIXES.Length - 1)
		{
			value /= 1000;
			index++;
		}
		return (_Value < 0 ? "-" : string.Empty) + value.ToString("0.##", CultureInfo.InvariantCulture) + COMPACT_SUFFIXES[index];
	}

	// Memory size given in KB: "512 KB", "12.5 MB", "1.25 GB".
	public static string FormatMemSizeString(long _SizeKB)
	{
		if (Math.Abs(_SizeKB) < 1024)
			return _SizeKB.ToString(CultureInfo.InvariantCulture) + " KB";
		if (Math.Abs(_SizeKB) < 1024 * 1024)
			return (_SizeKB / 1024.0).ToString("0.##", CultureInfo.InvariantCulture) + " MB";
		return (_SizeKB / (1024.0 * 1024.0)).ToString("0.##", CultureInfo.InvariantCulture) + " GB";
	}

	public static string[] Concat(string[] _First, string[] _Second)
	{
		return (_First ?? new string[0]).Concat(_Second ?? new string[0]).ToArray();
	}

	public static string[] RemoveEmptyStrings(string[] _Strings)
	{
		return _Strings == null ? new string[0] : _Strings.Where(s => !string.IsNullOrEmpty(s)).ToArray();
	}

	// Key of a per-player preference, e.g. ("first_login", "123") -> "first_login_123".
	public static string CombineKey(string _Key, string _Id)
	{
		return _Key + "_" + _Id;
	}

	public static string StackTraceToString()
	{
		return new System.Diagnostics.StackTrace(1, true).ToString();
	}

	#endregion

	#region player ids and nicks

	private const char ID_GROUP_SEPARATOR = '-';

	// A player id as shown to users: digits grouped by three from the right, 12345678 -> "12-345-678".
	public static string GetConvertedUserID(string _ID)
	{
		if (string.IsNullOrEmpty(_ID) || !_ID.All(char.IsDigit))
			return _ID;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _ID.Length; i++)
		{
			if (i > 0 && (_ID.Length - i) % 3 == 0)
				sb.Append(ID_GROUP_SEPARATOR);
			sb.Append(_ID[i]);
		}
		return sb.ToString();
	}

	// The shown form back to plain digits: separators and spaces removed.
	public static string ConvertPlayerIdToSerachFormat(string _Query)
	{
		if (_Query == null)
			return string.Empty;
		return new string(_Query.Where(c => c != ID_GROUP_SEPARATOR && !char.IsWhiteSpace(c)).ToArray());
	}

	// True when the query is a player id, plain or in the shown form.
	public static bool StringIsPlayerID(string _Query)
	{
		if (string.IsNullOrEmpty(_Query) || !_Query.Trim().All(c => char.IsDigit(c) || c == ID_GROUP_SEPARATOR || c == ' '))
			return false;
		ulong id;
		return ulong.TryParse(ConvertPlayerIdToSerachFormat(_Query), NumberStyles.None, CultureInfo.InvariantCulture, out id) && id != 0;
	}

	// The player id a query names, or 0 when it is not an id.
	public static ulong GenerateIDFromQuery(string _Query)
	{
		if (!StringIsPlayerID(_Query))
			return 0;
		return ulong.Parse(ConvertPlayerIdToSerachFormat(_Query), NumberStyles.None, CultureInfo.InvariantCulture);
	}

	// A nick the client may send: not blank, no spaces around it, no control characters (the
	// server has the last word).
	public static bool CheckNick(string _Nick)
	{
		return !string.IsNullOrEmpty(_Nick) && _Nick.Trim().Length == _Nick.Length && !_Nick.Any(char.IsControl);
	}

	private static readonly Regex EMAIL_REGEX = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

	public static bool IsEmailAddressValid(string _Address)
	{
		return !string.IsNullOrEmpty(_Address) && EMAIL_REGEX.IsMatch(_Address);
	}

	#endregion

	#region cards

	// Language key of a winning combination (the same keys UICardCombinations shows).
	public static string GetCardCombinationName(CardCombination _Combination)
	{
		switch (_Combination)
		{
			case CardCombination.RoyalFlush: return "POKER_PLAYER_ROYAL_FLUSH";
			case CardCombination.StraightFlush: return "POKER_PLAYER_STRAIGHT_FLUSH";
			case CardCombination.FourOfKind: return "POKER_PLAYER_FOUR_OF_KIND";
			case CardCombination.FullHouse: return "POKER_PLAYER_FULL_HOUSE";
			case CardCombination.Flush: return "POKER_PLAYER_FLUSH";
			case CardCombination.Straight: return "POKER_PLAYER_STRAIGHT";
			case CardCombination.ThreeOfKind: return "POKER_PLAYER_THREE_OF_KIND";
			case CardCombination.TwoPairs: return "POKER_PLAYER_TWO_PAIRS";
			case CardCombination.Pair: return "POKER_PLAYER_PAIR";
			case CardCombination.HighCard: return "POKER_PLAYER_HIGH_CARD";
			default: return string.Empty;
		}
	}

	public static string GetCardCombinationLocalizedName(CardCombination _Combination)
	{
		string key = GetCardCombinationName(_Combination);
		return string.IsNullOrEmpty(key) ? string.Empty : Language.Get(key);
	}

	// A card as players write it: rank then suit sign, e.g. "10♥", "A♠".
	public static string GetPokerCardLocalizedName(CardInfo _Card)
	{
		if ((object)_Card == null)
			return string.Empty;
		string rank;
		switch (_Card.Value)
		{
			case CardValue.Jack: rank = "J"; break;
			case CardValue.Queen: rank = "Q"; break;
			case CardValue.King: rank = "K"; break;
			case CardValue.Ace: rank = "A"; break;
			default: rank = ((int)_Card.Value).ToString(CultureInfo.InvariantCulture); break;
		}
		switch (_Card.Suite)
		{
			case CardSuite.Clubs: return rank + "♣";
			case CardSuite.Spades: return rank + "♠";
			case CardSuite.Hearts: return rank + "♥";
			case CardSuite.Diamonds: return rank + "♦";
			default: return rank;
		}
	}

	#endregion

	#region time and random

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// Seconds since 1970-01-01 UTC.
	public static double GetUnixTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
	}

	// Milliseconds since 1970-01-01 UTC.
	public static long GetUnixMilliTimeStamp()
	{
		return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds;
	}

	// Uniform in [_Min, _Max).
	public static long LongRandom(long _Min, long _Max, System.Random _Random)
	{
		if (_Max <= _Min)
			return _Min;
		byte[] buffer = new byte[8];
		_Random.NextBytes(buffer);
		ulong range = (ulong)(_Max - _Min);
		return _Min + (long)(BitConverter.ToUInt64(buffer, 0) % range);
	}

	// 32 random hex digits, used to make a request URL unique.
	public static string RandomHash()
	{
		return Guid.NewGuid().ToString("N");
	}

	public static IEnumerator DelayOneFrame(Action _Action)
	{
		yield return null;
		if (_Action != null)
			_Action();
	}

	public static float EaseOutQuadFunc(float _Start, float _End, float _Time)
	{
		_Time = Mathf.Clamp01(_Time);
		return -(_End - _Start) * _Time * (_Time - 2) + _Start;
	}

	#endregion

	#region web

	// "https://host/x" -> "https"; empty when the URL has no scheme.
	public static string GetSchemeFromURL(string _URL)
	{
		if (string.IsNullOrEmpty(_URL))
			return string.Empty;
		int index = _URL.IndexOf("://", StringComparison.Ordinal);
		return index > 0 ? _URL.Substring(0, index).ToLowerInvariant() : string.Empty;
	}

	public static void DebugWWWResponse(WWW _WWW, string _Name)
	{
		if (_WWW == null)
		{
			Print.LogWarning(_Name + ": no response");
			return;
		}
		if (!string.IsNullOrEmpty(_WWW.error))
			Print.LogWarning(_Name + ": " + _WWW.url + " failed: " + _WWW.error);
		else if (Print.Enabled)
			Print.Log(_Name + ": " + _WWW.url + " answered: " + _WWW.text);
	}

	public static string GetMD5Hash(byte[] _Data)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(_Data ?? new byte[0]);
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	public static string GetMD5Hash(string _Text)
	{
		return GetMD5Hash(Encoding.UTF8.GetBytes(_Text ?? string.Empty));
	}

	public static string GetDeviceName()
	{
		return SystemInfo.deviceModel;
	}

	// The device and build parameters the game's HTTP services get as a query string; with _WithUser
	// the logged-in player's id is added.
	public static string GetRequestParams(bool _WithUser = true)
	{
		string result = string.Format("magic={0}&bundle={1}&ver={2}&device={3}&lang={4}_{5}&tz={6}",
			WWW.EscapeURL(Account.instance.Magic), WWW.EscapeURL(HWUtils.getBundleIdentifier()), WWW.EscapeURL(HWUtils.getBundleVersion()),
			WWW.EscapeURL(HWUtils.getDeviceType()), HWUtils.getLanguageCode(), HWUtils.getCountryCode(), WWW.EscapeURL(HWUtils.getTimeZone()));
		if (_WithUser && Account.instance.Info != null)
			result += "&uid=" + Account.instance.ID;
		return result;
	}

	// The store's product id for a server tier id (PROJECT REPLACE_PRODUCT_ID), or the id itself.
	public static string ReplaceId(string _ID)
	{
		if (AppConfig.REPLACE_PRODUCT_ID != null)
			foreach (Project.Replacement replacement in AppConfig.REPLACE_PRODUCT_ID)
				if (replacement.From == _ID)
					return replacement.To;
		return _ID;
	}

	// Cuts _Text at a word so that it fits _Rows lines of _Width in _Style, ending it with "...".
	public static string ShortenString(string _Text, int _Rows, float _Width, UIStyle _Style)
	{
		if (string.IsNullOrEmpty(_Text) || _Style == null)
			return _Text;
		float maxHeight = _Style.GetLineHeight() * _Rows + 0.5f;
		if (_Style.CalcHeight(_Text, _Width, false) <= maxHeight)
			return _Text;
		string text = _Text;
		while (text.Length > 0)
		{
			int cut = text.LastIndexOf(' ');
			text = cut > 0 ? text.Substring(0, cut) : text.Substring(0, text.Length - 1);
			if (_Style.CalcHeight(text + "...", _Width, false) <= maxHeight)
				break;
		}
		return text + "...";
	}

	// The game ships no picture for invite mails, so the mail goes without an attachment.
	public static string PrepareImageForEMailInvite()
	{
		return null;
	}

	#endregion

	#region objects, colours, images

	// A new GameObject under _Parent (or at the root) carrying a new T.
	public static T CreateObject<T>(Transform _Parent, string _Name) where T : Component
	{
		GameObject go = new GameObject(_Name);
		if (_Parent != null)
		{
			go.transform.parent = _Parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.layer = _Parent.gameObject.layer;
		}
		return go.AddComponent<T>();
	}

	public static Color CreateColor(int _R, int _G, int _B)
	{
		return new Color(_R / 255f, _G / 255f, _B / 255f, 1f);
	}

	// "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); anything else gives clear.
	public static Color Str2Color(string _Text)
	{
		string hex = (_Text ?? string.Empty).Trim().TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			Print.LogWarning("Str2Color: bad colour '" + _Text + "'");
			return Color.clear;
		}
		if (hex.Length == 6)
			value = (value << 8) | 0xFF;
		return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}

	public static Rect ContractRect(Rect _Rect, int _Border)
	{
		return new Rect(_Rect.x + _Border, _Rect.y + _Border, Mathf.Max(0, _Rect.width - 2 * _Border), Mathf.Max(0, _Rect.height - 2 * _Border));
	}

	// Unity hands out an 8x8 "?" texture when a download is not an image.
	public static bool IsDefaultUnityImage(Texture2D _Texture)
	{
		return _Texture != null && _Texture.width == 8 && _Texture.height == 8;
	}

	private static int BytesPerPixel(TextureFormat _Format)
	{
		return _Format == TextureFormat.RGB24 ? 3 : 4;
	}

	// Memory _Count textures of this size take (a mip chain adds a third).
	public static int CalculateTexture2DSizeBytes(int _Width, int _Height, bool _MipMaps, TextureFormat _Format, int _Count)
	{
		long size = (long)_Width * _Height * BytesPerPixel(_Format);
		if (_MipMaps)
			size = size * 4 / 3;
		return (int)Math.Min(int.MaxValue, size * _Count);
	}

	// Colour buffer plus depth buffer (_DepthBits 0, 16 or 24).
	public static int CalculateRenderTextureSizeBytes(int _Width, int _Height, RenderTextureFormat _Format, int _DepthBits)
	{
		int colourBytes = _Format == RenderTextureFormat.R8 ? 1 : 4;
		int depthBytes = _DepthBits > 16 ? 4 : _DepthBits / 8;
		return (int)Math.Min(int.MaxValue, (long)_Width * _Height * (colourBytes + depthBytes));
	}

	public static byte[] LoadImageFromFile(string _Path, int _MaxSize)
	{
		return LoadImageFromFile(_Path, _MaxSize, _MaxSize);
	}

	// Reads a PNG or JPEG file, scales it down to fit _MaxWidth x _MaxHeight keeping its
	// proportions, and gives it back as JPEG; null when the file cannot be read as an image.
	public static byte[] LoadImageFromFile(string _Path, int _MaxWidth, int _MaxHeight)
	{
		try
		{
			if (string.IsNullOrEmpty(_Path) || !File.Exists(_Path))
				return null;
			Texture2D source = new Texture2D(2, 2, TextureFormat.RGB24, false);
			if (!source.LoadImage(File.ReadAllBytes(_Path)) || source.width == 0 || source.height == 0)
				return null;
			float scale = Mathf.Min(1f, Mathf.Min((float)_MaxWidth / source.width, (float)_MaxHeight / source.height));
			if (scale >= 1f)
				return source.EncodeToJPG(90);
			int width = Mathf.Max(1, Mathf.RoundToInt(source.width * scale));
			int height = Mathf.Max(1, Mathf.RoundToInt(source.height * scale));
			Color32[] from = source.GetPixels32();
			Color32[] to = new Color32[width * height];
			// Each target pixel averages the source block it covers.
			for (int y = 0; y < height; y++)
			{
				int y0 = y * source.height / height, y1 = Math.Max(y0 + 1, (y + 1) * source.height / height);
				for (int x = 0; x < width; x++)
				{
					int x0 = x * source.width / width, x1 = Math.Max(x0 + 1, (x + 1) * source.width / width);
					int r = 0, g = 0, b = 0, a = 0, n = 0;
					for (int sy = y0; sy < y1; sy++)
						for (int sx = x0; sx < x1; sx++, n++)
						{
							Color32 c = from[sy * source.width + sx];
							r += c.r; g += c.g; b += c.b; a += c.a;
						}
					to[y * width + x] = new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
				}
			}
			Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
			result.SetPixels32(to);
			result.Apply();
			return result.EncodeToJPG(90);
		}
		catch (Exception e)
		{
			Print.LogException(e);
			return null;
		}
	}

	// The set of player ids that identifies a message thread (nulls skipped).
	public static HashSet<ulong> CreateHashSetFromPlayers(IEnumerable<PlayerInfo> _Players)
	{
		HashSet<ulong> result = new HashSet<ulong>();
		if (_Players != null)
			foreach (PlayerInfo player in _Players)
				if (player != null)
					result.Add(player.ID);
		return result;
	}

	// Lets the user pick a picture from the gallery; the path goes to _Chosen while _Owner still
	// exists. A cancel or failure calls nothing.
	public static void ChooseScreenshotToAttach(Action<string> _Chosen, MonoBehaviour _Owner)
	{
		Action<string> success = null;
		Action done = null;
		success = (string _Path) =>
		{
			done();
			if (_Owner != null && _Chosen != null && !string.IsNullOrEmpty(_Path))
				_Chosen(_Path);
		};
		done = () =>
		{
			AndroidPhotoChooser.PhotoChooserSuccess -= success;
			AndroidPhotoChooser.PhotoChooserCancel -= done;
			AndroidPhotoChooser.PhotoChooserFail -= done;
		};
		AndroidPhotoChooser.PhotoChooserSuccess += success;
		AndroidPhotoChooser.PhotoChooserCancel += done;
		AndroidPhotoChooser.PhotoChooserFail += done;
		AndroidPhotoChooser.ChoosePhoto("Screenshot", (AppConfig.URL_SCHEMES != null && AppConfig.URL_SCHEMES.Any()) ? AppConfig.URL_SCHEMES[0].Scheme : string.Empty);
	}

	#endregion
}
