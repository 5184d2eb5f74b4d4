using System;
using UnityEngine;

// The game's logger: messages go to UnityEngine.Debug, so the log callbacks LogManager hooks see them too.
// Log and LogWarning are dropped while logging is off; errors and exceptions always go through.
public static class Print
{
	private static bool m_Enabled = true;

	public static bool Enabled
	{
		get { return m_Enabled; }
		set { m_Enabled = value; }
	}

	// Back to the start state (everything logged) until the remote config says otherwise.
	public static void Initialize()
	{
		m_Enabled = true;
	}

	public static void Log(object _Message)
	{
		if (m_Enabled)
			Debug.Log(_Message);
	}

	public static void LogWarning(object _Message)
	{
		if (m_Enabled)
			Debug.LogWarning(_Message);
	}

	public static void LogError(object _Message)
	{
		Debug.LogError(_Message);
	}

	public static void LogException(Exception _Exception)
	{
		if (_Exception != null)
			Debug.LogException(_Exception);
	}
}
