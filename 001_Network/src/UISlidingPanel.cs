/*
 * Shows a panel whose content node slides horizontally inside a clipping area, and a stick-out
 * fraction of it always stays visible. Open and Close only set a target. Update then moves the
 * content offset toward that target every frame through SetOffset. SetOffset sends normalized
 * progress to the update callback. Once the target edge is reached, it clears the target and fires
 * the state callback if the open state changed.
 */
using UnityEngine;
using System;

public class UISlidingPanel : UINode {

  //////////////////////////////////////////////////////////////////////////////
  // constants
  //////////////////////////////////////////////////////////////////////////////

  const float TOGGLE_LINE = 0.75f;
  /// <summary>
  /// At 1.5 widths per second, a full slide from hidden to shown takes about 0.67 seconds.
  /// </summary>
  const float ANIMATION_SPEED = 1.5f; // widths per second
  const float MOVE_TOLERANCE = 0.5f;

  //////////////////////////////////////////////////////////////////////////////
  // locals
  //////////////////////////////////////////////////////////////////////////////

  private Action<bool> m_OnStateChanged = null;
  private Action<float, bool, UINode> m_Update = null;

  /// <summary>
  /// Fraction of the width that always stays visible; SetOffset never lets the offset drop below
  /// it.
  /// </summary>
  private float m_StickOutPErcent = 0.0f;
  /// <summary>
  /// -1 means idle; 0 or 1 is the offset the panel is animating toward.
  /// </summary>
  private float m_Target = -1.0f;

  private UINode m_Area = null;
  private UINode m_Content = null;

  private float m_LastDelta = 0.0f;
  private float m_LastMoveTime = 0.0f;
  private bool m_Moved = false;

  private bool m_ButtonPressed = false;
  private float m_TouchDownPos = 0.0f;

  private bool m_PrevState = true;

  //////////////////////////////////////////////////////////////////////////////
  // public statics
  //////////////////////////////////////////////////////////////////////////////

  public static UISlidingPanel Create(UINode _Parent, string _ID, Rect _Rect, float _StickOutPercent,
    Action<UINode> _CreateContent, Action<bool> _OnStateChanged, Action<float, bool, UINode> _Update)
  {
    var panel = UITools.CreateObject<UISlidingPanel>(_Parent, _ID);

    panel.Create(_Rect, _StickOutPercent, _CreateContent, _OnStateChanged, _Update);

    return panel;
  }

  //////////////////////////////////////////////////////////////////////////////
  // overridden Monobehaviour methods
  //////////////////////////////////////////////////////////////////////////////

  void Update()
  {
    // The step is not clamped here; SetOffset limits the value and ends the animation on arrival.
    if (m_Target >= 0)
    {
      SetOffset(GetOffset() + GetDir() * Time.deltaTime * ANIMATION_SPEED);
    }
  }

  //////////////////////////////////////////////////////////////////////////////
  // public methods
  //////////////////////////////////////////////////////////////////////////////
  
  public bool Opened()
  {
    return CurrState();
  }

  public void Close()
  {
    // Closing stops at the stick-out fraction, not at 0, because SetOffset clamps the offset there
    // and treats reaching it as arrival.
    m_Target = 0.0f;
  }

  public void Open()
  {
    m_Target = 1.0f;
  }

  //////////////////////////////////////////////////////////////////////////////
  // protected methods
  //////////////////////////////////////////////////////////////////////////////

  void Create(Rect _Rect, float _StickOutPercent, Action<UINode> _CreateContent, Action<bool> _OnStateChanged, Action<float, bool, UINode> _Update)
  {
    Create(_Rect);

    m_OnStateChanged = _OnStateChanged;
    m_StickOutPErcent = _StickOutPercent;
    m_Update = _Update;

    // Content is a child of a clipped area of the same size, so anything shifted past the area's
    // left edge is hidden.
    m_Area = Create(this, "area", new Rect(0, 0, _Rect.width, _Rect.height), false);
    m_Content = Create(m_Area, "content", new Rect(0, 0, _Rect.width, _Rect.height), false);

    m_Area.EnableAttribute(UIAttributeClipping.ID, true);

    if (_CreateContent != null)
    {
      _CreateContent(m_Content);
    }

    // Starts at the stick-out position; m_Target is still -1 here, so no state change fires.
    SetOffset(m_StickOutPErcent);

    // Marks the panel as closed, so the first arrival at fully open reports true.
    m_PrevState = false;
  }

  void SetOffset(float _Percent)
  {
    _Percent = Mathf.Max(_Percent, m_StickOutPErcent);
    // Offset.x is -(1 - p) * width: for width 400 and p 0.25 it is -300, which leaves 100 units of
    // content inside the area.
    m_Content.Offset = new Vector2(-Mathf.Clamp01(1 - _Percent) * m_Content.Rect.width, 0);

    // on update callback
    if (m_Update != null)
    {
      // Maps the stick-out..1 range onto 0..1: with stick-out 0.25, an offset of 0.625 gives 0.5.
      var percent = (GetOffset() - m_StickOutPErcent) / (1 - m_StickOutPErcent);
      percent = Mathf.Clamp01(percent);
      m_Update(percent, m_PrevState, m_Content);
    }

    // Arrival means moving closed and at the stick-out edge, or moving open and at 1; clearing the
    // target stops Update.
    if ((m_Target >= 0 && GetDir() < 0 && GetOffset() <= m_StickOutPErcent) ||
      (GetDir() > 0 && GetOffset() >= 1))
    {
      m_Target = -1.0f;

      ChangeState();
    }
  }

  float GetDir() 
  {
    // Mathf.Sign returns 1 for zero, so at offset 1 with target 1 the direction counts as
    // positive, which the arrival test relies on.
    return Mathf.Sign(m_Target - GetOffset());
  }

  float GetOffset()
  {
    // Inverse of SetOffset: an offset of -300 on 400-wide content reads back as 0.25.
    return Mathf.Clamp01(1 - Mathf.Abs(m_Content.Offset.x / m_Content.Rect.width));
  }

  void ChangeState()
  {
    if (m_PrevState != CurrState())
    {
      m_PrevState = CurrState();

      if (m_OnStateChanged != null) 
      {
        m_OnStateChanged(CurrState());
      }
    }
  }

  bool CurrState()
  {
    // Only a fully shown panel counts as open; any position below 1, including mid-animation,
    // counts as closed.
    return Mathf.Approximately(GetOffset(), 1.0f);
  }
}
