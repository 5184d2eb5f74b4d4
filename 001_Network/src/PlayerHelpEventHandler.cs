/// <summary>
/// Handler delegate for player help events, taking PlayerHelpEventArgs as its argument.
/// </summary>
public delegate void PlayerHelpEventHandler( PlayerHelpEventArgs _Args );
