/*
 * Runs the top bar. It keeps the mailbox badge in step with PresentStorage and sends each button
 * to a page or popup whose path is set in the inspector. Init shows the badge once and subscribes
 * OnChangedMailboxCount to PresentListChanged, and OnDestroy unsubscribes. The mailbox, invite,
 * notice and help buttons first skip the MAIN_1 tutorial phase; the guide book button advances the
 * GUIDEBOOK phase. The invite button runs a coroutine that may reset the stored invite list by
 * saved date, turns device contacts into name-number pairs, and opens the invite popup.
 */
namespace Telreto.FxR.GUI
{
    using System.Collections;
    using UnityEngine;
    using Telreto.FileSystem;

    public class TopBarController : ControllerBase
    {

        /// <summary>
        /// Resource paths of the pages and popups that the buttons open, assigned in the inspector.
        /// </summary>
        [SerializeField] string mainPath;
        [SerializeField] string rubyPath;
        [SerializeField] string crystalPath;
        [SerializeField] string mailBoxPath;
        [SerializeField] string invitePath;
        [SerializeField] string noticePath;
        [SerializeField] string helpPath;
        // -- Fields ------------------------------------
        private TopBarView                             topBarView                      ;
        
        public TopBarController()
        {
        }
        // -- Method ------------------------------------
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            topBarView = view as TopBarView;

            if ( ModelManager.Instance.PresentStorage != null )
            {
                // Runs before subscribing, so the badge shows the current count at once instead of
                // waiting for the next change.
                OnChangedMailboxCount();
                ModelManager.Instance.PresentStorage.PresentListChanged += OnChangedMailboxCount;
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            if ( ModelManager.Instance.PresentStorage != null )
            {
                ModelManager.Instance.PresentStorage.PresentListChanged -= OnChangedMailboxCount;
            }
        }

        private void OnChangedMailboxCount() {
            // Runs only once Init has found PresentStorage.
            int mailCount = ModelManager.Instance.PresentStorage.Present_count;
            // Zero or a negative count hides the badge. A count of 3 shows the badge with the text
            // "3".
            if( mailCount <= 0 )
            {
                topBarView.MailboxNotification.gameObject.SetActive(false);
            }
            else
            {
                topBarView.MailboxNotification.gameObject.SetActive(true);
                topBarView.MailboxNotificationCount = mailCount.ToString();
            }
        }

        public void OnMainButtonPressed()
        {
            // Searches every child under this object's root. A BottomBarView must exist there, or
            // the next call throws.
            BottomBarView bottomBarView = transform.root.GetComponentInChildren<BottomBarView>();

            bottomBarView.TurnOffLight();

            GUIController.Instance.OpenEntityPage(
                mainPath,
                null
            );
        }
        
        public void OnRubyButtonPressed()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData
                { PressedPlus = "ruby2" , SoundType = SoundType.NORMAL_POPUP.ToString() };

            // The popup opens only from the callback, after the "money" shop info has loaded.
            PageInfoUtil.LoadShopInfo( "money" , delegate{
                GUIController.Instance.OpenEntityShopPopup(metaData);
            } );
        }

        public void OnCrystalButtonPressed()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData
                { PressedPlus = "crystal" , SoundType = SoundType.NORMAL_POPUP.ToString() };

            PageInfoUtil.LoadShopInfo( "cash" , delegate{
                GUIController.Instance.OpenEntityShopPopup(metaData);
            } );
        }

        public void OnGuideBookButtonPressed()
        {
            // Only in the GUIDEBOOK phase does the tap advance the tutorial; the guide book popup
            // opens in every case.
            if ( TutorialManager.Instance!=null && TutorialManager.Instance.Phase == TutorialManager.TutorialPhase.GUIDEBOOK )
            {
                TutorialManager.Instance.NextPhase();
            }

            PopupEntityMetaData entityMetaData = new PopupEntityMetaData
            { 
                {"TapPos" , 0 }
            };
            GUIController.Instance.OpenEntityPopup("Popup/GuidebookPopup/GuidebookPopupPanel", entityMetaData);
        }

        public void OnMailBoxButtonPressed()
        {
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
            {
                TutorialManager.Instance.NewSkipPhase();
            }

            // messageBoxAni is set to false on every tap, before the message load starts.
            ModelManager.Instance.SettingStorage.messageBoxAni = false;
            // The mailbox popup opens from the LoadMessageInfo callback, after the messages have
            // loaded.
            PageInfoUtil.LoadMessageInfo(
                delegate () { GUIController.Instance.OpenEntityPopup(mailBoxPath, null); }
            );
        }

        public void OnInviteButtonPressed()
        {
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
            {
                TutorialManager.Instance.NewSkipPhase();
            }

            // Runs as a coroutine so the loading overlay is shown during the half-second wait
            // before the file and contact work.
            StartCoroutine(StartCoroutionInviteSMS());
        }

        private IEnumerator StartCoroutionInviteSMS() 
        {
            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");
            yield return new WaitForSeconds(0.5f);
            // Creates an empty SMSSaveTime.json on first use so the read below finds a file. An
            // empty file skips the date check entirely.
            if (FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "SMSSaveTime.json") == false)
            {
                FileManager.Instance.SaveData(FileManager.Folder_Type.Data, "SMSSaveTime.json", string.Empty);
            }
            string savetime = FileManager.Instance.FileRead_String(FileManager.Folder_Type.Data, "SMSSaveTime.json");
            // The file is split on '|' into year, month and day. The saved year, then month, then
            // day is compared with today. The first field that is smaller marks the invite list
            // for reset, and a field that is not smaller moves the check on to the next field.
            if (savetime != null && savetime.Length > 0)
            {
                bool isinitsave = false;
                string[] savetimelist = savetime.Split('|');

                int year = System.Convert.ToInt32(savetimelist[0]);
                if (year < System.DateTime.Now.Year)
                {
                    isinitsave = true;
                }
                else
                {
                    int month = System.Convert.ToInt32(savetimelist[1]);
                    if (month < System.DateTime.Now.Month)
                    {
                        isinitsave = true;
                    }
                    else
                    {
                        int day = System.Convert.ToInt32(savetimelist[2]);
                        if (day < System.DateTime.Now.Day)
                        {
                            isinitsave = true;
                        }
                    }
                }

                if (isinitsave == true)
                {
                    // Empties the invite file and clears the in-memory data, so LoadSMSList below
                    // starts from nothing.
                    FileManager.Instance.SaveData(FileManager.Folder_Type.Data, ModelManager.Instance.SmsInviteStorage.InviteFileName, string.Empty);
                    ModelManager.Instance.SmsInviteStorage.ClearData();
                }
            }


            ModelManager.Instance.SmsInviteStorage.LoadSMSList();
            // The contact array alternates: even indices hold names, and each odd index holds the
            // number for the name before it.
            string[] sms = SMSInviteManager.Instance.GetContacts();
            ArrayList contactsList = new ArrayList();

            if (sms != null && sms.Length > 0)
            {
                for (int i = 0; i < sms.Length; i++)
                {
                    if (sms[i] != null)
                    {
                        Hashtable smshash = new Hashtable();
                        // Only an odd entry whose preceding name is non-empty becomes a contact. A
                        // number already present in contactsList is skipped, so each number is
                        // added once.
                        if (i != 0 && i % 2 != 0 && sms[i - 1].Length > 0)
                        {
                            bool issamenumber = false;
                            foreach (Hashtable samehash in contactsList)
                            {
                                if (samehash.ContainsValue(sms[i]))
                                {
                                    issamenumber = true;
                                    break;
                                }
                            }

                            if (issamenumber == false)
                            {
                                // Names longer than ten characters keep only their first ten; for
                                // example, a 14-character name is cut to 10.
                                if (sms[i-1].Length > 10)
                                {
                                    smshash.Add("SMSName", sms[i - 1].Substring(0, 10));
                                }
                                else
                                {
                                    smshash.Add("SMSName", sms[i - 1]);
                                }
                                smshash.Add("SMSNumber", sms[i]);
                                contactsList.Add(smshash);
                            }
                        }
                    }
                }

                // Runs only when contacts came back; otherwise the storage keeps what LoadSMSList
                // loaded.
                ModelManager.Instance.SmsInviteStorage.RefreshStorage(contactsList);
            }

            // Closes the loading overlay opened at the start of the coroutine before the invite
            // popup appears.
            GUIController.Instance.CloseEntityAllOverlayPanels();
            GUIController.Instance.OpenEntityPopup(invitePath, null);
        }

        public void OnNoticeButtonPressed()
        {
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
            {
                TutorialManager.Instance.NewSkipPhase();
            }

            
            // Without network the notice popup stays closed, and code -1 goes to the shared API
            // error handler instead.
            if ( Application.internetReachability != NetworkReachability.NotReachable )
            {
                GUIController.Instance.OpenEntityPopup(noticePath, null);
            }
            else {
                GUIController.Instance.CloseEntityAllOverlayPanels();
                ErrorHandleUtil.ApiErrorHandler(-1, null, null, null);
            }
        }



        public void OnHelpButtonPressed()
        {
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
            {
                TutorialManager.Instance.NewSkipPhase();
            }

            // Unlike the mailbox and notice buttons, help opens its popup directly, without
            // loading data or checking the network.
            GUIController.Instance.OpenEntityPopup(helpPath, null);
        }
    }
}
