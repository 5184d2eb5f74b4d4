/// <summary>
/// Handler delegate named PlayerSitOutHandler, taking PlayerSitOutEventArgs for player sit-out
/// events.
/// </summary>
public delegate void PlayerSitOutHandler( PlayerSitOutEventArgs _Args );
