/*
 * Keeps SMS invite state: a '|'-separated list of already-invited numbers read from a data file,
 * and one SMSInviteModel GameObject per entry of a server list, indexed by SMS number. Init
 * creates the file empty when it is absent and then reads it; LoadSMSList reads it again later.
 * RefreshStorage destroys the previous models before building new ones from Hashtable entries.
 * OnSMSInviteMessage records the outcome of a send in CurrentSendState and either raises
 * SMSInviteStorageChanged or shows a failure popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FileSystem;

namespace Telreto.FxR
{
    public class SMSInviteStorage : StorageBase
    {
        public event System.Action SMSInviteStorageChanged;
        public event System.Action SMSInviteTimerChanged;
        public event System.Action SMSInviteSort;

        /// <summary>
        /// Set to 0 by ClearData, to 1 when a send message starts with "Send OK", and to 2 for any
        /// other message.
        /// </summary>
        public int CurrentSendState = 0;
        [SerializeField] private GameObject smsInviteParent = null;
        /// <summary>
        /// Holds the same model objects as _smsinvitesIndexTable; ClearSMSInviteModels empties both
        /// together.
        /// </summary>
        private List<SMSInviteModel> _smsinviteModels = new List<SMSInviteModel>();
        private Dictionary<string, SMSInviteModel> _smsinvitesIndexTable = new Dictionary<string, SMSInviteModel>();

        public string CurrentSendInviteNum = null;
        private string inviteFileName = "SMSInvite.json";
        public SMSInviteStorage(){}
        /// <summary>
        /// Stays null until a read finds a non-empty file.
        /// </summary>
        private string[] inviteSaveNumList;
        public int InvitedCount = 0;

        private int _iviteMaxNum = 5;



        public List<SMSInviteModel> SMSInvites { get { return _smsinviteModels; } }
        public string[] InviteSaveNumList { get { return inviteSaveNumList; } }
        public string InviteFileName { get { return inviteFileName; } }

        //확인하고자 하는 SMS 번호를 넘기면 리턴
        public SMSInviteModel this[ string smsnumber ]
        {
            // Returns null for an unknown number instead of throwing.
            get { return ( _smsinvitesIndexTable.ContainsKey( smsnumber ) ) ? _smsinvitesIndexTable[ smsnumber ] : null; }
        }

        public int InviteMaxNum { get { return _iviteMaxNum; } }
        public override void Init()
        {
            /**
             *  파일이 없으면 저장
             */
            if(!FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, InviteFileName))
            {
               FileManager.Instance.SaveData(FileManager.Folder_Type.Data, InviteFileName, "");
            }

            /**
             *  시작하자 마자 한번 읽는다.
             */
            string loadListStr = FileManager.Instance.FileRead_String(FileManager.Folder_Type.Data, InviteFileName);
            // For file text "a|b|c", Split gives three entries and InvitedCount becomes 3; an
            // empty file only resets the count to 0.
            if (loadListStr.Length > 0)
            {
                inviteSaveNumList = loadListStr.Split('|');
                InvitedCount = inviteSaveNumList.Length;
            }
            else
                InvitedCount = 0;
        }

        public void OnDestroy()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        /// <summary>
        /// SmsInvite 초대정보 새로고침
        /// </summary>
        /// 
        public void RefreshStorage( ArrayList list )
        {
            if ( list != null )
            {
                /*
                 *	Model 지운다.
                 */
                ClearSMSInviteModels();

                foreach ( var SmsInviteOBJ in list )
                {
                    /**
                     *	Json to Hashtable
                     */
                    Hashtable data = SmsInviteOBJ as Hashtable;
                    
                    /**
                     *	Hashtable to API
                     */
                    SMSInviteApi smsinvteApi = new SMSInviteApi( data );
                    SMSInviteModel model = null;

                    /**
                     *	Model 초기화
                     */
                    SMSInviteModel preModel = new GameObject( "SMS InviteModel (" + smsinvteApi.SMSNumber + ")" ).AddComponent<SMSInviteModel>();
                    // smsInviteParent has to be assigned, since its transform is read for every
                    // entry.
                    preModel.transform.parent = smsInviteParent.transform;
                    _smsinviteModels.Add( preModel );
                    // Dictionary.Add throws if two entries share an SMSNumber; by then the
                    // GameObject already exists and is in _smsinviteModels.
                    _smsinvitesIndexTable.Add( smsinvteApi.SMSNumber, preModel );
                    model = _smsinvitesIndexTable[ smsinvteApi.SMSNumber ];
                    if ( model != null )
                        model.SmsInviteApi = smsinvteApi;
                }
            }
        }

        private void ClearSMSInviteModels()
        {
            // DestroyImmediate removes the GameObject created for each model in RefreshStorage,
            // together with its SMSInviteModel component.
            foreach ( SMSInviteModel model in _smsinviteModels )
                DestroyImmediate( model.gameObject );

            // Both collections are emptied after the destroy loop, so lookups through the indexer
            // return null.
            _smsinviteModels.Clear();
            _smsinvitesIndexTable.Clear();
        }

        public void OnSMSInviteMessage(string msg)
        {
            if(msg.StartsWith("Send OK"))
            {
                CurrentSendState = 1;
                // The event is invoked without a null check, so it needs at least one subscriber
                // when a send succeeds.
                SMSInviteStorageChanged();
            }
            else
            {
                CurrentSendState = 2;
                // Overlay panels are closed first, then the alert for key
                // "Invite.TryInviteFailPopup" is shown.
                GUIController.Instance.CloseEntityAllOverlayPanels();
                PopupUtil.ShowAlertPopupTextKey("Invite.TryInviteFailPopup");
            }
        }

        public void ClearData()
        {
            CurrentSendInviteNum = string.Empty;
            CurrentSendState = 0;
            // Only in-memory state is reset; the file is left as is, so LoadSMSList can restore
            // the list and count.
            inviteSaveNumList = null;
            InvitedCount = 0;
        }

        public void LoadSMSList()
        {
            string loadListStr = FileManager.Instance.FileRead_String(FileManager.Folder_Type.Data, InviteFileName);
            
            // Unlike Init, an empty file here leaves both inviteSaveNumList and InvitedCount with
            // their previous values.
            if (loadListStr.Length > 0)
            {
                inviteSaveNumList = loadListStr.Split('|');
                InvitedCount = inviteSaveNumList.Length;
            }
        }
    }
}
