using System;

using Network;
using Network.Packets;
using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// Аргументы события предложение получить подарок.
/// </summary>
public class GiftOfferEventArgs : ServerEventArgs
{
    /// <summary>
    /// None means undecided; any other value locks the offer.
    /// </summary>
    public enum DecisionResult
    {
        None,
        Accept,
        Decline
    }

    /// <summary>
    /// Parameterless constructor for XML deserialization.
    /// </summary>
    public GiftOfferEventArgs()
    {

    }

    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Offline">Признак события, полученного в офлайне.</param>
    /// <param name="_OfferID">Идентификатор предложения на сервере.</param>
    /// <param name="_GiftID">Идентификатор подарка.</param>
    /// <param name="_FromID">Идентификатор пользователя, который предлагает подарок.</param>
    /// <param name="_FromNick">Ник пользователя, который предлагает подарок.</param>
    /// <param name="_FromAvatar">Аватарка пользователя, который предлагает подарок.</param>
    public GiftOfferEventArgs(bool _Offline, ulong _OfferID, string _GiftID, ulong _FromID, string _FromNick, string _FromAvatar)
        : base(_Offline)
    {
        OfferID = _OfferID;
        GiftID = _GiftID;
        FromID = _FromID;
        FromNick = _FromNick;
        FromAvatar = _FromAvatar;
    }

    /// <summary>
    /// Получает или задает идентификатор предложения на сервере.
    /// </summary>
    public ulong OfferID { get; set; }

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
    public string FromAvatar { get; set; }

    /// <summary>
    /// Получает или задает флаг с результатом решения получить подарок.
    /// </summary>
    public DecisionResult Result { get; set; }

    /// <summary>
    /// Not serialized; the type is fixed by the class.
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
        // An unknown gift ID in the shop catalogue yields no view at all.
        ShopItem item = GetShopItem();
        if (item == null)
            return null;

        UIDialogModal modal = null;
        Action decline = () => Decision(false);
        Action accept = () => Decision(true);
        if (_Style == UIContentStyle.Dialog)
        {
            // FromID 0 means the casino is offering the gift, not a player.
            string title = FromID != 0
                    ? Language.Get("NOTIFICATION_GIFT_USER").ToUpperInvariant().StringFormat(FromNick)
                    : Language.Get("NOTIFICATION_GIFT_CASINO").ToUpperInvariant();
            // Closing the dialog without pressing a button counts as a decline.
            modal = UIDialogNotification.Instantiate(title, String.Empty, item.DefName, true, Language.Get("NOTIFICATION_GIFT_OFFER_TEXT"),
                UIDialogNotificationContent.BannerColor.Red, AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon), Language.Get("GIFT_OFFER_ACCEPT").ToUpperInvariant(), accept, UIDialog.BehaviourType.HideIfHidden, null,
                Language.Get("GIFT_OFFER_DECLINE").ToUpperInvariant(), decline, () => Decision(false));
        }
        else if (_Style == UIContentStyle.List)
        {
            // In the list the buttons only show the recorded decision; while undecided GetButtons
            // returns null and no buttons appear.
            return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, AtlasManager.Instance.PrefetchStoreItemIcon(item.Icon), GetTitle(), GetText(), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), item.IsProperty, null, null, Date);
        }

        return modal;
    }

    private UINotificationView.UIButtonConfig[] GetButtons()
    {
        if (Result == DecisionResult.Decline)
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
        if (Result == DecisionResult.Accept)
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
        return null;
    }

    /// <summary>
    /// Формирует заголовок события.
    /// </summary>
    private string GetTitle()
    {
        ShopItem result = GetShopItem();
        if (result == null)
            return null;
        return result.Name;
    }

    /// <summary>
    /// Формирует описание события.
    /// </summary>
    private string[] GetText()
    {
        // Uses FromID > 0, which equals the != 0 test above since the ID is unsigned.
        return new[]
        {
            FromID > 0
                ? Language.Get("NOTIFICATION_GIFT_USER").StringFormat(FromNick)
                : Language.Get("NOTIFICATION_BOX_GIFT_FROM_CASINO")
        };
    }

    /// <summary>
    /// Возвращает объект подарка.
    /// </summary>
    private ShopItem GetShopItem()
    {
        return ShopManager.instance.GetItemByTypeID(GiftID);
    }

    /// <summary>
    /// Обрабатывает решение принять подарок или отказаться от него.
    /// </summary>
    private void Decision(bool _Accept)
    {
        // Only the first decision is sent; later clicks from either the dialog or the list are
        // ignored.
        if (Result != DecisionResult.None)
            return;
        GameClient.instance.Send(new AcceptGift(OfferID, _Accept));
        // The decision is recorded without waiting for a server reply.
        Result = _Accept ? DecisionResult.Accept : DecisionResult.Decline;
        DateOfLastChange = DateTime.Now;
        EventManager.instance.SaveHistory(Type);
    }

}
