using UnityEngine;
using System.Collections;
namespace Telreto.HttpUtil { public class HttpConnector { public delegate void OnResponseHashtable(Hashtable datas);} public class HttpTextureDownloader { public static HttpTextureDownloader Instance; public void LoadTexture(string u, System.Action<string,Texture2D> ok, System.Action<string,string> err){} } }
namespace Telreto.FxR.Api { public class ApiServerConnector : MonoBehaviour { public delegate void OnResponse(Hashtable r); public delegate void OnFailed(int c, string m, Hashtable p); public void Initialize(){} public void CallApi(string u, Hashtable a, OnResponse r, OnFailed f, float t){} public void CallApiOffline(string u, Hashtable a, OnResponse r, OnFailed f){} } }
