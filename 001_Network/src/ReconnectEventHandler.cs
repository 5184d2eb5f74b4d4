/// <summary>
/// Represents the method that will handle the <see cref="ReconnectEventArgs"/> of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void ReconnectEventHandler( ReconnectEventArgs _Args );
