/// <summary>
/// Represents the method that will handle the <see cref="PlayerStakeEventArgsPrivate"/> for private table.
/// </summary>
/// <param name="_Args">The data for the event.</param>
public delegate void PlayerStakePrivateEventHandler( PlayerStakeEventArgsPrivate _Args );
