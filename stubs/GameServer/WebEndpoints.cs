// Stand-in for the game server's web side on 127.0.0.1: the CM resolver (port 20011) and the game's HTTP endpoints
// (port 20080, the hosts of PROJECT.xml). Every reply carries P-Magic-Token: i-am-here, which HttpManager checks.
using System;
using System.Net;
using System.Text;
using System.Threading;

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
                return "{\"result\":[]}";
            if (path.EndsWith("pay_android.php"))
                return "{\"status\":\"ERROR\"}";
            return "OK";
        }
    }
}
