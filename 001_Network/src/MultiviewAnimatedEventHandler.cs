/// <summary>
/// Parameterless delegate type for handlers of multiview animation events.
/// </summary>
public delegate void MultiviewAnimatedEventHandler();
