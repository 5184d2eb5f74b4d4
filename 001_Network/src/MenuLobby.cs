using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MenuLobby : MultiviewNode, IUIFriendsFilter, IUITableDisplay
{
	protected const float CONTROL_PANEL_PROFILE_WIDTH = 240f;
	protected const float CONTROL_PANEL_FRIENDS_BUTTON_WIDTH = 150f;
	protected const float CONTROL_PANEL_TOP_OFFSET = 21f;
	protected const float CONTROL_PANEL_FRIENDS_ELEMENTS_OFFSET = 43f;
	protected const float CONTROL_PANEL_HEIGHT = 145f;
	protected const float CONTROL_PANEL_AVATAR_SIZE = 80f;
	private static MenuLobby m_MenuInstance = null;

	protected UIDraggable m_FriendsList = null;
	protected UINode m_FriendsNode = null;
	protected UIToggle m_ToggleFriend = null;
	protected UIText m_ToggleFriendLabel = null;
	protected UIMultiviewButton m_MultiviewButton = null;
	protected UIText m_BetsLabel = null;

	protected Dictionary<Enum, UIButton> m_Buttons = new Dictionary<Enum, UIButton>();
	
	public abstract UILobbyController Controller {get;}

	protected abstract UIBuyInWheelLobby BetsWheel {get;}

	public static void Instantiate()
	{
		Instantiate(null, true);
	}

	public static void Instantiate(PlayerInfo _SelectedPlayer, bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.All)
	{
#if !PRODUCTION
		if (!AppConfig.IS_HD)
#endif
		{
			if(Account.instance.EnableMultiview && TableManager.instance.HasTableView())
			{
				//Si hay mesa, cambiamos a esa vista directamente
				foreach (var view in MultiviewManager.instance.Views)
				{
					if(MenuUtils.IsTable(view))
					{
						Table curView = view as Table;
						if(curView.Session.Tournament)
							continue;

						if (AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
						{
							MultiviewManager.instance.SwitchToView(view.Slot);
							return;
						}
					}
				}

				//Si estamos en modo multiview 2 y hay mesas tanto a la derecha como a la izquierda...
				if(AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
				{
					MultiviewNode viewLeft = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft);
					MultiviewNode viewRight = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight);

					if(MenuUtils.IsTable(viewLeft) && MenuUtils.IsTable(viewRight))
					{
						if((viewLeft as Table).Session.Tournament && (viewRight as Table).Session.Tournament)
						{
							UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TOO_MANY_TABLES"), true, UIDialog.BehaviourType.HideIfHidden, false);
							StatisticManager.LogErrorMessage ("ERROR_TOO_MANY_TABLES");
						}
						else if(!(viewRight as Table).Session.Tournament)
						{
							MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomRight);
						}
						else
						{
							MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomLeft);
						}

						return;
					}
				}
			}

			GoogleAnalitics.TrackScreen("MenuLobby");

			if (m_MenuInstance.IsNULL ())
			{
				switch (AppConfig.GAME_ID)
				{
				case GameID.BLACKJACK:
					break;

				case GameID.ROULETTE:
					break;

				case GameID.POKER:
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuLobbyPoker>(GetSlot(_Slot), _Switch);
					break;
				}

				if (m_MenuInstance.IsNotNULL())
				{
					m_MenuInstance.Initialize(_SelectedPlayer);
				}
			}
			else
			{
				if (AppConfig.GAME_ID == GameID.ROULETTE || AppConfig.GAME_ID == GameID.BLACKJACK){
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);
				}
				else if (AppConfig.GAME_ID == GameID.POKER){
					if(!MultiviewManager.instance.GetSlotByView(m_MenuInstance).HasValue)
						MenuUtils.AttachView(GetSlot(_Slot), m_MenuInstance, _Switch);
					else
						MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
				}


				if (m_MenuInstance.IsNotNULL())
				{
					m_MenuInstance.Select (_SelectedPlayer);
				}
			}
		}
#if !PRODUCTION
		else
		{
			MenuMain.Instantiate(_SelectedPlayer, _Switch);
		}
#endif
	}

	public static void DestroyInstance()
	{
		if(m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove();
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}

	protected virtual float TableWidth
	{
		get
		{
			return 0f;
		}
	}

	#region impl
	protected override void OnEnableView()
	{
		base.OnEnableView();
		gameObject.SetActive(true);

#if !PRODUCTION
		if(!AppConfig.IS_HD)
#endif
		{
			if(Account.instance != null)
			{
				if(Account.instance.MarathonDailyBonus.CanShow)
				{
					UIDialogMarathonBonus.Instantiate(true);
				}
			}
		}
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		gameObject.SetActive(false);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		Create(UICamera.viewPort);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent (_Event);

		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuMain.Instantiate();
			UseEvent(_Event);
		}
	}
	#endregion

	#region impl interface
	public virtual void SelectTable(TableInfo _Table)
	{
		if(BetsWheel.IsNotNULL())
		{
			BetsWheel.SelectTable(_Table);
		}
	}

	public virtual void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
	{
		if(m_ToggleFriendLabel.IsNotNULL())
		{
			m_ToggleFriendLabel.Text = Controller.ShowFriends ? Language.Get("LOBBY_ALL") : Language.Get("LOBBY_FRIENDS");
		}

		if(m_ToggleFriend.IsNotNULL())
		{
			m_ToggleFriend.Toggled = _Value;
		}

		if(BetsWheel.IsNotNULL())
		{
			BetsWheel.gameObject.SetActive(!_Value);
		}

		if(m_BetsLabel.IsNotNULL())
		{
			m_BetsLabel.gameObject.SetActive(!_Value);
		}

		if(m_FriendsNode.IsNotNULL())
		{
			m_FriendsNode.gameObject.SetActive(_Value);
		}

		if(!_Value)
		{
			m_FriendsList.Movable.RemoveAllNodes();
		}
	}
	#endregion

	#region friends
	public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend)
	{
		m_FriendsList.Movable.RemoveAllNodes();

		UIStyle friendFrameStyle = UIRender.GetStyle("lobby_friend_frame");

		if(_Friends.Length == 0)
		{
			UIText.Create(m_FriendsList.Movable, "no_online_friends_label", new Rect(m_FriendsList.RectInLCS.x, m_FriendsList.RectInLCS.y - 12f, m_FriendsList.RectInLCS.width, m_FriendsList.RectInLCS.height), Language.Get("LOBBY_NO_FRIEND_ONLINE"), UIRender.GetStyle("lobby_control_panel_tips"));
		}
		else
		{
			for(int i = 0; i < _Friends.Length;++i)
			{
				PlayerInfo friend = _Friends[i];
				UIStyleStateType style = (_SelectedFriend != null && friend.ID == _SelectedFriend.ID) ? UIStyleStateType.Focus : UIStyleStateType.Normal;

				var avatarNode = UINode.Create(m_FriendsList.Movable, friend.Nick + ".avatarGroup", new Rect(123f * i, 0f, 123f, CONTROL_PANEL_AVATAR_SIZE));

				const int AVATAR_MARGIN = 2;
				var avatarRect = new Rect(avatarNode.RectInLCS.xMin + 21.5f + AVATAR_MARGIN, avatarNode.RectInLCS.yMin + AVATAR_MARGIN + CONTROL_PANEL_TOP_OFFSET, avatarNode.RectInLCS.width - CONTROL_PANEL_FRIENDS_ELEMENTS_OFFSET - AVATAR_MARGIN, avatarNode.RectInLCS.height - AVATAR_MARGIN);
				var frameRect = new Rect(avatarRect.x - 10, avatarRect.y - 10, avatarRect.width + 20, avatarRect.height + 20);

				UIPlayerAvatar.Create(
					avatarNode,
					friend.Nick + ".avatar",
					avatarRect,
					friend,
					friend.Online,
					null);                

				UIImage.Create(avatarNode, friend.Nick + ".frame", frameRect, style, friendFrameStyle);

				UIButton.Create(avatarNode, friend.Nick + ".button", avatarRect, string.Empty, true, UIStyle.none,
					() => {
						Controller.SelectFriend(friend);
					});

				var yourFriendbNameStyle = UIRender.GetStyle("lobby_control_panel_tips");
				var fbNameRect = new Rect(3, avatarNode.RectInLCS.height + 7f + CONTROL_PANEL_TOP_OFFSET, 120, 41);
				UIPlayerNick.Create(avatarNode, friend.Nick + ".nickname", fbNameRect, friend, yourFriendbNameStyle, false);
			}

			m_FriendsList.Movable.ApplyBoundChildRectToSelf();
		}
	}
	#endregion

	protected virtual void Initialize(PlayerInfo _SelectedFriend)
	{
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Lobby);

		const float limitY = 60f;
		float maxHeight = RectInLCS.height - CONTROL_PANEL_HEIGHT;
		const float tableHeight = 450f;

		UITableList.Create(this, "table_list", new Rect(0f, limitY + (maxHeight - limitY - tableHeight ) * 0.5f, RectInLCS.width, tableHeight), Controller, TableWidth);
		Controller.Init(_SelectedFriend, Instantiate);

		Controller.TableDisplays.Add(this);
		Controller.TableFilters.Add(this);
		CreateMenu();
		CreateControl();
	}

	protected void Select(PlayerInfo _SelectedFriend)
	{
		Controller.Init(_SelectedFriend, Instantiate);
		Controller.PushValues();
	}

	protected virtual void CreateMenu()
	{
	}

	protected virtual void UpdateValuesToDefault()
	{
		Controller.UpdateValuesToDefault();
	}

	private void CreateControl()
	{
		Rect controlNodeRect = new Rect(0f, RectInLCS.height - CONTROL_PANEL_HEIGHT, RectInLCS.width, CONTROL_PANEL_HEIGHT);
		Rect backgroundFrameRect = new Rect(0f, RectInLCS.height - CONTROL_PANEL_HEIGHT - 2, RectInLCS.width, CONTROL_PANEL_HEIGHT - 12);
		Rect controlPanelRect = new Rect(12f, RectInLCS.height - CONTROL_PANEL_HEIGHT + 10, RectInLCS.width - 24f, CONTROL_PANEL_HEIGHT - 40);
		UIStyle frameStyle = UIRender.GetStyle("button_frame_shadow");
		Rect frameViewportRect = frameStyle.Padding.Remove(backgroundFrameRect);
		UIImage background = UIImage.Create(this, "background", frameViewportRect, UIRender.GetStyle("lobby_panel_spot"));
		background.IgnoreEvents = true;

		UIImage tileImage = UIImage.Create(this, "tile", frameViewportRect, UIRender.GetStyle("button_tile_2"));
		tileImage.IgnoreEvents = true;

		UINode panel = UINode.Create(this, "control_panel", controlNodeRect);

		// profile button
		{
			Rect profileRect = new Rect(CONTROL_PANEL_TOP_OFFSET, 16f, 214f, 91f);
			Rect profileClickableRect = new RectOffset(5, 5, 5, 5).Add(profileRect);
			UIButton.Create(panel, "lobby_control_profile_button", profileClickableRect, String.Empty, UIRender.GetStyle("lobby_control_button_tablesforme"), UpdateValuesToDefault, UIButtonHoverModificator.AppearingEffect);
			UINode avatarsNode = UINode.Create(panel, "player_profile_lite_avatar", new Rect(0, 0, panel.RectInLCS.width, panel.RectInLCS.height));
			avatarsNode.IgnoreEvents = true;
			UIPlayerProfileLite.Create(avatarsNode, "player_info", profileRect, Account.instance.Info, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Coins);
		}

		// friends
		{
			UIStyle style = UIRender.GetStyle("lobby_control_separator");
			float separatorWidth = style.SpriteSize.width;
			float leftWidth = CONTROL_PANEL_PROFILE_WIDTH + separatorWidth;

			Rect containerRect = new Rect(leftWidth, 0f, panel.Rect.width - leftWidth - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, CONTROL_PANEL_HEIGHT);
			m_FriendsNode = UINode.Create(panel, "friends_node", containerRect);
			m_FriendsList = UIDraggable.Create(m_FriendsNode, "friends_draggable", m_FriendsNode.RectInLCS, new Vector2(1f, 0f));
			m_FriendsList.EnableAttribute(UIAttributeClipping.ID, true);

			{
				var yourFriendbLabelStyle = UIRender.GetStyle("lobby_control_panel_tips");
				string yourFriendbLabelString = Language.Get("LOBBY_FRIENDS");
				var yourFriendsbLabelWidth = yourFriendbLabelStyle.CalcWidth(yourFriendbLabelString);
				var yourFriendsbLabelHeight = yourFriendbLabelStyle.CalcHeight(yourFriendbLabelString, yourFriendsbLabelWidth, true);

				UIText.Create(m_FriendsNode, "friends_label", new Rect(
					(m_FriendsNode.RectInLCS.width - yourFriendsbLabelWidth) * 0.5f,
					m_FriendsNode.RectInLCS.height + 3f,
					yourFriendsbLabelWidth,
					yourFriendsbLabelHeight), yourFriendbLabelString, UIRender.GetStyle("lobby_control_panel_tips"));
			}

			m_ToggleFriend = UIToggle.Create(panel, "lobby_control_friends_toggle"
										   ,new Rect(controlNodeRect.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 9f, 140f, 108)
										   , Controller.ShowFriends
										   , String.Empty
										   , true
										   , UIRender.GetStyle("lobby_control_friends_button")
										   ,(bool _Value) =>{
												if(!Controller.UpdateShowFriend(_Value, true))
												{
													m_ToggleFriend.Toggled = false;
												}
										   }
										   , UIButtonHoverModificator.AppearingEffect);
			m_ToggleFriendLabel = UIText.Create(panel, "control_friends_label", new Rect(controlNodeRect.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 116, 140f, 29), Controller.ShowFriends ? Language.Get("LOBBY_ALL") : Language.Get("LOBBY_FRIENDS"), UIRender.GetStyle("lobby_control_panel_tips"));

			{
				string yourTableForString = Language.Get("LOBBY_TABLE_FOR_YOU");

				UIText.Create(panel, "control_tables_for_you_label", new Rect(CONTROL_PANEL_TOP_OFFSET - 8, 116, 231, 29), yourTableForString, UIRender.GetStyle("lobby_control_panel_tips"));
			}

			m_BetsLabel = UIText.Create(panel, "control_table_bets_label", new Rect(panel.RectInLCS.center.x - 45f, 116, 200f, 29), Language.Get("BUY_IN_WHEEL_TITLE"), UIRender.GetStyle("lobby_control_panel_tips"));

			UIImage.Create(panel, "lobby_control_spearator_1", new Rect(CONTROL_PANEL_PROFILE_WIDTH, 9f, separatorWidth, controlPanelRect.height + 1), style);
			UIImage.Create(panel, "lobby_control_spearator_2", new Rect(controlNodeRect.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 9f, separatorWidth, controlPanelRect.height + 1), style);
		}

		UIResizableNode.Create(panel, "ResizableNode", frameViewportRect, (UINode _Node) =>
		{
			Rect frameRect = frameStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal);

			//frame's node is inside a panel node and need to spawn relative to it
			frameRect.x -= panel.Rect.x;
			frameRect.y -= panel.Rect.y;

			UIFrame.Create(_Node, "frame", frameRect, frameStyle);
		});

		CreateWheel(panel);
	}

	protected abstract void CreateWheel(UINode _ParentNode);

	public static MultiviewSlot GetSlot(MultiviewSlot _Slot)
	{
		MultiviewSlot slot = MultiviewSlot.BottomRight;

		if (_Slot != MultiviewSlot.All)
		{
			slot = _Slot;
		}
		else if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MenuUtils.IsTable(MultiviewManager.instance.GetViewInSlot(slot)))
		{
			slot = MultiviewSlot.BottomLeft;
		}

		return slot;
	}
}
