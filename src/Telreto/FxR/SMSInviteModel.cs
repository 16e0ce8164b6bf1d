/*
 * Serializable Unity model for one SMS invite: an invited flag plus a contact, whose name and
 * number it exposes. SMSInviteApi fills both from a Hashtable and leaves them null for null input.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR{
	[System.Serializable]
	public class SMSInviteModel :ModelBase {
		public event System.Action SMSInviteModelChanged;
		
		public bool IsInvited;
		public SMSInviteApi SmsInviteApi;
		
		public string SMSName{
			get{return this.SmsInviteApi.SMSName;}
		}
		public string SMSNumber{
			get{return this.SmsInviteApi.SMSNumber;}
		}
	}
	
	[System.Serializable]
	public class SMSInviteApi {
		public string SMSName;
		public string SMSNumber;
		
		public SMSInviteApi(Hashtable data){
			if(data != null){
				SMSName = data["SMSName"] as string;
				SMSNumber = data["SMSNumber"] as string;
			}
			
		}
	}
}
