/// <summary>
/// Callback signature for accepted-as-buddy events; takes AcceptedAsBuddyEventArgs, returns
/// nothing.
/// </summary>
public delegate void AcceptedAsBuddyEventHandler(AcceptedAsBuddyEventArgs _Args);
