// Stand-in for the SMS invite Android plug-in (Java class SMSManager) that SMSInviteManager calls: reads the
// phone's contacts and sends the invite SMS. The phone here is the data folder: its contacts are the lines of
// contacts.txt there ("name,number" a line, the number as written; no file is a phone without contacts), and a sent message is added to
// sms-sent.txt there ("number<TAB>message" a line). A send answers the SMS invite store on the ModelManager object
// as the plug-in does: "Send OK" when the message went out, "Send failed" for a number it can't send to (blank: spaces only).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("SMSManager")]
    public class SMSManager
    {
        // The plug-in reports a send to this fixed receiver; SMSInviteStorage lives on it.
        const string ReceiverObject = "ModelManager";

        const string ContactsFile = "contacts.txt";
        const string SentFile = "sms-sent.txt";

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

        /// <summary>Names and numbers in turn (name, number, name, number ...), in the file's order.</summary>
        public string[] GetContacts()
        {
            string path = Path.Combine(Application.persistentDataPath, ContactsFile);
            var contacts = new List<string>();
            if (!File.Exists(path))
                return contacts.ToArray();
            foreach (string line in File.ReadAllLines(path))
            {
                int comma = line.LastIndexOf(',');
                if (comma < 0)
                    continue;
                contacts.Add(line.Substring(0, comma).Trim());
                contacts.Add(line.Substring(comma + 1));
            }
            return contacts.ToArray();
        }

        public void SendSMSMessage(string number, string message)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                AndroidBridge.UnitySendMessage(ReceiverObject, "OnSMSInviteMessage", "Send failed");
                return;
            }
            File.AppendAllText(Path.Combine(Application.persistentDataPath, SentFile), number + "\t" + message + "\n");
            Debug.Log("SMS to " + number + ": " + message);
            AndroidBridge.UnitySendMessage(ReceiverObject, "OnSMSInviteMessage", "Send OK");
        }
    }
}
