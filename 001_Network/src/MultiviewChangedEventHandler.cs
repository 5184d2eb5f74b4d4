/// <summary>
/// Handler delegate for multiview changes, receiving the multiview enabled flag as a bool.
/// </summary>
public delegate void MultiviewChangedEventHandler( bool _Enabled );
