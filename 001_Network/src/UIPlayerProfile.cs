/*
 * Builds a player profile panel with a title, a left info column, a right scrollable property
 * column and a help strip along the bottom. CreateInfo stacks the status and a lite profile in a
 * vertical list. It adds a gift control when a table is given, or the player's tables when none
 * is. Then it lays out the action controls from GetActions in a three-by-two grid. GetActions
 * picks the actions from account flags, friendship, the table session and remote config. _Table
 * may be null, and several branches depend on that. When _CloseDialogAction is non-null, it runs
 * after any action marked CloseAfterClick.
 */
using Network.Packets;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfile : UINode
{
    public static UIPlayerProfile Create(UINode _Group, string _ID, Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        var instance = UITools.CreateObject<UIPlayerProfile>(_Group, _ID);

        instance.Create(_Rect, _Table, _Player, _CloseDialogAction);

        return instance;
    }

    public void Create(Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        base.Create(_Rect);

        // The title is 60 high across the full width, so both columns start their frames 60 below
        // their own top to sit under it.
        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 60), Language.Get("PROFILE_GAME_PROFILE_USER_INFO_AREA"), UIRender.GetStyle("profile_game_area_title"), false);

        // The left column is 318 wide at x+10. The right column starts at x+338 (a 10 margin, 318,
        // and a 10 gap) and takes the rest less a 10 right margin. Both leave 53 at the bottom for
        // the help strip.
        CreateInfo(
            new Rect(RectInLCS.x + 10, RectInLCS.y, 318, RectInLCS.height - 53),
            _Table,
            _Player,
            _CloseDialogAction
        );

        CreateProperty(
            new Rect(RectInLCS.x + 338, RectInLCS.y, RectInLCS.width - 338 - 10, RectInLCS.height - 53),
            _Player,
            _Table
        );
        // Top is yMax-47+6 = yMax-41, and the strip is 40 high, so it ends 1 above the panel
        // bottom.
        UIUtils.CreateHelp(
            this,
            new Rect(RectInLCS.x + 10, RectInLCS.yMax - 47 + 6, RectInLCS.width - 20, 40),
            Language.Get("PROFILE_GAME_PROFILE_HELP"),
            null);
    }

    private void CreateInfo (Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        UIUtils.CreateInnerFrame(this, new Rect(_Rect.x, _Rect.y + 60, _Rect.width, _Rect.height - 60), delegate (Rect _viewRect)
        {
            UILinkedList list = UILinkedList.Create(this, "info", new Rect(_viewRect.x + 10, _viewRect.y + 18, _viewRect.width - 20, 0), UILinkedList.Direction.Vertical);

            UIPlayerStatus.Create(list, "status", new Rect(0, 0, list.RectInLCS.width, 45), _Player, 60, true);

            Dictionary<PlayerInfo.PropertyFlag, UIStyle> styles = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
            styles.Add(PlayerInfo.PropertyFlag.Nick, UIRender.GetStyle("profile_game_player_nick"));
            styles.Add(PlayerInfo.PropertyFlag.Level, UIRender.GetStyle("profile_game_player_level"));
            styles.Add(PlayerInfo.PropertyFlag.Amount, UIRender.GetStyle("profile_game_player_amount"));
            // The last argument is 30 when a table is present and 0 otherwise.
            UINode profile = UIPlayerProfileLite.Create(list, "info", new Rect(0, 0, list.RectInLCS.width, 120), _Player, styles, false, (_Table.IsNotNULL() ? 30 : 0));

            if (_Table.IsNotNULL())
            {
                // The getter reads _Player.Gift each time it is invoked, rather than a value
                // captured here.
                UIPlayerGift.Create(profile, "gift", new Rect(91, 31, 58, 58),
                    delegate
                    {
                        return _Player.Gift;
                    },
                    delegate
                    {
                        // Gifts cannot be sent while spectating; an explanatory dialog is shown
                        // and logged instead.
                        if (_Table.IsNotNULL() && !_Table.Session.Spectate)
                        {
                            // The recipient list puts the profile's player first, then each other
                            // seated player who has not left. Null seats and the profile player's
                            // own Info are skipped, so no entry is repeated.
                            List<PlayerInfo> list2 = new List<PlayerInfo>();
                            list2.Add(_Player);
                            foreach (PlayerBase player in _Table.Players)
                            {
                                if (player != null && !player.Leave && _Player != player.Info)
                                {
                                    list2.Add(player.Info);
                                }
                            }
                            UIDialogShop.Instantiate(list2.ToArray(), ShopClassType.Gift);
                        }
                        else
                        {
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_TITLE"), Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden);
                            StatisticManager.LogErrorMessage("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE");
                        }
                    }
                );
            }

            UISize buttonSize = new UISize(80, 80);
            // The grid is centred across three 80-wide columns. For example, a view width of 298
            // gives x+(298-240)/2 = x+29. The two 80-high rows end 10 above the frame bottom.
            Vector2 position = new Vector2(_viewRect.x + (_viewRect.width - buttonSize.width * 3) * 0.5f, _viewRect.yMax - buttonSize.height * 2 - 10);

            // With no table, the player's tables strip is placed 70 above the button grid.
            if (_Table.IsNULL())
            {
                UIPlayerTables.Create(this, "tables", new Rect(_viewRect.x + 10, position.y - 70, _viewRect.width - 20, 64), _Player, UIRender.GetStyle("profile_game_table_long"), _CloseDialogAction);
            }

            List<Action> buttons = GetActions(_Table, _Player);
            // Index is j+i*3, so row 1, column 2 maps to action 5. Only the first six actions can
            // be placed, and shorter lists leave empty cells.
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    int index = j + i * 3;
                    if (index < buttons.Count)
                    {
                        Rect buttonRect = new Rect(position.x + j * buttonSize.width, position.y + i * buttonSize.height, buttonSize.width, buttonSize.height);
                        // A fresh local for each cell, so each closure below keeps its own action.
                        Action currentAction = buttons[index];
                        switch (currentAction.Type)
                        {
                            case ControlType.Buton:
                                // The action's Delegate runs before the optional close.
                                UIButton.Create(this, string.Format("button_action_{0}_{1}", i, j), buttonRect, string.Empty, currentAction.Style, delegate
                                {
                                    currentAction.Delegate();
                                    if (currentAction.CloseAfterClick && _CloseDialogAction != null)
                                    {
                                        _CloseDialogAction();
                                    }
                                }, UIButtonHoverModificator.DarkeningEffect);
                            break;
                            case ControlType.Toggle:
                                // The toggle starts from ToggleDefaultValue and passes each new
                                // value to ToggleDelegate.
                                UIToggle.Create(this, string.Format("button_image_{0}_{1}",i,j), buttonRect, currentAction.ToggleDefaultValue, string.Empty, currentAction.Style, delegate (bool _Value)
                                {
                                    currentAction.ToggleDelegate(_Value);
                                    if (currentAction.CloseAfterClick && _CloseDialogAction != null)
                                    {
                                        _CloseDialogAction();
                                    }
                                }, UIButtonHoverModificator.DarkeningEffect);
                            break;
                        }
                    }
                }
            }
        }, false);
    }

    private void CreateProperty(Rect _Rect, PlayerInfo _Player, Table _Table)
    {
        // The right column is a clipped draggable area whose movable content is a vertical linked
        // list, with a vertical scroll view bound to it.
        UIUtils.CreateInnerFrame(this, new Rect(_Rect.x, _Rect.y + 60, _Rect.width, _Rect.height - 60), delegate (Rect _viewRect)
        {
            UIDraggable draggable = UIDraggable.Create(this, "info", new Rect(_viewRect.x + 10, _viewRect.y, _viewRect.width - 20, _viewRect.height), new Vector2(0, 1), false);
            draggable.EnableAttribute(UIAttributeClipping.ID, true);
            draggable.Movable = UILinkedList.Create(draggable, "movable", new Rect(0, 0, _viewRect.width - 20, 0), UILinkedList.Direction.Vertical);

            UIScrollView.Create(this, "scroll_view", draggable.Rect, draggable, UIScrollView.Oreintation.Vertical);


            // 10-high empty nodes pad the top and bottom of the list.
            UINode.Create(draggable.Movable, "empty", new Rect(0, 0, 0, 10), false);
            // Each section starts at the list origin and spans its full width.
            Rect listMovableRect = new Rect(0, 0, draggable.Movable.RectInLCS.width, 0);

            
            UIPlayerAchievement achievements = UIPlayerAchievement.Create(draggable.Movable, "achives", listMovableRect, _Player);
            UIPlayerProperty properties = UIPlayerProperty.Create(draggable.Movable, "props", listMovableRect, _Player, _Table, UIPlayerProperty.Flag.Status | UIPlayerProperty.Flag.Gift);
            // The moderator section appears only when the local account is a moderator, whatever
            // profile is shown.
            if (Account.instance.Info.IsModerator)
            {
                UIPlayerModerator moderator = UIPlayerModerator.Create(draggable.Movable, "moderator", listMovableRect, _Player);
            }

            UINode.Create(draggable.Movable, "empty", new Rect(0, 0, 0, 10), false);

        }, false);
    }

    /// <summary>
    /// One grid control: buttons use Delegate and toggles use ToggleDelegate. Type defaults to
    /// Buton, the first enum member, so entries that do not set Type become buttons.
    /// CloseAfterClick defaults to false.
    /// </summary>
    private class Action
    {
        public UIStyle Style;
        public System.Action Delegate;
        public System.Action<bool> ToggleDelegate;
        public ControlType Type;
        public bool CloseAfterClick;
        public bool ToggleDefaultValue;
    }

    private enum ControlType
    {
        Buton, Toggle
    }

    /// <summary>
    /// List order is grid order. At most six entries can come out: the local account gets at most
    /// property and add-chips, while another player can get property, mute, friend, send-chips,
    /// message and complain.
    /// </summary>
    private List<Action> GetActions(Table _Table, PlayerInfo _Player)
    {
        List<Action> result = new List<Action>();

        if (Account.instance.EnableGifts)
        {
            result.Add(new Action()
            {
                Style = UIRender.GetStyle("profile_game_property_fit"),
                Delegate = delegate ()
                {
                    UIDialogShop.Instantiate(new PlayerInfo[] { _Player }, ShopClassType.Property);
                },
                CloseAfterClick = true
            });
        }

        // Finds the seat whose Info.ID matches. player stays null when the profile player is not
        // seated, and the poker buy-in then falls back to Account.instance.DialogHolder.
        PlayerBase player = null;
        if (_Table.IsNotNULL())
        {
            foreach (PlayerBase p in _Table.Players)
            {
                if (p.Info.ID == _Player.ID)
                {
                    player = p;
                    break;
                }
            }
            // The mute toggle is offered only for other players who are seated at this table.
            if (player != null && player.Info != null && !player.Info.IsAccount)
            {
                result.Add(new Action()
                {
                    Style = UIRender.GetStyle("profile_chat_block_fit"),
                    ToggleDelegate = delegate (bool _Value)
                    {
                        // Writes Muted straight onto the seat and leaves the dialog open, since
                        // CloseAfterClick is not set.
                        player.Muted = _Value;
                    },
                    Type = ControlType.Toggle,
                    ToggleDefaultValue = player.Muted
                });
            }
        }

        if (!_Player.IsAccount)
        {
            if (_Player.IsFriend == true)
            {
                result.Add(new Action()
                {
                    Style = UIRender.GetStyle("profile_game_remove_friend_fit"),
                    Delegate = delegate ()
                    {
                        UIDialogBuddyRemove.Instantiate(_Player);
                    },
                    CloseAfterClick = true
                });
            }
            else
            {
                result.Add(new Action()
                {
                    Style = UIRender.GetStyle("profile_game_add_friend_fit"),
                    Delegate = delegate ()
                    {
                        UIDialogBuddyAdd.Instantiate(_Player);
                    },
                    CloseAfterClick = true
                });
            }
        }

        // Adding chips is offered for the player's own account, except inside a tournament
        // session.
        if (_Player.IsAccount && (_Table.IsNULL() || !_Table.Session.Tournament))
        {
            result.Add(new Action()
            {
                Style = UIRender.GetStyle("profile_game_add_chips_fit"),
                Delegate = delegate ()
                {
                    // At a table and not spectating, poker opens the buy-in dialog while roulette
                    // and blackjack do nothing. With no table, or while spectating, the chips page
                    // of the store opens instead.
                    if (_Table.IsNotNULL() && !_Table.Session.Spectate && !_Table.Session.Tournament)
                    {
                        switch (_Table.Session.Table.GameID)
                        {
                            case GameID.ROULETTE:
                                break;
                            case GameID.POKER:
                                // The dialog's amount callback sends SetPokerMoney. On success the
                                // session stops spectating and DidBuyInThisRound is set. On error
                                // the processing overlay closes and a transfer-limit error is
                                // shown and logged.
                                UIDialogChipsBuyInGame.Instantiate(_Table.Session.Table, player ?? Account.instance.DialogHolder, delegate (long _Amount)
                                {
                                    GameClient.instance.Send(new Network.Packets.SetPokerMoney(_Table.Session.Table.ID, _Amount, delegate ()
                                        {
                                            _Table.Session.Spectate = false;
                                            _Table.DidBuyInThisRound = true;
                                        }, delegate (string _Error)
                                        {
                                            UIProcessing.DestroyInstance();
                                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden);
                                            StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
                                        }, delegate ()
                                        {
                                            UIProcessing.DestroyInstance();
                                        }

                                    ));
                                }, delegate ()
                                {
                                });
                            break;
                            case GameID.BLACKJACK:
                            break;
                        }
                    }
                    else
                    {
                        MenuStore.Instantiate(UIStore.PageType.Chips);
                    }
                },
                CloseAfterClick = true
            });
        }
        else if (!_Player.IsAccount && RemoteConfig.SendChipsMode != Project.SendChipsMode.No)
        {
            result.Add(new Action()
            {
                Style = UIRender.GetStyle("profile_game_send_chips_fit"),
                Delegate = delegate ()
                {
                    UIDialogChipsSend.Instantiate(_Player);
                },
                CloseAfterClick = true
            });
        }
        // Messaging is offered only to friends, never to the player's own account.
        if (!_Player.IsAccount && _Player.IsFriend == true)
        {
            result.Add(new Action()
            {
                Style = UIRender.GetStyle("profile_game_message_fit"),
                Delegate = delegate ()
                {
                    MenuSignals.Instantiate(UISignals.PageType.Messages, _Player);
                },
                CloseAfterClick = true
            });
        }
        // Complaints are gated by AppConfig.SUPPORT_SUPPORT and offered only for other players.
        if (AppConfig.SUPPORT_SUPPORT && !_Player.IsAccount)
        {
            result.Add(new Action()
            {
                Style = UIRender.GetStyle("profile_game_complain_fit"),
                Delegate = delegate ()
                {
                    UIDialogComplain.Instantiate(_Player);
                },
                CloseAfterClick = true
            });
        }
        return result;
    }
}
