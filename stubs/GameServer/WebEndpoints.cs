// Stand-in for the game server's web side on 127.0.0.1: the CM resolver (port 20011) and the game's HTTP endpoints
// (port 20080, the hosts of PROJECT.xml). Every reply carries P-Magic-Token: i-am-here, which HttpManager checks.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class WebEndpoints
    {
        private readonly Server m_Server;
        private HttpListener m_Cm, m_Web;

        public WebEndpoints(Server _Server)
        {
            m_Server = _Server;
        }

        public void Start()
        {
            if (m_Server.CmPort > 0)
                m_Cm = Listen(m_Server.CmPort, Resolve);
            if (m_Server.HttpPort > 0)
                m_Web = Listen(m_Server.HttpPort, Web);
        }

        public void Stop()
        {
            foreach (HttpListener listener in new[] { m_Cm, m_Web })
                if (listener != null)
                    try { listener.Close(); } catch (Exception) { }
        }

        private HttpListener Listen(int _Port, Func<HttpListenerRequest, string> _Answer)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + _Port + "/");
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
                        string body = _Answer(context.Request);
                        if (m_Server.Verbose)
                            m_Server.Log("http " + context.Request.Url + " -> " + (body.Length > 80 ? body.Substring(0, 80) : body));
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.AddHeader("P-Magic-Token", "i-am-here");
                        context.Response.ContentType = body.StartsWith("{") ? "application/json" : "text/plain";
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (Exception e)
                    {
                        m_Server.Log("http: " + e.Message);
                    }
                }
            }) { IsBackground = true, Name = "GameServer http " + _Port }.Start();
            return listener;
        }

        // GET /Poker?server=..&rand=..: "a:b:HOST:PORT", the client reads parts 2 and 3.
        private string Resolve(HttpListenerRequest _Request)
        {
            return "OK:1:127.0.0.1:" + m_Server.Port;
        }

        // Metrics and statistics are accepted and dropped; invite programmes are empty; the rest answers OK.
        private string Web(HttpListenerRequest _Request)
        {
            string path = _Request.Url.AbsolutePath;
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
            string tiers = StoreTiers(path, _Request.QueryString["type"]);
            if (tiers != null)
                return tiers;
            return "OK";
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
                    case "vip": account.Vip = true; break;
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
