/*
 * Abstract chat bubble drawn as a UI node. Create must be called first with the Table, and it
 * subscribes to the table camera's StartChangeView so that a view change hides the bubble;
 * DoDestroy unsubscribes. ProcessMessage sets the start time and lifetime, then sets Active, which
 * builds the window with left and right backgrounds and a text button. Update fades the window's
 * alpha through ViewValue and turns Active off once the lifetime has passed, which removes the
 * window. WindowRect and ArrowOffset set the size of the window and of its two parts, with minimum
 * widths taken from the styles' borders.
 */
using System;
using UnityEngine;

public abstract class GUIChatView : UINode
{
    #region Constants

    /// <summary>
    /// Duration of both the fade-in and the fade-out, in seconds.
    /// </summary>
    private const float NOTIFICATION_ANIM_TIME = 0.2f;
    /// <summary>
    /// Shortest time a message stays on screen, before the extra 0.4 seconds added in
    /// ProcessMessage.
    /// </summary>
    private const float NOTIFICATION_LIFE_TIME = 3.6f;

    /// <summary>
    /// Minimum part widths used when the matching style is null.
    /// </summary>
    private const float DEFAULT_MAX_LEFT_PART_WIDTH = 20f;
    private const float DEFAULT_MAX_RIGHT_PART_WIDTH = 60f;

    #endregion

    #region Variables

    // instance
    private UnityEngine.Vector2 m_Position;
    private float m_ArrowOffset = 0f;

    private float m_StartTime = 0f;
    private float m_LifeTime = 0f;
    private bool m_Active = false;

    // scene object
    private UINode m_Window;
    private UIImage m_BackgroundRight;
    private UIImage m_BackgroundLeft;

    // available
    protected Table m_Table;
    protected string m_Message;

    #endregion

    #region Getters

    /// <summary>
    /// Rises from 0 to 1 over the first 0.2 seconds and falls back to 0 over the last 0.2 seconds.
    /// For example, with a start at 10 and a lifetime of 4, both 10.1 and 13.9 give 0.5.
    /// </summary>
    private float ViewValue
    {
        get
        {
            float value = 1;
            if(Time.time < m_StartTime + NOTIFICATION_ANIM_TIME)
            {
                value = Mathf.Clamp01((Time.time - m_StartTime) / NOTIFICATION_ANIM_TIME);
            }
            else if(Time.time > m_StartTime + m_LifeTime - NOTIFICATION_ANIM_TIME)
            {
                value = Mathf.Clamp01((m_StartTime + m_LifeTime - Time.time) / NOTIFICATION_ANIM_TIME);
            }
            return value;
        }
    }

    private Rect RightRect
    {
        get
        {
            return new Rect(m_ArrowOffset, 0f, WindowRect.width - m_ArrowOffset, WindowRect.height);
        }
    }

    private Rect LeftRect
    {
        get
        {
            return new Rect(0, 0, m_ArrowOffset, WindowRect.height);
        }
    }

    private Rect ButtonRect
    {
        get
        {
            return new Rect(0, 0, WindowRect.width, WindowRect.height);
        }
    }

    /// <summary>
    /// The sum of the style's left and right borders plus 1 leaves at least one unit between the
    /// borders.
    /// </summary>
    private float MinLeftWidth
    {
        get
        {
            if(LeftStyle != null)
                return LeftStyle.Border.left + LeftStyle.Border.right + 1.0f;
            else
                return DEFAULT_MAX_LEFT_PART_WIDTH;
        }
    }

    private float MinRightWidth
    {
        get
        {
            if(RightStyle != null)
                return RightStyle.Border.left + RightStyle.Border.right + 1.0f;
            else
                return DEFAULT_MAX_RIGHT_PART_WIDTH;
        }
    }

    protected float ArrowOffset
    {
        get
        {
            return m_ArrowOffset;
        }
        set
        {
            // Values below MinLeftWidth are raised to it. The rects are rebuilt only when the
            // stored value actually changes.
            float result = value > MinLeftWidth ? value : MinLeftWidth;

            if(result != m_ArrowOffset)
            {
                m_ArrowOffset = result;
                UpdateRects();
            }
        }
    }

    #endregion

    #region Fields

    private Rect m_WindowRect = new Rect(0, 0, 0, 0);

    protected Rect WindowRect
    {
        get
        {
            return m_WindowRect;
        }
        set
        {
            m_WindowRect = value;

            float minWidth = MinLeftWidth + MinRightWidth;
            // The width is raised to at least both minimum widths together. For example, borders
            // of 8+8 and 20+20 give 17 + 41 = 58.
            m_WindowRect.width = m_WindowRect.width > minWidth ? m_WindowRect.width : minWidth;
            UpdateRects();
        }
    }

    protected abstract UIStyle TextStyle
    {
        get;
    }

    protected abstract UIStyle LeftStyle
    {
        get;
    }

    protected abstract UIStyle RightStyle
    {
        get;
    }

    protected Rect WindowRectInWCS
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_Window) ? m_Window.RectInWCS : new Rect();
        }
    }

    public bool Active
    {
        get
        {
            return m_Active;
        }
        set
        {
            if(value == m_Active)
                return;

            m_Active = value;

            // The window is built from the current WindowRect, ArrowOffset, styles and m_Message,
            // so these must be set before Active is turned on.
            if(m_Active)
            {
                if(ExtensionUINode.IsNotNULL(m_Window))
                {
                    Print.LogError("m_Window should be null!");
                    return;
                }

                m_Window = UINode.Create(this, "window", new Rect(0, 0, WindowRect.width, WindowRect.height));

                m_BackgroundLeft = UIImage.Create(m_Window, "message_left_bg", LeftRect, LeftStyle);
                m_BackgroundRight = UIImage.Create(m_Window, "message_right_bg", RightRect, RightStyle);

                // Clicking the message text calls Hide.
                UIButton.Create(m_Window, "name", ButtonRect, m_Message, TextStyle, Hide);
            }
            else
            {
                if(ExtensionUINode.IsNULL(m_Window))
                {
                    Print.LogError("m_Window shouldnt be null!");
                    return;
                }

                m_Window.Remove();
            }
        }
    }

    #endregion
    #region constrution
    /// <summary>
    /// Until this runs, m_Table is null and Update returns straight away.
    /// </summary>
    public virtual void Create(Table _Table)
    {
        base.Create(new Rect(0, 0, 0, 0));
        m_Table = _Table;

        SubscribeForCameraEvents();
    }

    private void SubscribeForCameraEvents()
    {
        m_Table.GUICamera.StartChangeView += this.OnStartChangeView;
    }

    private void UnsubscribeForCameraEvents()
    {
        m_Table.GUICamera.StartChangeView -= this.OnStartChangeView;
    }
    #endregion

    #region Events

    protected virtual void Update()
    {
        if(ExtensionUINode.IsNULL(m_Table))
            return;

        // After the first time this runs, the Active setter returns early on the unchanged value,
        // so the window is removed only once per message.
        if(Time.time > m_StartTime + m_LifeTime)
            Active = false;

        if(ExtensionUINode.IsNotNULL(m_Window))
        {
            Color color = m_Window.Color;
            // Applies the fade alpha to the whole window every frame while it exists.
            color.a = ViewValue;
            m_Window.Color = color;
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Unsubscribing reads m_Table.GUICamera, so the table must still be reachable when the
        // bubble is destroyed.
        UnsubscribeForCameraEvents();
    }

    #endregion

    #region Message process
    public virtual void ProcessMessage(ChatText _Text)
    {
        m_StartTime = Time.time;

        // The lifetime is the larger of 3.6 seconds and 0.05 seconds per character, plus 0.4
        // seconds. For example, 20 characters give 4.0 and 100 characters give 5.4. m_Message must
        // already be set.
        m_LifeTime = Mathf.Max(NOTIFICATION_LIFE_TIME, m_Message.Length * 0.05f) + 0.4f;
        Active = true;
    }
    #endregion

    #region Events handlers

    public void Hide()
    {
        // The lifetime is measured from m_StartTime. A bubble that has been shown for more than
        // 0.2 seconds is therefore deactivated on the next Update, while one still fading in ends
        // at start + 0.2.
        m_LifeTime = NOTIFICATION_ANIM_TIME;
    }

    private void OnStartChangeView(Enum _View)
    {
        Hide();
    }
    #endregion

    #region Method

    private void UpdateRects()
    {
        // The node keeps its position but takes the window's size.
        Rect = new Rect(Rect.x, Rect.y, WindowRect.width, WindowRect.height);

        if(ExtensionUINode.IsNotNULL(m_Window))
            m_Window.Rect = new Rect(0, 0, WindowRect.width, WindowRect.height);

        if(ExtensionUINode.IsNotNULL(m_BackgroundRight))
            m_BackgroundRight.Rect = RightRect;

        if(ExtensionUINode.IsNotNULL(m_BackgroundLeft))
            m_BackgroundLeft.Rect = LeftRect;
    }

    protected Vector2 CalcMessageSize(string _Message, float _MaxWidth)
    {
        UIStyle style = UIRender.GetStyle("game_chat_player_text_top");

        // The text wraps at _MaxWidth minus the style's horizontal padding. For example, a
        // _MaxWidth of 200 with padding of 10+10 wraps at 180. The width is then raised to at
        // least 50.
        Vector2 size = style.CalcScreenSize(style.CalcSize(_Message, _MaxWidth - style.Padding.left - style.Padding.right));
        size.x = Mathf.Max(size.x, 50f);

        return size;
    }

    #endregion
}
