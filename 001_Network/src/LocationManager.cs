// The game's façade over the device location service: this machine has no location device, so it reports the position
// the host was given (Host --location LAT,LON), and every request fails when none was given.
using System;
using System.Globalization;

public static class LocationManager
{
	// "LAT,LON" in degrees as the host was given it; null when none was given.
	public static string Position;

	public static void GetLocation(Action<float, float> _OnLocation, Action _OnFail)
	{
		if (Position != null)
		{
			string[] latLon = Position.Split(',');
			_OnLocation(float.Parse(latLon[0], CultureInfo.InvariantCulture), float.Parse(latLon[1], CultureInfo.InvariantCulture));
			return;
		}
		Print.LogWarning("LocationManager: no location device");
		if (_OnFail != null)
		{
			_OnFail();
		}
	}
}
