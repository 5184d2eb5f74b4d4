// The game's façade over the Tapjoy SDK: connects through TapjoyConnectWindowsPhone.ConnectAPI and logs the result it reports.
using TapjoyConnectWindowsPhone;

public static class TapjoyWrapper
{
	public static void Init(string _AppID, string _Secret)
	{
		// ConnectAPI may report before Connect returns, so the handler goes in first.
		ConnectAPI.TapJoyConnected += OnTapJoyConnected;
		ConnectAPI.Connect(_AppID, _Secret);
	}

	private static void OnTapJoyConnected(bool _Succeded, string _ErrorMessage)
	{
		ConnectAPI.TapJoyConnected -= OnTapJoyConnected;
		if (_Succeded)
		{
			Print.Log("Tapjoy connected");
		}
		else
		{
			Print.LogError("Tapjoy connect failed: " + _ErrorMessage);
		}
	}
}
