/*
 * Shows a one-line poker prompt telling the player whether they may check or must call, with or
 * without the option to raise. Instantiate creates the node and then calls Create, which sizes the
 * bar against the group, builds its label and fills in the first text. Each RecalculateText call
 * stores new check, call and raise values and rebuilds the localized text. Show and Hide toggle
 * the object only after the label exists.
 */
using UnityEngine;

public class UIPokerActionInfoBar : UINode
{
    private UILabel m_label = null;

    private bool m_Check;
    private ulong m_Call;
    private ulong m_Raise;

    public UIPokerActionInfoBar()
    {
    }

    private string Text
    {
        get
        {
            if (this.IsNotNULL(m_label))
            {
                return m_label.Text;
            }
            return string.Empty;
        }
        set
        {
            if (this.IsNotNULL(m_label))
            {
                m_label.Text = value;
            }
        }
    }

    public static UIPokerActionInfoBar Instantiate(UINode _Group, bool _Check, ulong _Call, ulong _Raise)
    {
        UIPokerActionInfoBar ret = UITools.CreateObject<UIPokerActionInfoBar>(_Group, "PokerActionInfoBar");
        ret.Create(_Group, _Check, _Call, _Raise);
        return ret;
    }

    public void Create(UINode _Group, bool _Check, ulong _Call, ulong _Raise)
    {
        // The 300-wide bar is centred horizontally on the group (center.x - 150) and offset 41
        // units in y from the group's centre.
        base.Create(new Rect(_Group.RectInLCS.center.x - 150.0f, _Group.RectInLCS.center.y + 41.0f, 300.0f, 44.0f));

        // The label must exist before the text is calculated, because the Text setter quietly
        // drops any value while m_label is null.
        m_label = UILabel.Create(this, "infobar_label", this.RectInLCS, string.Empty, UIRender.GetStyle("infobar_label"));

        this.RecalculateText(_Check, _Call, _Raise);
    }

    public void RecalculateText(bool _Check, ulong _Call, ulong _Raise)
    {
        m_Check = _Check;
        m_Call = _Call;
        m_Raise = _Raise;

        RecalculateText();
    }

    public void Show()
    {
        if (this.IsNotNULL(m_label))
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (this.IsNotNULL(m_label))
        {
            gameObject.SetActive(false);
        }
    }

    private void RecalculateText()
    {
        string text = string.Empty;
        
        // A check takes priority over any amounts: with m_Check true and m_Call 100, the bar still
        // shows the check-or-raise text. m_Raise only chooses between the two call texts, and only
        // m_Call is formatted into them.
        if (m_Check)
        {
            text = Language.Get("POKER_CHECK_OR_RAISE");
        }
        else if (m_Raise > 0UL)
        {
            text = Utility.StringFormat(Language.Get("POKER_CALL_OR_RAISE"), Utility.ToDisplayCurrencyString(m_Call));
        }
        else
        {
            text = Utility.StringFormat(Language.Get("POKER_CALL"), Utility.ToDisplayCurrencyString(m_Call));
        }

        Text = text;
    }
}
