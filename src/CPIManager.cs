using Telreto;
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
public class CPIManager : MonoBehaviour
{
	static bool didFindBefore = false;
    static CPIManager instance = null;
	protected static string lookupName = "CPIManager";
	public string TalkingDataChannelCode = string.Empty; // 채널별
	public string TalkingDataAppKey;								// 고유값 
	public string TalkingDataAppCpaIOSAppKey;		// iOS CPS 구분자
	public string TalkingDataAppCpaAndroidAppKey;	// Android CPS 구분자
	
	private AndroidJavaObject talkingDataObject;
	private bool IsTalkingDataInitState = false;
	private TDGAAccount TalkingDataAccount = null;
	public static CPIManager Instance
	{
		get
		{
			if (instance == null && !didFindBefore)
			{
				GameObject search = GameObject.Find(lookupName);
				if(search != null)
					instance = search.GetComponent<CPIManager>();
				else
					return null;

				if(instance == null)
					UnityEngine.Debug.Log("Couldn't find GameObject: " + lookupName);
					
				didFindBefore = true;
				return instance;
			}
			return instance;
		}
	}

	void Start ()
	{
		gameObject.name = lookupName;
		DontDestroyOnLoad( gameObject );
		
		string channel_path = "channel_name.json";
		Hashtable Channel_info = MiniJSON.jsonDecode( ResourceManager.Instance.LoadDataTextResource( channel_path ) ) as Hashtable;
		
		string tempTalkingDataChannelCode = string.Empty;
		
		TalkingDataChannelCode = Channel_info["Channel_Code"].ToString();
		tempTalkingDataChannelCode = TalkingDataChannelCode;

#if UNITY_IOS
#elif UNITY_ANDROID
	
		// Talking Data인증
		// -- Android CPS
		// -- local CPS
		AndroidJNI.AttachCurrentThread();
		AndroidJavaClass plugin_class = new AndroidJavaClass("com.cyletix.weiboplugin7.TalkingDataManager");
		talkingDataObject = plugin_class.CallStatic<AndroidJavaObject>("getInstance");
		talkingDataObject.Call("InitTalkingDataManager", TalkingDataAppCpaAndroidAppKey, tempTalkingDataChannelCode);
		
		
		// -- Talking Data GA
		TalkingDataGA.OnStart (TalkingDataAppKey, tempTalkingDataChannelCode);
#else

#endif

	}
	
	void Update()
	{

	}

	public void ActionCompleted()
	{
		
	}
	
	void OnApplicationQuit()
	{
		TalkingDataGA.OnEnd();
	}

	public bool GetTalkingDataInitState()
	{
		return IsTalkingDataInitState;
	}
	
	public void CallInitTalkingData()
	{
		#if UNITY_IOS
		#else
		if (TalkingDataAccount == null) {
			if(UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log( "talking data setaccount uid : " + ModelManager.Instance.UserDataStorage.UID );
			TalkingDataAccount = TDGAAccount.SetAccount( ModelManager.Instance.UserDataStorage.UID );
		}
		
		TalkingDataAccount.SetAccountType( AccountType.ANONYMOUS );
		TalkingDataAccount.SetAccountName( string.Empty );
		TalkingDataAccount.SetLevel( ModelManager.Instance.SettingStorage.UserRecord.BestStage );
		TalkingDataAccount.SetGender( Gender.UNKNOW );
		TalkingDataAccount.SetAge( 0 );
		TalkingDataAccount.SetGameServer( string.Empty );
		
		if(!Telreto.FileSystem.FileManager.Instance.FileCheck(Telreto.FileSystem.FileManager.Folder_Type.Data, "TalkingDataAchievement.json"))
		{
			foreach ( KeyValuePair<string, QuestContainer> container in ModelManager.Instance.QuestStorage.QuestDictionary )
			{
				if(container.Value.Type == QuestType.Unique)
				{
					TDGAMission.OnBegin(container.Value.Description);
				}
			}
			Telreto.FileSystem.FileManager.Instance.SaveData(Telreto.FileSystem.FileManager.Folder_Type.Data, "TalkingDataAchievement.json", "1");
		}
		IsTalkingDataInitState = true;
		#endif
	}
	
	public void SetTalkingDataLevel(int level)
	{
		if(TalkingDataAccount != null)
			TalkingDataAccount.SetLevel(level);
	}
	
	public void TalkingDataOnRegister( string msg )
	{
		#if UNITY_IOS
		#else
		talkingDataObject.Call("_OnRegister",msg);
		#endif
	}
	public void TalkingDataOnLogin( string msg )
	{
		#if UNITY_IOS
		#else
		talkingDataObject.Call("_OnLogin",msg);
		#endif
	}
	
	public void TalkingDataOnPay( string orderID, int orderAmount, string currencyType )
	{
		#if UNITY_IOS
		#else
		{
			if( IsTalkingDataInitState )
			{
				string userId = ModelManager.Instance.UserDataStorage.UID; 
				int payInMicroAmount = orderAmount * 100; 
				talkingDataObject.Call("_OnPay", userId, orderID, payInMicroAmount, currencyType);
			}
		}
		#endif
	}
}
