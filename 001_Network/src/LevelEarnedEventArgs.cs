using System;

using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// Аргументы события получения нового уровня.
/// </summary>
public class LevelEarnedEventArgs : ServerEventArgs
{
    /// <summary>
    /// Parameterless constructor for XML deserialization.
    /// </summary>
    public LevelEarnedEventArgs()
    {

    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Offline">Признак события, полученного в офлайне.</param>
    /// <param name="_Level">Уровень.</param>
    public LevelEarnedEventArgs(bool _Offline, int _Level)
        : base(_Offline)
    {
        Level = _Level;
    }

    /// <summary>
    /// Получает или задает уровень.
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// Получает тип события.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Achievements; }
    }

    /// <summary>
    /// Создает сущность события.
    /// </summary>
    /// <param name="_Group">Объект СУ группы, в которую входит событие.</param>
    /// <param name="_Rect">Объект прямоугольника сущности события.</param>
    /// <param name="_Style">Стиль отображения сущности события.</param>
    /// <returns>Созданую сущность события.</returns>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
    {
        // Level-up events are informational and are deleted as soon as they are first shown.
        DeleteEvent(null);
        if (_Style == UIContentStyle.Dialog)
            return UINotification.Show((_Frame, _FrameRect) => UINotificationView.Create(_Frame, "notification_view", _FrameRect, _Style, UIRender.GetStyle("notification_level_up_icon"), GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), null, null, true));
        return UINotificationView.Create(_Group, "event_view", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, UIRender.GetStyle("notification_level_up_icon"), GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, null, true, null, null, Date);
    }

    private string[] GetText()
    {
        // Example: Level 5 fills the format placeholder in the localized text with 5.
        return new[] { Language.Get("NOTIFICATION_MESSAGE_LEVEL_EARNED_TEXT").StringFormat(Level) };
    }

    private string GetTitle()
    {
        return Language.Get("NOTIFICATION_CONGRATULATIONS");
    }
}
