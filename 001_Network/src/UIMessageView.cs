/*
 * Draws one chat message as a bubble button. The bubble is rebuilt whenever the Message raises
 * Updated, sized to the text, aligned right for the player's own messages and left for others. An
 * optional five-star rating row sits at the right edge. A support message that starts with the
 * internal link marker carries a URL that a tap opens. A deferred press opens a popup with open,
 * copy and delete actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMessageView : UINode
{
    private int? m_Rating;

    private UINode m_StarsContainer;

    private UIStyle m_smallstarFullSkin;

    private UIStyle m_smallstarEmptySkin;

    private int m_starSize;

    private Message m_Message;

    private string m_URL;

    private string m_ViewText;

    public int? Rating
    {
        get
        {
            return m_Rating;
        }
        // Assigning null leaves the current rating and stars unchanged; a value redraws the stars.
        set
        {
            if (value.HasValue)
            {
                m_Rating = value;
                CreateRating();
            }
        }
    }

    public Rect MessageRect { get; private set; }

    public static UIMessageView Create(UINode _Group, string _ID, Rect _Rect, Message _Message, int? _Rated = null)
    {
        UIMessageView uIMessageView = UITools.CreateObject<UIMessageView>(_Group, _ID);
        uIMessageView.Create(_Rect, _Message, _Rated);
        return uIMessageView;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Unsubscribing stops the Message from calling UpdateMessage on a destroyed view.
        m_Message.Updated -= UpdateMessage;
    }

    private void Create(Rect _Rect, Message _Message, int? _Rated)
    {
        Create(_Rect);
        m_Message = _Message;
        m_Rating = _Rated;
        m_smallstarFullSkin = UIRender.GetStyle("messages_rate_star_small_full");
        m_smallstarEmptySkin = UIRender.GetStyle("messages_rate_star_small_empty");
        // The full-star style's horizontal padding serves as the star's width and height, and as
        // the unit of space reserved for the rating.
        m_starSize = m_smallstarFullSkin.Padding.horizontal;
        m_Message.Updated += UpdateMessage;
        UpdateMessage();
    }

    private void UpdateMessage()
    {
        // Everything is rebuilt from scratch, including the stars container, which CreateRating
        // adds back at the end.
        RemoveAllNodes();
        bool incoming = m_Message.PlayerID != Account.instance.ID;
        UIStyle style = new UIStyle(UIRender.GetStyle((!incoming) ? "messages_out_back" : "messages_in_back"));
        RectOffset padding = style.Padding;
        string[] parts = null;
        m_ViewText = m_Message.Text;
        if (m_Message.PlayerID == PlayerInfo.SUPPORT_ID || m_Message.PlayerID == PlayerInfo.VIP_SUPPORT_ID)
        {
            if (m_ViewText.StartsWith(Message.SUPPORT_INTERNAL_LINK))
            {
                // The text splits into at most three parts: the first token, the URL and the rest.
                // "marker url hello world" shows "hello world". With exactly two parts the URL
                // itself is shown, and with fewer than two the text is empty.
                parts = m_ViewText.Split(new char[1]
                {
                    ' '
                }, 3);
                if (parts.Length < 2)
                {
                    m_ViewText = string.Empty;
                }
                else
                {
                    m_URL = parts[1];
                    m_ViewText = parts[Mathf.Max(parts.Length - 1, 1)];
                    style = new UIStyle(UIRender.GetStyle("messages_withlink_back"));
                }
            }
        }
        // A deleted message shows the placeholder, but any m_URL already parsed is kept.
        if (m_Message.Deleted)
        {
            m_ViewText = Language.Get("CHAT_MESSAGE_DELETED");
        }
        // The width is the text's natural width, capped by the row width minus padding and six
        // star widths. For example, a 600 row with padding 40 and 20-pixel stars caps the width at
        // 440.
        float textWidth = Mathf.Min(style.CalcWidth(m_ViewText), RectInLCS.width - (float)padding.horizontal - (float)(m_starSize * 6));
        UIStyle fitStyle = style.GetFitStyle(m_ViewText, textWidth);
        Vector2 textSize = fitStyle.CalcSize(m_ViewText, textWidth, false);
        float bubbleWidth = textSize.x + (float)padding.horizontal;
        float bubbleHeight = Mathf.Max(60f, textSize.y + (float)padding.vertical);
        // The fitted font size is copied into a non-fitting style, so the button draws at the size
        // that was measured.
        style.FitText = false;
        style.FontSize = fitStyle.FontSize;
        RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, bubbleHeight);
        MessageRect = ((!incoming) ? Rect.MinMaxRect(RectInLCS.xMax - bubbleWidth, RectInLCS.yMin, RectInLCS.xMax, RectInLCS.yMax) : Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.xMin + bubbleWidth, RectInLCS.yMax));
        UIButton button = UIButton.Create(this, "text", MessageRect, m_ViewText, style, delegate
        {
            if (!string.IsNullOrEmpty(m_URL))
            {
                GameManager.instance.OpenURL(m_URL);
            }
        }, UIButtonHoverModificator.AppearingEffect);
        button.Deferred = OpenPopupMenu;
        CreateRating();
    }

    private void OpenPopupMenu()
    {
        if (!m_Message.Deleted)
        {
            // The popup is anchored at the bubble's top centre in world coordinates, with the
            // local offsets scaled by lossyScale.
            UIPopupBaloon.Instantiate(new Vector2(RectInWCS.x + MessageRect.center.x * base.transform.lossyScale.x, RectInWCS.y + MessageRect.y * base.transform.lossyScale.y), GetPopupButton(m_URL));
        }
    }

    private void CreateRating()
    {
        if (!ExtensionUINode.IsNULL(m_StarsContainer))
        {
            m_StarsContainer.Remove();
        }
        int? rating = Rating;
        if (rating.HasValue)
        {
            m_StarsContainer = Create(this, "stars_container", RectInLCS, _IsMask: false);
            for (int i = 0; i < 5; i++)
            {
                // Star i starts (6 - i) star widths from the right edge, so i = 0 sits six widths
                // in and i = 4 two widths in, leaving one width free at the edge. A rating of 3
                // fills stars 0 to 2.
                Rect rect = new Rect(RectInLCS.xMax - (float)(6 - i) * (float)m_starSize, RectInLCS.center.y - (float)m_starSize / 2f, m_starSize, m_starSize);
                rating = Rating;
                UIImage.Create(m_StarsContainer, "star", rect, (rating > i) ? m_smallstarFullSkin : m_smallstarEmptySkin);
            }
        }
    }

    private List<PopupButton> GetPopupButton(string _URL)
    {
        List<PopupButton> list = new List<PopupButton>();
        // Open URL appears only when a link was parsed, and Copy copies the displayed text, not
        // the raw message. Delete appears only on the player's own messages and sends a
        // RemoveMessage packet.
        if (!string.IsNullOrEmpty(_URL))
        {
            list.Add(new PopupButton
            {
                Caption = Language.Get("POPUP_MENU_OPEN_URL"),
                Action = delegate
                {
                    GameManager.instance.OpenURL(_URL);
                }
            });
        }
        list.Add(new PopupButton
        {
            Caption = Language.Get("POPUP_MENU_COPY"),
            Action = delegate
            {
                HWUtils.CopyToClipboard(m_ViewText);
            }
        });
        if (m_Message.PlayerID == Account.instance.ID)
        {
            list.Add(new PopupButton
            {
                Caption = Language.Get("POPUP_MENU_DELETE"),
                Action = delegate
                {
                    GameClient.instance.Send(new Network.Packets.RemoveMessage(m_Message.ID));
                }
            });
        }
        return list;
    }
}
