/// <summary>
/// Represents the method that will handle the <see cref="SmallBlindEventArgsPrivate"/> of P31Server.
/// When sent back for private tables.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void SmallBlindPrivateEventHandler( SmallBlindEventArgsPrivate _Args );
