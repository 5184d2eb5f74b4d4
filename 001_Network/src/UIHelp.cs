/*
 * Defines an abstract base for tabbed help windows, where subclasses supply the tabs, the default
 * page and each page's content. The static Create picks a subclass by game id; only poker yields a
 * window, other ids return null. The instance Create builds the tabbed window, and its page
 * factory wraps each page in a framed area before asking GetContent to fill it. Open later
 * switches pages on the built window.
 */
using UnityEngine;
using System;

public abstract class UIHelp : UINode
{
    protected abstract UITabbedWindow.DialogPage[] TabList
    {
        get;
    }

    protected abstract System.Enum Default
    {
        get;
    }

    private UITabbedWindow m_Window;

	public static UIHelp Create(UINode _Parent,string _ID,Rect _Rect, System.Enum _Start,Action _CloseAction, bool _Preload)
	{
        switch (AppConfig.GAME_ID)
        {
            case GameID.POKER:
                return UIHelpPokerist.Create(_Parent, _ID, _Rect, _Start, _CloseAction, _Preload);
            case GameID.ROULETTE:
                return null;
            case GameID.BLACKJACK:
                return null;
            default:
                return null;
        }
	}

    /// <summary>
    /// Create the specified _Rect, _Start, _CloseAction and _Preload.
    /// </summary>
    /// <param name="_Rect">_Rect.</param>
    /// <param name="_Start">_Start.</param>
    /// <param name="_CloseAction">_Close action.</param>
    /// <param name="_Preload">_Preload.</param>
    public void Create(Rect _Rect, System.Enum _Start, Action _CloseAction, bool _Preload)
    {
        Create(_Rect);

        // A null start page falls back to Default.
        m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _Start ?? Default, TabList, 
        (UINode _Group, Rect _PageRect, System.Enum _Page) =>
        {

            // The negative bottom offset makes each page 53 px shorter than the page rect.
            UINode content = Create(_Group, "page", new RectOffset(0,0,0,-53).Add(_PageRect));

            UIUtils.CreateInnerFrame(content, content.RectInLCS, _Area =>
            {
                GetContent(content, _Area, _Page);
            });

            return content;
        },
        UITabbedWindow.ViewMode.Window,
        _Preload,
        _CloseAction);
    }

    protected abstract void GetContent(UINode _Group, Rect _Rect, System.Enum _Page);

    /// <summary>
    /// Open the specified _Start.
    /// </summary>
    /// <param name="_Start">_Start.</param>
    public void Open(System.Enum _Start)
    {
        // Does nothing before Create has built the window; a null page falls back to Default.
        if (IsNotNULL(m_Window))
        {
            m_Window.SwitchToPage(_Start ?? Default);
        }

    }
}
