// Stand-in for the union billing Android plug-in (Java class UnionBillingManager) that UnionBillingBinding calls:
// carrier billing for China Mobile (CM and MM), China Telecom and China Unicom, or the plug-in's own billing.
// Init answers success with the store "chinamobile". No payment can be made here, so every purchase answers
// unpaid (failed) to the result method the binding names; only a test that sets PayNextPurchase gets one paid.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("UnionBillingManager")]
    public class UnionBillingManager
    {
        /// <summary>
        /// Set only by a test: the next purchase answers success, then the switch turns off again.
        /// </summary>
        public static bool PayNextPurchase;

        // The plug-in answers init and its own billing to this fixed receiver; the binding lives on it.
        const string ReceiverObject = "MarketManager";

        // A store UnionBillingBinding handles: it pays with the product's plain "directPayment" code
        // and its result handler reads "success", "fail" and "cancel".
        const string StoreName = "chinamobile";

        static UnionBillingManager instance;

        public static UnionBillingManager getInstance()
        {
            if (instance == null)
                instance = new UnionBillingManager();
            return instance;
        }

        public void initBillingManager()
        {
            AndroidBridge.UnitySendMessage(ReceiverObject, "OnUnionBillingInitResult", "success|" + StoreName);
        }

        public void InitCMBilling()
        {
        }

        public void initMMBilling(string appId, string appKey, string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, "success");
        }

        public void InitUnionBillingChinaUnicom(string appId, string cpCode, string cpId, string company, string phone, string gameName, string uid)
        {
        }

        public void CMDoBilling(bool useSms, bool repeated, string paymentCode, string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, TakePayment() ? "success" : "fail");
        }

        public void purchaseByMMBilling(string paymentCode, string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, TakePayment() ? "success" : "fail");
        }

        public void PayUnionBillingChinaTelecom(string paymentCode, string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, TakePayment() ? "success" : "failed");
        }

        public void PayUnionBillingChinaUnicom(bool otherPay, bool online, string productId, string orderId, string itemName, string itemPrice, string productKey, string objectName, string methodName)
        {
            AndroidBridge.UnitySendMessage(objectName, methodName, TakePayment() ? "success_sms" : "failed");
        }

        public void DoBilling(string paymentCode, string extra)
        {
            AndroidBridge.UnitySendMessage(ReceiverObject, "OnUnionBillingBillingResult", TakePayment() ? "success" : "fail");
        }

        static bool TakePayment()
        {
            bool pay = PayNextPurchase;
            PayNextPurchase = false;
            return pay;
        }
    }
}
