using UnityEngine;
using System;

using EasyMotion2D;
namespace Telreto.FxR
{
	public class WeiboManager : MonoBehaviour
	{
		private static bool didFindBefore = false;
		#if UNITY_ANDROID
		private AndroidJavaObject weiboObject;
		#endif
		Action<bool> _OnSucceed;

		static WeiboManager instance;
		protected static string lookupName = "WeiboManager";

		public string WeiboAppKey;
		public string WeChatAppKey;

		public static WeiboManager Instance
		{
			get
			{
				if (instance == null && !didFindBefore)
				{
					GameObject obj=GameObject.Find(lookupName);
					if(obj!=null){
						instance = obj.GetComponent<WeiboManager>();
					}
					else
					{
						return null;
					}
					if (instance == null)
					{
						Debug.Log("Couldn't find GameObject: " + lookupName);
					}
					didFindBefore=true;
					return instance;
				}
				return instance;
			}
		}
	
		void Start ()
		{
			this.gameObject.name=lookupName;
			DontDestroyOnLoad(this.gameObject); 
		}
		
		public bool GetWeChatInstalled()
		{
			return false;
		}
		
		public void WeChatSendMessage()
		{

		}

		public void GetWeiboInstalled(Action<bool> onSucceed){
			this._OnSucceed = onSucceed;
			#if UNITY_ANDROID
			this.weiboObject.Call ("GetIsInstallWeibo", new object[]{ "WeiboManager", "OnWeiboReturn" });
			#endif
		}

		public void OnWeiboReturn(string result){
			bool a;
			if(result.Equals("true")){
				a = true;
			}
			else{
				a = false;
			}
			_OnSucceed (a);
		}

		public void WeiboSendMessage(string msg)
		{
			#if UNITY_ANDROID
			this.weiboObject.Call ("WeiboSendMessage", new object[]{ msg });
			#endif
		}
		
		void Awake(){
			#if UNITY_ANDROID
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass jc = new AndroidJavaClass("com.cyletix.weiboplugin7.WeiboManager");
			this.weiboObject = jc.CallStatic<AndroidJavaObject>("getInstance");
			if (weiboObject == null) 
			{
				Debug.Log ("weiboObject");
			}
			this.weiboObject.Call ("InitWeibo", new object[]{ WeiboAppKey });
			#endif
		}
	}
}
