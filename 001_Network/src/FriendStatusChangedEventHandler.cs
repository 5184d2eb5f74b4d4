/// <summary>
/// Callback signature for friend status changes; takes FriendStatusChangedEventArgs.
/// </summary>
public delegate void FriendStatusChangedEventHandler(FriendStatusChangedEventArgs _Args);
