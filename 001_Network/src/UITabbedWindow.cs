/*
 * Builds a tabbed dialog with a row of tab buttons above a framed content area. Each page's
 * content is built lazily through a caller-supplied factory and cross-faded in when its tab is
 * chosen. Create lays out two buttons per page, a clickable one shown while the page is not
 * selected and a label-only one shown while it is, plus a count badge, then switches to the
 * starting page. SwitchToPage swaps which button each page shows, builds or re-enables the content
 * root and starts the fade. m_Active and m_Inactive hold the incoming and outgoing pages, and
 * StopProcess ends a fade by making the active root opaque, hiding the outgoing root and clearing
 * m_Inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AltLinq;

using P31;

public class UITabbedWindow : UINode {
  /// <summary>
  /// previousPage is null for the first page shown and after any immediate switch, and it equals
  /// newPage when the current page is selected again.
  /// </summary>
  public delegate void PageChangedEventHandler ( DialogPage previousPage, DialogPage newPage );

  /// <summary>
  /// Fade length in seconds: progress grows by deltaTime / 0.3 per frame, so at 60 fps the fade
  /// takes about 18 frames.
  /// </summary>
  private const float TAB_CHANGE_TIME = 0.3f;

  /// <summary>
  /// Type is the key matched with Equals by SwitchToPage and SetCount; Root stays null until the
  /// page is first selected; only one of Active and Inactive is visible at a time.
  /// </summary>
  public class DialogPage {
    public int Count;
    public Enum Type;
    public String Title;
    public UINode Root;
    public UILabelInCircle Counter;
    public UINode Active;
    public UINode Inactive;
  }

  public enum ViewMode {
    Window,
    FullScreen,
    HDFullScreen,
  }

  private DialogPage m_Active;
  private DialogPage[] m_Pages;
  private ViewMode m_ViewMode;
  /// <summary>
  /// Called with the content parent, the content rect and the page Type; returning null makes
  /// SwitchToPage keep the previous page.
  /// </summary>
  private Func<UINode, Rect, Enum, UINode> m_Creation;
  private DialogPage m_Inactive;
  private IEnumerator m_Process;
  private UINode m_Background;

  public event PageChangedEventHandler PageChanged;

  public static UITabbedWindow Create ( UINode _Group, string _ID, Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, bool _Preload, Action _CloseAction = null ) {
    UITabbedWindow window = _Group.CreateObject<UITabbedWindow>(_ID);
    window.Create(_Rect, _Active, _Pages, _Creation, _ViewMode, _Preload, _CloseAction);
    return window;
  }

  /// <summary>
  /// Area below the 49-unit tab strip, shared by the background, the frame, the close button and
  /// every content rect.
  /// </summary>
  private Rect BackWindowRect { get { return new RectOffset(0, 0, 49, 0).Remove(RectInLCS); } }
  public DialogPage ActivePage { get { return m_Active; } }
  public UIButton CloseButton { get; private set; }

  /// <summary>
  /// Disabling mid-fade snaps straight to the end state, so a fade never resumes half done.
  /// </summary>
  protected override void DoDisable () {
    base.DoDisable();
    StopProcess();
  }
  
  public void Create ( Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, bool _Preload, Action _CloseAction ) {
    base.Create(_Rect);
    this.m_Creation = _Creation;
    this.m_Pages = _Pages;
    this.m_ViewMode = _ViewMode;

    UIStyle frameStyle = this.m_ViewMode == ViewMode.FullScreen || this.m_ViewMode == ViewMode.HDFullScreen ? UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_multiview_hd" : "dialog_window_multiview") : UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window");
    UIStyle buttonStyle = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_page_button_hd" : "dialog_page_button");
    UIStyle backStyle = UIRender.GetStyle("dialog_background");

    // Tabs share the width minus a margin, which is 100 only for FullScreen; e.g. width 630 in
    // Window mode with 3 pages gives (630 - 30) / 3 = 200 per tab.
    float btnWidth = (this.RectInLCS.width - (this.m_ViewMode == ViewMode.FullScreen ? 100 : 30)) / _Pages.Length;

    const float START_X = 20f;
    const float START_Y = 0f;
    // With 200-unit tabs the first spans x 20 to 210, leaving a 10-unit gap before the next tab at
    // 220.
    float endX = START_X + btnWidth - 10f;

    Rect firstButtonRect = Rect.MinMaxRect(START_X, START_Y, endX, this.BackWindowRect.yMin);
    Rect currentRect = firstButtonRect;

    // Create inactive buttons.
    for ( int i = 0; i < _Pages.Length; i++ ) {
      DialogPage page = _Pages[i];
      // page is declared inside the loop, so each click handler switches to its own tab's Type.
      page.Inactive = UIResizableNode.Create(this, "ResizableNode", buttonStyle.Padding.Remove(currentRect), (_Node) => {
        UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Active, backStyle);
        UIButton.Create(_Node, "page_button", buttonStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), page.Title, buttonStyle, () => {
          this.SwitchToPage(page.Type);
        }, null);
      }
      );

      currentRect.x += btnWidth;
    } // End for.

    // Create backgrounds.
    UIImage.Create(
      this,
      "background",
      this.m_ViewMode == ViewMode.FullScreen ? new Rect(0f, this.BackWindowRect.yMin, UICamera.width, this.BackWindowRect.height) : this.BackWindowRect,
      UIStyleStateType.Normal,
      backStyle
    );

    // Create frame.
    UIUtils.CreateDialogFrame(this, "frame", BackWindowRect, frameStyle, null, null, null);

    // Create active buttons.
    currentRect = firstButtonRect;
    for ( int i = 0; i < _Pages.Length; i++ ) {
      DialogPage page = this.m_Pages[i];
      page.Active = UIResizableNode.Create(this, "ResizableNode", buttonStyle.Padding.Remove(currentRect), (_Node) => {
        UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Normal, backStyle);
        UILabel.Create(_Node, "page_label", buttonStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), page.Title, buttonStyle, false);
      }
      );
      // Badge sits 4 units in from the tab's top-right corner and ignores events so clicks reach
      // the tab.
      page.Counter = UILabelInCircle.Create(this, "page_count" + i, new Vector2(currentRect.xMax - 4f, currentRect.yMin + 4f), page.Count, UIRender.GetStyle("menu_badge"));
      page.Counter.IgnoreEvents = true;

      currentRect.x += btnWidth;
    } // End for.

    // Parent of every content root the factory builds.
    this.m_Background = UINode.Create(this, "root_for_content", RectInLCS);
    // Each non-starting page is built and then hidden by the next immediate switch; the starting
    // page is selected last, so only its content stays visible.
    if ( _Preload ) {
      foreach ( DialogPage pg in _Pages ) {
        if ( !pg.Type.Equals(_Active) ) {
          SwitchToPage(pg.Type, true);
        }
      } // End foreach.
    }
    this.SwitchToPage(_Active, true);

    if ( _CloseAction != null ) {
      this.CloseButton = UIUtils.CreateDialogFrameButtonClose(this, this.BackWindowRect, frameStyle, _CloseAction);
    }
  }

  /// <summary>
  /// Only the first page whose Type matches is updated; an unknown page is ignored and an unchanged
  /// count leaves the badge untouched.
  /// </summary>
  public void SetCount ( Enum _Page, int _Count ) {
    foreach ( DialogPage pg in this.m_Pages ) {
      if ( pg.Type.Equals(_Page) ) {
        if ( pg.Count != _Count ) {
          pg.Count = _Count;
          if ( pg.Counter.IsNotNULL() ) {
            pg.Counter.Value = _Count;
          }
        }
        break;
      }
    } // End foreach.
  }

  public void SwitchToPage ( Enum _Page, bool _Immediate = false ) {
    // Ending a running fade first hides the old outgoing root before m_Inactive is overwritten.
    this.StopProcess();
    // A page without built content never becomes the outgoing page.
    if ( this.m_Active != null && this.m_Active.Root.IsNotNULL() ) {
      this.m_Inactive = this.m_Active;
    }
    // If no page matches, m_Active is null and every page shows its unselected button.
    this.m_Active = this.m_Pages.FirstOrDefault(pg => pg.Type.Equals(_Page));
    if ( this.m_Active != null && this.m_Creation != null ) {
      if ( this.m_Active.Root.IsNULL() && this.m_Creation != null ) {
        // e.g. in Window mode the content is inset 12 on the left, right and top, and 5 at the
        // bottom.
        RectOffset margin = this.m_ViewMode == ViewMode.FullScreen || this.m_ViewMode == ViewMode.HDFullScreen ? new RectOffset(0, 0, 18, 2) : new RectOffset(12, 12, 12, 5);
        this.m_Active.Root = this.m_Creation(this.m_Background, margin.Remove(this.BackWindowRect), this.m_Active.Type);
        if ( this.m_Active.Root.IsNotNULL() ) {
          // The colour attribute is what the fade coroutine drives through Alpha.
          this.m_Active.Root.EnableAttribute(UIAttributeColor.ID, true);
        } else {
          // The factory gave nothing: roll back to the previous page and return before any button
          // change or event.
          this.m_Active = this.m_Inactive;
          this.m_Inactive = null;
          return;
        }
      } else {
        // Already built content was hidden by StopProcess and is shown again here.
        this.m_Active.Root.gameObject.SetActive(true);
      }
    }
    // Selecting the current page again skips the button swap and the fade.
    if ( this.m_Active != this.m_Inactive ) {
      foreach ( DialogPage dp in this.m_Pages ) {
        if ( dp.Active.IsNotNULL() ) {
          dp.Active.gameObject.SetActive(dp.Type.Equals(_Page));
        }
        if ( dp.Inactive.IsNotNULL() ) {
          dp.Inactive.gameObject.SetActive(!dp.Type.Equals(_Page));
        }
      }
      // An immediate switch calls StopProcess at once, hiding the outgoing root and clearing
      // m_Inactive before the event fires.
      if ( _Immediate ) {
        this.StopProcess();
      } else {
        // Kept in m_Process so StopProcess can halt this fade.
        this.StartCoroutine(this.m_Process = this.SwitchToPageCoroutine());
      }
    }

    PageChangedEventHandler del = this.PageChanged;
    if ( del != null ) {
      del(this.m_Inactive, this.m_Active);
    }
    // Clearing m_Inactive on reselection keeps a later StopProcess from hiding the page that is
    // still shown.
    if ( this.m_Active == this.m_Inactive ) {
      this.m_Inactive = null;
    }
  }

  private IEnumerator SwitchToPageCoroutine () {
    Print.Log("Switch page animation");

    // Either page may lack content or a colour attribute; the fade then drives only the other.
    UIAttributeColor prevClr = this.m_Inactive != null && this.m_Inactive.Root.IsNotNULL() ? this.m_Inactive.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;
    UIAttributeColor currClr = this.m_Active != null && this.m_Active.Root.IsNotNULL() ? this.m_Active.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;

    float time = 0f;
    if ( prevClr != null ) {
      prevClr.Alpha = 1f;
    }
    if ( currClr != null ) {
      currClr.Alpha = 0f;
    }
    do {
      yield return null;
      // Ends quietly if the window was destroyed between frames.
      if ( this.IsNULL() ) {
        yield break; // Return on exit or removing.
      }
      time += Time.deltaTime / TAB_CHANGE_TIME;
      // Clamping makes time reach exactly 1, which is what ends the loop.
      time = Mathf.Clamp01(time);
      if ( prevClr != null ) {
        prevClr.Alpha = 1f - time;
      }
      if ( currClr != null ) {
        currClr.Alpha = time;
      }
    } while ( time != 1f );

    // Hides the outgoing root and resets state once the fade is complete.
    this.StopProcess();
  }

  /// <summary>
  /// Can be called with no fade running; it still finalises the active alpha and hides any outgoing
  /// root.
  /// </summary>
  private void StopProcess () {
    if ( this.m_Process != null ) {
      this.StopCoroutine(this.m_Process);
    }
    if ( this.m_Active != null && this.m_Active.Root.IsNotNULL() ) {
      UIAttributeColor currClr = this.m_Active.Root.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
      if ( currClr != null ) {
        currClr.Alpha = 1f;
      }
    }
    if ( this.m_Inactive != null && this.m_Inactive.Root.IsNotNULL() ) {
      this.m_Inactive.Root.gameObject.SetActive(false);
    }
    this.m_Process = null;
    this.m_Inactive = null;
  }
}
