/// <summary>
/// Callback signature for game invites; takes GameInviteEventArgs and returns nothing.
/// </summary>
public delegate void GameInviteEventHandler(GameInviteEventArgs _Args);
