/// <summary>
/// Базовый класс для данных событий
/// </summary>
public class EventArgs {
}
