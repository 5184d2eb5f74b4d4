/*
 * Represents one incoming friend request and the choice the player makes on it. CreateView shows
 * either a popup notification or a fixed-height list row, and both take their buttons from
 * GetButtons, which reads the current Result. Declining calls DeleteEvent with a callback that
 * marks the request Ignore. Accepting first checks FriendManager for an existing friendship and
 * otherwise sends an AcceptBuddy packet. Both outcomes move Result away from None, which disables
 * the buttons and clears IsUnread. Submit is raised on the first accept click and makes any
 * further clicks, on either button, return without doing anything.
 */
using System;

using Network;
using Network.Packets;
using System.Xml.Serialization;
using UnityEngine;
public class FriendshipRequestEventArgs : ServerEventArgs
{
    public enum RequestResult
    {
        None,
        Ignore,
        Added
    }

    /// <summary>
    /// Only Submit is set here, so Player stays null and Result stays at the enum default of None.
    /// </summary>
    public FriendshipRequestEventArgs()
    {

        Submit = false;
    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Offline">Признак события, полученного в офлайне.</param>
    /// <param name="_Date">Дата события.</param>
    /// <param name="_EventID">Идентификатор сообщения на сервере.</param>
    /// <param name="_Player">Участник, который пригласил.</param>
    public FriendshipRequestEventArgs(bool _Offline, DateTime _Date, ulong _EventID, PlayerInfo _Player)
        : base(_Offline, _Date, _EventID)
    {
        Player = _Player;
        // While Result is None, the accept and decline buttons are active and the event counts as
        // unread.
        Result = RequestResult.None;
        // Starting with Submit false lets the first click on either button pass its guard.
        Submit = false;
    }

    /// <summary>
    /// Получает участника, который пригласил.
    /// </summary>
    public PlayerInfo Player { get; set; }

    /// <summary>
    /// Получает или задает состояние сообщения.
    /// </summary>
    public RequestResult Result { get; set; }

    /// <summary>
    /// Получает тип события.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        // SetResult passes this value to SaveHistory, so the Friends history group is the one that
        // gets saved.
        get { return ServerEventType.Friends; }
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
        // The Dialog style gets a popup. Every other style falls through to the inline row below.
        if (_Style == UIContentStyle.Dialog)
        {
            // The variable is declared before the close lambda so the lambda can capture it, but
            // it is only assigned after Show returns. The IsNotNULL check covers a close that runs
            // before the assignment, and also the case where the "as" cast produced null.
            UINotification notification = null;
            Action close = () =>
            {
                if (notification.IsNotNULL())
                {
                    notification.Remove(false);
                }
            };

            // The view is built by a factory lambda inside the frame that Show provides. Passing
            // close lets the view remove its own popup.
            notification = UINotification.Show((_Frame, _FrameRect) => UINotificationView.Create(_Frame, "content", _FrameRect, _Style, null, GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), Player, GetButtons(_Style), false, close)) as UINotification;

            return notification;
        }

        // The row keeps the x, y and width of the given rect but always uses a height of 135, and
        // it shows the event Date.
        return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, null, GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), Player, GetButtons(_Style), false, null, null, Date);
    }

    private string[] GetText()
    {
        // An empty or missing Location yields no text lines. Otherwise the text is the single line
        // of Location.
        if (String.IsNullOrEmpty(Player.Location))
            return new string[] { };

        return new[] { Player.Location };
    }

    private string GetTitle()
    {
        // The localized template is filled with the inviter's nick.
        return Language.Get("NOTIFICATION_MESSAGE_PLAYER_FRIENDSHIP_REQUEST").StringFormat(Player.Nick);
    }

    private UINotificationView.UIButtonConfig[] GetButtons(UIContentStyle _Style)
    {
        // While the request is undecided, two live buttons are built: decline calls OnIgnore and
        // accept calls OnAdded. The dialog and list styles use different button styles but the
        // same icons.
        if (Result == RequestResult.None)
            return new[]
            {
                new UINotificationView.UIButtonConfig
                {
                    ButtonContent = new UIContentButton
                    {
                        Delegate = OnIgnore,
                        Type = UIContentButton.ButtonType.Negative
                    },
                    Style = _Style == UIContentStyle.Dialog
                                ? UIRender.GetStyle("dialog_game_notification_decline_button")
                                : UIRender.GetStyle("events_box_decline_button"),
                    Icon = UIRender.GetStyle("dialog_game_notification_decline")
                },
                new UINotificationView.UIButtonConfig
                {
                    ButtonContent = new UIContentButton
                    {
                        Delegate = OnAdded,
                        Type = UIContentButton.ButtonType.Positive
                    },
                    Style = _Style == UIContentStyle.Dialog
                                ? UIRender.GetStyle("dialog_game_notification_accept_button")
                                : UIRender.GetStyle("events_box_accept_button"),
                    Icon = UIRender.GetStyle("dialog_game_notification_accept")
                }
            };

        // After a decision, one disabled label replaces the pair. Ignore and Added differ only in
        // text and share a single disabled style.
        if (Result == RequestResult.Ignore)
            return new[]
            {
                new UINotificationView.UIButtonConfig
                {
                    ButtonContent = new UIContentButton
                    {
                        Text = Language.Get("NOTIFICATION_BOX_DECLINE").ToUpperInvariant()
                    },
                    Style = UIRender.GetStyle("events_box_decline_disable_button"),
                    Enabled = () => false
                }
            };
        if (Result == RequestResult.Added)
            return new[]
            {
                new UINotificationView.UIButtonConfig
                {
                    ButtonContent = new UIContentButton
                    {
                        Text = Language.Get("NOTIFICATION_BOX_ACCEPTED").ToUpperInvariant()
                    },
                    Style = UIRender.GetStyle("events_box_decline_disable_button"),
                    Enabled = () => false
                }
            };
        // This line is reached only when Result holds a value outside the three enum members.
        return null;
    }

    /// <summary>
    /// Обрабатывает нажатие на кнопку 'отказаться'.
    /// </summary>
    private void OnIgnore()
    {
        // An accept that has set Submit also blocks a later decline.
        if (Submit)
            return;
        if (Result != RequestResult.None)
            return;
        // Result is not changed directly. The change to Ignore runs inside the callback handed to
        // DeleteEvent, so it happens when DeleteEvent invokes that callback.
        DeleteEvent(() =>
        {
            Result = RequestResult.Ignore;
            DateOfLastChange = DateTime.Now;
        });
    }

    public override bool IsUnread
    {
        // The event counts as unread until either decision moves Result off None.
        get { return Result == RequestResult.None; }
    }

    /// <summary>
    /// Обрабатывает нажатие на кнопку 'принять'.
    /// </summary>
    private void OnAdded()
    {
        if (Submit)
            return;
        // Submit is raised before the Result check, so a repeated click returns at the first
        // guard. If Result is already set, Submit stays true.
        Submit = true;
        if (Result != RequestResult.None)
            return;
        bool isFriend = false;
        if (FriendManager.instance != null)
        {
            PlayerInfo friend = FriendManager.instance.GetFriend(Player.ID);
            if (friend != null)
                isFriend = friend.IsFriend;
        }
        // If FriendManager already lists the player as a friend, Added is recorded locally and no
        // packet is sent.
        if (isFriend)
        {
            SetResult(RequestResult.Added);
            return;
        }
        // The packet carries this event's ID. Its callback refreshes the friend list and deletes
        // the event. SetResult runs right after Send without waiting for that callback, so Added
        // shows at once.
        GameClient.instance.Send(new AcceptBuddy(ID, () =>
        {
            FriendManager.instance.RefreshFriends(true);
            DeleteEvent(() => { });
        }, null));
        SetResult(RequestResult.Added);
    }

    private void SetResult(RequestResult _Result)
    {
        // Submit is cleared here. From this point the non-None Result is what blocks any further
        // clicks.
        Submit = false;
        Result = _Result;
        DateOfLastChange = DateTime.Now;
        EventManager.instance.SaveHistory(Type);
    }
}
