using System;
using UnityEngine;

/// <summary>
/// The tutorial hostess's speech balloon: a tip text with Back and Next buttons along the bottom.
/// Setting Rect lays the balloon out again, so it can be moved and resized freely (the tutorials
/// animate it between screen corners).
/// </summary>
public class GUIPokerTutorialBalloon : UINode
{
    public const float DEFAULT_WIDTH = 520f;
    public const float DEFAULT_HEIGHT = 190f;
    const float BUTTON_WIDTH = 150f;
    const float BUTTON_HEIGHT = 48f;
    const float PADDING = 16f;
    const float AVATAR_SIZE = 90f;

    private UIImage m_Background;
    private UIImage m_Avatar;
    private UIText m_Text;
    private UIButton m_BackButton;
    private UIButton m_NextButton;
    private bool m_ShowAvatar;
    private bool m_Tail;

    public UIButton NextButton { get { return m_NextButton; } }

    public UIButton BackButton { get { return m_BackButton; } }

    /// <summary>
    /// _ShowAvatar puts the hostess's small portrait at the balloon's left (when she is not drawn
    /// beside it); _Tail draws the balloon's tail pointing right, towards a hostess drawn there.
    /// </summary>
    public static GUIPokerTutorialBalloon Instantiate(UINode _Group, Action _Back, Action _Next, bool _ShowAvatar, bool _Tail = false)
    {
        GUIPokerTutorialBalloon result = UITools.CreateObject<GUIPokerTutorialBalloon>(_Group, "tutorial_balloon");
        result.Create(_Back, _Next, _ShowAvatar, _Tail);
        return result;
    }

    private void Create(Action _Back, Action _Next, bool _ShowAvatar, bool _Tail)
    {
        Create(new Rect(0, 0, DEFAULT_WIDTH, DEFAULT_HEIGHT));
        m_ShowAvatar = _ShowAvatar;
        m_Tail = _Tail;

        m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle(m_Tail ? "tutorial_balloon_tail" : "tutorial_balloon"));
        if (m_ShowAvatar)
            m_Avatar = UIImage.Create(this, "avatar", new Rect(0, 0, AVATAR_SIZE, AVATAR_SIZE), UIRender.GetStyle("tutorial_girl"));
        m_Text = UIText.Create(this, "tip", RectInLCS, string.Empty, UIRender.GetStyle("tutorial_balloon_text"));
        m_BackButton = UIButton.Create(this, "button_back", new Rect(0, 0, BUTTON_WIDTH, BUTTON_HEIGHT), Language.Get("TUTORIAL_BALLOON_BACK", true, "Back"), UIRender.GetStyle("menu_lite_button"), () =>
        {
            if (_Back != null)
                _Back();
        });
        m_NextButton = UIButton.Create(this, "button_next", new Rect(0, 0, BUTTON_WIDTH, BUTTON_HEIGHT), Language.Get("TUTORIAL_BALLOON_NEXT", true, "Next"), UIRender.GetStyle("menu_lite_button"), () =>
        {
            if (_Next != null)
                _Next();
        });
        // Without a back action there is nothing to go back to.
        m_BackButton.gameObject.SetActive(_Back != null);

        OnChangeSize += Layout;
        Layout();
    }

    private void Layout()
    {
        Rect r = RectInLCS;
        if (m_Background.IsNotNULL())
            m_Background.Rect = r;

        float left = r.x + PADDING;
        if (m_Avatar.IsNotNULL())
        {
            m_Avatar.Rect = new Rect(left, r.y + PADDING, AVATAR_SIZE, AVATAR_SIZE);
            left += AVATAR_SIZE + PADDING;
        }

        bool buttons = (m_BackButton.IsNotNULL() && m_BackButton.gameObject.activeSelf) || (m_NextButton.IsNotNULL() && m_NextButton.gameObject.activeSelf);
        float textBottom = buttons ? r.yMax - BUTTON_HEIGHT - PADDING * 2f : r.yMax - PADDING;
        if (m_Text.IsNotNULL())
            m_Text.Rect = new Rect(left, r.y + PADDING, Mathf.Max(0f, r.xMax - PADDING - left), Mathf.Max(0f, textBottom - r.y - PADDING));

        if (m_BackButton.IsNotNULL())
            m_BackButton.Rect = new Rect(r.x + PADDING, r.yMax - PADDING - BUTTON_HEIGHT, BUTTON_WIDTH, BUTTON_HEIGHT);
        if (m_NextButton.IsNotNULL())
            m_NextButton.Rect = new Rect(r.xMax - PADDING - BUTTON_WIDTH, r.yMax - PADDING - BUTTON_HEIGHT, BUTTON_WIDTH, BUTTON_HEIGHT);
    }

    public void SetTipText(string _Text)
    {
        if (m_Text.IsNotNULL())
            m_Text.Text = _Text;
    }

    /// <summary>
    /// Greys the back button out (or in) without hiding it.
    /// </summary>
    public void SetBackButtonState(bool _Enabled)
    {
        if (m_BackButton.IsNotNULL())
            m_BackButton.SetState(_Enabled);
    }

    public void SetBackButtonVisibility(bool _Visible)
    {
        if (m_BackButton.IsNotNULL())
            m_BackButton.gameObject.SetActive(_Visible);
        Layout();
    }

    public void SetNextButtonVisibility(bool _Visible)
    {
        if (m_NextButton.IsNotNULL())
            m_NextButton.gameObject.SetActive(_Visible);
        Layout();
    }

    public void SetNextButtonCustomText(string _Text)
    {
        if (m_NextButton.IsNotNULL())
            m_NextButton.Text = _Text;
    }
}
