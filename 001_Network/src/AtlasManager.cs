using Prime31;
using UnityEngine;

/// <summary>
/// The UI's atlas manager: sprites named by styles (Resources/Atlases) and web images.
/// </summary>
public class AtlasManager : AbstractAtlasManager
{
	static AtlasManager()
	{
		AbstractManager.initialize(typeof(AtlasManager));
	}

	public static AtlasManager Instance { get; set; }

	void Awake()
	{
		// Set before Init so code run during Init can already reach this manager.
		Instance = this;
		Init();
	}
}
