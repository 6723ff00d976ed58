// Stands in for the Unity engine: WWW, real HTTP through HttpClient on a background task, read on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly bool isBundle;
        volatile bool done;
        byte[] data = new byte[0];
        string errorText;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        // A body makes it a POST (form content type unless a header says otherwise), else a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false) { }

        WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders, bool isBundle)
        {
            this.url = url;
            this.isBundle = isBundle;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            foreach (var h in requestHeaders ?? new Dictionary<string, string>())
            {
                if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (request.Content == null) continue;
                request.Content.Headers.Remove(h.Key);
                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    // Unity gives the header names in upper case, with the status line under STATUS.
                    var h = new Dictionary<string, string>();
                    foreach (var pair in response.Headers.Concat(response.Content.Headers))
                        h[pair.Key.ToUpperInvariant()] = string.Join(", ", pair.Value);
                    h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    headers = h;
                    data = body;
                    if ((int)response.StatusCode >= 400) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e is OperationCanceledException ? "Request aborted" : (e.InnerException ?? e).Message;
            }
            done = true;
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress is only 0 before the response arrives and 1 after it, unlike Unity, which
        /// reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
        /// <summary>
        /// The priority is only stored and has no effect on anything here, unlike Unity, which uses
        /// it for the thread that decompresses asset bundles.
        /// </summary>
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
        public override bool keepWaiting { get { return !done; } }

        // The bundle downloaded (its bytes and name; assets in it come back as blank placeholders).
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || errorText != null) return null;
                return bundle ?? (bundle = new AssetBundle(data, url.Split('?')[0].Split('/').Last()));
            }
        }

        public void Dispose() { if (!done) cancel.Cancel(); }

        /// <summary>
        /// The hash, CRC and version are ignored and nothing is cached, so each call downloads
        /// again, unlike Unity, which reuses a cached bundle whose version or hash matches.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, null, null, true); }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, true); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        /// <summary>
        /// The encoding argument is ignored and UTF-8 is always used, unlike Unity, which escapes
        /// the characters in the encoding given.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
    }

    public struct Hash128
    {
        readonly string text;
        Hash128(string text) { this.text = text; }
        public static Hash128 Parse(string hashString) { return new Hash128(hashString); }
        public override string ToString() { return text ?? "00000000000000000000000000000000"; }
    }

    // The asset cache: always on and ready; nothing is kept on disk.
    public static class Caching
    {
        public static bool enabled { get { return true; } }
        public static bool ready { get { return true; } }
        public static long spaceOccupied { get { return 0; } }
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        public static bool CleanCache() { return true; }
    }
}
