using UnityEngine;

// The game's scene, built in code as the Unity scene held it: the root objects, their components and
// serialized values. The host and the tests start the game through Build.
public static class Scene
{
	public static void Build(int _ScreenWidth, int _ScreenHeight, float _Dpi, string _Secret)
	{
		Screen.SetResolution(_ScreenWidth, _ScreenHeight, false);
		Screen.dpi = _Dpi;
		PlayerLoop.RegisterScene("Table", BuildTable);

		new GameObject("LogManager", typeof(LogManager));
		new GameObject("HttpManager", typeof(HttpManager));

		GameObject text = new GameObject("TextManager");
		text.SetActive(false);
		text.AddComponent<TextManager>().LineBreakRules = new TextAsset[0];
		text.SetActive(true);

		GameObject sound = new GameObject("SoundManager");
		sound.SetActive(false);
		sound.AddComponent<SoundManager>().m_SfxList = new SoundStore.SfxAsset[0];
		sound.SetActive(true);

		GameObject client = new GameObject("GameClient");
		client.SetActive(false);
		client.AddComponent<GameClient>().m_Secret = _Secret;
		client.SetActive(true);

		new GameObject("UI", typeof(UICamera), typeof(UIRender));
		new GameObject("DialogManager", typeof(DialogManager));
		new GameObject("EventManager", typeof(EventManager));
		new GameObject("ShopManager", typeof(ShopManager));
		new GameObject("AdvertisingManager", typeof(AdvertisingManager));
		new GameObject("SpeechManager", typeof(SpeechManager));
		// The loaders sit beside the TableManager, which collects them when it wakes.
		new GameObject("TableManager", typeof(PokerTableLoader), typeof(TableManager));
		new GameObject("MultiviewManager", typeof(MultiviewManager));
		new GameObject("ScreenshotManager", typeof(ScreenshotManager));
		new GameObject("GameManager", typeof(GameManager));
	}

	// The "Table" scene that a table loader loads additively.
	public static void BuildTable()
	{
		new GameObject("Table", typeof(PokerTable));
	}
}
