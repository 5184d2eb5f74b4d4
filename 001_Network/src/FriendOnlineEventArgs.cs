/*
 * Server event for a friend coming online. In full style it pops up a notification showing the
 * friend. When the local player sits at a playing table without spectating, the notification also
 * has an invite button. Clicking that button looks the table up again and sends an invite packet
 * for the friend and that table. Any other style yields no view.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using AltLinq;
using System.Collections.Generic;

/// <summary>
/// Событие, указывающее, что друг появился в сети
/// </summary>
public class FriendOnlineEventArgs : ServerEventArgs {
    /// <summary>
    /// Конструктор по умолчанию (используется для сериализации)
    /// </summary>
    public FriendOnlineEventArgs() {}

    /// <summary>
    /// Создает событие
    /// </summary>
    public FriendOnlineEventArgs(PlayerInfo _Player) : base(false) {
        Player = _Player;
    }

    /// <summary>
    /// Информация о игроке
    /// </summary>
    public PlayerInfo Player { get; set; }

    /// <summary>
    /// Тип серверного события
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type {
        get { return ServerEventType.NotLoggable; }
    }

    /// <summary>
    /// Создает контент события
    /// </summary>
    /// <param name="_Group">Родительская группа</param>
    /// <param name="_Rect">Позиция, которую должен занимать контент</param>
    /// <param name="_Style">Стиль, в котором должен быть отображен контент</param>
    /// <returns>Объект, соответствующий контенту</returns>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style) {
        DeleteEvent(null);

        if (_Style == UIContentStyle.Full) {
            // Declared before the close action so the lambda reads the notification assigned below
            // at the moment it runs. If Show returns another type, the cast leaves it null and
            // closing does nothing.
            UINotification __Notification = null;
            Action __Close = () => {
                if (__Notification.IsNotNULL()) {
                    __Notification.Remove(false);
                }
            };
            return __Notification = UINotification.Show((__Frame, __FrameRect) => UINotificationView.Create(__Frame, "content", __FrameRect, _Style, null, GetTitle(), null, UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), Player, GetButtons(), false, __Close, null)) as UINotification;
        } else {
            return null;
        }
    }

    private String GetTitle() {
        return Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_ONLINE"), Player.Nick);
    }

    private void OnInvite() {
        if (Player == null) {
            return;
        }

        // The table is looked up again at click time. The invite goes to whatever table qualifies
        // then, or nowhere if none does.
        Table __Table = GetInviteTable();
        if (__Table.IsNULL()) {
            return;
        }
            
        GameClient.instance.Send(new Network.Packets.InviteBuddy(Player.ID, __Table.Session.Table.ID, null, Print.LogError));
    }

    private UINotificationView.UIButtonConfig[] GetButtons() {
        Table __Table = GetInviteTable();
        // Returns null, and so no button, when no qualifying table exists at the time the
        // notification is built.
        if (__Table.IsNotNULL()) {
            return new UINotificationView.UIButtonConfig[] {
                new UINotificationView.UIButtonConfig() {
                    ButtonContent = new UIContentButton() {
                        Text = Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_PLAY").ToUpperInvariant(),
                        Delegate = OnInvite,
                    },
                    Style = UIRender.GetStyle("dialog_game_notification_accept_button"),
                },
            };
        } else {
            return null;
        }
    }

    private Table GetInviteTable() {
        // First playing table that has a session and is not being spectated; null when none match.
        return TableManager.instance.GetPlayingTables().FirstOrDefault(_Table => _Table.Session != null && !_Table.Session.Spectate);
    }
}
