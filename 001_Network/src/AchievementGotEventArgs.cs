using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Событие, указывающее, что пользователь приобрел достижение
/// </summary>
public class AchievementGotEventArgs : ServerEventArgs {
    /// <summary>
    /// Конструктор по умолчанию (используется для сериализации)
    /// </summary>
    public AchievementGotEventArgs() {}

    /// <summary>
    /// Создает событие
    /// </summary>
    public AchievementGotEventArgs(bool _Offline, Achievement _Achievement) : base(_Offline) {
        // Achievement is used by every view, so it must not be null.
        Achievement = _Achievement;
    }

    /// <summary>
    /// Тип серверного события
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type {
        get { return ServerEventType.Achievements; }
    }

    /// <summary>
    /// Полученное достижение
    /// </summary>
    public Achievement Achievement { get; set; }

    /// <summary>
    /// Создает контент события
    /// </summary>
    /// <param name="_Group">Родительская группа</param>
    /// <param name="_Rect">Позиция, которую должен занимать контент</param>
    /// <param name="_Style">Стиль, в котором должен быть отображен контент</param>
    /// <returns>Объект, соответствующий контенту</returns>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style) {
        // Deleted on display, as with the other server events.
        DeleteEvent(null);

        if (_Style == UIContentStyle.Full) {
            // The icon is fetched through the atlas manager by the achievement's icon value turned
            // into a string.
            return UINotification.Show((__Frame, __FrameRect) => UINotificationView.Create(__Frame, "content", __FrameRect, _Style, AtlasManager.Instance.PrefetchAchievementIcon(Achievement.Icon.ToString()), GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), null, null, true));
        } else {
            return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135), _Style, AtlasManager.Instance.PrefetchAchievementIcon(Achievement.Icon.ToString()), GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, null, true, null, null, Date);
        }
    }

    private string GetTitle() {
        return Language.Get("NOTIFICATION_MESSAGE_GOT_NEW_ACHIEVEMENT");
    }

    private string[] GetText() {
        return new String[] {
            Achievement.Name
        };
    }
}
