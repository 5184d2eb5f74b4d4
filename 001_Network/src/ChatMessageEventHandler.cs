/// <summary>
/// Callback signature for chat messages; takes ChatMessageEventArgs and returns nothing.
/// </summary>
public delegate void ChatMessageEventHandler(ChatMessageEventArgs _Args);
