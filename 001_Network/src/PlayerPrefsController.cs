// The game's façade over the engine's preference store: the PlayerPrefs calls the game makes, passed to UnityEngine.PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsController
{
	public static int GetInt(string _Key)
	{
		return PlayerPrefs.GetInt(_Key);
	}

	public static int GetInt(string _Key, int _Default)
	{
		return PlayerPrefs.GetInt(_Key, _Default);
	}

	public static float GetFloat(string _Key, float _Default)
	{
		return PlayerPrefs.GetFloat(_Key, _Default);
	}

	public static string GetString(string _Key, string _Default)
	{
		return PlayerPrefs.GetString(_Key, _Default);
	}

	public static void SetInt(string _Key, int _Value)
	{
		PlayerPrefs.SetInt(_Key, _Value);
	}

	public static void SetFloat(string _Key, float _Value)
	{
		PlayerPrefs.SetFloat(_Key, _Value);
	}

	// The engine keeps null as ""; null drops the key instead, so it reads back as the caller's default.
	public static void SetString(string _Key, string _Value)
	{
		if (_Value == null)
			PlayerPrefs.DeleteKey(_Key);
		else
			PlayerPrefs.SetString(_Key, _Value);
	}

	public static bool HasKey(string _Key)
	{
		return PlayerPrefs.HasKey(_Key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
