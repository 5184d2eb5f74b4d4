using System.Collections;
using UnityEngine;

/// <summary>
/// Source of downloadable scene bundles. This build ships no bundles: every scene ("Table.unity")
/// is built in, so the check finishes at once and no local bundle is found.
/// </summary>
public class AssetBundleManager
{
	private static AssetBundleManager m_Instance;

	public static AssetBundleManager instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new AssetBundleManager();
			return m_Instance;
		}
	}

	public IEnumerator CheckBundleCoroutine(string _Name)
	{
		yield break;
	}

	// Null: load the scene from the build itself.
	public AssetBundle GetLocalBundle(string _Name)
	{
		return null;
	}
}
