/// <summary>
/// Integer UI priority levels from Normal at 0 to Infinity at int.MaxValue, with gaps between named
/// levels.
/// </summary>
public enum UIPriority
{
	Normal = 0,
	Chat = 700,
	MultiviewLockButton = 750,
	Replay = 800,
	MenuPanel = 850,
	MenuBar = 900,
	Notifications = 950,
	Dialog = 1000,
	Popup = 1500,
	MultiviewTutorial = 5000,
	Processing = 10000,
	Splash = 20000,
	DialogRoof = 25000,
	Screenshot = 30000,
	BatteryWarning = 40000,
	Infinity = int.MaxValue,
}
