/*
 * Shows a ChatAction as one button sized to its localized label. Create shrinks the node to the
 * label's measured size and places the button 10 to the right of the node's x. Rebuild returns
 * that rect unchanged for any width.
 */
using System;
using UnityEngine;

public class UIChatButton : UIChatNode
{
   // Methods
   public static UIChatButton Create(UINode _Group, String _ID, Rect _Rect, Table _Table, 
                                     ChatEntity _Entity)
   {
      var button = UITools.CreateObject<UIChatButton>(_Group, _ID);
      button.Create(_Rect,  _Table, _Entity);

      return button;
   }

   private UIStyle ButtonStyle
   {
      get { return AppConfig.IS_HD ? UIRender.GetStyle("game_chat_button_hd") : UIRender.GetStyle("game_chat_button"); }
   }

   private float Margin
   {
      get { return 10f; }
   }

   public override Rect Rebuild(float _Width, bool _Force = false)
   {
      return this.Rect;
   }

   private void Create(Rect _Rect, Table _Table, ChatEntity _Entity)
   {
      this.Create(_Rect, _Entity);

      // Assumes the entity is a ChatAction; the factory in UIChatNode routes only that type here.
      var      buttonEntity = this.Entity as ChatAction;
      var      label        = Language.Get(buttonEntity.Label, false, null);
      var      size         = ButtonStyle.CalcScreenSize(label);
      
      this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, size.x, size.y);
      var buttonRect = new Rect(this.RectInLCS.x  + Margin , this.RectInLCS.y, size.x, size.y);
      UIButton.Create(this, "button", buttonRect, label, ButtonStyle, buttonEntity.Action);
   }
}
