/// <summary>
/// Represents the method that will handle the <see cref="LossbonusEventArgs"/> of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void LossbonusEventHandler( LossbonusEventArgs _Args );
