/*
 * Builds a notification row with a player's avatar and, when asked, three stacked text lines:
 * nick, formatted balance and localized level. The static Create makes the node through UITools,
 * then the instance Create lays out the children. The avatar sits on this node itself, while the
 * text goes into a "content" child that is shifted afterwards so the block is centred vertically.
 */
using UnityEngine;

public class UINotificationPlayerView : UINode
{
    private const int ICON_SIZE = 90;

    public static UINotificationPlayerView Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _ShowInfo, UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        UINotificationPlayerView _View = UITools.CreateObject<UINotificationPlayerView>(_Group, _ID);
        _View.Create(_Rect, _Player, _ShowInfo, _TitleStyle, _TextStyle);
        return _View;
    }

    public UINotificationPlayerView()   
    {
    }

    public void Create(Rect _Rect, PlayerInfo _Player, bool _ShowInfo, UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        base.Create(_Rect);
        
        UINode _Content = UINode.Create(this, "content", Rect, false);
        UIStyle TitleStyle = _TitleStyle;
        UIStyle TextStyle = _TextStyle;
        
        float IconX = 15;
        // Centres the avatar vertically: with a 120-high rect, IconY = (120 - 90) * 0.5 = 15.
        float IconY = (Rect.height - ICON_SIZE) * 0.5f;
        
        Rect avatarRect = new Rect(IconX, IconY, ICON_SIZE, ICON_SIZE);
        UIPlayerAvatar2 avatar = UIPlayerAvatar2.Create(this, "avatar", avatarRect, _Player);
        avatar.OutlineColor = Color.white;
                
        if (_ShowInfo)
        {
            float TextY = 0;
            // Text starts 10 units right of the avatar, at 90 + 15 + 10 = 115, and each line spans
            // the rest of the width.
            float TextX = ICON_SIZE + IconX + 10;

            Rect TitleRect = new Rect(TextX, TextY, _Rect.width - TextX, TitleStyle.GetLineHeight());
            UINode Title = UIText.Create(_Content, "palyer_name", TitleRect, _Player.Nick, TitleStyle);
            TextY += TitleStyle.GetLineHeight() + TitleStyle.Padding.bottom;
        
            Rect BalanceRect = new Rect(TextX, TextY, _Rect.width - TextX, TextStyle.GetLineHeight());
            UINode Balance = UIText.Create(_Content, "player_balance", BalanceRect, Utility.ToDisplayCurrencyString(_Player.Amount, false, false, true), TextStyle);
            TextY += TextStyle.GetLineHeight() + TitleStyle.Padding.bottom;
            
            Rect LevelRect = new Rect(TextX, TextY, _Rect.width - TextX, TextStyle.GetLineHeight());
            UINode Level = UIText.Create(_Content, "palyer_level", LevelRect, Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_LEVEL"), _Player.Level), TextStyle);
            TextY += TextStyle.GetLineHeight();
            
            // TextY now holds the stacked height of the three lines, so the content node moves
            // down by half the free space; height 120 and TextY 80 give y = 20.
            _Content.Rect = new Rect(_Content.Rect.x, (_Content.Rect.height - TextY) * 0.5f, _Content.Rect.width, _Content.Rect.height);
        }
        
    }
}
