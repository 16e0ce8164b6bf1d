// Stand-in for the SMS invite Android plug-in (Java class SMSManager) that SMSInviteManager calls: reads the
// phone's contacts and sends the invite SMS. There is no phone here: the contact list is empty and a send
// answers failure to the SMS invite store on the ModelManager object, as the plug-in does when a send fails.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("SMSManager")]
    public class SMSManager
    {
        // The plug-in reports a send to this fixed receiver; SMSInviteStorage lives on it.
        const string ReceiverObject = "ModelManager";

        static SMSManager instance;

        public static SMSManager getInstance()
        {
            if (instance == null)
                instance = new SMSManager();
            return instance;
        }

        public void InitSmsManager()
        {
        }

        /// <summary>Names and numbers in turn (name, number, name, number ...); none here.</summary>
        public string[] GetContacts()
        {
            return new string[0];
        }

        public void SendSMSMessage(string number, string message)
        {
            // Anything but a reply starting with "Send OK" is a failed send.
            AndroidBridge.UnitySendMessage(ReceiverObject, "OnSMSInviteMessage", "Send failed");
        }
    }
}
