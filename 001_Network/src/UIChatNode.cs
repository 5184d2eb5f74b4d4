/*
 * Base for chat entries. The static Create returns a UIChatText for ChatText and a UIChatButton
 * for ChatAction; for any other entity it logs a warning and returns null, so callers must handle
 * null. Subclasses store their entity through the protected Create and lay themselves out in
 * Rebuild.
 */
using System;
using UnityEngine;

public abstract class UIChatNode : UINode
{
  // Methods
  public static UIChatNode Create(UINode _Group, String _ID, Rect _Rect, Table _Table,
                                  ChatEntity _Entity)
  {
    if (_Entity is ChatText)
    {
      return UIChatText.Create(_Group, _ID, _Rect, _Table, _Entity);
    }

    if (_Entity is ChatAction)
    {
      return UIChatButton.Create(_Group, _ID, _Rect, _Table, _Entity);
    }

    Print.LogWarning(("Unknown ChatEntity: " + _Entity));
    return null;
  }

  protected void Create(Rect _Rect, ChatEntity _Entity)
  {
    base.Create(_Rect);
    this.m_Entity = _Entity;
  }

  public abstract Rect Rebuild(float _Width, bool _Force = false);

  // Properties
  public ChatEntity Entity
  {
    get { return this.m_Entity; }
  }

  // Fields
  private ChatEntity m_Entity;
}
