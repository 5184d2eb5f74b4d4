/// <summary>
/// Represents the method that will handle the <see cref="TimeOutEventArgs"/> event of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void TimeOutEventHandler( TimeOutEventArgs _Args );
