/*
 * Builds the user-data payload as nested Hashtables: a wrapper holding one "UserData" table with
 * the client version, a fixed Android key type, the device identifier, the stored install time,
 * play counts and equipped items. SendPacketInfo reads from ModelManager, FxRPlayerPrefs and
 * OfflineManager, and fills the payload only while the stored UID still equals the initial UID.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;
using Telreto.FxR.Util;

public class CHAPacketInfo
{
	public const string PLATFORM_PC = "Pc";
	public const string PLATFORM_ANDROID = "Android";
	public const string PLATFORM_IOS = "ios";
	
	public enum E_USER_KEY_TYPE
	{
		PC = 0,
		ANDROID = 1,
		IOS = 2
	}
	
	public static Hashtable SendPacketInfo()
	{
		Hashtable userDataWrap = new Hashtable();
		
		// Once a real UID replaces the initial one, callers get an empty table with no "UserData"
		// key.
		if( ModelManager.Instance.UserDataStorage.UID != ModelManager.Instance.UserDataStorage.INITUID) 
			return userDataWrap;
		
		Hashtable inuserData = new Hashtable();
		inuserData.Add ("ClientVersion", ModelManager.Instance.SettingStorage.Version.Client);
		
		int pfId = 0;
		// The key type is set to ANDROID on every platform; the platform constants above are not
		// read here.
		pfId = (int)E_USER_KEY_TYPE.ANDROID;
		
		inuserData.Add ("UserKeyType", pfId);
		
		inuserData.Add ("UserKey", SystemInfo.deviceUniqueIdentifier);

		//DEVICE TIME STAMP
		string time = FxRPlayerPrefs.GetString("InstallDateTime");
		
		// An unset preference reads as empty and is sent as 0; any other value must parse as a
		// long.
		inuserData.Add ("InstallTime", long.Parse ( time == string.Empty ? "0" : time ) );

		// Each play-count entry is a Key/Value pair: key 0 carries the normal count and key 1 the
		// hell count.
		ArrayList PlayCountData = new ArrayList();
		Hashtable data1 = new Hashtable();
		data1.Add("Key", 0);
		data1.Add("Value", ModelManager.Instance.SettingStorage.UserRecord.NormalPlayCount);
		PlayCountData.Add(data1);
		
		Hashtable data2 = new Hashtable();
		data2.Add("Key", 1);
		data2.Add("Value", ModelManager.Instance.SettingStorage.UserRecord.HellPlayCount);
		PlayCountData.Add(data2);
		inuserData.Add("PlayCount", PlayCountData);
		
		
		
		
		
		/*--- 서버에서 컴포넌트 정보가 필요 합니다.----*/
		int slotPos = 0;
		ArrayList execEquipment = new ArrayList();
		// For every slot, the character inventory (pass 0) and then the weapon inventory (pass 1)
		// are scanned for the entry whose Key string equals the slot's index. A slot therefore
		// yields at most two items, each tagged with the slot position and Type 0 or 1.
		foreach(Hashtable slotItem in OfflineManager.Instance.SlotData["SlotList"] as ArrayList)
		{
			int actorItemKey = System.Convert.ToInt32(slotItem["CharactorIdx"]);
			int wpnItemKey	 = System.Convert.ToInt32(slotItem["WeaponIdx"]);
			for(int i = 0 ; i <= 1 ; ++i)
			{
				ArrayList inventory = null;
				if(i == 0)
					inventory = OfflineManager.Instance.CharacterInventory["CharacterInventory"] as ArrayList;
				else
					inventory = OfflineManager.Instance.WeaponInventory["WeaponInventory"] as ArrayList;
				
				if(inventory == null)
					continue;
				
				foreach(Hashtable item in inventory)
				{
					string key = item["Key"].ToString();
					if(key.Equals(i == 0 ? actorItemKey.ToString() : wpnItemKey.ToString()))
					{
						Hashtable dataInfo = item["Value"] as Hashtable;
						
						Hashtable temphash = new Hashtable();
						temphash.Add ("ItemID",dataInfo["Name"]);
						temphash.Add ("Level",dataInfo["Level"]);
						temphash.Add ("SlotNum", slotPos);
						temphash.Add ("Type", i);
						if(dataInfo.ContainsKey("ReinforceVal"))
							temphash.Add ("Grade", dataInfo["ReinforceVal"]);
						else
							temphash.Add ("Grade", 0);
						
						temphash.Add ("Rank", dataInfo["Rank"]);
						
						ArrayList options = dataInfo["Options"] as ArrayList;
						if(options.Count != 0)
						{
							System.Text.StringBuilder opbuf = new System.Text.StringBuilder();
							foreach(string dd in options)
							{
								opbuf.Append(dd);
								opbuf.Append(";");
							}
							// Drops the trailing separator, so options a and b become "a;b".
							opbuf.Remove(opbuf.Length - 1, 1);
							temphash.Add ("Options",opbuf.ToString());
						}
						else
							temphash.Add ("Options", string.Empty);
						
						execEquipment.Add(temphash);
						break;
					}
				}
			}
			
				++slotPos;
		}
		
		inuserData.Add ("EquipItemInfo", execEquipment);

		
		userDataWrap.Add ("UserData", inuserData);
		
		return userDataWrap;
	}
}
