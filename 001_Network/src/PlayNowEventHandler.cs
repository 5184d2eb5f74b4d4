/// <summary>
/// Represents the method that will handle the PlayNow connection response event of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void PlayNowEventHandler( PlayNowEventArgs _Args );
