/// <summary>
/// Состояние действия пользователя
/// </summary>
public enum ActionStatus
{
    /// <summary>
    /// Действие началось
    /// </summary>
    Started = 1,

    /// <summary>
    /// Действие завершилось
    /// </summary>
    Ended = 2
}
