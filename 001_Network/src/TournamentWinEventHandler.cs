/// <summary>
/// Represents the method that will handle the TournamentWinEventArgs.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void TournamentWinEventHandler( TournamentWinEventArgs _Args );
