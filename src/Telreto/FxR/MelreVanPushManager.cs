/*
 * Wraps an Android Java push-manager singleton. Awake fetches it through JNI and initializes it,
 * Start renames the object and keeps it across scenes, and GetPushID asks the Java side for its
 * ID.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public class MelreVanPushManager : MonoBehaviour
	{
		private AndroidJavaObject pushObject;
		static bool didFindBefore = false;
		static MelreVanPushManager instance = null;
		protected static string lookupName = "MelreVanPushManager";
		public static MelreVanPushManager Instance
		{
			get
			{
				if (instance == null && !didFindBefore)
				{
					// If the object is not found, the flag stays unset, so later calls search
					// again.
					GameObject search = GameObject.Find(lookupName);
					if(search != null)
						instance = search.GetComponent<MelreVanPushManager>();
					else
						return null;

					if(instance == null)
						Debug.Log("Couldn't find GameObject: " + lookupName);

					didFindBefore = true;
					return instance;
				}
				return instance;
			}
		}

		void Start ()
		{
			gameObject.name = lookupName;
			DontDestroyOnLoad( gameObject );
		}

		void Awake()
		{
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass plugin_class = new AndroidJavaClass("com.cyletix.weiboplugin7.MelrevanPushManager");
			pushObject = plugin_class.CallStatic<AndroidJavaObject>("getInstance");
			pushObject.Call("InitPushManager");
		}

		public string GetPushID()
		{
			return pushObject.Call<string>("GetPushID");
		}
	}
}
