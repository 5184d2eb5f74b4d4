/// <summary>
/// Represents the method that will handle the <see cref="MessageReceiveEventArgs"/> for P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void MessageReceiveEventHandler( MessageReceiveEventArgs _Args );
