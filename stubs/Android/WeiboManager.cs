// Stand-in for the Weibo Android plug-in (Java class WeiboManager) that Telreto.FxR.WeiboManager calls: checks
// whether the Weibo app is installed and posts to it. The device here has the Weibo app: the check answers "true",
// and a post is printed to the run's output.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("WeiboManager")]
    public class WeiboManager
    {
        static WeiboManager instance;

        public static WeiboManager getInstance()
        {
            if (instance == null)
                instance = new WeiboManager();
            return instance;
        }

        public void InitWeibo(string appKey)
        {
        }

        public void GetIsInstallWeibo(string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, "true");
        }

        public void WeiboSendMessage(string message)
        {
            Debug.Log("Weibo post: " + message);
        }
    }
}
