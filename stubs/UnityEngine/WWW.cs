// Stand-in for the Unity engine: WWW, a real HTTP request through HttpClient. A coroutine that yields it resumes
// when it is done. Asset-bundle downloads answer an error: there is no bundle server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object Load(string name) { return null; }
    }

    public sealed class WWW : IDisposable, IAwaitable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data = new byte[0];
        string errorText;
        volatile bool done;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = Run(request);
        }

        WWW(string url, string error)
        {
            this.url = url;
            errorText = error;
            done = true;
        }

        async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Unity reports partial progress during a download; here it jumps from 0 straight to 1.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
        public AssetBundle assetBundle { get { return null; } }
        /// <summary>
        /// Unity decodes the downloaded image; this gives a blank 2x2 texture named after the URL,
        /// whatever the bytes are.
        /// </summary>
        public Texture2D texture { get { return done && errorText == null ? new Texture2D(2, 2) { name = url } : null; } }
        bool IAwaitable.Ready { get { return done; } }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, "Asset bundles are not served here");
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        }

        /// <summary>
        /// Unity's Dispose aborts a running download; here the request keeps going.
        /// </summary>
        public void Dispose() { }
    }
}
