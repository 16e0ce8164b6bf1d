// Stand-in for the China Mobile billing plug-in: CmBillingAndroid. Every billing request is answered, on the next
// frame, with a failure ("<billing index>|2") sent as a message to the named object. It never pays.
using UnityEngine;

public class CmBillingAndroid
{
    static readonly CmBillingAndroid instance = new CmBillingAndroid();

    public static CmBillingAndroid Instance { get { return instance; } }

    public void DoBilling(bool useSms, bool isRepeated, string billingIndex, string cpParam, string callbackObject, string callbackMethod)
    {
        Player.RunOnMainThread(() =>
        {
            var target = GameObject.Find(callbackObject);
            if (target != null) target.SendMessage(callbackMethod, billingIndex + "|2", SendMessageOptions.DontRequireReceiver);
        });
    }
}
