/*
 * Represents an invitation to join a specific table. A popup with a single Play button appears
 * only while that table has no view open. The list row shows the same title and text but has no
 * buttons. The text depends on whether the table belongs to AppConfig.GAME_ID: if it does, it
 * describes the stakes and the seat count; if not, it uses a per-game localized line. Clicking
 * Play checks the table view again before it observes the table and opens MenuMain.
 */
using System;

using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// Аргументы для события - приглашение сыграть.
/// </summary>
public class GameInviteEventArgs : ServerEventArgs
{
    /// <summary>
    /// Leaves PlayerInfo and TableInfo null.
    /// </summary>
    public GameInviteEventArgs()
    {

    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Offline">The Offline.</param>
    /// <param name="_Table">Стол, за который приглашают.</param>
    /// <param name="_Player">Участник, который приглашает.</param>
    public GameInviteEventArgs(bool _Offline, TableInfo _Table, PlayerInfo _Player)
        : base(_Offline, DateTime.Now)
    {
        // The base receives DateTime.Now as the event date, and no server event ID is passed to
        // it.
        PlayerInfo = _Player;
        TableInfo = _Table;
    }

    /// <summary>
    /// Получает или задает участника, который приглашает.
    /// </summary>
    public PlayerInfo PlayerInfo { get; set; }

    /// <summary>
    /// Получает стол, за который приглашают играть.
    /// </summary>
    public TableInfo TableInfo { get; set; }

    /// <summary>
    /// Получает тип события.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Other; }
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
        // If the table already has a view, the popup is skipped. Since the style is Dialog and not
        // List, the call then ends at the final return null.
        if (_Style == UIContentStyle.Dialog && !TableManager.instance.HasTableView(TableInfo))
        {
            UINotification notification = null;
            // The close lambda is declared before the notification is assigned, the same capture
            // pattern as the other popups, which is why it checks IsNotNULL.
            Action close = () =>
            {
                if (notification.IsNotNULL())
                {
                    notification.Remove(false);
                }
            };

            notification = UINotification.Show((_Frame, _FrameRect) => UINotificationView.Create(_Frame, "content", _FrameRect, _Style, null, GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), PlayerInfo, GetButtons(TableInfo), false, close)) as UINotification;

            return notification;
        }

        // The list row passes null for buttons, so the invite can be acted on only from the popup.
        if (_Style == UIContentStyle.List)
            return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, null, GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), PlayerInfo, null, false, null, null, Date);

        return null;
    }

    private UINotificationView.UIButtonConfig[] GetButtons(TableInfo _TableInfo)
    {
        return new[]
        {
            new UINotificationView.UIButtonConfig
            {
                ButtonContent = new UIContentButton
                {
                    Text = Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(),
                    Delegate = () =>
                    {
                        // The check is repeated at click time because a view for the table may
                        // have opened after the popup was shown. MenuMain is created in the
                        // Observe callback.
                        if (!TableManager.instance.HasTableView(_TableInfo))
                            TableManager.instance.Observe(_TableInfo, () =>
                                {
                                    MenuMain.Instantiate();
                                });
                    }
                },
                Style = UIRender.GetStyle("dialog_game_notification_accept_button"),
            }
        };
    }

    private string[] GetText()
    {
        // For this app's game, two lines are produced. If GameID is 0, the first line shows the
        // buy-in and fee for a tournament table, or the blinds and speed otherwise; for any other
        // matching ID it shows blinds only. The second line is the seat count, for example 3
        // players and 6 places.
        if (TableInfo.GameID == AppConfig.GAME_ID)
            return new[]
            {
                TableInfo.GameID == 0
                    ? TableInfo is PokerTournamentTableInfo
                        ? Language.Get("TABLE_INFO_TOURNAMENT_BUYIN_FEE")
                            .StringFormat(
                                Utility.ToDisplayCurrencyString((TableInfo as PokerTournamentTableInfo).TournamentBuyIn,
                                    false, false, ignoreExchangeRate:true),
                                Utility.ToDisplayCurrencyString((TableInfo as PokerTournamentTableInfo).TournamentFee,
                                    false, false, ignoreExchangeRate:true))
                        : Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS_SPEED").StringFormat(TableInfo.BlindsToString(), (TableInfo as PokerTableInfo).SpeedToString())
                    : Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS").StringFormat(TableInfo.BlindsToString()),
              
                Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_PLAYERS_COUNT").StringFormat(TableInfo.Players.Length,
                    TableInfo.Places)
            };
        // For another game, the key is built from the game ID (ID 5 gives "..._IN_GAME_5"). The
        // generic text, containing the game title or an empty string when the game is unknown, is
        // passed to Language.Get together with true.
        GameInfo game = Account.instance.GetInfoByGameID(TableInfo.GameID);
        string text =Language.Get("NOTIFICATION_MESSAGE_INVITE_TOPLAY_IN_GAME_ANY").StringFormat(game != null ? game.Title : string.Empty); 
        return new[] { Language.Get("NOTIFICATION_MESSAGE_INVITE_TOPLAY_IN_GAME_{0}".StringFormat(TableInfo.GameID),true,text) };
    }

    /// <summary>
    /// Формирует заголовок события.
    /// </summary>
    private string GetTitle()
    {
        // The tournament wording is used only for a tournament table of this app's game. Every
        // other case gets the generic play-with title.
        if (TableInfo is PokerTournamentTableInfo && TableInfo.GameID == AppConfig.GAME_ID)
            return Language.Get("NOTIFICATION_MESSAGE_INVITE_TOURNAMENT_PLAY_WITH").StringFormat(PlayerInfo.Nick);
        return Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAY_TO_PLAY_WITH").StringFormat(PlayerInfo.Nick);
    }
}
