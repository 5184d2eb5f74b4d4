using System;
using UnityEngine;

/// <summary>
/// Opens tables of one game (SupportGameID) for TableManager, which finds the loaders among the
/// components of its own object.
/// </summary>
public abstract class TableLoader : MonoBehaviour
{
	public abstract GameID SupportGameID { get; }

	// Sits down at the table (any free place); _ChipsDialog asks for the buy-in first.
	public abstract void Play(TableInfo _Table, Action _Return, bool _ChipsDialog, bool _PlayNow);

	public abstract void Play(TableInfo _Table, int _Place, Action _Return, bool _ChipsDialog, bool _PlayNow);

	// Opens a table the player has just created and sits down at it.
	public abstract void Create(TableInfo _Table, Action _Return);

	public abstract void Observe(TableInfo _Table, Action _Return);

	public abstract void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed);

	public abstract void PlayNow(Action _Return);

	public abstract void Leave(TableInfo _Table, Action _Success);

	// Drops what the previous table left loaded before another one loads.
	protected void FreeResources()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	// The full-screen cover shown while a table loads; SceneTableLoader removes it at the end.
	protected void ShowLoader()
	{
		UIBlurredLoader loader = UITools.CreateObject<UIBlurredLoader>(null, "UIBlurredLoader");
		loader.Create(UICamera.viewPort);
	}
}
