/*
 * Overlay node that draws a full-rect image at 0.7 alpha, with only one such overlay shown at a
 * time. Every instance adds itself to a static set on awake and leaves it on destroy. Each
 * LateUpdate recomputes visibility for the whole set: it shows the image of the active screen
 * whose image has the largest world z and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBlackScreen : UINode 
{
    /// <summary>
    /// Shared by all instances. Every instance's LateUpdate walks the whole set, so the work
    /// repeats per instance but the result is the same.
    /// </summary>
    private static HashSet<UIBlackScreen> m_Screens = new HashSet<UIBlackScreen>();

    private UIImage m_Image;

    public static UIBlackScreen Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIBlackScreen screen = UITools.CreateObject<UIBlackScreen>(_Group, _ID);
        screen.Create(_Rect);
        return screen;
    }

    private void LateUpdate() 
    {
        UpdateVisibility();
    }

    public override void Create(Rect _Rect) 
    {
        base.Create(_Rect);

        m_Image = UIImage.Create(this, "content", _Rect, UIRender.GetStyle("blank_image"));
        m_Image.Color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        if(!m_Screens.Contains(this))
            m_Screens.Add(this);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if(this.IsNotNULL() && m_Screens.Contains(this))
            m_Screens.Remove(this);
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New) 
    {
        base.UpdateSizes(_Prev, _New);

        // Keeps the overlay image matching the node's rect after a resize.
        if(m_Image.IsNotNULL())
            m_Image.Rect = RectInLCS;
    }

    private static void UpdateVisibility()
    {
        UIBlackScreen max_screen = null;

        foreach(UIBlackScreen screen in m_Screens)
        {
            if(screen.IsNULL() || screen.m_Image.IsNULL())
                continue;

            if(!screen.gameObject.activeInHierarchy)
                continue;

            // On a tie the first screen met wins, so the set's iteration order decides.
            if(max_screen.IsNULL() || screen.m_Image.transform.position.z > max_screen.m_Image.transform.position.z)
                max_screen = screen;
        }

        foreach(UIBlackScreen screen in m_Screens)
        {
            if(screen.IsNULL() || screen.m_Image.IsNULL())
                continue;

            // Every other screen's image is deactivated, including the screens skipped above as
            // inactive.
            screen.m_Image.gameObject.SetActive(screen.IsEqual(max_screen));
        }
    }
}
