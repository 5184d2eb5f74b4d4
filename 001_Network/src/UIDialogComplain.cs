/*
 * Shows a complaint dialog about one player, with four buttons that report the avatar, the status,
 * behaviour or trading through a ComplaintSender, each passing CloseDialog as its callback. The
 * dialog, the player and the sender live in static fields set by Instantiate and read by
 * DrawContent and the button handlers, so only the most recently opened dialog is tracked. The
 * sender is attached to the dialog's game object after the dialog is created; the handlers read it
 * when clicked, not when they are built.
 */
using UnityEngine;
using System;

public class UIDialogComplain
{
    static UIDialogModal m_Dialog;
    static PlayerInfo m_PlayerInfo;
    static ComplaintSender m_DataSender;

    static UIStyle ActiveStyle
    {
        get { return UIRender.GetStyle("complain_button"); }
    }

    static UIStyle InactiveStyle
    {
        get { return UIRender.GetStyle("complain_button_inactive"); }
    }

    public static void Instantiate(PlayerInfo _PlayerInfo)
    {
        m_PlayerInfo = _PlayerInfo;
        Action close = () =>
        {
            if (m_Dialog.IsNotNULL())
            {
                m_Dialog.Remove();
            }
        };

        m_Dialog = UIDialogModal.Instantiate("DialogComplain", new UISize(530.0f, 440.0f), delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window", _DialogRect, DrawContent, close);
        });

        m_DataSender = m_Dialog.gameObject.AddComponent<ComplaintSender>();
    }

    static Rect DrawContent(UINode _Frame, Rect _FrameRect)
    {
        UIImage.Create(_Frame, "exclamation_sign", new Rect(40.0f, 20.0f, 40.0f, 34.0f), UIRender.GetStyle("error_icon_complain"));

        UIText.Create(_Frame, "title", new Rect(_FrameRect.x + 50.0f, _FrameRect.y, _FrameRect.width - 100.0f, 50.0f),
               Language.Get("POKER_COMPLAIN_TITLE"), UIRender.GetStyle("complain_title"));

        // The inner frame sits 60 below the top and is 150 tall. The buttons below are placed
        // relative to it in a two-by-two grid of 230 by 70 buttons, with columns 240 apart and
        // rows 70 apart.
        Rect innerFrameRect = new Rect(_FrameRect.x + 20.0f, _FrameRect.y + 60.0f, _FrameRect.width - 40.0f, 150.0f);
        UIUtils.CreateInnerFrame(_Frame, innerFrameRect, null, Account.instance.EnableMultiview);

        UIPlayerProfileLite.Create(_Frame, "player_avatar", new Rect(innerFrameRect.x + 10.0f, innerFrameRect.y + 10.0f, 460.0f, 130.0f), m_PlayerInfo,
            PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Location, 0.0f);

        // The avatar and status buttons use the inactive style and ignore clicks when the player
        // has no avatar or status to report.
        UIButton.Create(_Frame, "complain_button", new Rect(innerFrameRect.x - 5.0f, innerFrameRect.y + 160.0f, 230.0f, 70.0f),
            Language.Get("POKER_COMPLAIN_AVATAR"), string.IsNullOrEmpty(m_PlayerInfo.Avatar)? InactiveStyle : ActiveStyle,
            () =>
            {
                if (!string.IsNullOrEmpty(m_PlayerInfo.Avatar))
                    m_DataSender.SendAvatarComplaint(m_PlayerInfo.ID.ToString(), m_PlayerInfo.Avatar, CloseDialog);
            });
        UIButton.Create(_Frame, "complain_button", new Rect(innerFrameRect.x + 235.0f, innerFrameRect.y + 160.0f, 230.0f, 70.0f),
            Language.Get("POKER_COMPLAIN_STATUS"), string.IsNullOrEmpty(m_PlayerInfo.Status) ? InactiveStyle : ActiveStyle,
            () =>
            {
                if (!string.IsNullOrEmpty(m_PlayerInfo.Status))
                    m_DataSender.SendStatusComplaint(m_PlayerInfo.ID.ToString(), m_PlayerInfo.Status, CloseDialog);
            });
        // The behaviour and trading buttons are always active and send null as the complaint
        // content.
        UIButton.Create(_Frame, "complain_button", new Rect(innerFrameRect.x - 5.0f, innerFrameRect.y + 230.0f, 230.0f, 70.0f),
            Language.Get("POKER_COMPLAIN_BEHAVE"), ActiveStyle,
            () =>
            { m_DataSender.SendBehaveComplaint(m_PlayerInfo.ID.ToString(), null, CloseDialog);});
        UIButton.Create(_Frame, "complain_button", new Rect(innerFrameRect.x + 235.0f, innerFrameRect.y + 230.0f, 230.0f, 70.0f),
            Language.Get("POKER_COMPLAIN_TRADING"), ActiveStyle,
            () =>
            { m_DataSender.SendTradingComplaint(m_PlayerInfo.ID.ToString(), null, CloseDialog); });

        // Returns the frame rect unchanged, so the window keeps the size it was given.
        return _FrameRect;
    }

    static void CloseDialog()
    {
        if (m_Dialog.IsNotNULL())
        {
            m_Dialog.Remove();
        }
    }
}
