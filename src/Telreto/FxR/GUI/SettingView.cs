/*
 * Settings screen view. Init fills every localised label and sets each toggle (sound effect, BGM,
 * vibration, push, global privacy, low-spec mode) from the setting and user storages. It also
 * shows the nickname and client version, and prepares a hidden build/commit label that
 * ShowBuildCommitNum can reveal. Toggle buttons are found by the StrTag of StringTag components
 * under switchParent. Their on/off look is set by swapping the last underscore-separated part of
 * their sprite names and recolouring their label.
 */
using UnityEngine;
using System.Collections;
using System;


namespace Telreto.FxR.GUI
{
    public class SettingView : ViewBase
    {
        /// <summary>
        /// Parent of the tagged toggle buttons; both text setup and button lookup search its
        /// children.
        /// </summary>
        [SerializeField]
        private GameObject switchParent;
        [SerializeField]
        private UILabel2 grbLabel;
        [SerializeField]
        private UILabel2 unregisterLabel;
        [SerializeField]
        private UILabel2 csLabel;
        [SerializeField]
        private UILabel2 csButtonLabel;
        [SerializeField]
        private UILabel2 logoutLabel;
        [SerializeField]
        private UILabel2 creditLabel;
        
        [SerializeField]
        private UILabel2 userID;
        
        [SerializeField]
        private UILabel2 versionName;
        
        /// <summary>
        /// Label colour for a switched-on toggle; switchOffColor is used otherwise.
        /// </summary>
        [SerializeField]
        private Color switchOnColor;
        [SerializeField]
        private Color switchOffColor;

        [SerializeField]
        private UILabel2 userIdLabel;
        
        [SerializeField]
        private UILabel2 versionLabel;
        
        [SerializeField]
        private UILabel2 UserIDSet;
        
        [SerializeField]
        private UILabel2 SaveDataOut;
        
        [SerializeField]
        private UILabel2 SaveDataIn;
        
        
        [SerializeField]
        private GameObject leaderboardsButton;
        
        [SerializeField]
        private UILabel2 leaderboardsLabel;
        
        
        [SerializeField]
        private GameObject achievementsButton;
        
        [SerializeField]
        private UILabel2 achievementsLabel;

        [SerializeField]
        private GameObject vibrate;






        [SerializeField]
        private UILabel2 buildCommitLable;
        
        /// <summary>
        /// Each StringTag's text key is Settings. plus its StrTag; tags with no UILabel2 below them
        /// keep their text.
        /// </summary>
        private void InitButtonTexts()
        {
            StringTag[] all = switchParent.GetComponentsInChildren<StringTag>();
            foreach (StringTag st in all) {
                UILabel2 l = st.gameObject.GetComponentInChildren<UILabel2>();

                if (l != null) {
                    l.text = TextManager.Instance["Settings." + st.StrTag];
                }
            }
        }
        
        private void InitLocaleTexts() {
            InitButtonTexts();
            // Five labels are read directly from the Settings table, while the rest use dotted
            // keys through the indexer.
            Hashtable hashtable = TextManager.Instance.GetValue<Hashtable>("Settings");
            unregisterLabel.text = hashtable["Unregister"] as string;
            grbLabel.text        = hashtable["GRB"] as string;
            csLabel.text         = hashtable["Cs"] as string;
            logoutLabel.text     = hashtable["Logout"] as string;
            creditLabel.text     = hashtable["Credit"] as string;

            userIdLabel.text    = TextManager.Instance["Settings.UserId"];
            versionLabel.text   = TextManager.Instance["Settings.Version"];
            UserIDSet.text      = TextManager.Instance["Settings.UserIdSetting"];
            SaveDataOut.text    = TextManager.Instance["Settings.SaveDataOut"];
            SaveDataIn.text     = TextManager.Instance["Settings.SaveDataIn"];
            csButtonLabel.text  = TextManager.Instance["Settings.CS"];
        }

        /// <summary>
        /// Returns the first child whose StrTag equals tag, or null, which the setters treat as
        /// nothing to do.
        /// </summary>
        GameObject GetButtonGameObject(string tag) {
            StringTag[] all = switchParent.GetComponentsInChildren<StringTag>();
            foreach (StringTag st in all) {
                if (st.StrTag == tag) {
                    return st.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the part after the last underscore with on or off. Example: btn_sound_off with
        /// isOn true has last part off (length 3) and prefix btn_sound_, giving btn_sound_on. A
        /// name with no underscore is replaced whole, giving just on or off.
        /// </summary>
        string ConvertSpriteName(string spriteName, bool isOn) {
            string newState = (isOn == true ? "on" : "off");
            string[] comp = spriteName.Split('_');
            string lastComp = comp[comp.Length - 1];

            return spriteName.Substring(0, spriteName.Length - lastComp.Length) + newState;
        }
        
        /// <summary>
        /// Expects the tagged button to hold a UISlicedSprite, a UISprite and a UILabel2 in itself
        /// or its children. Alpha is reset to full on every call.
        /// </summary>
        public void SetIsChecked(string settingName, bool isChecked) {
            GameObject go = GetButtonGameObject(settingName);

            if (go != null) {
                UISlicedSprite slicedSprite = go.GetComponentInChildren<UISlicedSprite>();
                slicedSprite.spriteName = ConvertSpriteName(slicedSprite.spriteName, isChecked);

                UISprite sprite = go.GetComponentInChildren<UISprite>();
                sprite.spriteName = ConvertSpriteName(sprite.spriteName, isChecked);

                UILabel2 label = go.GetComponentInChildren<UILabel2>();
                label.color = (isChecked == true ? switchOnColor : switchOffColor);
                label.alpha = 1.0f;
            }
        }

        /// <summary>
        /// Privacy overload: only PrivacyType.Everyone counts as on, and every other type shows as
        /// off.
        /// </summary>
        public void SetIsChecked(string settingName, UserDataStorage.PrivacyType privacyType)
        {
            GameObject go = GetButtonGameObject(settingName);
            bool isChecked = (privacyType == UserDataStorage.PrivacyType.Everyone ? true : false);

            if (go != null)
            {
                UISlicedSprite slicedSprite = go.GetComponentInChildren<UISlicedSprite>();
                slicedSprite.spriteName = ConvertSpriteName(slicedSprite.spriteName, isChecked);

                UISprite sprite = go.GetComponentInChildren<UISprite>();
                sprite.spriteName = ConvertSpriteName(sprite.spriteName, isChecked);

                UILabel2 label = go.GetComponentInChildren<UILabel2>();
                label.color = (isChecked == true ? switchOnColor : switchOffColor);
                label.alpha = 1.0f;
            }
        }

        /// <summary>
        /// Hides or shows the whole tagged button; unknown tags are ignored.
        /// </summary>
        public void SetIsEnabled(string settingName, bool isEnabled)
        {
            GameObject go = GetButtonGameObject(settingName);
            
            if (go != null)
            {
                go.SetActive(isEnabled);
            }
        }

        //ユーザーID設定
        public void SetuserID()
        {
            // The offline nickname NONE means no saved name. The cached cNickName is shown
            // instead, or an empty string if it is null.
            if(userID != null)
            {
                if (OfflineManager.Instance.LoadNickName().Equals ("NONE")) {
                    if(ModelManager.Instance.SettingStorage.cNickName == null)
                    {
                        userID.text = string.Empty;
                    }else
                    {
                        userID.text = ModelManager.Instance.SettingStorage.cNickName;
                    }
                }else
                {
                    // Otherwise the saved nickname is shown and cached. When UID is set and
                    // differs from INITUID, both get a suffix; for example, nickname abc with UID
                    // 123 becomes abc (#123).
                    userID.text = OfflineManager.Instance.LoadNickName();
                    ModelManager.Instance.SettingStorage.cNickName = OfflineManager.Instance.LoadNickName();
                    if ( ( ModelManager.Instance.UserDataStorage.UID != null ) 
                      && ( ModelManager.Instance.UserDataStorage.UID != ModelManager.Instance.UserDataStorage.INITUID ) ) {
                            userID.text = userID.text + " (#" + ModelManager.Instance.UserDataStorage.UID + ")";
                            ModelManager.Instance.SettingStorage.cNickName 
                            = ModelManager.Instance.SettingStorage.cNickName + " (#" + ModelManager.Instance.UserDataStorage.UID + ")";
                    }
                }
            
            }
        
        }
        





 
        /// <summary>
        /// Shows at most the first five characters of the commit. For example, a commit a1b2c3d
        /// becomes a1b2c, giving build(N), commit(a1b2c).
        /// </summary>
        public void ShowBuildCommitNum() {
            if (buildCommitLable != null) {
                SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
                string commit = 
                    (settingStorage.Version.Commit.Length > 5 ? settingStorage.Version.Commit.Substring(0, 5) : settingStorage.Version.Commit); 

                buildCommitLable.text = "build(" + settingStorage.Version.Build + "), commit(" + commit + ")";
                buildCommitLable.gameObject.SetActive(true);
            }
        }




        /// <summary>
        /// Privacy comes from UserDataStorage, while the other toggles come from SettingStorage.
        /// The tag strings passed here must match StrTag values under switchParent.
        /// </summary>
        public override void Init()
        {
            base.Init();
            InitLocaleTexts();

            SetIsChecked("SoundEffect", ModelManager.Instance.SettingStorage.EffectSound);
            SetIsChecked("Bgm", ModelManager.Instance.SettingStorage.BGM);
            SetIsChecked("Vibration", ModelManager.Instance.SettingStorage.Vibration);
            SetIsChecked("Push", ModelManager.Instance.SettingStorage.Push);
            SetIsChecked("Global", ModelManager.Instance.UserDataStorage.Privacy_type);
            SetIsChecked("LowSpecification", ModelManager.Instance.SettingStorage.IsLowsSecificationMode);
            SetuserID();

            // versionName is optional; the client version string is shown only when the label is
            // assigned.
            if (versionName != null && ModelManager.Instance != null)
            {
                versionName.text = ModelManager.Instance.SettingStorage.Version.Client;
            }

            if (buildCommitLable != null) {
                SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
                string commit = 
                    (settingStorage.Version.Commit.Length > 5 ? settingStorage.Version.Commit.Substring(0, 5) : settingStorage.Version.Commit); 

                buildCommitLable.text = "build(" + settingStorage.Version.Build + "), commit(" + commit + ")";
                // The label text is prepared here but kept hidden until ShowBuildCommitNum
                // activates it.
                buildCommitLable.gameObject.SetActive(false);
            }
        }

    }
}
