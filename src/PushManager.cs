/*
 * Holds the scene-level push notification component behind a lazily found singleton. Of its
 * methods, only the two registration callbacks do anything, logging the text they receive. Start,
 * Update, Register, Unregister and the unregistration callback have empty bodies.
 */
using UnityEngine;

using Telreto.FxR.Util;

public class PushManager : MonoBehaviour
{
    // singleton start
    static bool didFindBefore;

    private static PushManager instance;
    protected static string lookupName = "PushManager";

    public static PushManager Instance
    {
        get
        {
            // When no GameObject has the lookup name, the getter returns null without setting
            // didFindBefore, so later calls search again. When the object exists but lacks the
            // component, it logs once and stops searching.
            if (instance == null && !didFindBefore)
            {
                var go = GameObject.Find(lookupName);
                if (go != null)
                {
                    instance = go.GetComponent<PushManager>();
                }
                else
                {
                    return null;
                }

                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }

                didFindBefore = true;
                return instance;
            }
            return instance;
        }
    }
    // singleton end

    public string GcmSenderId;
    bool isPushRegistered;

    void Start()
    {
    }

    public void Register()
    {
    }

    void OnRegistrationFailedEvent(string s)
    {
        Debug.Log("push reg error: " + s);
    }

    void OnRegistrationSucceededEvent(string regId)
    {
        Debug.Log("push id: " + regId);
    }

    void OnUnregistrationSucceededEvent(string regId)
    {
    }

    public void Unregister()
    {
    }

    void Update()
    {
    }


}
