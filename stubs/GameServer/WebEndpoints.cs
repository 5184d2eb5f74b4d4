// Stand-in for the game server's web side: the CM resolver (127.0.0.1:20011) and the game's HTTP endpoints (port 20080,
// any host name: the hosts of PROJECT.xml, and those built from AUTOMATION_DOMAIN_NAME, which come through the HTTP
// proxy). Every reply carries P-Magic-Token: i-am-here, which HttpManager checks.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class WebEndpoints
    {
        // A blank 64x64 picture for the game's art that is not in the repository.
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAJ0lEQVR42u3BAQ0AAADCoPdPbQ43oAAAAAAAAAAAAAAAAAAAAIB3A0BAAAGveg7oAAAAAElFTkSuQmCC");

        private readonly Server m_Server;
        private HttpListener m_Cm, m_Web;

        public WebEndpoints(Server _Server)
        {
            m_Server = _Server;
        }

        public void Start()
        {
            if (m_Server.CmPort > 0)
                m_Cm = Listen("http://127.0.0.1:" + m_Server.CmPort + "/", Resolve);
            if (m_Server.HttpPort > 0)
                m_Web = Listen("http://+:" + m_Server.HttpPort + "/", Web);
        }

        public void Stop()
        {
            foreach (HttpListener listener in new[] { m_Cm, m_Web })
                if (listener != null)
                    try { listener.Close(); } catch (Exception) { }
        }

        // An answer is a text, a picture (bytes) or null for a path not found.
        private HttpListener Listen(string _Prefix, Func<HttpListenerRequest, object> _Answer)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(_Prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { break; }
                    try
                    {
                        object answer = _Answer(context.Request);
                        string body = answer as string ?? (answer == null ? "Not found" : string.Empty);
                        if (m_Server.Verbose)
                            m_Server.Log("http " + context.Request.Url + " -> " + (answer == null ? "404" : answer is byte[] ? "picture" : body.Length > 80 ? body.Substring(0, 80) : body));
                        byte[] bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = answer == null ? 404 : 200;
                        context.Response.AddHeader("P-Magic-Token", "i-am-here");
                        context.Response.ContentType = answer is byte[] ? "image/png" : body.StartsWith("{") ? "application/json" : "text/plain";
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (Exception e)
                    {
                        m_Server.Log("http: " + e.Message);
                    }
                }
            }) { IsBackground = true, Name = "GameServer http " + _Prefix }.Start();
            return listener;
        }

        // GET /Poker?server=..&rand=..: "a:b:HOST:PORT", the client reads parts 2 and 3.
        private string Resolve(HttpListenerRequest _Request)
        {
            return "OK:1:127.0.0.1:" + m_Server.Port;
        }

        // Each path the client calls has its own answer; metrics and statistics are accepted and dropped; any other path is
        // not found.
        private object Web(HttpListenerRequest _Request)
        {
            string path = _Request.Url.AbsolutePath;
            if (path == "/Poker")
                return Resolve(_Request);
            if (path.EndsWith("/remote_config.php"))
                return Config();
            if (path.StartsWith("/metrics") || path.StartsWith("/statistic"))
                return "OK";
            if (path.EndsWith("/set_avatar.php"))
                return SetAvatar(_Request);
            if (path.StartsWith("/poker/data/avatars/"))
                return Avatar(path);
            if (path.StartsWith("/poker/data/"))
                return BlankPng;
            if (path.StartsWith("/ingame/terms-of-use"))
                return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Pages", "terms-of-use.html"));
            if (path.EndsWith("invite_info.php"))
                return InvitePrograms();
            if (path.EndsWith("/client/form"))
            {
                using (var reader = new System.IO.StreamReader(_Request.InputStream, Encoding.UTF8))
                    lock (m_Server.SupportForms)
                        m_Server.SupportForms.Add(reader.ReadToEnd());
                return "OK";
            }
            if (path.StartsWith("/unity/"))
                return HelpPage(path.Trim('/').Substring("unity".Length).Trim('/'));
            if (path.EndsWith("pay_android.php"))
                return Pay(_Request);
            return StoreTiers(path, _Request.QueryString["type"]);
        }

        // remote_config.php?json=1&guest=0|1: every value RemoteConfig reads, the addresses this stand-in's own. It serves no
        // HTTP proxy route, so the client's proxy stays off.
        private string Config()
        {
            string domain = "http://127.0.0.1:" + m_Server.HttpPort;
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "DomainName", domain }, { "ProxyURL", domain + "/proxy/" }, { "IgnoreProxy", true }, { "HttpPredictionDisabled", false },
                { "ScreenshotUrl", "127.0.0.1:" + m_Server.HttpPort }, { "ServerAltAddress", "127.0.0.1" }, { "ServerAltForce", false },
                { "SupportEmail", "support@localhost" }, { "OldVersionUrl", string.Empty }, { "Logging", true }, { "LogInstalledApps", false },
                { "DailyBonusUnavailable", false }, { "DailyQuestsAvaliable", true }, { "LotteryUnavailable", false }, { "SupportStoreOther", true },
                { "MATDisabled", true }, { "MATLevelTracking", 10 }, { "MultiscreenLevelRestriction", 0 }, { "PendingAndBannedAvatarsEnabled", true },
                { "UploadAvatarSize", 256 }, { "SocialInviteTimeout", 86400 }, { "AvaibleLoginTypes", new[] { "Guest", "Roulette" } },
                { "FBReadPermissionList", new string[0] }, { "FBWritePermissionList", new string[0] }, { "SendChipsMode", "SendAndBuy" }
            });
        }

        // POST /poker/set_avatar.php?userId=..: the picture (PNG bytes) is kept on the account; SAVE_AVATAR then gives it a new hash.
        private string SetAvatar(HttpListenerRequest _Request)
        {
            MemoryStream picture = new MemoryStream();
            _Request.InputStream.CopyTo(picture);
            lock (m_Server.Sync)
            {
                Account account = m_Server.FindAccount(ulong.Parse(_Request.QueryString["userId"]));
                if (account == null)
                    return null;
                account.AvatarPicture = picture.ToArray();
            }
            return "OK";
        }

        // GET /poker/data/avatars/<id>[_hd|_qd].png: the player's uploaded picture, at every definition.
        private byte[] Avatar(string _Path)
        {
            ulong id;
            lock (m_Server.Sync)
            {
                Account account = ulong.TryParse(Path.GetFileNameWithoutExtension(_Path).Split('_')[0], out id) ? m_Server.FindAccount(id) : null;
                return account == null ? null : account.AvatarPicture;
            }
        }

        // POST pay_android.php: a receipt of the billing stand-in (signedData, url-escaped once more by the client). Its product
        // ("chips_N", "coins_N", "tickets_N", "vip_N") goes to targetUid, else to the buyer of the payload's pid=. The stand-in
        // has no key to check a signature with; only the billing stand-in makes receipts, and only when a test pays.
        private string Pay(HttpListenerRequest _Request)
        {
            NameValueCollection form;
            using (var reader = new System.IO.StreamReader(_Request.InputStream, Encoding.UTF8))
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            JsonElement receipt = JsonDocument.Parse(HttpUtility.UrlDecode(form["signedData"] ?? "{}")).RootElement;
            string[] product = receipt.GetProperty("productId").GetString().Split('_');
            ulong buyer = ulong.Parse(HttpUtility.ParseQueryString(receipt.GetProperty("developerPayload").GetString())["pid"]);
            lock (m_Server.Sync)
            {
                Account account = m_Server.FindAccount(string.IsNullOrEmpty(form["targetUid"]) ? buyer : ulong.Parse(form["targetUid"]));
                if (account == null)
                    return "{\"status\":\"ERROR\"}";
                long amount = long.Parse(product[1]);
                switch (product[0])
                {
                    case "chips": account.Chips += amount; break;
                    case "coins": account.Gold += amount; break;
                    case "tickets": account.LotteryTickets += (int)amount; break;
                    case "vip": account.VipEnds = (account.Vip ? account.VipEnds : DateTime.UtcNow).AddDays(amount); break;
                    default: return "{\"status\":\"ERROR\"}";
                }
                m_Server.PushBalance(account);
            }
            return "{\"status\":\"OK\"}";
        }

        // GET /unity/{hands|bets|actions|rounds}/?lang=..: the help center's page of that tab (UIHelpCenterPage); /unity/rules/ the rules page.
        private static string HelpPage(string _Tab)
        {
            string text;
            switch (_Tab)
            {
                case "hands": text = "A royal flush beats every other hand. A straight flush is five cards in sequence of one suit."; break;
                case "bets": text = "The small blind and the big blind are posted before the cards are dealt."; break;
                case "actions": text = "You may fold, check, call, bet or raise when it is your turn."; break;
                case "rules": text = "Each player gets two cards of his own and shares five on the board; the best five-card hand wins the pot."; break;
                default: text = "A hand has four betting rounds: preflop, flop, turn and river."; break;
            }
            return "<html><head></head><body><h1>Help: " + _Tab + "</h1><p>" + text + "</p></body></html>";
        }

        // The invite programmes (InviteManager): what inviting friends earns and the code to share.
        private static string InvitePrograms()
        {
            string[][] programs = { new[] { "chips", "10 000 chips for every friend who joins", "10" }, new[] { "gold", "5 coins for every friend who joins", "10" },
                new[] { "vip", "A week of VIP for 3 friends who join", "3" }, new[] { "voice", "Voice messages for 5 friends who join", "5" } };
            StringBuilder json = new StringBuilder("{\"result\":[");
            foreach (string[] program in programs)
                json.Append(json[json.Length - 1] == '[' ? "" : ",").Append("{\"name\":\"" + program[0] + "\",\"desc\":\"" + program[1] + "\",\"max\":" + program[2]
                    + ",\"progress\":\"0\",\"text\":\"Join me at the poker table!\",\"redeem\":\"" + program[0].ToUpperInvariant() + "-2024\"}");
            return json.Append("]}").ToString();
        }

        // Store tiers as the store pages read them: a JSON array of objects whose values are all strings. Items priced in
        // coins ("priceInCoins") are bought through BUY_ITEM; the rest are paid store products.
        private static string StoreTiers(string _Path, string _Type)
        {
            if (_Path.EndsWith("/buy_chips_actions.php"))
                return "[" + Tier("10 000 chips for 10 coins", "10000", "10", "chips_for_coins_10", true) + ","
                    + Tier("50 000 chips for 50 coins", "50000", "50", "chips_for_coins_50", true) + ","
                    + Tier("100 000 chips", "100000", "1.99", "chips_100000", false) + ","
                    + Tier("1 000 000 chips", "1000000", "9.99", "chips_1000000", false) + "]";
            if (_Path.EndsWith("/buy_gold_actions.php"))
                return "[" + Tier("50 coins", "50", "0.99", "coins_50", false) + "," + Tier("300 coins", "300", "4.99", "coins_300", false) + "]";
            if (_Path.EndsWith("/buy_vip_actions.php"))
                return "[" + Tier("VIP for 30 days", "30", "4.99", "vip_030", false) + "," + Tier("VIP for 90 days", "90", "11.99", "vip_090", false) + ","
                    + Tier("VIP for 180 days", "180", "19.99", "vip_180", false) + "]";
            if (_Path.EndsWith("/list_goods.php") && _Type == "lottery")
                return "[{\"itemName\":\"5 tickets\",\"itemAmount\":\"5\",\"itemPrice\":\"0.99\",\"itemId\":\"tickets_5\",\"itemURL\":\"\"},"
                    + "{\"itemName\":\"20 tickets\",\"itemAmount\":\"20\",\"itemPrice\":\"2.99\",\"itemId\":\"tickets_20\",\"itemURL\":\"\"}]";
            return null;
        }

        private static string Tier(string _Name, string _Amount, string _Cost, string _ID, bool _Coins)
        {
            return "{\"itemName\":\"" + _Name + "\",\"itemAmount\":\"" + _Amount + "\",\"itemCost\":\"" + _Cost + "\",\"appstoreId\":\"" + _ID
                + "\",\"priceInCoins\":\"" + (_Coins ? "1" : "0") + "\",\"itemURL\":\"/store/" + _ID + "\",\"badgeTypeId\":\"0\"}";
        }
    }
}
