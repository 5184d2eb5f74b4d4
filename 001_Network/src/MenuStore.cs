/*
 * Opens the store either as a modal dialog or, when TryInstantiatePanel gives none, as a MenuStore
 * view in the top-left multiview slot. Any existing dialog is removed first on every call. One
 * view instance is cached in a static field and reused unless the gift recipient changed, in which
 * case it is removed and rebuilt. Preload runs the same path with the preload flag and no page,
 * selection or recipient.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Store")]
public class MenuStore : MenuBase
{
    public override string Title { get { return Language.Get("STORE_MENU_TITLE"); } }
    public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Store; } }

    public static void Preload()
    {
        MenuStore.Instantiate(UIStore.PageType.None, null, null, true);
    }

    /// <summary>
    /// Instantiate
    /// </summary>
    public static void Instantiate(UIStore.PageType _Start, StoreItem.Select _Select = null, PlayerInfo _Giftee = null, bool _Preload = false)
    {
        DestroyDialog();

        // Removes the dialog if it still exists; UIStore receives this as its close action in
        // dialog mode.
        System.Action close = () => { if (ExtensionUINode.IsNotNULL(MenuStore.m_DialogInstance)) MenuStore.m_DialogInstance.Remove(false); };
        UIDialogModal.CreateContentMethod creator = delegate(UnityEngine.Rect _DialogRect) { return UIStore.Create(null, "store", _DialogRect, _Start, _Select, close, _Giftee, false); };

        try
        {
            // A null result leads to the slotted-view path below.
            m_DialogInstance = TryInstantiatePanel(creator, UIMenuBar.MenuKind.Store);
            if (ExtensionUINode.IsNULL(m_DialogInstance))
            {
                // Compares recipients by reference; a different one, including null versus a
                // player, forces a fresh view.
                if (ExtensionUINode.IsNotNULL(m_MenuInstance) && (m_MenuInstance.m_CurrentGiftee != _Giftee)) // if the menu was opened for another player
                {
                    m_MenuInstance.Remove();
                    m_MenuInstance = null;
                }
                if (ExtensionUINode.IsNULL(m_MenuInstance))
                {
                    m_MenuInstance = MenuUtils.CreateAndAttachView<MenuStore>(MultiviewSlot.TopLeft);
                    m_MenuInstance.Create(_Start, _Select, _Giftee, _Preload);
                }
                else
                {
                    // A reused view is reattached, switched to, and its store reopened at the
                    // requested page and recipient.
                    MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);

                    if (ExtensionUINode.IsNotNULL(m_MenuInstance.m_Store))
                        m_MenuInstance.m_Store.Open(_Start, _Select, _Giftee);
                }
                // Stored so the next call can tell whether the recipient changed.
                m_MenuInstance.m_CurrentGiftee = _Giftee;
                GoogleAnalitics.TrackScreen("MenuStore");
            }
        }
        catch (NullReferenceException exc)
        {
            // Null references during opening are logged and swallowed, so the caller keeps running
            // with no store shown.
            Print.LogException(exc);
        }
    }

    /// <summary>
    /// HasDialog
    /// </summary>
    public static bool HasDialog()
    {
        return ExtensionUINode.IsNotNULL(m_DialogInstance);
    }

    /// <summary>
    /// DestroyDialog
    /// </summary>
    public static void DestroyDialog()
    {
        if (ExtensionUINode.IsNotNULL(m_DialogInstance))
            m_DialogInstance.Remove(false);
    }

    /// <summary>
    /// DestroyInstance
    /// </summary>
    public static void DestroyInstance()
    {
        if (ExtensionUINode.IsNotNULL(m_MenuInstance))
            m_MenuInstance.Remove();
    }

    /// <summary>
    /// Create
    /// </summary>
    private void Create(UIStore.PageType _Start, StoreItem.Select _Select, PlayerInfo _Giftee, bool _Preload)
    {
        OnCreateMenu();

        // View mode uses the standard page rect and returns to MenuMain on close, unlike dialog
        // mode, which just removes the dialog.
        m_Store = UIStore.Create(m_BeforeAdNode, "store", MenuUtils.STANDART_PAGES_VIEW, _Start, _Select, MenuMain.Instantiate, _Giftee, _Preload);
    }

    private static UIDialogModal m_DialogInstance = null;
    private static MenuStore m_MenuInstance = null;

    PlayerInfo m_CurrentGiftee = null;
    UIStore m_Store;
}
