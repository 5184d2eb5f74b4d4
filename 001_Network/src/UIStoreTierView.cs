/*
 * Draws one PaymentManager.StoreTier as a card. The card has an optional web background, an
 * optional icon with a text column, a right column with a bonus label, and an optional buy button.
 * The text column holds a buy-now line, the amount or a custom description, and a total when a
 * bonus applies. Layout runs top-down with running offsets, then both columns are moved to their
 * final y once their heights are known. A null tier leaves an empty node.
 */
using System;
using UnityEngine;

public class UIStoreTierView : UINode
{
    private PaymentManager.StoreTier m_Item;
    private Action m_ButtonAction;

    public static UIStoreTierView Create(UINode _Parent, string _ID, Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Item, Vector2 _PlusImageOffset, Action _ButtonAction, bool _IsGift)
    {
        UIStoreTierView tier = UITools.CreateObject<UIStoreTierView>(_Parent, _ID);
        tier.Create(_Rect, _ButtonStyle, _Item, _PlusImageOffset, _ButtonAction, _IsGift);
        return tier;
    }

    private void Create(Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Item, Vector2 _PlusImageOffset, Action _ButtonAction, bool _IsGift)
    {
        base.Create(_Rect);

        if (_Item == null)
        {
            return;
        }

        m_Item = _Item;
        m_ButtonAction = _ButtonAction;

        // Line spacing scales with card height; a 220-high card gets 10.
        float interlineOffset = _Rect.height / 22.0f;

        Rect rectInLCS = RectInLCS;

        string descriptionFormat = _Item.GetStorePriceFormat();

        float offsetX = 0.0f;

        float containerOffset = 0.0f;

        // background texture
        if(!string.IsNullOrEmpty(_Item.Image))
        {
            UIWebImage backgroundImage = UIWebImage.Create(this, "base_image", rectInLCS, AtlasManager.Instance.PrefetchGenericImage(_Item.Image, WebImageScale.HALF, int.MaxValue), true, false, UIScaleMode.ScaleToFill, UIReflectType.None);

            // enable clipping for the loading
            backgroundImage.EnableAttribute(UIAttributeClipping.ID, true);

            // change background coloring
            backgroundImage.ChangeBackgroundColor(_Item.BackgroundColor);
        }

        UINode descriptionParentNode = UINode.Create(this, "description_text_container", new Rect(offsetX, 0, _Rect.width, _Rect.height));

        // right container for the bonus to the left and buy now to the right
        UINode rightContainer = UINode.Create(this, "right_container", new Rect (
            rectInLCS.width * 2 / 3f - 13f - 6f - 50f,
            0,
            rectInLCS.width / 3f + 20f + 6f + 50f,
            _Rect.height
        ));
        // group + label with free amount if group exists
        if(CanShowBonus())
        {
            // The right column starts 69 left of the two-thirds mark and is a third plus 76 wide,
            // e.g. x 331 and width 276 on a 600-wide card. The bonus label takes its top 82, which
            // containerOffset records for the default button placement. Only BonusCur gates the
            // bonus, while the label shows BonusSize.
            Rect bonusRect = new Rect(0, 0, rightContainer.Rect.width, 82);
            UILabel.Create(rightContainer, "bonus", bonusRect, Utility.StringFormat(Language.Get("STORE_FREE"), Utility.StringFormat(descriptionFormat, Utility.CashToCompactString(_Item.BonusSize))), UIRender.GetStyle("store_text_bonus"));
            containerOffset += bonusRect.y + bonusRect.height;
        }
        // right part "buy now" and stakes
        if(_Item.HaveDesc)
        {
            // The icon takes the left width/3.7 + 14, about 176 on a 600-wide card, and the text
            // column gets the rest.
            offsetX = rectInLCS.width / 3.7f + 14f;

            // icon image
            UIWebImage.Create(this, "single_image", new Rect(0, 0, offsetX, rectInLCS.height), AtlasManager.Instance.PrefetchGenericImage(_Item.Icon, WebImageScale.DOUBLE, int.MaxValue), false, true, UIScaleMode.ScaleToFit, UIReflectType.None);

            // container with "buy now" and self offer
            float offset = 0;
            float width = _Rect.width - offsetX;

            descriptionParentNode = UINode.Create(this, "description_text_container", new Rect(offsetX, 0, width, _Rect.height));

            // "buy now"
            UIStyle buyNowStyle = UIRender.GetStyle(CanShowBonus() ? "store_text_buynow" : "store_text_buynow_big");
            // The _big style variants are used when no bonus is shown.
            string buyNowLocalized = Language.Get("STORE_BUY_NOW");
            float buyNowHeight = buyNowStyle.CalcHeight(buyNowLocalized, descriptionParentNode.Rect.width, true);
            UIText buyNowNode = UIText.Create(descriptionParentNode, "buynow", new Rect(0, 0, descriptionParentNode.Rect.width, buyNowHeight), buyNowLocalized, buyNowStyle);
            offset += buyNowHeight;

            // "self offer"
            UIStyle selfOfferStyle = UIRender.GetStyle(CanShowBonus() ? "store_text_narrow" : "store_text_narrow_big");
            // A non-empty CustomItemDesc overrides the amount formatted with the store price
            // format.
            string selfOfferLocalized = !string.IsNullOrEmpty(_Item.CustomItemDesc) ? _Item.CustomItemDesc : string.Format(descriptionFormat, _Item.Amount);
            float selfOfferHeight = selfOfferStyle.CalcHeight(selfOfferLocalized, descriptionParentNode.Rect.width, true);
            UILabel selfOfferNode = UILabel.Create(descriptionParentNode, "description", new Rect(0, buyNowNode.Rect.height + interlineOffset, descriptionParentNode.Rect.width, selfOfferHeight), selfOfferLocalized, selfOfferStyle);
            offset += selfOfferHeight + interlineOffset;

            if(CanShowBonus())
            {
                UIStyle totalStyle = UIRender.GetStyle("store_text_total");
                // "total"
                string totalLocalized = Utility.StringFormat(Language.Get("STORE_TOTAL"), Utility.StringFormat(descriptionFormat, _Item.Amount + _Item.BonusSize));
                float totalHeight = totalStyle.CalcHeight(totalLocalized, descriptionParentNode.Rect.width, true);
                UIText totalNode = UIText.Create(descriptionParentNode, "total", new Rect(0, selfOfferNode.Rect.y + selfOfferHeight + interlineOffset, descriptionParentNode.Rect.width, totalHeight), totalLocalized, totalStyle);

                offset += totalHeight + interlineOffset;
            }

            // offset now holds the column's total height, and the column is centred vertically in
            // the card.
            float yCoord = (_Rect.height - offset) * 0.5f;
            descriptionParentNode.Rect = new Rect(offsetX, yCoord, width, offset);
        }
        else
        {
            // With no description the column is a fixed block at x 0, 10 below the top and 70% of
            // the card high.
            float height = rectInLCS.height * 0.7f;
            float width = _Rect.width - offsetX;
            float yCoord = 10.0f;
            descriptionParentNode.Rect = new Rect(offsetX, yCoord, width, height);
        }

        // the "buy now" button
        Rect buttonRect = new Rect();
        if(CanShowBuyButton())
        {
            float buttonWidth = 254;
            float buttonHeight = 54.0f;
            float buttonX = (rightContainer.Rect.width - buttonWidth) * 0.5f;

            // A tier BuyButtonRect sets the position directly in card coordinates, and the button
            // is then parented to the card. A non-positive width or height falls back to 254 × 54.
            // Otherwise the button is centred in the right column, shifted 10 left, below the
            // bonus.
            buttonRect = _Item.BuyButtonRect.HasValue ? new Rect(_Item.BuyButtonRect.Value.x, _Item.BuyButtonRect.Value.y, _Item.BuyButtonRect.Value.width > 0 ? _Item.BuyButtonRect.Value.width : buttonWidth, _Item.BuyButtonRect.Value.height > 0 ? _Item.BuyButtonRect.Value.height : buttonHeight) : new Rect(buttonX - 10, containerOffset + interlineOffset, buttonWidth, buttonHeight);
            // Text precedence: the gift text with Price, then a non-empty BuyButtonTitle, then the
            // localized buy text with Price.
            UIButton buyButton = UIButton.Create(_Item.BuyButtonRect.HasValue ? this : rightContainer, "buy_button", buttonRect, true, true, true, _IsGift ? Utility.StringFormat(Language.Get("STORE_BUTTON_BUY_GIFT"), _Item.Price) : !string.IsNullOrEmpty(_Item.BuyButtonTitle) ? _Item.BuyButtonTitle : Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), _Item.Price), _ButtonStyle, _ButtonAction);
            containerOffset = buttonRect.y + buttonHeight;
        }

        if(CanShowBuyButton())
        {
            // Shifts the right column so the button's bottom sits 6 above the text column's
            // bottom.
            rightContainer.Rect = new Rect(rightContainer.Rect.x, descriptionParentNode.Rect.y + descriptionParentNode.Rect.height - buttonRect.y - buttonRect.height - 6, rightContainer.Rect.width, rightContainer.Rect.height);
        }
        else
        {
            // With no button, the right column is centred on its used height: the bonus label, or
            // nothing.
            float yCoord = (_Rect.height - containerOffset) * 0.5f;
            rightContainer.Rect = new Rect(rightContainer.Rect.x, yCoord, rightContainer.Rect.width, _Rect.height - yCoord);
        }
    }

    /// <summary>
    /// Reads m_Item and m_ButtonAction, which Create stores only after its null check, so a null
    /// tier returns before either predicate is called.
    /// </summary>
    private bool CanShowBuyButton()
    {
        return m_Item.HaveBuyButton && m_ButtonAction != null;
    }

    private bool CanShowBonus()
    {
        return m_Item.BonusCur > 0;
    }
}
