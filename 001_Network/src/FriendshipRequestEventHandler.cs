/// <summary>
/// Callback signature for friendship requests; takes FriendshipRequestEventArgs and returns
/// nothing.
/// </summary>
public delegate void FriendshipRequestEventHandler(FriendshipRequestEventArgs _Args);
