/*
 * Holds one player's profile as read from server XML. The XML constructor reads attributes with
 * defaults and derives IsLocate, RealAmount and LastLogin, while Parse picks the subclass for the
 * game. GetState folds Online and InGame into three states, which StateToColor and StateToString
 * turn into display values. CopyFrom refreshes an existing object in place. AddProperty and
 * ResetProperty manage the property list, where null means it has not been loaded yet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

// A player as the server describes him (PLAYER and BDY nodes). XmlSerializer-friendly: EventManager
// keeps players inside its persisted events.
public class PlayerInfo
{
    /// <summary>
    /// IsAccount also requires ID != INVALID_ID, so a player whose id is unset never counts as the
    /// local account, even before the account id is set.
    /// </summary>
    public const ulong INVALID_ID = 0;
    /// <summary>
    /// IDs 1 and 2 switch on the support avatar and status through UseSupportAvatar.
    /// </summary>
    public const ulong SUPPORT_ID = 1;
    public const ulong VIP_SUPPORT_ID = 2;

    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Online = seated at a table, Lobby = connected but not playing, Offline = not connected.
    public enum State
    {
        Online,
        Lobby,
        Offline
    }

    /// <summary>
    /// Each value is a distinct bit, so flags combine with |. For example, Nick | Level is 9.
    /// </summary>
    [Flags]
    public enum PropertyFlag
    {
        Nick = 1,
        Amount = 2,
        Coins = 4,
        Level = 8,
        Location = 16,
        Id = 32,
        Status = 64,
        Online = 128
    }

    public ulong ID { get; set; }
    public string Nick { get; set; }
    public string Login { get; set; }
    public string EMail { get; set; }
    public string Avatar { get; set; }
    public string Status { get; set; }
    public string Location { get; set; }
    public int Level { get; set; }
    public bool Vip { get; set; }
    public bool IsModerator { get; set; }
    public bool IsLocate { get; set; }

    // Amount is the whole balance, DAmount the part on desks, RealAmount what is left to spend.
    public double Amount { get; set; }
    public double DAmount { get; set; }
    /// <summary>
    /// Set only by the XML constructor and CopyFrom; changing Amount or DAmount later does not
    /// update it. For example, AMOUNT 1000 and D_AMOUNT 250 give 750.
    /// </summary>
    public double RealAmount { get; set; }
    public double Gold { get; set; }

    public bool Online { get; set; }
    public bool InGame { get; set; }
    public bool Inviteable { get; set; }
    public DateTime LastLogin { get; set; }

    public Property Gift { get; set; }
    // Null means "not loaded yet".
    public List<Property> Properties { get; set; }
    public int PropertiesQty { get; set; }
    public List<Achievement> Achievements { get; set; }
    public PlayerStatsInfo PlayerStats { get; set; }

    public bool IsAccount { get { return Account.instance != null && ID != INVALID_ID && ID == Account.instance.ID; } }

    /// <summary>
    /// False whenever no FriendManager exists yet.
    /// </summary>
    public bool IsFriend { get { return FriendManager.instance != null && FriendManager.instance.IsFriend(ID); } }

    public bool UseSupportAvatar { get { return ID == SUPPORT_ID || ID == VIP_SUPPORT_ID; } }

    public bool UseSupportStatus { get { return UseSupportAvatar; } }

    /// <summary>
    /// Strings start empty rather than null, while Properties stays null, meaning "not loaded".
    /// </summary>
    public PlayerInfo()
    {
        Nick = string.Empty;
        Login = string.Empty;
        EMail = string.Empty;
        Avatar = string.Empty;
        Status = string.Empty;
        Location = string.Empty;
    }

    public PlayerInfo(XElement _Player)
        : this()
    {
        // Unlike Parse, which returns null, the constructor throws on a missing node.
        if (_Player == null)
            throw new Exception("Error in XML-response format: Node PLAYER not found");

        ID = _Player.GetULongAttr("ID");
        Nick = _Player.GetStrAttr("NICK", string.Empty);
        Login = _Player.GetStrAttr("LOGIN", string.Empty);
        EMail = _Player.GetStrAttr("EMAIL", string.Empty);
        Avatar = _Player.GetStrAttr("AVATAR", string.Empty);
        Status = _Player.GetStrAttr("STATUS", string.Empty);
        Location = _Player.GetStrAttr("LOCATION", string.Empty);
        // Derived from the location, so an empty LOCATION gives false.
        IsLocate = !string.IsNullOrEmpty(Location);
        Level = _Player.GetIntAttr("LEVEL", 0);
        Vip = _Player.GetBoolAttr("VIP", false);
        IsModerator = _Player.GetBoolAttr("MODERATOR", false);
        Amount = _Player.GetDoubleAttr("AMOUNT", 0);
        DAmount = _Player.GetDoubleAttr("D_AMOUNT", 0);
        RealAmount = Amount - DAmount;
        Gold = _Player.GetDoubleAttr("GOLD", 0);
        Online = _Player.GetBoolAttr("ONLINE", false);
        InGame = _Player.GetBoolAttr("INGAME", false);
        Inviteable = _Player.GetBoolAttr("INVITEABLE", false);
        // LAST_LOGIN is in seconds since 1970 UTC; 0 or missing means never.
        long lastLogin = _Player.GetLongAttr("LAST_LOGIN", 0);
        // Example: a LAST_LOGIN of 86400 gives 2 January 1970 UTC in local time. Zero or a
        // negative value stores MinValue, which LastLoginToString shows as offline.
        LastLogin = lastLogin > 0 ? UNIX_EPOCH.AddSeconds(lastLogin).ToLocalTime() : DateTime.MinValue;
        string gift = _Player.GetStrAttr("GIFT", string.Empty);
        // Only the gift's type id comes from the attribute; an empty value leaves Gift null.
        Gift = string.IsNullOrEmpty(gift) ? null : new Property { TypeID = gift };
        XElement stats = _Player.SelectSingleElement("PLSTATS");
        // PlayerStats stays null when there is no PLSTATS child.
        PlayerStats = stats != null ? new PlayerStatsInfo(stats) : null;
    }

    // POKER gives PokerPlayerInfo, BLACKJACK BlackjackPlayerInfo, any other game a plain PlayerInfo.
    public static PlayerInfo Parse(XElement _Player, GameID _GameID)
    {
        if (_Player == null)
            return null;

        switch (_GameID)
        {
            case GameID.POKER:
                return new PokerPlayerInfo(_Player);
            case GameID.BLACKJACK:
                return new BlackjackPlayerInfo(_Player);
            default:
                return new PlayerInfo(_Player);
        }
    }

    public State GetState()
    {
        // Offline takes precedence, so InGame is ignored for a player who is not online.
        if (!Online)
            return State.Offline;
        return InGame ? State.Online : State.Lobby;
    }

    /// <summary>
    /// Online gives green, Lobby amber, and any other state grey, matching GetState's three
    /// results.
    /// </summary>
    public static Color StateToColor(State _State)
    {
        switch (_State)
        {
            case State.Online:
                return new Color(0.3f, 0.8f, 0.3f);
            case State.Lobby:
                return new Color(0.9f, 0.75f, 0.2f);
            default:
                return new Color(0.6f, 0.6f, 0.6f);
        }
    }

    public static string StateToString(State _State)
    {
        switch (_State)
        {
            case State.Online:
                return Language.Get("PLAYER_STATE_ONLINE", true, "Playing");
            case State.Lobby:
                return Language.Get("PLAYER_STATE_LOBBY", true, "In lobby");
            default:
                return Language.Get("PLAYER_STATE_OFFLINE", true, "Offline");
        }
    }

    public static string LastLoginToString(DateTime _LastLogin)
    {
        // MinValue is the "never logged in" marker set by the XML constructor.
        if (_LastLogin == DateTime.MinValue)
            return StateToString(State.Offline);
        // "d" is the short date pattern of the current culture, so the time of day is dropped.
        string date = _LastLogin.ToString("d", CultureInfo.CurrentCulture);
        return string.Format(Language.Get("PLAYER_LAST_LOGIN", true, "Last seen {0}"), date);
    }

    // Updates this object in place with the server fields of _Other; the locally loaded lists
    // (properties, achievements) are kept.
    public virtual void CopyFrom(PlayerInfo _Other)
    {
        if (_Other == null)
            return;

        ID = _Other.ID;
        Nick = _Other.Nick;
        Login = _Other.Login;
        EMail = _Other.EMail;
        Avatar = _Other.Avatar;
        Status = _Other.Status;
        Location = _Other.Location;
        IsLocate = _Other.IsLocate;
        Level = _Other.Level;
        Vip = _Other.Vip;
        IsModerator = _Other.IsModerator;
        Amount = _Other.Amount;
        DAmount = _Other.DAmount;
        RealAmount = _Other.RealAmount;
        Gold = _Other.Gold;
        Online = _Other.Online;
        InGame = _Other.InGame;
        Inviteable = _Other.Inviteable;
        LastLogin = _Other.LastLogin;
        Gift = _Other.Gift;
        // Stats are replaced only when the source has them, so a reply without PLSTATS keeps the
        // ones already loaded. Properties, PropertiesQty and Achievements are not touched.
        if (_Other.PlayerStats != null)
            PlayerStats = _Other.PlayerStats;
    }

    public void AddProperty(Property[] _Properties)
    {
        // The list is created even when _Properties is null, so a call with null marks the
        // properties as loaded but empty. Repeated calls append, so duplicates are kept.
        if (Properties == null)
            Properties = new List<Property>();
        if (_Properties != null)
            Properties.AddRange(_Properties);
    }

    public void ResetProperty()
    {
        // Returns the list to the "not loaded" null state and clears the count.
        Properties = null;
        PropertiesQty = 0;
    }
}
