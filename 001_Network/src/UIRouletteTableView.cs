using UnityEngine;

/// <summary>
/// Lobby row entry for a roulette table (the lobby builds them only for roulette games): the play and
/// watch actions of the centred table, with no table picture of its own.
/// </summary>
class UIRouletteTableView : UIBaseTableView
{
	public static UIBaseTableView Create(UINode _Group, string _ID, Rect _Rect, float _Scale, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _Table)
	{
		UIRouletteTableView view = UITools.CreateObject<UIRouletteTableView>(_Group, _ID);
		view.Create(_Rect, _Scale, _Settings, _List, _Controller);
		view.TableInfo = _Table;
		UIButton.Create(view.Origin, "tap_area", view.Origin.RectInLCS, string.Empty, UIStyle.none, view.TapToTable);
		return view;
	}

	protected override void DoPlay()
	{
		TableManager.instance.Play(TableInfo, Controller.Return);
	}

	protected override void DoView()
	{
		TableManager.instance.Observe(TableInfo, Controller.Return);
	}
}
