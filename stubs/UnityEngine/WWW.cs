// Stand-in for the Unity engine: WWW doing real HTTP (GET, POST with headers) with System.Net.Http, keeping
// each host's cookies for the app's run as the phone's web stack does.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>`yield return www` in a coroutine waits until the request is done.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        /// <summary>The cookies the hosts set, sent back to them; a new launch starts with none.</summary>
        static CookieContainer cookies = new CookieContainer();
        internal static int pending;

        volatile bool done;
        string err;
        byte[] data;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref pending);
            Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                CookieContainer jar = cookies;
                string cookie = jar.GetCookieHeader(req.RequestUri);
                if (cookie.Length > 0) req.Headers.Add("Cookie", cookie);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    if (resp.Headers.TryGetValues("Set-Cookie", out var set))
                        foreach (string c in set) jar.SetCookies(req.RequestUri, c);
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
                if (string.IsNullOrEmpty(err)) err = "Cannot connect to destination host";
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref pending);
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        /// <summary>Null on success; the status ("404 Not Found") or the network failure otherwise.</summary>
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null) tex.LoadImage(bytes); }
        /// <summary>Lets go of the downloaded data.</summary>
        public void Dispose() { data = null; }
    }
}
