/*
 * Draws one row of the invite dialog: an alternating background, a player profile filling all but
 * the rightmost 200 units, and, while the row is Enabled, an invited sign with a label centred in
 * that 200-unit strip. The sign is rebuilt on each item update, so changing Enabled from outside
 * takes effect the next time OnUpdateItem runs.
 */
using System;
using UnityEngine;

class UITableInviteFriendView : UIObjectsListItem
{
    UIImage m_Background;
    UINode  m_SignRoot;

    public static UITableInviteFriendView Create(UINode _Group, string _ID, Rect _Rect, int _Index, PlayerInfo _Player, bool _Enabled)
    {
        UITableInviteFriendView result = UITools.CreateObject<UITableInviteFriendView>(_Group, _ID);
        result.Create(_Rect, _Index, _Player, _Enabled);
        return result;
    }

    /// <summary>
    /// Even indices get the Active background state and odd ones Normal, so the rows alternate. The
    /// null check covers Index being set before Create has made the background.
    /// </summary>
    public override int Index
    {
        get { return base.Index;  }
        set 
        { 
            base.Index = value; 
            if (this.IsNotNULL(m_Background))
                m_Background.State = value % 2 == 0 ? UIStyleStateType.Active : UIStyleStateType.Normal;
        }
    }

    void Create(Rect _Rect, int _Index, PlayerInfo _Player, bool _Enabled)
    {
        Create(_Rect);

        m_Background   = UIImage.Create(this, "background", RectInLCS, _Index % 2 == 0 ? UIStyleStateType.Active : UIStyleStateType.Normal, UIRender.GetStyle("table_cell_dark_lite"));
        UIPlayerProfileLite.Create(this , "profile", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - 200, RectInLCS.height), _Player, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Level);
        // Set last, so the sign drawn in OnUpdateItem reflects whether this player was already
        // invited.
        Enabled        = _Enabled;
    }

    protected override void OnUpdateItem()
    {
        base.OnUpdateItem();

        if (Enabled)
        {
            // The old sign is removed first, so repeated updates never stack two signs.
            if(this.IsNotNULL(m_SignRoot))
                m_SignRoot.Remove();

            string status = Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS");

            UIStyle styleSign  = UIRender.GetStyle("friends_invite_sign");
            UIStyle styleLabel = UIRender.GetStyle("friends_invite_label");

            float width  = styleLabel.CalcWidth(status);
            float full_n = styleSign.SpriteSize.width + width;
            // Centres the sign and label together in the right 200 units: a 24-unit sprite plus a
            // 96-unit label total 120, so they start at xMax - 160.
            float offs_x = (RectInLCS.xMax - 200) + (200 - full_n) / 2.0f;

            m_SignRoot = UINode.Create(this, "sign_root", RectInLCS);
            UIImage.Create(m_SignRoot, "sign",  new Rect(offs_x,                     RectInLCS.y, styleSign.SpriteSize.width, RectInLCS.height), styleSign);
            UIText .Create(m_SignRoot, "label", new Rect(offs_x + styleSign.SpriteSize.width, RectInLCS.y, width, RectInLCS.height), status, styleLabel);
        }
        else if (this.IsNotNULL(m_SignRoot))
            m_SignRoot.Remove();
    }
}
