using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Usage statistics: each Log call is one fire-and-forget GET to AppConfig.STATISTIC_HOST with the
// project's ids (ppid, secret_id), the event name and its values. Without the ids nothing is sent;
// replies and failures are dropped.
public static class StatisticManager
{
	public static void LogUIButtonClick(string _Button)
	{
		Send("ui_button_click", "button", _Button);
	}

	public static void LogErrorMessage(string _Key)
	{
		Send("error_message", "key", _Key);
	}

	public static void LogApplicationLoaded(string _Screen)
	{
		Send("application_loaded", "screen", _Screen);
	}

	public static void LogAdvertizeBannerClicked(string _Url)
	{
		Send("advertize_banner_clicked", "url", _Url);
	}

	public static void LogBuyButtonClicked(string _ItemID)
	{
		Send("buy_button_clicked", "item_id", _ItemID);
	}

	public static void LogChipsStore()
	{
		Send("chips_store");
	}

	// The device's data, reported once per login.
	public static void LogDiffData()
	{
		Send("diff_data", "device_model", SystemInfo.deviceModel, "os", SystemInfo.operatingSystem,
			"screen", Screen.width + "x" + Screen.height);
	}

	// A device reports the apps installed on it; this machine has no such list, so nothing is sent.
	public static void LogInstalledApps()
	{
	}

	// 0 = cancel, 1 = rate, 2 = later.
	public static void LogRateMe(int _Answer)
	{
		Send("rate_me", "answer", _Answer.ToString());
	}

	public static void LogTableJoined(bool _Spectate)
	{
		Send("table_joined", "spectate", _Spectate ? "1" : "0");
	}

	public static void LogTakeScreenshot()
	{
		Send("take_screenshot");
	}

	public static void LogTiersLoaded(List<PaymentManager.StoreTier> _Tiers)
	{
		List<string> ids = new List<string>();

		if (_Tiers != null)
		{
			foreach (PaymentManager.StoreTier tier in _Tiers)
			{
				ids.Add(tier.TierID);
			}
		}

		Send("tiers_loaded", "count", ids.Count.ToString(), "tiers", string.Join(",", ids.ToArray()));
	}

	public static void LogVideoOfferEvent(VideoProvider.Status _Status, string _ProviderID)
	{
		Send("video_offer", "status", _Status.ToString(), "provider_id", _ProviderID);
	}

	// _Values are name/value pairs.
	private static void Send(string _Event, params string[] _Values)
	{
		string host = AppConfig.STATISTIC_HOST;
		string ppid = AppConfig.STATISTIC_PPID;
		string secret = AppConfig.STATISTIC_SECRET_ID;

		if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(ppid) || string.IsNullOrEmpty(secret))
		{
			return;
		}

		StringBuilder url = new StringBuilder(host.Contains("://") ? host : "http://" + host);
		url.Append(host.Contains("?") ? "&" : "?");
		url.Append("ppid=").Append(WWW.EscapeURL(ppid));
		url.Append("&secret_id=").Append(WWW.EscapeURL(secret));
		url.Append("&event=").Append(WWW.EscapeURL(_Event));

		for (int i = 0; i + 1 < _Values.Length; i += 2)
		{
			url.Append('&').Append(WWW.EscapeURL(_Values[i])).Append('=').Append(WWW.EscapeURL(_Values[i + 1] ?? string.Empty));
		}

		// The request runs on its own; nobody waits for the reply.
		new WWW(url.ToString());
	}
}
