/*
 * Shows one chat message in a bubble above the table's chat button, shortened to three rows within
 * 250 units. When the bubble is pushed back inside the screen, its arrow is moved so it stays
 * under the button.
 */
using UnityEngine;

public class GUIFreeChatView : GUIChatView
{
    private static float MAX_WIDTH = 250f;

    private static int ROW_COUNT = 3;

    protected override UIStyle RightStyle
    {
        get
        {
            return UIRender.GetStyle("game_chat_message_right_bot_bg");
        }
    }

    protected override UIStyle LeftStyle
    {
        get
        {
            return UIRender.GetStyle("game_chat_message_left_bot_bg");
        }
    }

    protected override UIStyle TextStyle
    {
        get
        {
            return UIRender.GetStyle("game_chat_player_text_bot");
        }
    }

    public static GUIFreeChatView Instantiate(Table _Table)
    {
        GUIFreeChatView result = UITools.CreateObject<GUIFreeChatView>(_Table, "FreeChatView");
        result.Create(_Table);
        return result;
    }

    public override void Create(Table _Table)
    {
        base.Create(_Table);
        ArrowOffset = 20f;
    }

    protected override void Update()
    {
        base.Update();
        if (m_Table.IsNotNULL() && Active)
        {
            Rect button = m_Table.ChatButtonRect;
            // Centers the bubble's 250-unit span over the button; a 50-wide button at x 100 gives
            // x 0.
            Offset = new Vector2(button.x - (MAX_WIDTH - button.width) * 0.5f, button.y - WindowRect.height);
            // ConstrainRect yields the shift that keeps the window 5 units inside the viewport.
            // The arrow moves by -offset.x so it still points at the button.
            Vector2 offset = UITools.ConstrainRect(WindowRectInWCS, new RectOffset(5, 5, 5, 5).Remove(UICamera.viewPort));
            if(offset.magnitude > 0.001f)
            {
                Offset += offset;
                ArrowOffset = (Mathf.Round(WindowRect.width * 0.5f) + 12f)  - offset.x;
            }
        }
    }

    public override void ProcessMessage(ChatText _Text)
    {
        // Null messages and blocked chat are dropped without sound or display.
        if(_Text != null && !Account.instance.EnableBlockChat)
        {
            m_Message = Utility.ShortenString(_Text.Nick + " : " + _Text.Text, ROW_COUNT, MAX_WIDTH, TextStyle);
            Vector2 size = CalcMessageSize(m_Message, MAX_WIDTH);
            ArrowOffset = Mathf.Round(size.x * 0.5f) + 12f;
            // The window is centered within MAX_WIDTH, and the arrow sits 12 units past its half
            // width.
            WindowRect = new Rect(Mathf.Round((MAX_WIDTH - size.x) * 0.5f), 0, size.x, size.y);
            SoundManager.instance.PlayCommonSfx("MsgIn", -1);
            base.ProcessMessage(_Text);
        }
    }
}
