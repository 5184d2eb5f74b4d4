using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

// Query strings: parsing a URL's query into name/value pairs and writing them back.
public static class UrlTools
{
	// Name/value pairs of a query; ToString gives them back as "a=1&b=two%20words".
	public class HttpValueCollection : NameValueCollection
	{
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string key in AllKeys)
			{
				string[] values = GetValues(key);
				if (values == null)
					continue;
				foreach (string value in values)
				{
					if (sb.Length > 0)
						sb.Append('&');
					if (key != null)
						sb.Append(Uri.EscapeDataString(key)).Append('=');
					sb.Append(Uri.EscapeDataString(value ?? string.Empty));
				}
			}
			return sb.ToString();
		}
	}

	public static class HttpUtility
	{
		// Adds the pairs of _Query ("?a=1&b=2", the '?' optional) to _Result. Escaped bytes
		// (%XX) and '+' (space) are decoded, the text read in _Encoding; a part without '='
		// is a value with no name.
		public static void ParseQueryString(string _Query, Encoding _Encoding, NameValueCollection _Result)
		{
			if (string.IsNullOrEmpty(_Query))
				return;
			if (_Query[0] == '?')
				_Query = _Query.Substring(1);
			foreach (string part in _Query.Split('&'))
			{
				if (part.Length == 0)
					continue;
				int equals = part.IndexOf('=');
				if (equals < 0)
					_Result.Add(null, UrlDecode(part, _Encoding));
				else
					_Result.Add(UrlDecode(part.Substring(0, equals), _Encoding), UrlDecode(part.Substring(equals + 1), _Encoding));
			}
		}

		// Plain characters stay as they are; each run of escaped bytes is read in _Encoding.
		private static string UrlDecode(string _Text, Encoding _Encoding)
		{
			StringBuilder sb = new StringBuilder();
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < _Text.Length; i++)
			{
				int code;
				if (_Text[i] == '%' && i + 2 < _Text.Length && int.TryParse(_Text.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
				{
					bytes.Add((byte)code);
					i += 2;
					continue;
				}
				if (bytes.Count > 0)
				{
					sb.Append(_Encoding.GetString(bytes.ToArray()));
					bytes.Clear();
				}
				sb.Append(_Text[i] == '+' ? ' ' : _Text[i]);
			}
			if (bytes.Count > 0)
				sb.Append(_Encoding.GetString(bytes.ToArray()));
			return sb.ToString();
		}
	}

	// The query of a URL (a launch link such as "scheme://cmd/store?tier_id=3") as name/value pairs.
	public static HttpValueCollection GetValues(this Uri _Uri)
	{
		HttpValueCollection values = new HttpValueCollection();
		if (_Uri != null)
			HttpUtility.ParseQueryString(_Uri.Query, Encoding.UTF8, values);
		return values;
	}
}
