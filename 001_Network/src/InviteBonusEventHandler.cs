/// <summary>
/// Represents the method that will handle the <see cref="InviteBonusEventArgs"/> of P31Server.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void InviteBonusEventHandler( InviteBonusEventArgs _Args );
