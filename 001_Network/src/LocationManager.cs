// The game's façade over the device location service: this machine has no location device, so every request fails.
using System;

public static class LocationManager
{
	public static void GetLocation(Action<float, float> _OnLocation, Action _OnFail)
	{
		Print.LogWarning("LocationManager: no location device");
		if (_OnFail != null)
		{
			_OnFail();
		}
	}
}
