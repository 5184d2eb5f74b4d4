/*
 * Builds the login commands and turns a successful login reply into one Login.ResponseArgs. Each
 * subclass only formats its own command and flags; LoginBase appends the shared
 * AppConfig.LOGIN_PARAMS and the supported A/B test ids. When the packet is sent, it reports a
 * PRELOGIN metric, and on reply it checks the CODE in /R/R. An OK reply is parsed by
 * GetLoginResponseArgs and its helpers into a fresh ResponseArgs, which is stored only once every
 * part has been read. ResponseHandler then hands it, or the localized error text, to the caller's
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using AltLinq;
using UnityEngine;

namespace Network.Packets
{
    public class Login : LoginBase
    {
        #region Classes

        /// <summary>
        /// Holds everything a successful login delivers, filled in by GetLoginResponseArgs. Every
        /// field except DailyBonusInfo is assigned there; DailyBonusInfo stays null when the daily
        /// bonus is disabled remotely or missing from the reply.
        /// </summary>
        public class ResponseArgs
        {
            public double            Lottery                  = 0;
            public double            FBBonus                  = 0;
            public PlayerInfo        Player                   = null;
            public TableInfo[]       Tables                   = null;
            public DeskType[]        DeskTypes                = null;
            public SitNGoTournamentDeskType[] SitnGoTournamentDeskType = null;
            public ShootoutTournamentDeskType[] ShootoutTournamentDeskType = null;
            public Hashtable         RouletteCategories       = null;
            public Hashtable         BlackjackCategories      = null;
            public ShopClass[]       ShopGroups               = null;
            public float             SellCoeff                = 0.0f;
            public string            AuthToken                = null;
            public string            SocNetworkAvatar         = null;
            public bool              AccountCreated           = false;
            public GameInfo[]        Games                    = null;
            /// <summary>
            /// Read from the CODE node's VALUE attribute, with 1 given as the fallback argument.
            /// </summary>
            public int               Value                    = 0;
            public string            ServerID                 = null;
            public bool              EssentialUpdate          = false;
            public string            UpdatePath               = null;
            public double            MaxLotteryWin            = 0;
            public DailyBonusInfo    DailyBonusInfo           = null;
            public ABTest            ABTest                   = null;
            public QuestInfo[]       Quests                   = null;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Login and password are URL-escaped, so a space in either cannot split the
        /// space-separated command; -s1 is always appended.
        /// </summary>
        public Login(string _Login, string _Password, Action<ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGIN -u{0} -p{1} -s1", WWW.EscapeURL(_Login), WWW.EscapeURL(_Password)), _Success, _Failed, _Cancelled)
        {

        }

        #endregion
    }

    public class LoginFacebook : LoginBase
    {
        #region Constructor

        /// <summary>
        /// The Facebook token and UID go into the command unescaped, followed by a fixed -o1.
        /// </summary>
        public LoginFacebook(string _Token, string _UID, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINFACEBOOK -t{0} -u{1} -o1", _Token, _UID), _Success, _Failed, _Cancelled)
        {

        }

        #endregion
    }

    public class LoginYahoo : LoginBase
    {
        #region Constructor

        public LoginYahoo(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINYAHOO -t{0}", _Token), _Success, _Failed, _Cancelled)
        {

        }

        #endregion
    }

    public class LoginVk : LoginBase
    {
        #region Constructor

        /// <summary>
        /// The format puts the language before the auth key (-u UID, -l language, -k key), unlike
        /// the parameter order.
        /// </summary>
        public LoginVk(string _UID, string _AuthKey, string _VkLanguage, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINVKONTAKTE -u{0} -l{1} -k{2}", _UID, _VkLanguage, _AuthKey), _Success, _Failed, _Cancelled)
        {
        }

        #endregion
    }

    public class LoginGuest : LoginBase
    {
        #region Constructor

        /// <summary>
        /// Only the nickname is sent, URL-escaped.
        /// </summary>
        public LoginGuest(string _Nick, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINGUEST -n{0}", WWW.EscapeURL(_Nick)), _Success, _Failed, _Cancelled)
        {

        }

        #endregion
    }
    
    public class LoginTango : LoginBase
    {
        #region Constructor

        /// <summary>
        /// The flags map as -i app id (not escaped), -u Tango id, -t token, -d display name, -f
        /// first name and -s last name; the last five are URL-escaped.
        /// </summary>
        public LoginTango(string _AppID, string _TangoID, string _Token, string _DisplayName, string _FirstName, string _LastName, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINTANGO -i{0} -u{1} -t{2} -d{3} -f{4} -s{5}", _AppID, WWW.EscapeURL(_TangoID), WWW.EscapeURL(_Token), WWW.EscapeURL(_DisplayName), WWW.EscapeURL(_FirstName), WWW.EscapeURL(_LastName)), _Success, _Failed, _Cancelled)
        {

        }

        #endregion
    }

    public class LoginAipinQQ : LoginBase
    {
        #region Constructor

        /// <summary>
        /// -i carries the app id unescaped, -u the escaped open id and -t the escaped token.
        /// </summary>
        public LoginAipinQQ(string _AppID, string _OpenId, string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINQQ -i{0} -u{1} -t{2}", _AppID, WWW.EscapeURL(_OpenId), WWW.EscapeURL(_Token)), _Success, _Failed, _Cancelled)
        {
        }

		#endregion
	}

	public class LoginOdnoklassniki : LoginBase
    {
		#region Constructor
		
		/// <summary>
		/// The refresh token is sent as -t, with a fixed -o1.
		/// </summary>
		public LoginOdnoklassniki(string _RefreshToken, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINOD -t{0} -o1", _RefreshToken), _Success, _Failed, _Cancelled)
        {
		}

		#endregion
	}

    public class LoginWeb : LoginBase
    {
        #region Constructor

        /// <summary>
        /// This command takes its token under -s rather than -t.
        /// </summary>
        public LoginWeb(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINPOKERISTAPI -s{0}", _Token), _Success, _Failed, _Cancelled)
        {
        }

        #endregion
    }

    public class LoginToken : LoginBase
    {
        #region Constructor

        /// <summary>
        /// Token login sends only -t with the given token ahead of the shared parameters.
        /// </summary>
        public LoginToken(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
            : base(string.Format("LOGINTOKEN -t{0}", _Token), _Success, _Failed, _Cancelled)
        {
        }

        #endregion
    }

    /// <summary>
    /// Shared base for every login command: it stores the callbacks, parses the reply and reports
    /// the attempt as a metric.
    /// </summary>
    public class LoginBase : Packet
    {
        #region Properties

        /// <summary>
        /// Assigned only at the end of GetLoginResponseArgs, so it stays null when parsing fails
        /// partway.
        /// </summary>
        private Login.ResponseArgs m_LoginResponseArgs = null;                                                          
        private Action<Login.ResponseArgs> m_Success = null;
        private Action<string> m_Failed = null;

        #endregion

        #region Constructor

        // Every login command carries the client's parameters and its A/B tests. A login is never
        // resent after a reconnect: the reconnect logs in by itself.
        public LoginBase(string _Command, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancel)
            : base(_Command + " " + AppConfig.LOGIN_PARAMS + GetABTestParams(), delegate { }, null, _Cancel, false)
        {
            // The base receives an empty delegate and the cancel action directly; success and
            // failure are delivered from ResponseHandler through these fields.
            m_Success = _Success;
            m_Failed = _Failed;
        }

        #endregion

        /// <summary>
        /// Static because it runs inside the constructor's base call, before an instance exists. It
        /// returns an empty string when no tests are supported. Otherwise it returns a leading
        /// space, -T and the ids joined by commas, so tests 3 and 7 give " -T3,7".
        /// </summary>
        private static string GetABTestParams()
        {
            var testsIds = ABTest.SupportedTests;
            if (testsIds == null || testsIds.Count == 0)
                return string.Empty;
            return string.Format(" -T{0}", string.Join(",", testsIds.Select((number) => number.ToString()).ToArray()));
        }

        #region Methods

        private void GetLoginResponseArgs(XContainer _Packet)
        {
            // Everything is parsed into this local object first. An exception from any step, such
            // as a missing GIFTS node, propagates to ResponseParser's catch and nothing is stored.
            Login.ResponseArgs newResponseArgs = new Login.ResponseArgs();

            // Parsing codes
            XElement Codes = _Packet.SelectSingleElement("/R/P/CODE");
            // Codes and Social supply most scalar fields below; Codes also holds the quests and
            // the daily bonus node.
            XElement Social = _Packet.SelectSingleElement("/R/P/SOCIAL");
                        
            // Save parsed categories
            newResponseArgs.RouletteCategories = this.ParseAllCategories(_Packet.SelectElements("/R/P/ROULETTE_LOBBY/TABLE_CATEGORIES/CATEGORY"), GameID.ROULETTE);
            // Both category tables are keyed by category ID; each call logs a warning and yields
            // an empty table when its section is missing.
            newResponseArgs.BlackjackCategories = this.ParseAllCategories(_Packet.SelectElements("/R/P/BLACKJACK_LOBBY/TABLE_CATEGORIES/CATEGORY"), GameID.BLACKJACK);

            // Save parsed desk types
            newResponseArgs.DeskTypes = this.ParseAllDeskTypes(_Packet.SelectElements("/R/P/DESKTYPES/DESKTYPE"));
            
            // Save parsed player
            newResponseArgs.Player = PlayerInfo.Parse(_Packet.SelectSingleElement("/R/P/PLAYER"), AppConfig.GAME_ID);
            
            // Save parsed tables
            if (AppConfig.GAME_ID == GameID.ROULETTE)
            {
                // Roulette reads TABLES/TABLE; the else branch reads DESKS/DESK for every other
                // AppConfig.GAME_ID.
                newResponseArgs.Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/TABLES/TABLE"), AppConfig.GAME_ID);
            }
            else
            {
                newResponseArgs.Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK"), AppConfig.GAME_ID);
            }

            // Save gifts
            newResponseArgs.ShopGroups = this.ParseAllShopGroups(_Packet.SelectSingleElement("/R/P/GIFTS"));
            
            // Save sell coefficient
            newResponseArgs.SellCoeff = _Packet.SelectSingleElement("/R/P/GIFTS").GetFloatAttr("SELL_COEFF");

            // Save additional
            newResponseArgs.Lottery = Codes.GetDoubleAttr("LOTPRIZE");
            newResponseArgs.FBBonus = Codes.GetDoubleAttr("FBPRIZE");
            newResponseArgs.AuthToken = Codes.GetStrAttr("AUTH_TOKEN");
            newResponseArgs.SocNetworkAvatar = Social.GetStrAttr("BIGAVATAR");
            newResponseArgs.AccountCreated = Social.GetBoolAttr("CREATED");
            newResponseArgs.Value = Codes.GetIntAttr("VALUE", 1);
            newResponseArgs.ServerID = Codes.GetStrAttr("SERVERID");
            // Only an ESSENTIAL value of exactly 1 marks the update as essential; 0 or 2 give
            // false.
            newResponseArgs.EssentialUpdate = Codes.GetIntAttr("ESSENTIAL") == 1 ? true : false;
            newResponseArgs.UpdatePath = Codes.GetStrAttr("UPDATE_URL");
            newResponseArgs.Games = ParseAllGameInfo(_Packet.SelectElements("/R/P/GAMES/GAME"));

            // Save SitNGoTournaments
            newResponseArgs.SitnGoTournamentDeskType = NetUtils.ParseSitNGoTournaments(_Packet.SelectElements("/R/P/TN_SNG_DESKTYPES/DESKTYPE"));

            // Save ShootoutTournaments
            newResponseArgs.ShootoutTournamentDeskType = NetUtils.ParseShootoutTournaments(_Packet.SelectElements("/R/P/TN_SO_DESKTYPES/TN_SO_DESKTYPEGROUP/DESKTYPE"));

            newResponseArgs.MaxLotteryWin = Codes.GetDoubleAttr("MAX_LOTTERY_VALUE");

            // Quests are searched relative to the CODE node, at /R/P/CODE/DAILY_QUESTS/QUEST, not
            // from the reply root.
            newResponseArgs.Quests = NetUtils.ParseAllQuests(Codes.SelectElements("DAILY_QUESTS/QUEST"));

            XElement dailyBonusNode = Codes.SelectSingleElement("DAILY_BONUS");
            // The daily bonus is parsed only when the node exists and RemoteConfig does not mark
            // it unavailable; otherwise DailyBonusInfo stays null.
            if (!RemoteConfig.DailyBonusUnavailable && dailyBonusNode != null)
            {
                newResponseArgs.DailyBonusInfo = new DailyBonusInfo(dailyBonusNode);
            }

            newResponseArgs.ABTest = ABTest.Parse(_Packet.SelectElements("/R/P/AB/TEST"));

            // Stored last, so m_LoginResponseArgs only ever holds a completely parsed reply.
            m_LoginResponseArgs = newResponseArgs;
        }

        /// <summary>
        /// Turns each GAME node into a GameInfo. A node whose parsing throws is dropped while the
        /// rest are kept, and a null input gives an empty array.
        /// </summary>
        private static GameInfo[] ParseAllGameInfo(IEnumerable<XElement> _Games)
        {
            List<GameInfo> games = new List<GameInfo>();
            if (_Games != null)
            {
                foreach (XElement gameNode in _Games)
                {
                    try
                    {
                        // ID is cast straight from the ULong attribute to GameID; IconID passes 0
                        // as its fallback.
                        GameInfo game = new GameInfo
                        {
                            ID = (GameID)gameNode.GetULongAttr("ID"),
                            Name = gameNode.GetStrAttr("NAME"),
                            Title = gameNode.GetStrAttr("TITLE"),
                            Enabled = gameNode.GetBoolAttr("ENABLED"),
                            IconID = gameNode.GetULongAttr("ICON_ID", 0)
                        };

                        var deviceNodes = gameNode.SelectElements("DEVICE");
                        if (deviceNodes != null)
                        {
                            // Only the first DEVICE whose TYPE, lowercased with the invariant
                            // culture, equals "android" supplies the URLs, so "Android" matches
                            // too. Without such a device, the three URLs stay unset.
                            string typeToLook = "android";
                            var device = deviceNodes.FirstOrDefault(dev => dev.GetStrAttr("TYPE", string.Empty).ToLowerInvariant() == typeToLook);
                            if (device != null)
                            {
                                game.AppURL = device.GetStrAttr("APP_URL", string.Empty);
                                game.LaunchURL = device.GetStrAttr("LAUNCH_URL", string.Empty);
                                game.AuthURL = device.GetStrAttr("AUTH_URL", string.Empty);
                            }
                        }

                        games.Add(game);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            return games.ToArray();
        }

        /// <summary>
        /// Returns a table, never null, keyed by each category's ID. Only ROULETTE and BLACKJACK
        /// build categories, so any other game ID gives an empty table. Hashtable.Add throws on a
        /// repeated ID, and since nothing here catches it, the whole login reply ends up with the
        /// invalid-format error.
        /// </summary>
        private Hashtable ParseAllCategories(IEnumerable<XElement> _CategoriesNode, GameID _GameID)
        {
            Hashtable categoryCollection = new Hashtable();

            // Check for possible node errors
            if (_CategoriesNode == null || _CategoriesNode.Any() == false)
            {
                Print.LogWarning("Error in LOGIN response format: Cant find all possible categories for " + _GameID);
            }
            else
            {
                // Parse one category after another
                foreach (XElement categoryNode in _CategoriesNode)
                {
                    // Null entries in the sequence are skipped.
                    if (categoryNode != null)
                    {
                        Category type = null;

                        switch (_GameID)
                        {
                            case GameID.ROULETTE:
                                type = new RouletteCategory(categoryNode);
                                break;

                            case GameID.BLACKJACK:
                                type = new BlackjackCategory(categoryNode);
                                break;

                            default:
                                break;
                        }

                        if (type != null)
                        {
                            categoryCollection.Add(type.ID, type);
                        }
                    }
                }
            }

            return categoryCollection;
        }

        /// <summary>
        /// Builds every DESKTYPE node into a DeskType with no per-node catch, so one failing node
        /// fails the login parse. The result is ordered by ascending SmallBlind, so blinds 50, 10
        /// and 25 come out as 10, 25, 50.
        /// </summary>
        private DeskType[] ParseAllDeskTypes(IEnumerable<XElement> _DeskTypeNode)
        {
            List<DeskType> types = new List<DeskType>();

            // Check for possible node errors
            if (_DeskTypeNode == null || _DeskTypeNode.Any() == false)
            {
                Print.LogWarning("Error in LOGIN response format: Cant find all possible desk types.");
            }
            else
            {
                // Parse one desk type after another
                foreach (XElement deskTypeNode in _DeskTypeNode)
                {
                    DeskType deskType = new DeskType(deskTypeNode);
                    types.Add(deskType);
                }
            }

            // Sort
            types = types.OrderBy(obj => obj.SmallBlind).ToList();

            return types.ToArray();
        }

        /// <summary>
        /// A missing GIFTS node throws and fails the whole login parse. Each GROUP becomes a
        /// ShopClass only when at least one of its GIFT items parses, and a group that throws is
        /// skipped.
        /// </summary>
        private ShopClass[] ParseAllShopGroups(XElement _Gifts)
        {
            if (_Gifts == null)
            {
                throw new Exception("Error in LOGIN response format: Node GIFTS not found");
            }

            List<ShopClass> groups = new List<ShopClass>();
            var groupNodes = _Gifts.SelectElements("GROUP");
            if (groupNodes != null)
            {
                foreach (XElement gifts in groupNodes)
                {
                    try
                    {
                        var id = gifts.GetStrAttr("ID", string.Empty);
                        var items = ParseAllShowItems(id, gifts.SelectElements("GIFT"));
                        if (items != null && items.Length > 0)
                        {
                            var classGift = new ShopClass
                            {
                                ID = id,
                                DefName = gifts.GetStrAttr("NAME", string.Empty),
                                Icon = gifts.GetStrAttr("PIC_ID", string.Empty),
                                IsProperty = gifts.GetBoolAttr("PROPERTY", false),
                                IsHidden = gifts.GetBoolAttr("HIDDEN", false),
                                IsSticky = gifts.GetBoolAttr("STICKY", false),
                                Items = items
                            };

                            groups.Add(classGift);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            return groups.ToArray();
        }

        /// <summary>
        /// Builds a ShopItem per GIFT and tags each with the group's ID; a gift that throws while
        /// reading its attributes is skipped. Optional text attributes are read with empty-string
        /// fallbacks; Flippable uses a fallback of true, while the other flags use false.
        /// </summary>
        private static ShopItem[] ParseAllShowItems(string _classID, IEnumerable<XElement> _gifts)
        {
            var items = new List<ShopItem>();
            if (_gifts != null)
            {
                foreach (var gift in _gifts)
                {
                    try
                    {
                        items.Add(new ShopItem
                        {
                            ClassID = _classID,
                            TypeID = gift.GetStrAttr("TYPEID"),
                            DefName = gift.GetStrAttr("NAME", string.Empty),
                            Icon = gift.GetStrAttr("PIC_ID", string.Empty),
                            Cost = gift.GetLongAttr("VALUE"),
                            Expiration = gift.GetIntAttr("EXPIRATION"),
                            IsVIP = gift.GetBoolAttr("VIP", false),
                            DefDescr = gift.GetStrAttr("DESCRIPTION", string.Empty),
                            IsProperty = gift.GetBoolAttr("PROPERTY", false),
                            Flippable = gift.GetBoolAttr("FLIPPABLE", true)
                        });
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            return items.ToArray();
        }

        #endregion

        #region Packet

        public override void OnSendPacket()
        {
            base.OnSendPacket();
            // Only the command name is reported, its arguments carry credentials
            string command = string.IsNullOrEmpty(Data) ? Data : Data.Split(' ')[0];
            // The PRELOGIN metric pairs Account.LastUID with the command word, so Data "LOGINTOKEN
            // -tX ..." yields "LOGINTOKEN". A null or empty Data is passed through unsplit.
            MetricsManager.instance.Send(MetricsEventType.PRELOGIN, new Dictionary<string, string> { { "desired_uid", Account.LastUID.ToString() }, { "command", command } });
        }

        /// <summary>
        /// Follows the same CODE pattern as the other packets, but an ERROR is localized through
        /// the key "LOGIN_ERROR_" plus ERROR_ID, with the server MSG passed along; ERROR_ID 5 looks
        /// up LOGIN_ERROR_5.
        /// </summary>
        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement result = _Packet.SelectSingleElement("/R/R");
                if (result != null)
                {
                    XAttribute code = result.Attribute("CODE");
                    if (code != null)
                    {
                        if (code.Value == "ERROR")
                        {
                            string errorCode = result.GetStrAttr("ERROR_ID", string.Empty);
                            string errorMessage = result.GetStrAttr("MSG", string.Empty);
                            ErrorMSG = Language.Get("LOGIN_ERROR_" + errorCode, true, errorMessage);
                        }
                        else if (code.Value == "OK")
                        {
                            GetLoginResponseArgs(_Packet);
                            // IsOK is set only after GetLoginResponseArgs returns, so any
                            // exception inside it leaves the login failed, and the catch replaces
                            // ErrorMSG with the invalid-format text.
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in LOGIN response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            // A missing /R/R or a CODE other than OK or ERROR leaves IsOK false, so the failure
            // callback gets ErrorMSG as it stood.
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_LoginResponseArgs);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }

        #endregion
    }
}
