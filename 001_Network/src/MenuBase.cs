/*
 * Abstract base for full-screen menu views and shared menu-bar dialogs. Creating a subclass view
 * attaches it to the viewport and frees unused assets, and OnCreateMenu builds the background, the
 * content node and the menu bar for SD or HD layouts. Escape either tries to exit or returns to
 * the main menu. Static TryInstantiatePanel keeps at most one dialog in m_DialogPanel. It returns
 * null when no dialog fits the current layout, and callers then fall back to a full menu view.
 */
using UnityEngine;

public abstract class MenuBase : MultiviewNode
{
	/// <summary>
	/// Shared by every subclass, so opening any menu-bar dialog through TryInstantiatePanel first
	/// removes the previous one.
	/// </summary>
	private static UIDialogModal m_DialogPanel;
	/// <summary>
	/// Parent node for a subclass's page content, created by OnCreateMenu to cover the whole local
	/// rect.
	/// </summary>
	protected UINode m_BeforeAdNode;

	public virtual string Title
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Other;
		}
	}

	public UIMultiviewButton MultiviewButton { get; private set; }

	public UIButton SettingsButton { get; private set; }

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}

	private void Update()
	{
		this.OnUpdateMenu();
	}

	/// <summary>
	/// Each awake also stores 0 under a preference key built from the current account ID.
	/// </summary>
	protected override void DoAwake()
	{
		base.DoAwake();
		base.Create(UICamera.viewPort);
		Resources.UnloadUnusedAssets();
		PlayerPrefsController.SetInt("LIKE_BUTTON_DONE_KEY_" + Account.instance.ID, 0);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		Resources.UnloadUnusedAssets();
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (_Event.Type == UIEventType.Input)
		{
			if (_Event.KeyCode == KeyCode.Escape)
			{

                // The base Title is empty, so menus that keep it treat Escape as a request to
                // leave the app; titled menus go back to the main menu.
                if (string.IsNullOrEmpty(this.Title))
                {
                    MenuUtils.TryExitFromApp();
                }
                else
                {
                    MenuMain.Instantiate();
                }

                UseEvent(_Event);
			}
		}
	}

	protected override void OnEnableView()
	{
		base.OnEnableView();
		base.gameObject.SetActive(true);
		Print.Log("Activate " + Name);
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		base.gameObject.SetActive(false);
		Print.Log("Deactivate " + Name);
	}

	protected virtual void OnCreateMenu()
	{
		if (AppConfig.IS_HD)
		{
			UIUtils.CreateBackground(this, UIUtils.EBackroundType.Lobby);
		}
		else
		{
			UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
		}
		// Must run before subclasses build their content, since they parent it to this node.
		this.m_BeforeAdNode = UINode.Create(this, "before_ad_node", base.RectInLCS, false);
		if (!AppConfig.IS_HD)
		{
			// With multiview enabled, a Signals menu gets no SD menu bar, and both button
			// properties keep their previous values.
			if (!Account.instance.EnableMultiview || this.MenuKind != UIMenuBar.MenuKind.Signals)
			{
				UIMenuBarSD menuBar = UIMenuBarSD.Create(this, this.MenuKind, this.Title);
				this.MultiviewButton = menuBar.MultiviewButton;
				this.SettingsButton = menuBar.SettingsButton;
			}
		}
		else
		{
			// HD menus share one global menu bar, so the buttons are borrowed from it, or left
			// null if that bar is missing.
			this.MultiviewButton = ((!UIMenuBarHD.instance.IsNotNULL()) ? null : UIMenuBarHD.instance.MultiviewButton);
			this.SettingsButton = ((!UIMenuBarHD.instance.IsNotNULL()) ? null : UIMenuBarHD.instance.SettingsButton);
		}
	}

	protected virtual void OnUpdateMenu()
	{
	}

	private Color SelectColorForTopBar(System.Type _MenuPageType, bool _Condition)
	{
		// Returns white unless _Condition holds and the page type is not MenuMainSD.
		return (!_Condition || _MenuPageType == typeof(MenuMainSD)) ? Color.white : Utility.CreateColor(100, 107, 121);
	}

	protected static void RemovePanel()
	{
		if (m_DialogPanel.IsNotNULL())
		{
			m_DialogPanel.Remove(false);
		}
		// Cleared even when no panel existed, so TryInstantiatePanel returns null unless a branch
		// below assigns a new one.
		m_DialogPanel = null;
	}

	protected static UIDialogModal TryInstantiatePanel(UIDialogModal.CreateContentMethod _CreateContent, UIMenuBar.MenuKind _MenuKind, bool _CreateFrame = true)
	{
		RemovePanel();
		if (AppConfig.IS_HD)
		{
			UIMenuBarHD menuBar = UIMenuBarHD.instance;
			if (menuBar.IsNULL())
			{
				// These throws are caught by callers such as MenuFriends.Instantiate, which log
				// them and open nothing.
				throw new System.NullReferenceException("UIMenuBarHD.menuBar[" + _MenuKind + "] shouldn't be null!");
			}
			UINode menuButton = menuBar.Buttons[_MenuKind];
			if (menuButton.IsNULL())
			{
				throw new System.NullReferenceException("UIMenuBarHD.menuBar[" + _MenuKind + "] shouldn't be null!");
			}
			float panelHeight = 600f;
			float panelWidth = 1000f;
			float scale = 0.75f;
			float width = UICamera.width - panelWidth * scale;
			float x = menuButton.RectInWCS.center.x;
			// Maps the button's x into the free width left beside the scaled panel. With a camera
			// width of 2000, width is 2000 - 750 = 1250; a button at x 1000 gives 1000 * 0.625 -
			// 10 = 615, and the rect x becomes 615 / 0.75 = 820.
			float panelX = x * (width / UICamera.width) - 10f;
			UIStyle arrowStyle = UIRender.GetStyle("dialog_arrow");
			UISize arrowSize = arrowStyle.SpriteSize;
			// Positions are divided by scale because the whole dialog is later scaled by 0.75.
			Rect rect = new Rect(panelX / scale, UIMenuBarHD.ViewHeight / scale + arrowSize.height, panelWidth, panelHeight);
			m_DialogPanel = UIDialogModal.Instantiate("MENU_BAR_DIALOG", rect, delegate(Rect _DialogRect)
			{
				if (_CreateFrame)
				{
					UINode node = UINode.Create(null, "data", new Rect(0f, 0f, 0f, 0f), false);
					// The frame is 15 units taller than the dialog rect, and its content is inset
					// 9 units from the top.
					UIWindowFrame.Create(node, "window_dialog", new Rect(_DialogRect.x, _DialogRect.y, _DialogRect.width, _DialogRect.height + 15f), delegate(UINode _Frame, Rect _FrameRect)
					{
						UINode content = _CreateContent(_FrameRect);
						_Frame.LinkChild(content);
						return content.Rect;
					}, null, new RectOffset(0, 0, 9, 0), true);
					// The arrow is centred on the button's x and sits in a band one arrow-height
					// tall that ends at the dialog's yMin.
					UIImage.Create(node, "dialog_arrow", Rect.MinMaxRect(x / scale - arrowSize.width / 2f, _DialogRect.yMin - arrowSize.height, x / scale + arrowSize.width / 2f, _DialogRect.yMin), arrowStyle);
					// Makes the wrapper node's rect cover both the frame and the arrow.
					node.ApplyBoundChildRectToSelf();
					return node;
				}
				return _CreateContent(_DialogRect);
			}, UIDialogModal.PropertyFlag.ExceptDragColliders, UIDialog.BehaviourType.Nothing, UIPriority.MenuPanel, null, 3f);
			m_DialogPanel.transform.localScale = new Vector3(scale, scale, 1f);
			m_DialogPanel.EnableAttribute(UIAttributeMoving.ID, true);
		}
		else if (MultiviewManager.instance.CurrentView is Table && !Account.instance.EnableMultiview)
		{
			// On SD, dialogs appear only over a Table view with multiview off; in every other case
			// the method returns null.
			m_DialogPanel = UIDialogModal.Instantiate("MENU_BAR_DIALOG", MultiviewManager.instance.CurrentView as Table, _CreateContent, true, null, UIDialog.BehaviourType.HideIfHidden, null, 3f);
		}
		return m_DialogPanel;
	}
}
