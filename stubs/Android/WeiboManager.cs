// Stand-in for the Weibo Android plug-in (Java class WeiboManager) that Telreto.FxR.WeiboManager calls: checks
// whether the Weibo app is installed and posts to it. No Weibo app is installed here: the check answers "false".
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
            AndroidBridge.UnitySendMessage(objectName, methodName, "false");
        }

        public void WeiboSendMessage(string message)
        {
        }
    }
}
