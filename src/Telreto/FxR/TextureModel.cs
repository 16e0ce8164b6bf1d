/*
 * Caches one downloaded texture and hands it to callers through callbacks. The first
 * RetrieveTexture call with no cached texture sets isWorking and asks HttpTextureDownloader for
 * the stored url. Calls that arrive while that download runs start a coroutine that checks every
 * frame until isWorking clears, then passes on the cached texture, which is null if the download
 * failed.
 */
using UnityEngine;
using System.Collections;
using Telreto.HttpUtil;
using System;

namespace Telreto.FxR
{
    public class TextureModel : ModelBase
    {

        [SerializeField]
        string url;
        [SerializeField]
        Texture2D texture;

        void OnDestroy()
        {
            // Stopping coroutines on destroy drops any waiting callbacks, so they are never
            // invoked once this object is gone.
            StopAllCoroutines();
        }

        public void RetrieveTexture(string url, Action<Texture2D> retrieveAction)
        {
            if (texture != null)
            {
                // A cached texture is handed over synchronously, within the same call.
                retrieveAction(texture);
            }
            else
            {
                if (isWorking == false)
                {
                    isWorking = true;
                    HttpTextureDownloader.Instance.LoadTexture(
                        this.url,
                        (urlToUse, textureToUse) =>
                        {
                            texture = textureToUse;
                            retrieveAction(textureToUse);
                            // isWorking is cleared only after texture is stored, so waiting
                            // coroutines read the new texture.
                            isWorking = false;
                        },
                        (urlToUse, error) =>
                        {
                            // On failure texture stays null, so the next call starts a fresh
                            // download.
                            retrieveAction(null);
                            isWorking = false;
                        }
                        );
                }
                else
                {
                    WaitWhileWorking(retrieveAction);
                }
            }
        }

        // 텍스쳐 모델을 점유하려할 때 사용되고 있으면 반환될때까지 기다린다.
        void WaitWhileWorking(Action<Texture2D> retrieveAction)
        {
            StartCoroutine(WaitWhileWorkingCoroutine(retrieveAction));
        }
        IEnumerator WaitWhileWorkingCoroutine(Action<Texture2D> retrieveAction)
        {
            while (isWorking)
            {
                // Yielding a plain value makes Unity resume the coroutine on the next frame.
                yield return 1;
            }
            if (retrieveAction != null)
            {
                retrieveAction(texture);
            }
        }

        public Texture2D Texture
        {
            get
            {
                return texture;
            }
        }
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
    }
}
