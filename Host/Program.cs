using System;
using System.IO;
using UnityEngine;

// The start of the game client: does the Unity player's part. It points the data folder at a place on
// this machine, builds the scene and runs frames until the game quits.
//   Host [--data FOLDER] [--secret SECRET] [--width W] [--height H] [--dpi DPI] [--location LAT,LON] [LAUNCH_URL]
public static class Program
{
	public static void Main(string[] _Args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PokerClient");
		string secret = string.Empty;
		int width = 1280, height = 720;
		float dpi = 320f;
		for (int i = 0; i + 1 < _Args.Length; i++)
		{
			switch (_Args[i])
			{
				case "--data": data = _Args[++i]; break;
				case "--secret": secret = _Args[++i]; break;
				case "--width": width = int.Parse(_Args[++i]); break;
				case "--height": height = int.Parse(_Args[++i]); break;
				case "--dpi": dpi = float.Parse(_Args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
				case "--location": LocationManager.Position = _Args[++i]; break;
			}
		}
		PlayerLoop.DataFolder = data;
		Scene.Build(width, height, dpi, secret);
		PlayerLoop.Run();
	}
}
