using System;
using UnityEngine;

/// <summary>
/// Tournaments page (sit'n'go and shootout buttons with their descriptions) that can live in any
/// multiview slot; without such a page the buttons open as a dialog.
/// </summary>
[AddComponentMenu("Scripts/Menu/Tournaments")]
public class MenuTournaments : MenuBase
{
    public static string ID { get { return "MenuTournaments"; } }

    public override string Title { get { return Language.Get("TOURNAMENTS_MENU_TITLE", true, "Tournaments"); } }

    /// <summary>
    /// Builds (or reattaches) the page in the given slot.
    /// </summary>
    public static MenuTournaments Instantiate(MultiviewSlot _Slot = MultiviewSlot.TopLeft, bool _Switch = true)
    {
        DestroyDialog();

        if (ExtensionUINode.IsNULL(m_MenuInstance))
        {
            m_MenuInstance = MenuUtils.CreateAndAttachView<MenuTournaments>(_Slot, _Switch);
            m_MenuInstance.Create();
        }
        else if (!IsAttached)
        {
            MenuUtils.AttachView(_Slot, m_MenuInstance, _Switch);
        }
        else if (_Switch)
        {
            MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
        }
        GoogleAnalitics.TrackScreen("MenuTournaments");
        return m_MenuInstance;
    }

    /// <summary>
    /// Switches to the tournaments page when one is shown in a slot, else opens the buttons as a
    /// dialog.
    /// </summary>
    public static void InstantiateMenuOrDialog()
    {
        if (IsAttached)
        {
            MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
            return;
        }

        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(860f, 440f), delegate(Rect _DialogRect)
        {
            return UIWindowFrame.Create(null, "window_tournaments", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
            {
                return UITournamentButtons.Create(_Frame, _FrameRect, close, true).Rect;
            }, close);
        });
        m_DialogInstance = dialog;
    }

    public static bool HasDialog()
    {
        return ExtensionUINode.IsNotNULL(m_DialogInstance);
    }

    public static void DestroyDialog()
    {
        if (ExtensionUINode.IsNotNULL(m_DialogInstance))
            m_DialogInstance.Remove(false);
        m_DialogInstance = null;
    }

    public static void DestroyInstance()
    {
        DestroyDialog();
        if (ExtensionUINode.IsNotNULL(m_MenuInstance))
            m_MenuInstance.Remove();
        m_MenuInstance = null;
    }

    /// <summary>
    /// The page counts as shown when the multiview manager holds it in its slot.
    /// </summary>
    private static bool IsAttached
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_MenuInstance) && ExtensionUINode.IsNotNULL(MultiviewManager.instance)
                && MultiviewManager.instance.GetViewInSlot(m_MenuInstance.Slot) == m_MenuInstance;
        }
    }

    private void Create()
    {
        OnCreateMenu();

        // Full page: the buttons with their description panels; they open their dialogs over it.
        UITournamentButtons.Create(m_BeforeAdNode, MenuUtils.STANDART_PAGES_VIEW, null, false);
    }

    private static MenuTournaments m_MenuInstance = null;
    private static UIDialogModal m_DialogInstance = null;
}
