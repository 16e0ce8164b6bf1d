// Stand-in for the analytics Android plug-in (Java class TalkingDataManager) that CPIManager calls: app
// start, register, login and pay events. Nothing is reported anywhere and nothing answers.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("TalkingDataManager")]
    public class TalkingDataManager
    {
        static TalkingDataManager instance;

        public static TalkingDataManager getInstance()
        {
            if (instance == null)
                instance = new TalkingDataManager();
            return instance;
        }

        public void InitTalkingDataManager(string appKey, string channel)
        {
        }

        public void _OnRegister(string accountId)
        {
        }

        public void _OnLogin(string accountId)
        {
        }

        public void _OnPay(string userId, string orderId, int amount, string currencyType)
        {
        }
    }
}
