using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the seat views of a poker table: a view is made on the seat's place when a player is
/// registered and flipped away when unregistered. The table's events reach the seats through it
/// by place: stakes, money, dealer, turn timer, pocket cards and the winner effect.
/// </summary>
public class GUIPlayersAnimatorPoker : UINode
{
	private PokerEventBased m_Poker;
	private List<UIPokerPlace> m_Places = new List<UIPokerPlace>();
	private readonly Dictionary<int, GUIPlayerViewPortraitPoker> m_Views = new Dictionary<int, GUIPlayerViewPortraitPoker>();

	public static GUIPlayersAnimatorPoker Instantiate(PokerEventBased _Poker)
	{
		GUIPlayersAnimatorPoker animator = UITools.CreateObject<GUIPlayersAnimatorPoker>(_Poker.UIRootForPlayers, "PlayersAnimator");
		animator.m_Poker = _Poker;
		animator.Create(_Poker.UIRootForPlayers.RectInLCS);
		return animator;
	}

	public void Init(List<UIPokerPlace> _Places)
	{
		m_Places = _Places ?? new List<UIPokerPlace>();
	}

	public void RegisterPlayer(PlayerPoker _Player, bool _Created)
	{
		UIPokerPlace place = GetPlace(_Player.PlaceIndex);
		if (place.IsNULL())
		{
			Print.LogError("GUIPlayersAnimatorPoker: no place " + _Player.PlaceIndex + " for " + _Player.Info.Nick);
			return;
		}

		GUIPlayerViewPortraitPoker old;
		if (m_Views.TryGetValue(_Player.PlaceIndex, out old) && old.IsNotNULL())
			old.Remove(true);

		m_Views[_Player.PlaceIndex] = GUIPlayerViewPortraitPoker.Create(this, "player_" + _Player.PlaceIndex, place.Rect, m_Poker, _Player, place.Config);
	}

	public void UnregisterPlayer(PlayerPoker _Player)
	{
		foreach (KeyValuePair<int, GUIPlayerViewPortraitPoker> pair in m_Views)
		{
			if (pair.Value.IsNotNULL() && pair.Value.Player == _Player)
			{
				pair.Value.Remove();
				m_Views.Remove(pair.Key);
				break;
			}
		}
	}

	public GUIPlayerViewPortraitPoker GetPlayerView(int _Place)
	{
		GUIPlayerViewPortraitPoker view;
		return m_Views.TryGetValue(_Place, out view) && view.IsNotNULL() ? view : null;
	}

	public GUIPlayerViewPortraitPoker GetPlayerView(ulong _PlayerID)
	{
		foreach (GUIPlayerViewPortraitPoker view in m_Views.Values)
		{
			if (view.IsNotNULL() && view.Player != null && view.Player.Info != null && view.Player.Info.ID == _PlayerID)
				return view;
		}
		return null;
	}

	/// <summary>
	/// Chat balloons point at the seat from the board's side: seats in the upper half get the
	/// balloon below them, the others above; left seats align it left, right seats right.
	/// </summary>
	public GUIPlayerChatView.BaloonStyle GetBaloonStyle(int _Place)
	{
		UIPokerPlace place = GetPlace(_Place);
		if (place.IsNULL() || place.Config == null)
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);

		GUIPlayerChatView.BaloonAlign align = place.Config.Orientation == PlayerViewOrientation.Left ? GUIPlayerChatView.BaloonAlign.LEFT : GUIPlayerChatView.BaloonAlign.RIGHT;
		bool upper = place.Rect.center.y < RectInLCS.center.y;
		return new GUIPlayerChatView.BaloonStyle(align, upper ? GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop : GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
	}

	public void SetStake(int _Place, double _Amount)
	{
		PlayerPoker player = m_Poker.GetPlayer(_Place);
		if (player != null)
			player.Stake = _Amount;
	}

	public void SetMoney(int _Place, double _Amount)
	{
		PlayerPoker player = m_Poker.GetPlayer(_Place);
		if (player != null)
			player.Money = _Amount;
	}

	public void SetDealer(int _Place)
	{
		foreach (PlayerPoker player in m_Poker.PokerPlayers)
		{
			if (player != null)
				player.IsDealer = player.PlaceIndex == _Place;
		}
	}

	/// <summary>
	/// Only one seat's timer runs: the others stop when a turn starts.
	/// </summary>
	public void StartTimeout(int _Place, float _Time)
	{
		foreach (KeyValuePair<int, GUIPlayerViewPortraitPoker> pair in m_Views)
		{
			if (pair.Value.IsNULL())
				continue;
			if (pair.Key == _Place && _Time > 0f)
				pair.Value.StartTimeout(_Time);
			else
				pair.Value.EndTimeout();
		}
	}

	public void EndTimeout(int _Place)
	{
		GUIPlayerViewPortraitPoker view = GetPlayerView(_Place);
		if (view.IsNotNULL())
			view.EndTimeout();
	}

	public void EndStakeTimeout(int _Place)
	{
		EndTimeout(_Place);
	}

	public void DealPocketCards(int _Place, bool _Animated)
	{
		GUIPlayerViewPortraitPoker view = GetPlayerView(_Place);
		if (view.IsNotNULL())
			view.DealPocketCards(_Animated);
	}

	public void HidePocketCards(int _Place, bool _Animated)
	{
		GUIPlayerViewPortraitPoker view = GetPlayerView(_Place);
		if (view.IsNotNULL())
			view.DeletePlayerCards();
	}

	public void EnableWinnerEffect(int _Place)
	{
		GUIPlayerViewPortraitPoker view = GetPlayerView(_Place);
		if (view.IsNotNULL())
			view.EnableWinnerEffect();
	}

	private UIPokerPlace GetPlace(int _Place)
	{
		foreach (UIPokerPlace place in m_Places)
		{
			if (place.IsNotNULL() && place.Config != null && place.Config.PlaceIndex == _Place)
				return place;
		}
		return null;
	}
}
