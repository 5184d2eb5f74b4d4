// The game's façade over the Google Analytics plugin: no analytics service here, so hits are logged and dropped.
public static class GoogleAnalitics
{
	public static void Initialize(string _TrackingID, bool _Debug)
	{
		Print.Log("GoogleAnalitics: initialized " + _TrackingID);
	}

	public static void TrackScreen(string _Screen)
	{
		Print.Log("GoogleAnalitics: screen " + _Screen);
	}
}
