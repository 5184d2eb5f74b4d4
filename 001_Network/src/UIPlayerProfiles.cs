/*
 * Builds player profile panels for the menu UI: a compact vertical list, a full panel with an
 * avatar and text column, and two lite variants that differ only in the avatar node they create.
 * The compact and full panels create their child groups once in Create and then call each Update*
 * method with force set so the groups are filled. After that, Update, Unity's per-frame message,
 * calls the same methods without force. Each one compares a cached value with the player's current
 * one and rebuilds or retexts its group only when they differ. The lite variants leave
 * construction to a shared base through CreateWithProps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Vertical list of sections for one player. Status, summary, level and location rows, action
/// buttons and tables come first, then achievements, property and an optional moderator section.
/// Most buttons run their own action and then invoke m_Action if one was given.
/// </summary>
public class UIPlayerProfileCompact : UILinkedList
{
    private PlayerInfo m_Player;
    private Action m_Action;

    /// <summary>
    /// Last location rendered; UpdateLocation compares it with the player's current location so the
    /// rows are rebuilt only on change.
    /// </summary>
    private string m_Location;
    /// <summary>
    /// Starts as a zero-size placeholder; UpdateLocation gives it a height only when there is a
    /// location to show.
    /// </summary>
    private UINode m_LocationGroup;

    /// <summary>
    /// Cached level, 0 until the first forced update; a player at level 0 would otherwise never be
    /// drawn, which is why Create forces the call.
    /// </summary>
    private int m_Level;
    /// <summary>
    /// Created only for the player's own account; for other players it stays unset, and UpdateLevel
    /// exits through IsNULL.
    /// </summary>
    private UINode m_LevelGroup;

    /// <summary>
    /// Cached friend state, false by default; the forced UpdateActions in Create builds the buttons
    /// even when the player is not a friend.
    /// </summary>
    private bool m_IsFriend;
    private UINode m_ActionsGroup;

    /// <summary>
    /// Factory that adds the component under _Group with the given id and then runs the instance
    /// Create with the same arguments.
    /// </summary>
    public static UIPlayerProfileCompact Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Action _Action = null)
    {
        UIPlayerProfileCompact node = UITools.CreateObject<UIPlayerProfileCompact>(_Group, _ID);
        node.Create(_Rect, _Profile, _Action);
        return node;
    }

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// With no player nothing was built, so there is nothing to refresh. Each Update* returns early
    /// when its cached value still matches, so this stays cheap while nothing changes.
    /// </summary>
    private void Update()
    {
        if (m_Player == null)
            return;

        UpdateLocation();
        UpdateLevel();
        UpdateActions();
    }

    /// <summary>
    /// The base Create must run first so the list is vertical before children are added. Children
    /// stack in creation order, so the order of the Create*Node calls is the on-screen order. A
    /// null player leaves the list empty.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Player, Action _Action = null)
    {
        Create(_Rect, Direction.Vertical);

        m_Player = _Player;
        m_Action = _Action;

        if (m_Player != null)
        {
            CreateDescrNode();
            CreateAchivesNode();
            CreatePropertyNode();

            // Moderator rights are checked on the viewing account, not on the profile's player.
            if (Account.instance.Info.IsModerator)
            {
                CreateModeratorNode();
            }

            UpdateLocation(true);
            UpdateLevel(true);
            UpdateActions(true);
        }
    }

    private void CreateDescrNode()
    {
        UIPlayerStatus.Create(this, "status", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, 47f);

        // Level appears once either way: other players get it in the lite summary, while the own
        // account shows coins there and gets the separate level row created below.
        PlayerInfo.PropertyFlag flags = PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount;

        if (m_Player.IsAccount)
            flags |= PlayerInfo.PropertyFlag.Coins;
        else
            flags |= PlayerInfo.PropertyFlag.Level;

        UIPlayerProfileLite.Create(this, "lite_profile", new Rect(0.0f, 0.0f, RectInLCS.width, 94f), m_Player, flags);

        CreateEmptyNode(10f);

        if (m_Player.IsAccount)
            m_LevelGroup = UINode.Create(this, "level", new Rect(0, 0, 0, 0), false);

        // Zero-size placeholders take no space in the list until their Update* method fills them.
        m_LocationGroup = UINode.Create(this, "location", new Rect(0, 0, 0, 0), false);

        CreateEmptyNode(4f);

        // Settings and sign-in/out buttons are only shown for the viewer's own account.
        if(m_Player.IsAccount)
        {
            UIButton.Create(this, "button_settings", new Rect(0.0f, 0.0f, RectInLCS.width, 52f), Language.Get("MAIN_PROFILE"), UIRender.GetStyle("lite_profile_settings"),
                () =>
                {
                    MenuProfile.Instantiate();
                },
                UIButtonHoverModificator.DarkeningEffect
            );

            CreateEmptyNode(3f);

            // The login-type button and its spacer are added only when AppConfig.IS_TANGO is
            // false. A login type not matched by the switch gets no button, but the spacer is
            // still added.
            if(!AppConfig.IS_TANGO)
            {
                switch(Account.instance.LoginType)
                {
                    // Roulette and Facebook show a sign-out label, while Guest shows sign-in. All
                    // three call MenuUtils.TryExitFromGame and then the callback.
                    case AccountType.Roulette:
                        UIButton.Create(this, "button_roulette", new Rect(0.0f, 0.0f, RectInLCS.width, 52f), Language.Get("MENU_BASE_SIGNOUT"), UIRender.GetStyle("lite_profile_signin"),
                            () =>
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            },
                            UIButtonHoverModificator.DarkeningEffect
                        );
                        break;

                    case AccountType.Guest:
                        UIButton.Create(this, "button_guest", new Rect(0.0f, 0.0f, RectInLCS.width, 52f), Language.Get("MENU_BASE_SIGNIN"), UIRender.GetStyle("lite_profile_signin"),
                            () =>
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            },
                            UIButtonHoverModificator.DarkeningEffect
                        );
                        break;

                    case AccountType.Facebook:
                        UIButton.Create(this, "button_facebook", new Rect(0.0f, 0.0f, RectInLCS.width, 52f), Language.Get("MENU_BASE_SIGNOUT"), UIRender.GetStyle("lite_profile_outfb"),
                            () =>
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            },
                            UIButtonHoverModificator.DarkeningEffect
                        );
                        break;
                }
                CreateEmptyNode(10f);
            }
        }

        m_ActionsGroup = UINode.Create(this, "actions", new Rect(0, 0, 0, 0), false);

        CreateEmptyNode(10f);

        // The callback is passed on to the tables section as well.
        UIPlayerTables.Create(this, "tables", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, m_Action);
    }

    private void CreatePropertyNode()
    {
        // The cast gives null a type so the call binds to the overload that takes a Table.
        UIPlayerProperty.Create(this, "property", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, (Table)null, UIPlayerProperty.Flag.Role, 62f);
    }

    private void CreateAchivesNode()
    {
        UIPlayerAchievement.Create(this, "achievements", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, 62f);
    }

    private void CreateModeratorNode()
    {
        UIPlayerModerator.Create(this, "moderator", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player);
    }

    /// <summary>
    /// Spacer with zero width and the given height, used only to push later siblings down.
    /// </summary>
    private void CreateEmptyNode(float _Height)
    {
        UINode.Create(this, "null", new Rect(0.0f, 0.0f, 0.0f, _Height), false);
    }

    /// <summary>
    /// Rebuilds the key/value row. The key column is 95 wide and the value starts at 105 and takes
    /// the remaining width. The row height is the taller wrapped height: a key of 20 beside a
    /// two-line value of 40 gives 40. An empty location leaves the group at zero height, which
    /// hides the row.
    /// </summary>
    private void UpdateLocation(bool _Force = false)
    {
        if (m_LocationGroup.IsNULL())
            return;

        string location = m_Player.Location;
        if (location == m_Location && !_Force)
            return;

        m_Location = location;

        // Old texts are removed and the rect is reset first, so a location that becomes empty
        // collapses the row instead of leaving stale text.
        m_LocationGroup.RemoveAllNodes();
        m_LocationGroup.RectInLCS = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        if(!string.IsNullOrEmpty(m_Location))
        {
            UIStyle styleKey = UIRender.GetStyle("menu_friend_info_level_key");
            UIStyle styleVal = UIRender.GetStyle("menu_friend_info_level_value");

            float height1 = styleKey.CalcHeight(Language.Get("PROFILE_LOCATION"), 95f, true);
            float height2 = styleVal.CalcHeight(m_Location, RectInLCS.width - 105f, true);
            float height = Mathf.Max(height1, height2);

            UIText.Create(m_LocationGroup, "key", new UnityEngine.Rect(0f, 0f, 95f, height), Language.Get("PROFILE_LOCATION"), styleKey);
            UIText.Create(m_LocationGroup, "val", new UnityEngine.Rect(105f, 0f, RectInLCS.width - 105f, height), m_Location, styleVal);

            m_LocationGroup.RectInLCS = new Rect(0, 0, RectInLCS.width, height);
        }
    }

    /// <summary>
    /// Same layout as UpdateLocation, but always shown. The level is formatted with "N" using
    /// Utility.CurrencyFormatInfo for its separators.
    /// </summary>
    private void UpdateLevel(bool _Force = false)
    {
        if (m_LevelGroup.IsNULL())
            return;

        if (m_Level == m_Player.Level && !_Force)
            return;

        m_Level = m_Player.Level;

        m_LevelGroup.RemoveAllNodes();

        UIStyle styleKey = UIRender.GetStyle("menu_friend_info_level_key");
        UIStyle styleVal = UIRender.GetStyle("menu_friend_info_level_value");
        string value = m_Level.ToString("N", Utility.CurrencyFormatInfo);

        float height1 = styleKey.CalcHeight(Language.Get("PROFILE_LEVEL"), 95f, true);
        float height2 = styleVal.CalcHeight(value, RectInLCS.width - 105f, true);
        float height = Mathf.Max(height1, height2);

        UIText.Create(m_LevelGroup, "key", new UnityEngine.Rect(0f, 0f, 95f, height), Language.Get("PROFILE_LEVEL"), styleKey);
        UIText.Create(m_LevelGroup, "val", new UnityEngine.Rect(105f, 0f, RectInLCS.width - 105f, height), value, styleVal);

        m_LevelGroup.RectInLCS = new Rect(0, 0, RectInLCS.width, height);
    }

    /// <summary>
    /// Rebuilds the centred row of 64x64 buttons, spaced 5 apart. Only the friend state triggers a
    /// rebuild, so changes to EnableGifts or SendChipsMode appear only after the friend state
    /// changes.
    /// </summary>
    private void UpdateActions(bool _Force = false)
    {
        if (m_ActionsGroup.IsNULL())
            return;

        bool isFriend = m_Player.IsFriend;
        if (m_IsFriend == isFriend && !_Force)
            return;

        m_IsFriend = isFriend;

        m_ActionsGroup.RemoveAllNodes();

        if (m_Player.IsAccount)
        {
            UIStyle styleAddChips = UIRender.GetStyle("profile_game_add_chips");
            UIStyle styleBuyGift = UIRender.GetStyle("profile_game_property");

            const float heightAction = 64f;
            Vector2 sizeAction = new Vector2(64f, 64f);
            float widthInterval = 5f;
            float widthActions = sizeAction.x;

            // Own account: an add-chips button, plus a gift button if gifts are enabled. Two
            // buttons are 64+5+64 = 133 wide, so in a width of 300 the row starts at (300-133)/2 =
            // 83.5. The y offset (64-64)/2 is 0.
            if (Account.instance.EnableGifts)
                widthActions += sizeAction.x + widthInterval;

            float posX = (RectInLCS.width - widthActions) * 0.5f;

            UIButton.Create(m_ActionsGroup, "button_addchips", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleAddChips, () =>
            {
                StatisticManager.LogUIButtonClick("button_addchips");
                MenuStore.Instantiate(UIStore.PageType.Chips);
                if (m_Action != null)
                    m_Action();
            }, UIButtonHoverModificator.DarkeningEffect);

            posX += sizeAction.x + widthInterval;
            if (Account.instance.EnableGifts)
            {
                UIButton.Create(m_ActionsGroup, "button_buygift", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleBuyGift, () =>
                {
                    UIDialogShop.Instantiate(new PlayerInfo[] { m_Player }, ShopClassType.Property);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);
            }
        }
        else
        {
            UIStyle styleSendChips = UIRender.GetStyle("profile_game_send_chips");
            UIStyle styleBuyGift = UIRender.GetStyle("profile_game_property");
            UIStyle styleRemoveFriend = UIRender.GetStyle("profile_game_remove_friend");
            UIStyle styleAddFriend = UIRender.GetStyle("profile_game_add_friend");
            UIStyle styleSendMessage = UIRender.GetStyle("profile_game_message");

            const float heightAction = 64f;
            Vector2 sizeAction = new Vector2(64f, 64f);
            float widthInterval = 5f;
            float widthActions = 0f;

            // The starting width assumes every button: four for a friend (send chips, gift,
            // remove, message) is 4*64+3*5 = 271, and three for a non-friend is 202. Each disabled
            // feature then subtracts 69. A non-friend with gifts and send-chips both off gets
            // 202-138 = 64, a single centred add-friend button.
            if (m_IsFriend)
            {
                widthActions = sizeAction.x + widthInterval + sizeAction.x + widthInterval + sizeAction.x + widthInterval + sizeAction.x;
            }
            else
            {
                widthActions = sizeAction.x + widthInterval + sizeAction.x + widthInterval + sizeAction.x;
            }

            if (!Account.instance.EnableGifts)
                widthActions -= sizeAction.x + widthInterval;

            if (RemoteConfig.SendChipsMode == Project.SendChipsMode.Disable)
                widthActions -= sizeAction.x + widthInterval;

            float posX = (RectInLCS.width - widthActions) * 0.5f;

            if (RemoteConfig.SendChipsMode != Project.SendChipsMode.Disable)
            {
                UIButton.Create(m_ActionsGroup, "button_addchips", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleSendChips, () =>
                {
                    UIDialogChipsSend.Instantiate(m_Player);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);

                posX += sizeAction.x + widthInterval;
            }

            if (Account.instance.EnableGifts)
            {
                UIButton.Create(m_ActionsGroup, "button_buygift", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleBuyGift, () =>
                {
                    UIDialogShop.Instantiate(new PlayerInfo[] { m_Player }, ShopClassType.Property);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);

                posX += sizeAction.x + widthInterval;
            }

            // After the assignment above, isFriend and m_IsFriend hold the same value, so the
            // width and the buttons agree.
            if (isFriend)
            {
                UIButton.Create(m_ActionsGroup, "button_removefriend", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleRemoveFriend, () =>
                {
                    UIDialogBuddyRemove.Instantiate(m_Player);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);

                posX += sizeAction.x + widthInterval;

                UIButton.Create(m_ActionsGroup, "button_sendmessage", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleSendMessage, () =>
                {
                    MenuSignals.Instantiate(m_Player);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);

                posX += sizeAction.x + widthInterval;
            }
            else
            {
                UIButton.Create(m_ActionsGroup, "button_addfriend", new Rect(posX, (heightAction - sizeAction.y) * 0.5f, sizeAction.x, sizeAction.y), string.Empty, styleAddFriend, () =>
                {
                    UIDialogBuddyAdd.Instantiate(m_Player);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);

                posX += sizeAction.x + widthInterval;
            }
        }

        // The row is always 64 high, even in the own-account branch where buttons may be fewer.
        m_ActionsGroup.RectInLCS = new Rect(0.0f, 0.0f, RectInLCS.width, 64f);
    }
}

/// <summary>
/// Profile with a fixed 211-high info block. The avatar frame sits at the left and a stacked text
/// column starts at x=207, with the action buttons placed inside the same block. Its buttons do not
/// invoke m_Action; the callback only reaches the tables section.
/// </summary>
public class UIPlayerProfileFull : UILinkedList
{
    private PlayerInfo m_Player;

    private string m_Nick;
    private UIText m_NickGroup;

    private double m_Amount;
    private UIText m_AmountGroup;

    private double m_Coins;
    private UIText m_CoinsGroup;

    private string m_Location;
    private UIText m_LocationGroup;

    private int m_Level;
    private UIText m_LevelGroup;

    private bool m_IsFriend;
    private UINode m_ActionsGroup;

    private Action m_Action;

    public static UIPlayerProfileFull Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Action _Action = null)
    {
        UIPlayerProfileFull node = UITools.CreateObject<UIPlayerProfileFull>(_Group, _ID);
        node.Create(_Rect, _Profile, _Action);
        return node;
    }

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    private void Update()
    {
        if (m_Player == null)
            return;

        UpdateNick();
        UpdateAmount();
        UpdateCoins();
        UpdateLocation();
        UpdateLevel();
        UpdateActions();
    }

    /// <summary>
    /// Unlike the compact panel there is no null check, so _Player must be non-null:
    /// CreateDescrNode reads m_Player.IsAccount. The forced updates follow once every text field
    /// exists.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Player, Action _Action)
    {
        Create(_Rect, Direction.Vertical);

        m_Player = _Player;
        m_Action = _Action;

        CreateDescrNode();
        CreateAchivesNode();
        CreatePropertyNode();

        if (Account.instance.Info.IsModerator)
        {
            CreateModeratorNode();
        }

        UpdateNick(true);
        UpdateAmount(true);
        UpdateCoins(true);
        UpdateLocation(true);
        UpdateLevel(true);
        UpdateActions(true);
    }

    private void CreateDescrNode()
    {
        CreateEmptyNode(16f);

        UIPlayerStatus.Create(this, "status", new Rect(0f, 0f, RectInLCS.width, 0f), m_Player, 90f);

        UINode node = UINode.Create(this, "info", new Rect(0f, 0f, RectInLCS.width, 211f), false);

        UINode avatarNodeFrame = UINode.Create(node, "avatar_node", new Rect(2, 0, 181, 181), false);
        // The avatar is placed at (2,2) inside the 181x181 frame node, sized 179x179.
        UINode avatar = UIPlayerAvatar.Create(avatarNodeFrame, "avatar", new Rect(2, 2, avatarNodeFrame.RectInLCS.width - 2, avatarNodeFrame.RectInLCS.height - 2), m_Player);
        UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");

        // The resizable node wraps the avatar, and its callback draws the white frame around the
        // avatar rect widened by the style's padding.
        UIResizableNode.Create(avatar, "ResizableNode", avatar.RectInLCS,
            _Node =>
            {
                UIFrame.Create(_Node, "avatar_frame", frameStyle.AddPaddingToRect(avatar.RectInLCS), frameStyle);
            });

        // The text column stacks name 30, amount 30, coins 30 (own account only), level 24 and
        // location 24. For an account, location spans y 114 to 138; for others it spans 84 to 108.
        float posY = 0.0f;
        float posX = 207f;
        float width = node.RectInLCS.width - posX;

        m_NickGroup = UIText.Create(node, "name", new Rect(posX, posY, width, 30f), string.Empty, UIRender.GetStyle("menu_friend_profile_name"));
        posY += 30f;

        m_AmountGroup = UIText.Create(node, "amount", new Rect(posX, posY, width, 30f), string.Empty, UIRender.GetStyle("menu_friend_profile_money"));
        posY += 30f;

        if (m_Player.IsAccount)
        {
            m_CoinsGroup = UIText.Create(node, "coins", new Rect(posX, posY, width, 30f), string.Empty, UIRender.GetStyle("menu_friend_profile_coins"));
            posY += 30f;
        }

        m_LevelGroup = UIText.Create(node, "level", new Rect(posX, posY, width, 24f), string.Empty, UIRender.GetStyle("menu_friend_info_level_value"));
        posY += 24f;

        m_LocationGroup = UIText.Create(node, "location", new Rect(posX, posY, width, 24f), string.Empty, UIRender.GetStyle("menu_friend_info_location_value"));


        // The actions row starts at y=138 inside the info block and is 64 high, so it ends at 202
        // of the block's 211.
        m_ActionsGroup = UINode.Create(node, "actions", new Rect(0f, 138f, node.RectInLCS.width, 64f), false);

        UIPlayerTables.Create(this, "tables", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, m_Action);
    }

    private void CreatePropertyNode()
    {
        UIPlayerProperty.Create(this, "property", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, (Table)null, UIPlayerProperty.Flag.Role, 62f);
    }

    private void CreateAchivesNode()
    {
        UIPlayerAchievement.Create(this, "achievements", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, 62f);
    }

    private void CreateModeratorNode()
    {
        UIPlayerModerator.Create(this, "moderator", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player);
    }

    private void CreateEmptyNode(float _Height)
    {
        UINode.Create(this, "null", new Rect(0.0f, 0.0f, 0.0f, _Height), false);
    }

    /// <summary>
    /// These updaters only replace a text, with no rebuild or resize, since the text fields keep
    /// fixed rects.
    /// </summary>
    private void UpdateNick(bool _Force = false)
    {
        if (m_NickGroup.IsNULL())
            return;

        if (m_Player.Nick == m_Nick && !_Force)
            return;

        m_Nick = m_Player.Nick;
        m_NickGroup.Text = m_Nick;
    }

    private void UpdateAmount(bool _Force = false)
    {
        if (m_AmountGroup.IsNULL())
            return;

        double amount = m_Player.Amount;
        // The double amount is compared exactly; any change at all refreshes the formatted text.
        if (m_Amount == amount && !_Force)
            return;

        m_Amount = amount;
        m_AmountGroup.Text = Utility.ToDisplayCurrencyString(m_Amount, true, false, false, true);
    }

    private void UpdateCoins(bool _Force = false)
    {
        // Coins are read from Gold and the field exists only for accounts, so other players skip
        // this through IsNULL.
        if (m_CoinsGroup.IsNULL())
            return;

        if (m_Coins == m_Player.Gold && !_Force)
            return;

        m_Coins = m_Player.Gold;
        m_CoinsGroup.Text = Utility.StringFormat(Language.Get("PROFILE_COINS_OF_PLAYER"), Utility.ToDisplayCurrencyString(m_Coins, true, false, false, false));
    }

    private void UpdateLocation(bool _Force = false)
    {
        if (m_LocationGroup.IsNULL())
            return;

        string location = m_Player.Location;
        if (location == m_Location && !_Force)
            return;

        m_Location = location;
        m_LocationGroup.Text = m_Location;
    }

    private void UpdateLevel(bool _Force = false)
    {
        if (m_LevelGroup.IsNULL())
            return;

        if (m_Level == m_Player.Level && !_Force)
            return;

        m_Level = m_Player.Level;
        // The formatted level number is inserted into the localized PROFILE_LEVEL_OF_PLAYER
        // template.
        m_LevelGroup.Text = Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), m_Level.ToString("N", Utility.CurrencyFormatInfo));
    }

    /// <summary>
    /// Rebuilds left-aligned buttons starting at x=195, each 64 wide and advancing 69, which leaves
    /// a 5 gap; unlike the compact panel, the row is not centred. Every enabled feature adds a
    /// button: send chips, friend buttons, gift, then complain.
    /// </summary>
    private void UpdateActions(bool _Force = false)
    {
        if (m_ActionsGroup.IsNULL())
            return;

        bool isFriend = m_Player.IsFriend;
        if (m_IsFriend == isFriend && !_Force)
            return;

        m_IsFriend = isFriend;

        m_ActionsGroup.RemoveAllNodes();

        float posX = 195f;

        if (RemoteConfig.SendChipsMode != Project.SendChipsMode.Disable)
        {
            UIButton.Create(m_ActionsGroup, "add_chips", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_send_chips"),
            () =>
            {
                UIDialogChipsSend.Instantiate(m_Player);
            }, UIButtonHoverModificator.DarkeningEffect);
            posX += 69f;
        }

        // A friend gets remove and message buttons. A non-friend gets add friend only if the
        // player is not the viewer's own account, so the own profile shows no friend button.
        if (m_IsFriend)
        {
            UIButton.Create(m_ActionsGroup, "remove_friend", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_remove_friend"),
              () =>
              {
                  UIDialogBuddyRemove.Instantiate(m_Player);
              }, UIButtonHoverModificator.DarkeningEffect);
            posX += 69f;

            UIButton.Create(m_ActionsGroup, "send_message", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_message"),
              () =>
              {
                  MenuSignals.Instantiate(m_Player);
              }, UIButtonHoverModificator.DarkeningEffect);
            posX += 69f;
        }
        else if (!m_Player.IsAccount)
        {
            UIButton.Create(m_ActionsGroup, "add_friend", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_add_friend"),
           () =>
           {
               UIDialogBuddyAdd.Instantiate(m_Player);
           }, UIButtonHoverModificator.DarkeningEffect);
            posX += 69f;
        }

        if (Account.instance.EnableGifts)
        {
            UIButton.Create(m_ActionsGroup, "buy_gift", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_property"),
            () =>
            {
                UIDialogShop.Instantiate(new PlayerInfo[] { m_Player }, ShopClassType.Property);
            }, UIButtonHoverModificator.DarkeningEffect);
            posX += 69f;
        }

        // The complain button is last, gated by AppConfig.SUPPORT_SUPPORT, so posX is not advanced
        // after it.
        if (AppConfig.SUPPORT_SUPPORT)
        {
            UIButton.Create(m_ActionsGroup, "button_complain", new Rect(posX, 0f, 64f, 64f), string.Empty, UIRender.GetStyle("profile_game_complain"),
             () =>
             {
                 UIDialogComplain.Instantiate(m_Player);
             }, UIButtonHoverModificator.DarkeningEffect);
        }
    }
}

/// <summary>
/// Lite summary that adds a UIPlayerAvatar through the shared base.
/// </summary>
public class UIPlayerProfileLite : UIPlayerProfileLiteBase
{
    public static UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0)
    {
        // The flags overload hands the dictionary overload below to CreateWithProps as a method
        // group. The base result is cast with as, so the result is null if the base returns any
        // other node type.
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, Create, _Padding) as UIPlayerProfileLite;
    }

    public static UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online = false, float _Padding = 0)
    {
        UIPlayerProfileLite node = UITools.CreateObject<UIPlayerProfileLite>(_Group, _ID);
        node.Create(_Rect, _Profile, _Props, _Online, _Padding);
        return node;
    }

    protected override void CrtUIPlayerAvatar(UnityEngine.Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        // The square avatar is centred on the avatar node's origin: a rect of height 94 gives
        // (-47, -47, 94, 94).
        UIPlayerAvatar.Create(m_AvatarNode, "avatar", new Rect(-_Rect.height / 2f, -_Rect.height / 2f, _Rect.height, _Rect.height), _Profile, _Online);
    }
}

#region Layout 2.0

/// <summary>
/// Identical to UIPlayerProfileLite except that the avatar is created with UIPlayerAvatar2.
/// </summary>
public class UIPlayerProfileLite2 : UIPlayerProfileLiteBase
{
    public static UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0)
    {
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, Create, _Padding) as UIPlayerProfileLite2;
    }

    public static UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online = false, float _Padding = 0)
    {
        UIPlayerProfileLite2 node = UITools.CreateObject<UIPlayerProfileLite2>(_Group, _ID);
        node.Create(_Rect, _Profile, _Props, _Online, _Padding);
        return node;
    }

    protected override void CrtUIPlayerAvatar(UnityEngine.Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        // Same centring as the first lite variant, using the layout 2.0 avatar node.
        UIPlayerAvatar2.Create(m_AvatarNode, "avatar", new Rect(-_Rect.height / 2f, -_Rect.height / 2f, _Rect.height, _Rect.height), _Profile, _Online);
    }
}

#endregion
