using System;


/// <summary>
/// Represents the method that will handle the <see cref="EventArgs"/> of failed PlayNow connection of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void PlayNowFailedEventHandler( EventArgs _Args );
