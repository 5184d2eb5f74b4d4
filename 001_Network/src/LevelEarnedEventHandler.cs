/// <summary>
/// Represents the method that will handle the <see cref="LevelEarnedEventArgs"/> of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void LevelEarnedEventHandler( LevelEarnedEventArgs _Args );
