/*
 * Bridges to an Android Java SMS helper. Awake fetches the Java singleton and initializes it, and
 * GetContacts and SendSMSMessage then forward their calls to it. The static Instance finds the
 * component through the GameObject named by lookupName. Start gives its own object that name and
 * keeps the object alive across scene loads.
 */
using UnityEngine;
using System;
using Telreto.FxR;
using LitJson;

namespace Telreto.FxR
{
    public class SMSInviteManager : MonoBehaviour
    {
        AndroidJavaObject smsInviteObject;

        protected static string lookupName = "SMSInviteManager";

        private static SMSInviteManager instance;

        public static SMSInviteManager Instance
        {
            get
            {
                // If no GameObject is found, null is returned without setting didFindBefore, so
                // the next access searches again. Once an object is found, the result is cached
                // even if it has no SMSInviteManager component.
                if (instance == null && !didFindBefore)
                {
                    GameObject go = GameObject.Find(lookupName);
                    if (go != null)
                    {
                        instance = go.GetComponent<SMSInviteManager>();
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
                else
                {
                    return instance;
                }

            }
        }
        static bool didFindBefore;

        //자기 자신을 변경.

        void Start()
        {
            gameObject.name = lookupName;
            DontDestroyOnLoad(this.gameObject);
        }
        public string[] GetContacts()
        {
			return smsInviteObject.Call<string[]>("GetContacts");
        }
        
		
		
        public void SendSMSMessage(string smsnumber)
        {
			// Random.Range with int arguments excludes the upper bound, so one of the keys
			// "Invite.InviteSMSFriendText.0" through ".4" is chosen.
			int message_Select = UnityEngine.Random.Range(0,5);
			string message = TextManager.Instance["Invite.InviteSMSFriendText."+message_Select];
            smsInviteObject.Call("SendSMSMessage", smsnumber, message);
        }

        void Awake()
        {
            // The current thread is attached to the JVM before any Java class is accessed.
            AndroidJNI.AttachCurrentThread();

            AndroidJavaClass smsObject = new AndroidJavaClass("com.nexon.weiboplugin7.SMSManager");
			
			smsInviteObject  = smsObject.CallStatic<AndroidJavaObject>("getInstance");
			
			// Awake runs before Start, so the Java object is ready before any later call to
			// GetContacts or SendSMSMessage.
			smsInviteObject.Call("InitSmsManager");
            
        }

    }
   
}
