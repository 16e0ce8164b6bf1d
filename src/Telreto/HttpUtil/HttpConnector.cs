using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Telreto.HttpUtil
{
    /// <summary>
    /// Posts a table as JSON over WWW and hands back the JSON object the server answers.
    /// </summary>
    public class HttpConnector : MonoBehaviour
    {
        public delegate void OnResponseHashtable(Hashtable datas);
        public delegate void OnError(string error);

        /// <summary>
        /// Calls onError with the error text on an HTTP error, on an answer that is not a JSON
        /// object, or when no answer came within timeoutSec seconds (0 or less waits for ever).
        /// </summary>
        public void PostJson(string url, Hashtable body, float timeoutSec, OnResponseHashtable onResponse, OnError onError)
        {
            StartCoroutine(PostJsonCoroutine(url, body, timeoutSec, onResponse, onError));
        }

        private IEnumerator PostJsonCoroutine(string url, Hashtable body, float timeoutSec, OnResponseHashtable onResponse, OnError onError)
        {
            byte[] postData = Encoding.UTF8.GetBytes(MiniJSON.jsonEncode(body ?? new Hashtable()));
            var headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/json; charset=utf-8" },
            };

            // A network timeout is real time, whatever the frame rate.
            DateTime deadline = DateTime.UtcNow.AddSeconds(timeoutSec);
            WWW www = new WWW(url, postData, headers);
            while (!www.isDone)
            {
                if (timeoutSec > 0f && DateTime.UtcNow > deadline)
                {
                    www.Dispose();
                    Report(onError, "Request timed out after " + timeoutSec + " s: " + url);
                    yield break;
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Report(onError, www.error);
                yield break;
            }

            Hashtable datas = MiniJSON.jsonDecode(www.text) as Hashtable;
            if (datas == null)
            {
                Report(onError, "Invalid response from " + url);
                yield break;
            }

            if (onResponse != null)
            {
                onResponse(datas);
            }
        }

        private static void Report(OnError onError, string error)
        {
            if (onError != null)
            {
                onError(error);
            }
        }
    }
}
