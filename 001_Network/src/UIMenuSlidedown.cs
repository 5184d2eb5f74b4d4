/*
 * Builds a menu that slides open from a single menu button. The button list starts offset on y by
 * MenuHolderDelta. Showing tweens the list to y 0 and the button to that offset; hiding reverses
 * both moves. Each button action is wrapped so that it hides the menu afterwards. A tap-up outside
 * the open list closes it, and Escape toggles it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMenuSlidedown : UIMenu
{
    private const float ANIM_TIME = 0.4f;
    /// <summary>
    /// Height of one row; the holder is this times the button count.
    /// </summary>
    private const float BUTTON_IN_MENU_HEIGHT = 80;

    public UIMenuSlidedown()
    {

    }
    private UIButton m_MenuButton;
    private UINode m_MenuHolder;

    private bool m_MenuOpened;
    private float m_MenuHolderHeight;
    /// <summary>
    /// With 3 buttons the holder is 240 high, giving an offset of -260.
    /// </summary>
    private float MenuHolderDelta{get{return -m_MenuHolderHeight-20;}}

    public static UIMenuSlidedown Instantiate(UINode _Group, Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle)
    {
        UIMenuSlidedown result = UITools.CreateObject<UIMenuSlidedown>(_Group, "slidedown_menu");
        result.Create(_Rect, _MenubuttonRect, _ButtonConfigs, _ButtonStyle);

        return result;
    }

    public void Create(Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle)
    {
        Create(_Rect, _ButtonConfigs);

        // m_ButtonConfigs is read right after the base Create call. The wrapped Action is stored
        // on the config objects themselves, so the buttons built below get the version that also
        // hides the menu.
        foreach (UIMenu.ButtonConfig buttonConfig in m_ButtonConfigs)
        {
            var storedDelegate = buttonConfig.Action;
            buttonConfig.Action = ()=>
            {
                storedDelegate();
                HideMenu();
            };
        }

        // For a menu button 100 wide and 50 high the offsets are -25, 25, 0 and 20.
        RectOffs tapOffsets = new RectOffs(-0.25f * _MenubuttonRect.width, 0.25f * _MenubuttonRect.width, 0, ANIM_TIME * _MenubuttonRect.height);
            
        // закрытый текст
        Rect ClosedTextRect = tapOffsets.Add(_MenubuttonRect);
        // The visible labelled button has no action; the style-less button over the larger tap
        // rect opens the menu.
        UIButton.Create(this, "menu.image", _MenubuttonRect, Language.Get("GAME_BUTTON_MENU"), _ButtonStyle);
	    m_MenuButton = UIButton.Create(this, "menu.button", ClosedTextRect, null, null, ShowMenu);

        // открытое меню
        m_MenuHolderHeight = BUTTON_IN_MENU_HEIGHT * m_ButtonConfigs.Count;
        Rect m_MenuHolderRect = new Rect(0, 0, RectInLCS.width, m_MenuHolderHeight);
        m_MenuHolder = UINode.Create(this, "menu.holder", m_MenuHolderRect, false);

        // The holder starts at the offset position, so the menu begins closed.
        m_MenuHolder.transform.localPosition = new Vector3( m_MenuHolder.transform.localPosition.x, 
                                                            MenuHolderDelta, 
                                                            m_MenuHolder.transform.localPosition.z);

        UIUtils.CreateDialogFrame(m_MenuHolder, "holder.bg", m_MenuHolder.RectInLCS);
		UINode group = UINode.Create(m_MenuHolder, "grp", m_MenuHolder.RectInLCS, false);
        group.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_Buttons = new List<UIButton>(m_ButtonConfigs.Count);

		for (int i = 0; i < m_ButtonConfigs.Count; i++)
		{
			m_Buttons.Add(UIButton.Create(group,
									  "button_" + i,
									  new Rect(4, i * BUTTON_IN_MENU_HEIGHT, RectInLCS.width - 8, BUTTON_IN_MENU_HEIGHT),
									  Language.Get(m_ButtonConfigs[i].Text),
                                      UIRender.GetStyle("game_menu_button_active"),
                                      m_ButtonConfigs[i].Action,
                                      UIButtonHoverModificator.AppearingEffect));

            // Every row button is forced into the Active style state.
            m_Buttons[i].State = UIStyleStateType.Active;
		}


        // Separators sit on row boundaries, starting from the second row: with 3 rows they are at
        // y 78 and 158, each 4 high.
        for (int i = 1; i < m_ButtonConfigs.Count; i++)
        {
            UIImage.Create(group, 
                "separator",
                new Rect(4, i * BUTTON_IN_MENU_HEIGHT - 2, RectInLCS.width - 8 , 4), 
                UIRender.GetStyle("game_menu_separator"));
        }
    }

    public override UIEventType SupportEvents
    {
        get
        {
            // TouchUp and Input are added so that OnProcessEvent gets taps and key presses.
            return base.SupportEvents
                 | UIEventType.TouchUp
                 | UIEventType.Input;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (m_MenuOpened &&
            _Event.Type == UIEventType.TouchUp &&
            m_MenuHolder.IsNotNULL())
        {
            // Only a tap-up outside the open holder's world rect closes the menu.
            if (!m_MenuHolder.RectInWCS.Contains(_Event.Position))
            {
                HideMenu();
            }
        }

        if (_Event.Type == UIEventType.Input &&
            m_MenuHolder.IsNotNULL() &&
            _Event.KeyCode == KeyCode.Escape)
        {
            if (m_MenuOpened)
            {
                HideMenu();
            }
            else
            {
               ShowMenu();
            }
            // Escape is consumed after toggling, but the base handler still receives the event.
            UseEvent(_Event);
        }
        base.OnProcessEvent(_Event);
    }

    IEnumerator CoMoveMenu(bool _ShowMenu)
    {
        // Running tweens on both nodes are stopped, and new ones start one frame later.
        iTween.Stop(m_MenuHolder.gameObject);
        iTween.Stop(m_MenuButton.gameObject);

        yield return new WaitForEndOfFrame();

        Hashtable options = new Hashtable();
        options["easetype"] = iTween.EaseType.easeOutCirc;
        options["time"] = ANIM_TIME;
        options["islocal"] = true;

        if (_ShowMenu)
        {
            // The options table is reused: the first node moves to the offset at once, then y is
            // set to 0 and a 0.05 s delay is added for the second node.
            options.Add("y", MenuHolderDelta);
            iTween.MoveTo(m_MenuButton.gameObject, options);
            options["y"] = 0;
            options.Add("delay", 0.05f);
            iTween.MoveTo(m_MenuHolder.gameObject, options);
        }
        else
        {
            options.Add("y", MenuHolderDelta);
            iTween.MoveTo(m_MenuHolder.gameObject, options);
            options["y"] = 0;
            options.Add("delay", 0.05f);
            iTween.MoveTo(m_MenuButton.gameObject, options);
        }
    }

    void MoveMenu(bool _ShowMenu)
    {
        StartCoroutine(CoMoveMenu(_ShowMenu));
    }

    public void ShowMenu()
    {
        // The open flag changes only when both nodes exist; UpdateMenuButtons runs either way,
        // while HideMenu does not call it.
        if (m_MenuButton.IsNotNULL() &&
            m_MenuHolder.IsNotNULL())
        {
            MoveMenu(true);
            m_MenuOpened = true;
        }

        UpdateMenuButtons();
    }

    public void HideMenu()
    {
        if (m_MenuButton.IsNotNULL() &&
            m_MenuHolder.IsNotNULL())
        {
            MoveMenu(false);
            m_MenuOpened = false;
        }
    }


 }
