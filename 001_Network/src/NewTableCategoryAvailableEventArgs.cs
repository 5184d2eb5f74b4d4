/*
 * Announces that a table category has become available and offers a search-table button. Both the
 * popup and the list row carry that same button, and only its style differs. SearchTable checks
 * the player's current non-tournament table. From a play-now session it calls PlayNow. Otherwise
 * it stores the category ID on the account and then either quits the current table or opens the
 * lobby. The text describes the bets of the stored category.
 */
using System;

using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// Аргументы для события - доступен новый стол в казино.
/// </summary>
public class NewTableCategoryAvailableEventArgs : ServerEventArgs
{
    /// <summary>
    /// Leaves TableCategoryID at 0.
    /// </summary>
    public NewTableCategoryAvailableEventArgs()
    {

    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_TableCategoryId">Идентификатор категории столов, которая стала доступна.</param>
    public NewTableCategoryAvailableEventArgs(int _TableCategoryId)
        : base(false)
    {
        // The base is passed false, so this event is never flagged as received offline.
        TableCategoryID = _TableCategoryId;
    }

    /// <summary>
    /// Получает или задает идентификатор категории столов, которая стала доступна.
    /// </summary>
    public int TableCategoryID { get; set; }

    /// <summary>
    /// Получает тип события.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        // The event is grouped under Other.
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
        // The Dialog style gets a popup with a close action. Any other style gets a row of height
        // 135.
        if (_Style == UIContentStyle.Dialog)
        {
            // The close lambda captures this variable before Show assigns it, so the lambda checks
            // for null before removing the popup.
            UINotification notificaiton = null;
            Action close = () =>
            {
                if (notificaiton.IsNotNULL())
                {
                    notificaiton.Remove(false);
                }
            };

            notificaiton = UINotification.Show((_Frame, _FrameRect) => UINotificationView.Create(_Frame, "content", _FrameRect, _Style, UIRender.GetStyle("dialog_new_table_category_available_icon"), GetTitle(), GetText(), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), null, GetButtons(_Style), false, close)) as UINotification;
            return notificaiton;
        }
        // Unlike the invite row, this list row keeps the button, so the search can also be started
        // from the event list.
        return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, UIRender.GetStyle("dialog_new_table_category_available_icon"), GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(_Style), false, null, null, Date);
    }

    private UINotificationView.UIButtonConfig[] GetButtons(UIContentStyle _Style)
    {
        return new[]
        {
            new UINotificationView.UIButtonConfig
            {
                ButtonContent = new UIContentButton
                {
                    Text = Language.Get("SEARCH_TABLE").ToUpperInvariant(),
                    Type = UIContentButton.ButtonType.Positive,
                    Delegate = SearchTable
                },
                Style = _Style == UIContentStyle.Dialog ? UIRender.GetStyle("dialog_game_notification_accept_button") : UIRender.GetStyle("events_box_accept_button")
            }
        };
    }

    private void SearchTable()
    {
        var playingTable = TableManager.instance.GetPlayingTables();
        // Picks the first playing table whose session is not a tournament. The result is null when
        // there is none.
        Table table = playingTable.FirstOrDefault(r => !r.Session.Tournament);
        // A play-now session goes through PlayNow with its Return value and skips the category
        // change.
        if (table.IsNotNULL() && table.Session.IsPlayNow)
        {
            TableManager.instance.PlayNow(table.Session.Return);
        }
        else
        {
            // The category is stored before either exit path, so it is set whether the player
            // quits a table or opens the lobby.
            Account.instance.SetDeskCategoryID(AppConfig.GAME_ID, TableCategoryID);
            if (table.IsNotNULL())
            {
                // A player seated at a table leaves through QuitToMenu, which is passed the
                // leave-table dialog keys.
                table.QuitToMenu(true, true, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT");
            }
            else
            {
                // With no non-tournament table, the lobby is opened directly.
                MenuLobby.Instantiate();
            }
        }
    }

    private string[] GetText()
    {
        // The bets string comes from the account for this app's game and the stored category ID.
        return new[] { Language.Get("NOTIFICATION_MESSAGE_TABLE_BETS").StringFormat(Account.instance.GetDeskBetsStringByCategoryID(AppConfig.GAME_ID, TableCategoryID)) };
    }

    private string GetTitle()
    {
        return Language.Get("NOTIFICATION_MESSAGE_NEW_TABLE_CATEGORY_AVAILABLE");
    }
}
