/// <summary>
/// Parameterless delegate type for handlers of returning from the background.
/// </summary>
public delegate void ReturnedFromBackgroundEventHandler();
