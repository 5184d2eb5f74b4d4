// Stand-in for the Unity engine's WWW: a real HTTP request (GET, or POST with a body) run on a background task,
// through the machine's HTTP proxy setting (http_proxy) as Unity's player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    /// <summary>
    /// Starts the request as soon as it is built, on a pool task that stores the body, headers,
    /// charset and error and then sets the volatile done flag; until then every getter returns an
    /// empty or null value instead of partial data, and Dispose cancels an unfinished request,
    /// which is then reported as Aborted.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.All
        });

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private string m_Charset;
        private Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, (Hashtable)null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        // GET when postData is null, else POST; url-encoded content unless the headers say otherwise.
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (DictionaryEntry h in headers)
                {
                    string name = h.Key.ToString(), value = h.Value == null ? string.Empty : h.Value.ToString();
                    if (request.Content != null && name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(name);
                        request.Content.Headers.TryAddWithoutValidation(name, value);
                    }
                    else request.Headers.TryAddWithoutValidation(name, value);
                }
            }
            Task.Run(() => Send(request));
        }

        private async Task Send(HttpRequestMessage _Request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(_Request, m_Cancel.Token).ConfigureAwait(false))
                {
                    var headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_Charset = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.CharSet;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
                    m_Headers = headers;
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException && m_Cancel.IsCancellationRequested ? "Aborted" : e.GetBaseException().Message;
            }
            finally
            {
                _Request.Dispose();
                m_Done = true;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// This stub gives only 0 or 1, while Unity reports fractional download progress as the
        /// request runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

        public string text
        {
            get
            {
                if (!m_Done) return string.Empty;
                Encoding enc = Encoding.UTF8;
                try { if (!string.IsNullOrEmpty(m_Charset)) enc = Encoding.GetEncoding(m_Charset.Trim('"')); }
                catch (ArgumentException) { }
                int start = enc is UTF8Encoding && m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return enc.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        // A new texture on each read, as in Unity; null when the bytes are not an image.
        public Texture2D texture
        {
            get
            {
                if (!m_Done) return null;
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                return tex.LoadImage(m_Bytes) ? tex : null;
            }
        }

        /// <summary>
        /// This stub returns the same thing as texture, so the result stays CPU-readable, while
        /// Unity's version gives a texture whose pixels cannot be read back.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { m_Cancel.Cancel(); }

        // Form encoding as Unity: UTF-8, space as '+', lower-case hex escapes.
        public static string EscapeURL(string s) { return s == null ? null : HttpUtility.UrlEncode(s, Encoding.UTF8); }

        public static string UnEscapeURL(string s) { return s == null ? null : HttpUtility.UrlDecode(s, Encoding.UTF8); }
    }
}
