using System;

using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// Аргументы события получения подарка.
/// </summary>
public class GiftReceivedEventArgs : ServerEventArgs
{
    /// <summary>
    /// Parameterless constructor for XML deserialization.
    /// </summary>
    public GiftReceivedEventArgs()
    {

    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Offline">Признак события, полученного в офлайне.</param>
    /// <param name="_GiftID">Идентификатор подарка.</param>
    /// <param name="_FromID">Идентификатор пользователя, который предлагает подарок.</param>
    /// <param name="_FromNick">Ник пользователя, который предлагает подарок.</param>
    /// <param name="_Avatar">Аватарка пользователя, который предлагает подарок.</param>
    /// <param name="_Bonus">Подарок от системы.</param>
    public GiftReceivedEventArgs(bool _Offline, string _GiftID, ulong _FromID, string _FromNick, string _Avatar, bool _Bonus) : base(_Offline)
    {
        GiftID = _GiftID;
        FromID = _FromID;
        FromNick = _FromNick;
        Avatar = _Avatar;
        Bonus = _Bonus;
    }

    /// <summary>
    /// Получает или задает идентификатор подарка.
    /// </summary>
    public string GiftID { get; set; }

    /// <summary>
    /// Получает или задает идентификатор пользователя, который предлагает подарок.
    /// </summary>
    public ulong FromID { get; set; }

    /// <summary>
    /// Получает или задает ник пользователя, который предлагает подарок.
    /// </summary>
    public string FromNick { get; set; }

    /// <summary>
    /// Получает или задает аватарку пользователя, который предлагает подарок.
    /// </summary>
    public string Avatar { get; set; }

    /// <summary>
    /// Подарок от системы.
    /// </summary>
    public bool Bonus { get; set; }

    /// <summary>
    /// Получает тип события.
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Gifts; }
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
        // The event is deleted as soon as it is first shown, even if the gift item is not found.
        DeleteEvent(null);

        ShopItem item = GetShopItem();
        if (item == null)
            return null;

        // Casino bonuses get a modal dialog with only an OK button; player gifts get a plain
        // notification.
        if (_Style == UIContentStyle.Dialog)
            if (Bonus)
            {
                var title = Language.Get("NOTIFICATION_GIFT_CASINO").ToUpperInvariant();
                string text = string.Empty;
                return UIDialogNotification.Instantiate(title, String.Empty, item.DefName, true, item.IsProperty ? Language.Get("NOTIFICATION_GIFT_TEXT") : item.DefDescr,
                    UIDialogNotificationContent.BannerColor.Red, AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon), Language.Get("GENERAL_OK").ToUpperInvariant(), null, UIDialog.BehaviourType.HideIfHidden, null,
                    text);
            }
            else
                return UINotification.Show((_Frame, _FrameRect) => UINotificationView.Create(_Frame, "content", _FrameRect, _Style, AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon), GetTitle(), GetText(),
                    UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"), null, null, item.IsProperty));
        return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon), GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, null, item.IsProperty, null, null, Date);
    }

    /// <summary>
    /// Формирует заголовок события.
    /// </summary>
    private string GetTitle()
    {
        ShopItem result = GetShopItem();
        if (result == null)
            return null;

        // Bonus gifts are titled with the item name, player gifts with the sender's nick.
        if (Bonus)
            return result.Name;
        return Language.Get("NOTIFICATION_GIFT_USER").StringFormat(FromNick);
    }

    /// <summary>
    /// Формирует описание события.
    /// </summary>
    private string[] GetText()
    {
        ShopItem result = GetShopItem();
        if (result == null)
            return null;

        if (Bonus)
            return new[] { Language.Get("NOTIFICATION_BOX_GIFT_FROM_CASINO") };
        return new[] { result.Name };
    }

    /// <summary>
    /// Возвращает объект подарка.
    /// </summary>
    private ShopItem GetShopItem()
    {
        return ShopManager.instance.GetItemByTypeID(GiftID);
    }
}
