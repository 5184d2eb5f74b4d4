/// <summary>
/// Represents the method that will handle the <see cref="PlayNowTournamentEventArgs"/> of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void PlayNowTournamentEventHandler( PlayNowTournamentEventArgs _Args );
