using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HttpManager : AbstractManager
{
	// The manager instance
	public static HttpManager instance;

	// Use to validate proxy headers reply.
	const string VALID_HEADER_KEY = "P-Magic-Token";
	const string VALID_HEADER_VALUE = "i-am-here";

	/// <summary>
	/// The number of requests to do without proxy if one fail.
	/// </summary>
	const int NUM_BASE_REQUESTS = 2;

	/// <summary>
	/// The number of requests to do with proxy if all fail.
	/// </summary>
	const int NUM_PROXY_REQUESTS = 2;

	/// <summary>
	/// List of URL schemes permitted to go through the proxy.
	/// </summary>
	private readonly List<string> PROXY_GRANTED_SCHEMES = new List<string>() { "http", "https" };

	/// <summary>
	/// The proxy URL server.
	/// </summary>
	static string m_ProxyUrl = "http://203.0.113.10/proxyroute/?rand=";

	/// <summary>
	/// Get the proxy URL with a random salt at the end to avoid cache problem.
	/// </summary>
	static string ProxyUrl
	{
		// The salt ranges from 0 to int.MaxValue - 1 because Random.Range excludes the upper bound
		// for ints.
		get { return string.Format("{0}{1}", m_ProxyUrl, UnityEngine.Random.Range(0, int.MaxValue).ToString()); }
	}

	/// <summary>
	/// Total number of successful HTTP requests via proxy.
	/// </summary>
	int m_SuccesfullProxyCount;

	/// <summary>
	/// Total number of successful HTTP requests.
	/// </summary>
	int m_SuccesfullCount;

	/// <summary>
	/// The predict value to determine whether to make request via proxy without making unsuccessful
	/// direct request first. Once set, it's never changed again until the service is restarted.
	/// </summary>
	bool m_PredictProxy = false;

	/// <summary>
	/// Gets a value indicating whether we should predict a situation in which the request
	/// needs to be made via proxy instead of making a direct request first.
	/// </summary>
	bool PredictProxy
	{
		// The verdict latches: once true it stays true for the life of this instance, even if
		// direct requests later start working again.
		get
		{
            // Check whether HTTP predictions are enabled.
            if (RemoteConfig.HttpPredictionDisabled)
            {
                return false;
            }

			// Calculate the predict value if it's not been done yet.
			if (!m_PredictProxy)
			{
				// Proxy-first needs more than 15 successes with over half through the proxy, e.g.
				// 20 successes with 11 via proxy gives 0.55 and turns prediction on.
				m_PredictProxy = m_SuccesfullCount > 15 && m_SuccesfullProxyCount/(float)m_SuccesfullCount > 0.5f;
			}

			return m_PredictProxy;
		}
	}

	void Awake()
	{
		instance = this;
	}

	static HttpManager()
	{
		AbstractManager.initialize( typeof( HttpManager ) );
	}

	void Start()
	{
		// Start listening to remote config changes.
		RemoteConfig.OnUpdateConfig += UpdateProxyFromRemoteConfig;
	}

	void OnDestroy()
	{
        RemoteConfig.OnUpdateConfig -= UpdateProxyFromRemoteConfig;
        StopAllCoroutines();
	}

	/// <summary>
	/// Performs POST request.
	/// </summary>
	public static Coroutine POSTCoroutine(string _LogName, string _URL, byte[] _PostData, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		return DoRequest(_LogName, _URL, _PostData, null, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Performs POST request.
	/// </summary>
	public static Coroutine POSTCoroutine(string _LogName, string _URL, WWWForm _Form, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		return DoRequest(_LogName, _URL, _Form.data, _Form.headers, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Performs GET request.
	/// </summary>
	public static Coroutine GETCoroutine(string _LogName, string _URL, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		return DoRequest(_LogName, _URL, null, null, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Performs GET request.
	/// </summary>
	public static void GET(string _LogName, string _URL, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		DoRequest(_LogName, _URL, null, null, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Performs POST request.
	/// </summary>
	public static void POST(string _LogName, string _URL, byte[] _PostData, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		DoRequest(_LogName, _URL, _PostData, null, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Performs POST request.
	/// </summary>
	public static void POST(string _LogName, string _URL, WWWForm _Form, Action<WWW> _OnFinish, bool _IgnoreProxy = false)
	{
		DoRequest(_LogName, _URL, _Form.data, _Form.headers, _OnFinish, _IgnoreProxy);
	}

	/// <summary>
	/// Do the HTTP request.
	/// </summary>
	static Coroutine DoRequest(string _LogName, string _URL, byte[] _PostData, Hashtable _Headers, Action<WWW> _OnFinish, bool _IgnoreProxy)
	{
		// Every request runs as a coroutine on the single instance, so instance must be set by
		// Awake before the first call.
		return instance.StartCoroutine(instance.DoRequestCoroutine(_LogName, _URL, _PostData, _Headers, _OnFinish, _IgnoreProxy));
	}

	/// <summary>
	/// Do the HTTP request.
	/// </summary>
	IEnumerator DoRequestCoroutine(string _LogName, string _URL, byte[] _PostData, Hashtable _Headers, Action<WWW> _OnFinish, bool _IgnoreProxy)
	{
		// Should we ignore proxy for this request?
		bool ignoreProxy = RemoteConfig.IgnoreProxy || _IgnoreProxy;

		// Skip proxying for those requests that the proxy wasn't configured to handle.
		if (!PROXY_GRANTED_SCHEMES.Contains(Utility.GetSchemeFromURL(_URL)))
		{
			// Besides skipping the proxy, this also turns off the header check on direct attempts,
			// since checkMagic is passed as !ignoreProxy.
			ignoreProxy = true;
		}

		// Should we predict proxying?
		bool predictProxy = PredictProxy && !ignoreProxy;

		// Log the action.
		if (Print.Enabled)
		{
			string log_msg = string.Format("[HttpManager] Prepare request (ignoreProxy = {0}, predictProxy = {1} [success_any={2}, success_proxy={3}]): {4}", ignoreProxy, predictProxy, m_SuccesfullCount, m_SuccesfullProxyCount, _URL);
			Print.Log(log_msg);
		}

		// Do the request if the predict value isn't set.
		Request request = null;
		if (!predictProxy)
		{
			// Up to 2 direct attempts with a 0.1 s pause after each failure, including after the
			// last one.
			for (int i = 0; i < NUM_BASE_REQUESTS; i++)
			{
				// When proxying is allowed, direct replies must also carry the magic header, so a
				// response from something other than the expected server counts as a failure and
				// triggers the proxy fallback.
				request = Request.init(_URL, _PostData, _Headers, !ignoreProxy);

				// Log the request.
				if (Print.Enabled)
				{
					request.LogRequest(_LogName);
				}

				yield return request.www;

				// Log the result.
				if (Print.Enabled)
				{
					request.LogResult(_LogName);
				}

				if (!request.isSuccess)
				{
					yield return new WaitForSeconds(0.1f);
				}
				else
				{
					break;
				}
			}
		}

		// Do the request with proxy if the predict value is set or the direct request failed.
		if (request == null || !request.isSuccess)
		{
			if (!ignoreProxy)
			{
				for (int i = 0; i < NUM_PROXY_REQUESTS; i++)
				{
					request = Request.initWithProxy(_URL, _PostData, _Headers);

					// Log the request.
					if (Print.Enabled)
					{
						request.LogRequest(_LogName);
					}

					yield return request.www;

					// Log the result.
					if (Print.Enabled)
					{
						request.LogResult(_LogName);
					}

					if (!request.isSuccess)
					{
						yield return new WaitForSeconds(0.1f);
					}
					else
					{
						break;
					}
				}

				// Update the counter.
				if (request.isSuccess)
				{
					m_SuccesfullProxyCount++;
				}
			}
		}

		// Update the counter.
		if (request.isSuccess && !ignoreProxy)
		{
			m_SuccesfullCount++;
		}

		// Invoke the callback.
		if (_OnFinish != null) { _OnFinish(request.www); }
	}

	/// <summary>
	/// Triggerred when remote config is updated.
	/// We need to sync variables (like proxy URL) from remote config here.
	/// </summary>
	void UpdateProxyFromRemoteConfig()
	{
		Uri uri;

		if (Uri.TryCreate(RemoteConfig.ProxyURL, UriKind.Absolute, out uri))
		{
			// Need to reconstruct the original proxy URL without parameters in case the parameters have been changed on server.
			m_ProxyUrl = string.Format("{0}?rand=", uri.GetLeftPart(UriPartial.Path));

			// Log the debug message.
			Print.Log(string.Format("[HttpManager] Setting up the proxy to: {0}", m_ProxyUrl));
		}
	}

	/// <summary>
	/// Container for the HTTP request.
	/// </summary>
	private class Request
	{
		/// <summary>
		/// The URL string that was used in creating the request.
		/// </summary>
		public string url;

		/// <summary>
		/// The proxy flag.
		/// </summary>
		public bool isProxy;

		/// <summary>
		/// The utilized UnityEngine.WWW object.
		/// </summary>
		public WWW www;

		/// <summary>
		/// The check magic flag (if set to true then the response is validated).
		/// </summary>
		public bool checkMagic;

		/// <summary>
		/// Initializes a new request with the UnityEngine.WWW object.
		/// </summary>
		public static Request init(string _URL, byte[] _PostData, Hashtable _Headers, bool _CheckMagic)
		{
			return new Request() { www = new WWW(_URL, _PostData, _Headers), checkMagic = _CheckMagic, url = _URL };
		}

		/// <summary>
		/// Initializes a new request with proxying.
		/// </summary>
		public static Request initWithProxy(string _URL, byte[] _PostData, Hashtable _Headers)
		{
            WWWForm form = new WWWForm();
            form.AddField("httpUrl", _URL);
            form.AddField("httpMethod", _PostData != null ? "POST" : "GET");
            // The payload is sent Base64-encoded, and this flag tells the proxy to decode it; a
            // missing body marks the call as GET.
            form.AddField("httpBase64", 1);

            if (_PostData != null)
            {
                form.AddField("httpPayload", Convert.ToBase64String(_PostData));
            }
            
            // Caller headers are not forwarded through the proxy form.
            return new Request() { www = new WWW(ProxyUrl, form), checkMagic = true, url = _URL, isProxy = true };
		}

		/// <summary>
		/// Logs the request.
		/// </summary>
		public void LogRequest(string _LogName)
		{
			string debugMessage = string.Format("[HttpManager] Begin request (isProxy={0}) for {1}: {2}", isProxy, _LogName, url);
			if (isProxy)
			{
				Print.LogWarning(debugMessage);
			}
			else
			{
				Print.Log(debugMessage);
			}
		}

		/// <summary>
		/// Logs the result.
		/// </summary>
		public void LogResult(string _LogName)
		{
			if (string.IsNullOrEmpty(www.error))
			{
				string debugMessage = www.text != null && www.text.Length < 10 * 1024
					? string.Format("[HttpManager] Finish request (isProxy = {0}) for {1}: {2}, url: {3}", isProxy, _LogName, www.text, url)
					: string.Format("[HttpManager] Finish request (isProxy = {0}) for {1}: {2}, url: {3}", isProxy, _LogName, "[BIG DATA]", url);
				if (isProxy)
				{
					Print.LogWarning(debugMessage);
				}
				else
				{
					Print.Log(debugMessage);
				}
			}
			else
			{
				Print.LogError(string.Format("[HttpManager] Finish request (isProxy = {0}) for {1} with ERROR: {2}, url: {3}", isProxy, _LogName, www.error, url));
			}
		}

		/// <summary>
		/// Check whether this HTTP request is valid.
		/// </summary>
		public bool isSuccess
		{
			get
			{
				if (!www.isDone)
				{
					// not finished yet
					return false;
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					// error happend
					return false;
				}

				// If this exception needs to be detected, check the magic header presence
				// that is set on the Proxy server (like nginx) via "add_header P-Magic-Token i-am-here;".
				if (checkMagic)
				{
					// Header lookup is made case-insensitive, since servers may vary the casing of
					// header names.
					Dictionary<string, string> headers = new Dictionary<string, string>(www.responseHeaders, StringComparer.OrdinalIgnoreCase);
					if (!headers.ContainsKey(VALID_HEADER_KEY) || !headers[VALID_HEADER_KEY].Equals(VALID_HEADER_VALUE, StringComparison.OrdinalIgnoreCase))
					{
						if (Print.Enabled)
						{
							Print.LogError("[HttpManager] Invalid HTTP headers");
						}

						return false;
					}
				}

				return true;
			}
		}
	}
}
