/*
 * A bubble with a text label, a row of five stars and a send button, which reports the chosen
 * rating to the callback. Each star is a pair of empty and full buttons on the same rect.
 * SelectButton shows the full one for every star up to the pick and the empty one for the rest.
 * The rating is 0 until a star is picked, then 1 to 5.
 */
using System;
using UnityEngine;

public class UIMessageRateField : UINode
{
    public static UIMessageRateField Create(UINode _Group, string _ID, Rect _Rect, string _Text, Action<int> _SendButtonAction)
    {
        UIMessageRateField Node = UITools.CreateObject<UIMessageRateField>(_Group, _ID);
        Node.Create(_Rect, _Text, _SendButtonAction);
        return Node;
    }

    private int TopMargin { get { return 24; } }
    private int BottomMargin { get { return 28; } }
    private int RightMargin { get { return 42; } }
    private int HorizontalMargin { get { return 19; } }

    private int ButtonWidth { get { return AppConfig.IS_HD ? 150 : 130; } }
    private int ButtonHeight { get { return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin); } }

    private Rect SendButtonRect { get { return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, ButtonHeight); } }
    private Rect LabelRect { get { return new Rect(RectInLCS.xMin, RectInLCS.yMin, StarButtonRect(0).xMin, RectInLCS.height); } }

    private UIStyle BubbleStyle
    {
        get
        {
            string StyleName = "messages_newmsg_bubble";
            if (AppConfig.IS_HD)
            {
                StyleName += "_hd";
            }
            return UIRender.GetStyle(StyleName);
        }
    }

    private UIButton[] m_StarButtonsEmpty;
    private UIButton[] m_StarButtonsFull;
    private int m_SelectedStar = 0;

    public void Create(Rect _Rect, string _Text, Action<int> _SendButtonAction)
    {
        base.Create(_Rect);

        UIImage.Create(this, "background", RectInLCS, BubbleStyle);
        UIText.Create(this, "text", LabelRect, _Text, UIRender.GetStyle("message_question_text"));
        UIButton.Create(this, "send_button", SendButtonRect, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), UIRender.GetStyle("messages_question_button"), () => { _SendButtonAction(m_SelectedStar); });

        m_StarButtonsEmpty = new UIButton[5];
        m_StarButtonsFull = new UIButton[5];
        for (int i = 0; i < m_StarButtonsEmpty.Length; i++)
        {
            // A copy of the loop index for the click handlers. The loop variable itself is shared
            // across iterations, so without the copy every handler would read 5.
            int selectedIndex = i;
            m_StarButtonsEmpty[i] = UIButton.Create(this, i.ToString(), StarButtonRect(i), string.Empty, UIRender.GetStyle("messages_rate_star_empty"), () => { SelectButton(selectedIndex); });
            m_StarButtonsFull[i] = UIButton.Create(this, "star_button_" + (i + 1).ToString(), StarButtonRect(i), string.Empty, UIRender.GetStyle("messages_rate_star_full"), () => { SelectButton(selectedIndex); });
            // Stars start empty, with only the empty buttons visible.
            m_StarButtonsFull[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Square stars, each as wide as the button height, packed edge to edge left of the send button
    /// with a 19-pixel gap. With height 100 and no HD, the size is 48 and star 4 starts at xMax -
    /// 130 - 42 - 19 - 48 = xMax - 239.
    /// </summary>
    private Rect StarButtonRect(int _starNumber)
    {
        return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin - HorizontalMargin - (5 - _starNumber) * ButtonHeight, RectInLCS.y + TopMargin, ButtonHeight, ButtonHeight);
    }

    /// <summary>
    /// Picking index 2 makes stars 0 to 2 full and stars 3 and 4 empty, and stores a rating of 3.
    /// </summary>
    private void SelectButton(int _buttonIndex)
    {
        m_SelectedStar = _buttonIndex + 1;
        for (int i = 0; i < m_StarButtonsEmpty.Length; i++)
        {
            bool current = i <= _buttonIndex;
            m_StarButtonsFull[i].gameObject.SetActive(current);
            m_StarButtonsEmpty[i].gameObject.SetActive(!current);
        }
    }
}
