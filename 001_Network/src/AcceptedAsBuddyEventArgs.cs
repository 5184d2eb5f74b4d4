using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Событие, указывающее, что пользователь был добавлен к списку друзей
/// </summary>
public class AcceptedAsBuddyEventArgs : ServerEventArgs {
    /// <summary>
    /// Конструктор по умолчанию (используется для сериализации)
    /// </summary>
    public AcceptedAsBuddyEventArgs() {}

    /// <summary>
    /// Создает событие
    /// </summary>
    public AcceptedAsBuddyEventArgs(bool _Offline, DateTime _Date, UInt64 _EventID, bool _Social, PlayerInfo _Player) : base(_Offline, _Date, _EventID) {
        // Social picks the wording: true shows the join-game text with the social network's name,
        // false shows the friend text.
        Player = _Player;
        Social = _Social;
    }

    /// <summary>
    /// Тип серверного события
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type {
        get { return ServerEventType.Friends; }
    }

    /// <summary>
    /// Информация о игроке
    /// </summary>
    public PlayerInfo Player { get; set; }

    /// <summary>
    /// Признак того, что пользователь добавился в друзья из социальной сети
    /// </summary>
    public bool Social { get; set; }

    /// <summary>
    /// Создает контент события
    /// </summary>
    /// <param name="_Group">Родительская группа</param>
    /// <param name="_Rect">Позиция, которую должен занимать контент</param>
    /// <param name="_Style">Стиль, в котором должен быть отображен контент</param>
    /// <returns>Объект, соответствующий контенту</returns>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style) {
        // The event is deleted before its view is built, so it is shown once.
        DeleteEvent(null);

        if (_Style == UIContentStyle.Full) {
            return UINotification.Show((__Frame, __FrameRect) => UINotificationView.Create(__Frame, "content", __FrameRect, _Style, null, GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), Player, null));
        } else {
            // The list view has a fixed height of 135 and shows the event date.
            return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135), _Style, null, GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), Player, null, false, null, null, Date);
        }
    }

    private string[] GetText() {
        return new String[] {
            (Social ? Language.Get("NOTIFICATION_PLAYER_JOIN_GAME") : Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_PLAYER_IS_YOUR_FRIEND"), Player.Nick))
        };
    }

    private string GetTitle() {
        return Social ? Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_SOCIAL_FRIEND_JOIN_GAME"), SocialManager.Instance.SocialName, Player.Nick) : Language.Get("NOTIFICATION_CONGRATULATIONS");
    }
}
