/// <summary>
/// Callback signature for a friend coming online; takes FriendOnlineEventArgs.
/// </summary>
public delegate void FriendOnlineEventHandler(FriendOnlineEventArgs _Args);
