/*
 * Builds the main-menu profile panel: a title label above a frame, and a click button slightly
 * larger than the frame. When VIP is enabled, a toggle column on the right switches the VIP skin.
 * When account info exists, a player summary fills the width left beside the toggle column.
 */
using System;
using UnityEngine;

public class UIMenuProfile : UINode
{
    /// <summary>
    /// Creates the component under the group, then lays out its children.
    /// </summary>
    public static UIMenuProfile Create(UINode _Group, string _ID, Rect _Rect, Action _ButtonDelegate)
    {
        UIMenuProfile result = UITools.CreateObject<UIMenuProfile>(_Group, _ID);
        result.Create(_Rect, _ButtonDelegate);
        return result;
    }

    public void Create(Rect _Rect, Action _ButtonDelegate)
    {
        base.Create(_Rect);

        // The label sits 27 above the frame, 25 high and 14 wider: a frame at y 0 and width 200
        // gives a label rect at y -27 with width 214.
        Rect labelPos = RectInLCS;
        labelPos.y -= 27;
        labelPos.width += 14;
        labelPos.height = 25;

        UIText.Create(
            this,
            "label",
            labelPos,
            Language.Get("MAIN_PROFILE"),
            AppConfig.IS_HD ? UIRender.GetStyle("frame_name_label_hd") : UIRender.GetStyle("frame_name_label"));

        UIImage.Create(this,
                       "frame",
                       RectInLCS,
                       UIRender.GetStyle("frame"));

        // RectOffset.Add grows the rect by 2 left, 1 top and 1 bottom: (0,0,200,100) becomes
        // (-2,-1,202,102).
        Rect buttonRect = new RectOffset(2,0,1,1).Add(RectInLCS);
        UIButton.Create(this,
                        "button",
                        buttonRect,
                        string.Empty,
                        UIRender.GetStyle("menu_profile_button"),
                        _ButtonDelegate,
                        UIButtonHoverModificator.AppearingEffect);

        //vip-sinch
        float toggleVipSkinButtonSize = Account.instance.EnableVip? AppConfig.IS_HD ? 46 : 56 : 0;
        // Width kept for the toggle column: 46 on HD, 56 otherwise, 0 without VIP; the avatar node
        // below subtracts it from its width.
        if (Account.instance.EnableVip)
        {
            // The column spans the right edge at full height, then RectOffset.Remove insets it; a
            // non-HD column of 56 by 100 becomes 44 by 82.
            Rect toggleVipSkinButtonRect = new Rect(RectInLCS.width - toggleVipSkinButtonSize, 0,
                                               toggleVipSkinButtonSize, RectInLCS.height                                               );
            toggleVipSkinButtonRect = (AppConfig.IS_HD ? new RectOffset(2, 4, 4, 6) : new RectOffset(6,6,8,10)).Remove(toggleVipSkinButtonRect);
            UINode toggleVipSkinNode   = UINode.Create(this, "toggle_vip_skin_node", toggleVipSkinButtonRect, false);
            UIImage toggleVipSkinFrame = UIImage.Create(toggleVipSkinNode,
                           "vip_skin_toggle_frame",
                           toggleVipSkinNode.RectInLCS,
                           UIStyleStateType.Normal,
                           true,
                           UIRender.GetStyle("vip_skin_toggle_frame"),
                           true);
            // The frame, background and text ignore events so that touches reach the toggle
            // button.
            toggleVipSkinFrame.IgnoreEvents = true;

            var toggleVipSkinBackgroundRect = AppConfig.IS_HD ?  new Rect(5,28, 30, 30)
                                                      : new Rect(7, 38, 30, 30);
            UIImage toggleVipSkinBackground = UIImage.Create(toggleVipSkinNode,
                           "vip_skin_toggle_background",
                           toggleVipSkinBackgroundRect,
                           UIRender.GetStyle("vip_skin_toggle_background_main"));
            toggleVipSkinBackground.IgnoreEvents = true;

            UIStyle toggleVipSkinButtonStyle = new UIStyle(UIRender.GetStyle("vip_skin_toggle"));
            // Hover alpha is half the alpha of the state the button starts in: Normal when the VIP
            // skin is on, Active when it is off.
            toggleVipSkinButtonStyle.StateHover.ColorMask.a = Account.instance.EnableVipSkin
                                                        ? toggleVipSkinButtonStyle.StateNormal.ColorMask.a * 0.5f 
                                                        : toggleVipSkinButtonStyle.StateActive.ColorMask.a * 0.5f;
            // Shifts the content down by the background's yMax minus half of the summed heights;
            // on HD with a column of 90 high this gives 58 - (90+30)/2 = -2.
            toggleVipSkinButtonStyle.ContentOffset += new Vector2(0, toggleVipSkinBackgroundRect.yMax - (toggleVipSkinButtonRect.height + toggleVipSkinBackgroundRect.height) * 0.5f);
            UIText toggleVipSkinText = UIText.Create(toggleVipSkinNode,
                                 "vip_skin_toggle_text",
                                 toggleVipSkinNode.RectInLCS,
                                 Language.Get("MAIN_FLOATING_VIP"),
                                 AppConfig.IS_HD ? UIRender.GetStyle("vip_skin_toggle_text_hd") : UIRender.GetStyle("vip_skin_toggle_text"));
            toggleVipSkinText.IgnoreEvents = true;

            // The starting state reflects EnableVipSkin; a click calls GameManager's
            // SwitchVipSkin.
            UIButton toggleVipSkinButton = UIButton.Create(toggleVipSkinNode,
                            "vip_skin_toggle",
                            toggleVipSkinNode.RectInLCS,
                            string.Empty,
                            toggleVipSkinButtonStyle,
                            Account.instance.EnableVipSkin ? UIStyleStateType.Normal : UIStyleStateType.Active,
                            GameManager.instance.SwitchVipSkin,
                            UIButtonHoverModificator.DarkeningEffect);
        }

        if (Account.instance.Info != null)
        {
            // The summary area stops where the toggle column starts and takes no input.
            UINode avatarNode = UINode.Create(this, "main_profile_avatar_node", new Rect(0, 0, RectInLCS.width - toggleVipSkinButtonSize, RectInLCS.height), false);
            avatarNode.IgnoreEvents = true;
            UIPlayerProfileLite.Create(avatarNode,
                                   "data",
                                   avatarNode.RectInLCS,
                                   Account.instance.Info,
                                   PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Coins,
                                   0);
        }
    }
}
