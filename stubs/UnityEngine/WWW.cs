// Stand-in for the absent engine (UnityEngine): WWW / WWWForm, real HTTP in the background through HttpClient (honours HTTP_PROXY).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? string.Empty));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }

    // GET without a form, else POST of the form; the fields fill in from a background task and isDone turns true last.
    public class WWW : IDisposable
    {
        static HttpClient client;
        static string clientProxy;
        static readonly object gate = new object();

        // One client per proxy setting, so a changed HTTP_PROXY takes effect.
        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy") ?? string.Empty;
            lock (gate)
            {
                if (client == null || proxy != clientProxy)
                {
                    HttpClientHandler handler = new HttpClientHandler();
                    if (proxy.Length > 0) { handler.UseProxy = true; handler.Proxy = new WebProxy(proxy); }
                    client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
                    clientProxy = proxy;
                }
                return client;
            }
        }

        volatile bool done;
        byte[] data = new byte[0];
        Dictionary<string, string> headersIn = new Dictionary<string, string>();
        readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();

        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(data) : string.Empty; } }
        public Dictionary<string, string> responseHeaders { get { return headersIn; } }

        public WWW(string url, WWWForm form)
        {
            byte[] postData = form == null ? null : form.data;
            Task.Run(() => Run(url, postData));
        }

        async Task Run(string url, byte[] postData)
        {
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage res = await Client().SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    Dictionary<string, string> got = new Dictionary<string, string>();
                    got["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headersIn = got;
                    data = await res.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + (res.ReasonPhrase ?? res.StatusCode.ToString());
                }
            }
            catch (Exception e) { error = e.Message; }
            // Done is set only after data, headers and error are all assigned. The getters above
            // return empty values until then.
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }
}
