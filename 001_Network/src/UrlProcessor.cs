/*
 * Appends one key/value pair to a URL's query string, returning the original URL if building
 * fails.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Specialized;

public class UrlProcessor
{

	public static string AddParam(string _BaseUrl, string _Key, string _Value)
	{
		try
		{
			UriBuilder  _uriBuilder = new UriBuilder(_BaseUrl);
			NameValueCollection _NameValueCollection = new UrlTools.HttpValueCollection();
			// Loads the existing query into the collection first, so parameters already on the URL
			// survive the rebuild.
			UrlTools.HttpUtility.ParseQueryString(_uriBuilder.Query, Encoding.UTF8, _NameValueCollection);
			_NameValueCollection.Add(_Key, _Value);
			_uriBuilder.Query = _NameValueCollection.ToString();
			return _uriBuilder.ToString();
		}
		catch(Exception e)
		{
			Print.LogError("UrlProcessor add param exception: " + e.Message + ", baseUrl: " + _BaseUrl + ", key: " + _Key + ", value: " + _Value);
			// Any failure yields the input URL, so callers silently get it without the new
			// parameter.
			return _BaseUrl;
		}
	}
}
