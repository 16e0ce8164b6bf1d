/*
 * Downloads a texture from a URL and reports the result through callbacks. The singleton is
 * created lazily on its own GameObject, which hosts the download coroutines. Each LoadTexture call
 * starts a separate coroutine, so several downloads can run at once and finish in any order.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Telreto.HttpUtil
{
    /// <summary>
    /// Downloads textures over WWW; the instance lives on its own object that survives scene loads.
    /// </summary>
    public class HttpTextureDownloader : MonoBehaviour
    {
        private static HttpTextureDownloader instance;

        public static HttpTextureDownloader Instance
        {
            get
            {
                if (instance == null)
                {
                    // The holder is created on first access. DontDestroyOnLoad keeps it, and any
                    // coroutines it is running, alive through scene changes.
                    GameObject holder = new GameObject("HttpTextureDownloader");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<HttpTextureDownloader>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Calls onLoaded(url, texture) when the download is done, or onFailed(url, error).
        /// </summary>
        public void LoadTexture(string url, Action<string, Texture2D> onLoaded, Action<string, string> onFailed)
        {
            StartCoroutine(LoadTextureCoroutine(url, onLoaded, onFailed));
        }

        private IEnumerator LoadTextureCoroutine(string url, Action<string, Texture2D> onLoaded, Action<string, string> onFailed)
        {
            // A null or empty url fails at once with no request, and onFailed receives the url
            // exactly as passed.
            if (string.IsNullOrEmpty(url))
            {
                if (onFailed != null)
                {
                    onFailed(url, "No texture url");
                }
                yield break;
            }

            WWW www = new WWW(url);
            // Yielding the WWW resumes the coroutine only when the request has finished; unlike
            // HttpConnector there is no timeout here.
            yield return www;

            // Both an HTTP error and a null texture go to onFailed, and the server's error text is
            // preferred when there is one.
            if (!string.IsNullOrEmpty(www.error) || www.texture == null)
            {
                if (onFailed != null)
                {
                    onFailed(url, string.IsNullOrEmpty(www.error) ? "No texture in the answer" : www.error);
                }
                yield break;
            }

            if (onLoaded != null)
            {
                onLoaded(url, www.texture);
            }
        }
    }
}
