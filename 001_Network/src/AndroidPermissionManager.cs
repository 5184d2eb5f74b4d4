// The game's façade over Android runtime permissions: a desktop process holds every permission it asks for,
// so each request is answered at once with no ungranted permissions.
using System;

public class AndroidPermissionManager
{
	private static AndroidPermissionManager m_Instance;

	public static AndroidPermissionManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new AndroidPermissionManager();
			}
			return m_Instance;
		}
	}

	public void RequestPermissions(string[] _Permissions, Action<string[]> _OnResult)
	{
		Print.Log("Permissions granted: " + string.Join(", ", _Permissions ?? new string[0]));
		if (_OnResult != null)
		{
			_OnResult(new string[0]);
		}
	}
}
