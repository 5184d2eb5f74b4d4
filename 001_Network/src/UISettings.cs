/*
 * A settings dialog built as a tabbed window. The General page is always present, and the Cards
 * page is added only when IS_POKER is set. The window calls CreatePage with a page type to build
 * that page's content. Each re-enable returns to General, and the window's close button is exposed
 * through a static property.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISettings : UINode {
    
	public static string ID {
		get { return "UISettings"; }
	}
    
    public enum PageType {
        None,
        General,
        Cards,
    }
    
	public static UIButton SettingsMenuCloseButton {
		get;
		private set;
	}

    private UITabbedWindow m_Window;

    public UISettings() {
    }

    public static UISettings Create(UINode _Parent, string _ID, Rect _Rect, System.Action _CloseAction, bool _Preload) {
        UISettings obj = UITools.CreateObject<UISettings>(_Parent, _ID);
        obj.Create(_Rect, _CloseAction, _Preload);
        return obj;
    }
    
	protected override void DoEnable() {
        base.DoEnable();
		
		if (m_Window.IsNotNULL()) {
			m_Window.SwitchToPage(PageType.General);
		}
	}

    public void Create(Rect _Rect, System.Action _CloseAction, bool _Preload) {
        base.Create(_Rect);

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		pages.Add(new UITabbedWindow.DialogPage {
			Type = PageType.General,
			Title = Language.Get("SETTINGS_GENERAL_PAGE")
		});
		if (AppConfig.IS_POKER)
		{
			pages.Add(new UITabbedWindow.DialogPage {
				Type = PageType.Cards,
				Title = Language.Get("SETTINGS_CARDS_PAGE")
			});
		}
		
		// create window
		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS,
			PageType.General, // set active page
			pages.ToArray(),
			CreatePage,
			UITabbedWindow.ViewMode.Window, _Preload, _CloseAction);
		
		// Static, so each Create overwrites it and it refers to the most recently built instance.
		SettingsMenuCloseButton = m_Window.CloseButton;
    }

    /// <summary>
    /// The page is matched by comparing the boxed enum with Equals; None or any other value returns
    /// null.
    /// </summary>
    private UINode CreatePage(UINode _Node, Rect _Rect, System.Enum _ActivePage) {
        if (_ActivePage.Equals(PageType.General)) {
            return UISettingsGeneral.Create(_Node, "general", _Rect);
        }
        else if (_ActivePage.Equals(PageType.Cards)) {
            return UISettingsCards.Create(_Node, "cards", _Rect);
        }
        
        return null;
    }
}
