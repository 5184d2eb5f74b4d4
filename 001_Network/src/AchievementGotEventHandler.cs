/// <summary>
/// Callback signature for achievement events; takes AchievementGotEventArgs and returns nothing.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);
