/*
 * Renders one chat message in one of two layouts chosen in Create. When the sender is a player at
 * the table, the nick gets its own label, the first wrapped line sits beside it and all later
 * lines go into a second label underneath. Otherwise the nick and text are joined into one string
 * that wraps in a single label. Rebuild lays the message out for a given width and remembers the
 * one-line width, so widening a one-line message skips the relayout.
 */
using System;
using UnityEngine;

public class UIChatText : UIChatNode
{
    // Fields
    private UIText m_Text1Label;
    
    private UIText m_Text2Label;
    
    private UIText m_NickLabel;
    
    /// <summary>
    /// Line height of TextStyle, set in Create before the first Rebuild; the nick layout's heights
    /// are whole multiples of it.
    /// </summary>
    private float m_TextLineHeight;
    
    /// <summary>
    /// Width the content needs when it fits on one line. It is PositiveInfinity when the text
    /// wraps, which makes every width change run a full relayout.
    /// </summary>
    private float m_LastLineWidth;
    
    private UIString m_Nick;
    
    private UIString m_Text;

    // Methods
    public static UIChatText Create(UINode _Group, String _ID, Rect _Rect, Table _Table,
                                    ChatEntity _Entity)
    {
        var chatText = UITools.CreateObject<UIChatText>(_Group, _ID);
        chatText.Create(_Rect, _Table, _Entity);

        return chatText;
    }

    private UIStyle DefaultStyle {
        get {
            if (!AppConfig.IS_HD)
            {
                return UIRender.GetStyle("game_chat_text_label");
            }

            return UIRender.GetStyle("game_chat_text_label_hd");
        }
    }
    
    private UIStyle NickStyle
    {
        get
        {
            return AppConfig.IS_HD ? UIRender.GetStyle("game_dialog_chat_player_nick_hd") : UIRender.GetStyle("game_dialog_chat_player_nick");
        }
    }

    private UIStyle TextStyle
    {
        get
        {
            return AppConfig.IS_HD ? UIRender.GetStyle("game_dialog_chat_player_text_hd") : UIRender.GetStyle("game_dialog_chat_player_text");
        }
    }

    public override Rect Rebuild(float _Width, bool _Force = false)
    {
        if (!_Force)
        {
            if (this.RectInLCS.width == _Width)
            {
                return this.Rect;
            }

            // Shortcut example: a one-line message that needed 180, resized to 250, only has its
            // width widened. Resized to 150, it falls through to a full relayout.
            if (this.m_LastLineWidth != float.PositiveInfinity && _Width >= this.m_LastLineWidth)
            {
                this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, this.RectInLCS.height);
                return this.Rect;
            }
        }

        if (this.m_Text == null)
        {
            return this.Rect;
        }

        if (this.m_Nick != null)
        {
            // The nick label is built once and reused. Its width is the nick plus one space, and
            // that width also sets the indent of the first text line.
            if (this.m_NickLabel.IsNULL())
            {
                NickStyle.RequestSymbols(m_Nick);
                this.m_NickLabel = UIText.Create(this, "nick", new Rect(this.RectInLCS.x + TextStyle.Padding.left, this.RectInLCS.y, NickStyle.CalcWidth(m_Nick) + NickStyle.CalcWidth(" "), this.m_TextLineHeight), String.Empty, NickStyle);
                this.m_NickLabel.RenderedText = m_Nick;
            }

            UIString _Line1;
            UIString _Line2;
            float _Height;

            // BuildTextLines subtracts m_NickLabel's width, so the nick label must already exist
            // at this point.
            this.BuildTextLines(_Width, out _Line1, out _Line2, out _Height);
            // On a single line, the last-line width is nick plus first line, which feeds the
            // shortcut above.
            if (Mathf.Approximately(_Height, m_TextLineHeight))
            {
                m_LastLineWidth = m_NickLabel.RectInLCS.width + TextStyle.CalcScreenWidth(_Line1);
            }
            else
            {
                m_LastLineWidth = float.PositiveInfinity;
            }

            // A label is hidden rather than destroyed when its line is absent, so a later rebuild
            // at another width can show and reuse it.
            if (_Line1 != null)
            {
                if (this.m_Text1Label.IsNULL())
                {
                    this.m_Text1Label = UIText.Create(this, "text", this.RectInLCS, String.Empty, TextStyle);
                }
                else
                {
                    this.m_Text1Label.gameObject.SetActive(true);
                }

                this.m_Text1Label.Rect = new Rect(this.RectInLCS.x + this.m_NickLabel.RectInLCS.width, this.RectInLCS.y, _Width - this.m_NickLabel.RectInLCS.width, this.m_TextLineHeight);
                this.m_Text1Label.RenderedText = _Line1;
            }
            else if (this.m_Text1Label.IsNotNULL())
            {
                this.m_Text1Label.gameObject.SetActive(false);
            }


            if (_Line2 != null)
            {
                if (this.m_Text2Label.IsNULL())
                {
                    this.m_Text2Label = UIText.Create(this, "text2", this.RectInLCS, String.Empty, TextStyle);
                }
                else
                {
                    this.m_Text2Label.gameObject.SetActive(true);
                }

                // The second label starts one line down and spans the full width; with three lines
                // of 20 its height is 60 − 20 = 40.
                this.m_Text2Label.Rect = new Rect(this.RectInLCS.x, this.RectInLCS.y + this.m_TextLineHeight, _Width, _Height - this.m_TextLineHeight);
                this.m_Text2Label.RenderedText = _Line2;
            }
            else if (this.m_Text2Label.IsNotNULL())
            {
                this.m_Text2Label.gameObject.SetActive(false);
            }

            this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, _Height);
        }
        else
        {
            // Plain layout: the whole text wraps in one label at the width minus the style's
            // horizontal padding.
            DefaultStyle.RequestSymbols(m_Text);
            var _Size = DefaultStyle.CalcScreenSize(m_Text, _Width - DefaultStyle.Padding.horizontal, false);
            var _Height = _Size.y;
            this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, _Height);
            if (Mathf.Approximately(_Height, this.m_TextLineHeight))
            {
                this.m_LastLineWidth = _Size.x;
            }
            else
            {
                this.m_LastLineWidth = float.PositiveInfinity;
            }

            if (this.m_Text1Label.IsNULL())
            {
                this.m_Text1Label = UIText.Create(this, "text", this.RectInLCS, String.Empty, DefaultStyle);
            }

            this.m_Text1Label.Rect = this.RectInLCS;
            this.m_Text1Label.RenderedText = this.m_Text;
        }

        return this.Rect;
    }

    private void Create(Rect _Rect, Table _Table, ChatEntity _Entity)
    {
        this.Create(_Rect, _Entity);

        var chatEntity = this.Entity as ChatText;

        // A sender not found at the table gets "Nick: text" as one string, or just the text when
        // the nick is empty. A seated sender gets a separate nick with a colon appended.
        if (_Table.GetPlayerByID(chatEntity.PlayerID) == null)
        {
            if (String.IsNullOrEmpty(chatEntity.Nick))
            {
                this.m_Text = new UIString(chatEntity.Text).CombineSymbols();
            }
            else
            {
                this.m_Text = new UIString(string.Format("{0}: {1}", (object) chatEntity.Nick, (object) chatEntity.Text)).CombineSymbols();
            }
        }
        else
        {
            this.m_Text = new UIString(chatEntity.Text).CombineSymbols();
            this.m_Nick = ((UIString) new UIString(chatEntity.Nick, new int?(12))).CombineSymbols();
            this.m_Nick.Append(':');
        }

        this.m_TextLineHeight = TextStyle.GetLineHeight();
        // Forced, so neither width shortcut can skip building the labels.
        this.Rebuild(_Rect.width, true);
    }

    private void BuildTextLines(float _Width, out UIString _Line1, out UIString _Line2, out float _Height)
    {
        _Line1 = null;
        _Line2 = null;
        _Height = 0.0f;

        // The wrap width leaves room for the padding and the nick label. Only the first line stays
        // separate, and the rest are appended into one string. No lines leaves both outputs null
        // and the height at 0.
        UIString[] _Lines = TextStyle.SplitText(m_Text, _Width - TextStyle.Padding.horizontal - this.m_NickLabel.RectInLCS.width);
        
        if (_Lines.Length >= 1)
        {
            _Line1 = _Lines[0];
            _Height += this.m_TextLineHeight;
        }

        if (_Lines.Length >= 2)
        {
            UIString _UIString = new UIString();
            for (int _Index = 1; _Index < _Lines.Length; ++_Index)
            {
                _UIString.AppendRange(_Lines[_Index]);
                _Height += this.m_TextLineHeight;
            }

            _Line2 = _UIString;
        }
    }
}
