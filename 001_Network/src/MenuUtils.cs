/*
 * Static helpers for menus: page rectangles sized from the UI camera, creation and attaching of
 * views to multiview slots, exit and sign-out dialogs, and checks of what a slot holds.
 * CreateAndAttachView and AttachView send every view to TopLeft when the account has multiview
 * disabled. Tango builds skip the exit confirmation and go straight to login.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

public class MenuUtils
{
    /// <summary>
    /// SD and HD variants reserve 20 and 84 units at the top of the viewport.
    /// </summary>
    public static Rect FULLSCREEN_PAGE_VIEW_SD { get { return new Rect(0f, 20f, UICamera.viewPort.width, UICamera.viewPort.height - 20f); } }
    public static Rect FULLSCREEN_PAGE_VIEW_HD { get { return new Rect(0f, 84f, UICamera.viewPort.width, UICamera.viewPort.height - 84f); } }
	/// <summary>
	/// On screens taller than 640 the rect moves down by half the excess, centering the fixed
	/// 525-high page; height 760 gives y = 104 + 60 = 164. Width leaves 28 on each side.
	/// </summary>
	public static Rect STANDART_PAGES_VIEW { get { return new Rect(28f, 104f + Mathf.Max(0f, UICamera.height - 640f) * 0.5f, UICamera.width - 56f, 525f); } }
	/// <summary>
	/// Same centering rule with a 414-high frame; the EXT variant below is 467 high.
	/// </summary>
	public static Rect STANDART_FRAME_VIEW { get { return new Rect(40f, 157f + Mathf.Max(0f, UICamera.height - 640f)*0.5f, UICamera.width - 81f, 414f); } }
    public static Rect STANDART_FRAME_VIEW_EXT { get { return new Rect(40f, 157f + Mathf.Max(0f, UICamera.height - 640f) * 0.5f, UICamera.width - 81f, 467f); } }
	
    /// <summary>
    /// Produces names like "[TopLeft] MenuStore" from the slot and type.
    /// </summary>
    public static string CreateViewName(MultiviewSlot _Slot, Type _Type)
    {
        return String.Format("[{0}] {1}", _Slot, _Type);
    }
    private static T CreateView<T>(MultiviewSlot _Slot) where T : UINode
    {
        return UITools.CreateObject<T>(null, CreateViewName(_Slot, typeof(T)));
    }
    public static T CreateAndAttachView<T>(MultiviewSlot _Slot, bool _Switch = true) where T : UINode
    {
        if (!Account.instance.EnableMultiview)
            _Slot = MultiviewSlot.TopLeft;

        MultiviewNode node = CreateView<T>(_Slot) as MultiviewNode;
        MultiviewManager.instance.AttachViewToSlot(_Slot, node);
        if (_Switch)
        {
            MultiviewManager.instance.SwitchToView(_Slot);
        }
        return node as T;
    }
    /// <summary>
    /// Detaches every view first; unlike the other attach helpers it keeps the given slot even
    /// without multiview.
    /// </summary>
    public static T DetachAllAndAttachNew<T>(MultiviewSlot _Slot) where T : UINode
    {
        MultiviewManager.instance.DetachAllViews();
        T node = CreateView<T>(_Slot);
        MultiviewManager.instance.AttachViewToSlot(_Slot, (object) node as MultiviewNode, false);
        MultiviewManager.instance.SwitchToView(_Slot);
        return node;
    }

    public static void AttachView(MultiviewSlot _Slot, MultiviewNode _View, bool _Switch = true)
    {
        if (!Account.instance.EnableMultiview)
            _Slot = MultiviewSlot.TopLeft;

        MultiviewManager.instance.AttachViewToSlot(_Slot, _View, false);
        if (_Switch)
        {
            MultiviewManager.instance.SwitchToView(_Slot);
        }
    }

    public static void TryLoginToTango()
    {
        // Clears credentials with an empty token tagged as Tango, then runs the exit flow.
        Account.instance.SetAuthData(string.Empty, AccountType.Tango);
        TryExitFromGame();
    }

    public static void TryExitFromGame()
    {
        if (AppConfig.IS_TANGO)
        {
            MenuLogin.Instantiate();
            return;
        }

        // Guests and signed-in users get different title, body and button texts.
        string exitText = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_EXIT_TITLE") : Language.Get("DIALOG_EXIT_TITLE_FROM_GUEST");
        string bodyText = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_SOCIAL_EXIT_TEXT") : Language.Get("DIALOG_SOCIAL_EXIT_TEXT_FROM_GUEST");
        // Fills the body text with the project name and the social network name.
        bodyText = Utility.StringFormat(bodyText, AppConfig.PROJECT_NAME, SocialManager.Instance.SocialName);
        string buttonLogOut = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_EXIT_BUTTON") : Language.Get("DIALOG_EXIT_BUTTON_FROM_GUEST");

        // The single button opens login; this dialog shares the EXIT_FROM_GAME id with the app
        // quit dialog.
        UIDialogText.Instantiate("EXIT_FROM_GAME", exitText, bodyText,
                                 new UIContentButton[] { new UIContentButton() { Text = buttonLogOut, Delegate = () => { MenuLogin.Instantiate(false, false); } } }, true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);		
    }

    public static void TryExitFromApp()
    {
        // Yes quits the application; No has no delegate and is styled Positive.
        UIDialogText.Instantiate("EXIT_FROM_GAME", Language.Get("DIALOG_QUIT_TITLE"), Language.Get("DIALOG_QUIT_TEXT"),
                                 new UIContentButton[] { new UIContentButton { Text = Language.Get("DIALOG_QUIT_YES"), Delegate = delegate() { Application.Quit(); } },
        			                                     new UIContentButton { Text = Language.Get("DIALOG_QUIT_NO"), Type = UIContentButton.ButtonType.Positive } }, true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
    }

    /// <summary>
    /// Tango builds always say sign out; otherwise only guests see sign in.
    /// </summary>
    public static string SignText()
    {
        string text = string.Empty;
        if (AppConfig.IS_TANGO)
        {
            return Language.Get("MENU_BASE_SIGNOUT");
        }

        switch (Account.instance.LoginType)
        {
            case AccountType.Guest:
                text = Language.Get("MENU_BASE_SIGNIN");
                break;

            default:
                text = Language.Get("MENU_BASE_SIGNOUT");
                break;
        }

        return text;
    }

    public static bool IsTable(MultiviewNode _Node)
    {
        // Tutorial tables do not count as tables.
        return _Node is Table && !(_Node as Table).IsTutorial;
    }

    public static bool IsTournaments(MultiviewNode _Node)
    {
        return _Node is MenuTournaments;
    }

    /// <summary>
    /// Looks up the view held in the slot and tests it.
    /// </summary>
    public static bool HasTournaments(MultiviewSlot slot)
    {
        MultiviewNode inSlot = MultiviewManager.instance.GetViewInSlot(slot);
        return IsTournaments(inSlot);
    }

    public static bool HasTable(MultiviewSlot slot)
    {
        MultiviewNode inSlot = MultiviewManager.instance.GetViewInSlot(slot);
        return IsTable(inSlot);
    }
}
