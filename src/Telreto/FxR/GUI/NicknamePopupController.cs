/*
 * Lets the user choose a nickname and send it to the server. Init fills the input with the locally
 * saved name. If that name is "NONE" or blank, it picks a random name from the local list instead.
 * On submit, a trimmed non-blank name goes to ReqChangeNickNameProcessor. On success the name is
 * stored in the model and saved locally, the ranking score may be resent, and an alert shows that
 * runs the okay_action from the metadata when dismissed.
 */
using System;
using System.Collections;
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Entity 팝업에 대한 Controller 입니다.
    /// </summary>
    public class NicknamePopupController : PopupController
    {
        [SerializeField]
        private UIInput2 nicknameInput;

        /// <summary>
        /// Index of the last random pick, so the next pick differs from it. It starts at 0, so the
        /// first pick also skips entry 0.
        /// </summary>
        private int randomIndex = 0;

        private Action SettingAction;

        /// <summary>
        /// 이 Entity Controller 를 초기화합니다.
        /// </summary>
        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            // Kept to pass to the success alert, not run directly. It is null if okay_action is
            // missing or is not a plain Action.
            SettingAction = metadata["okay_action"] as Action;

            string nickName = OfflineManager.Instance.LoadNickName();
            // A saved value of "NONE" or of only spaces counts as no name, and a random one is
            // used.
            if (nickName != "NONE" && EmptyNameCheck(nickName))
            {
                nicknameInput.text = nickName;
            }
            else
            {
                OnRandomNickNameSetting();
            }
        }

        //##########################//
        //##### GameObject 관리 #####//
        //#########################//

        /// <summary>
        /// 이 Entity Controller 를 파괴합니다.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region button action

        /// <summary>
        /// Returns true when the string has at least one character other than a space. For example,
        /// "  a" gives true, while "   " and "" give false. Tabs and other whitespace count as
        /// content here.
        /// </summary>
        private bool EmptyNameCheck(string nameStr)
        {
            if (nameStr.Length <= 0)
            {
                return false;
            }

            for (int i = 0; i < nameStr.Length; ++i)
            {
                if (nameStr[i] != ' ')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 닉네임을 변경합니다.
        /// </summary>
        public void OnNicknameSubmit()
        {
            // Trim removes all outer whitespace, so a name of only spaces becomes empty and is
            // silently ignored, with no request and no message.
            string nickname = nicknameInput.text.Trim();
            if (EmptyNameCheck(nickname))
            {
                // The request starts from the common packet fields and adds the user's UID and the
                // new name.
                Hashtable requestParams = CHAPacketInfo.SendPacketInfo();
                requestParams.Add("UID", ModelManager.Instance.UserDataStorage.UID);
                requestParams.Add("NickName", nickname);

                PopupUtil.ShowLoadingOverlayPopupTextKey("Settings.UserIdSettingAddText");
                ApiManager.Instance.CallApi("ReqChangeNickNameProcessor", requestParams, delegate(Hashtable datas) {
                    // The loading overlay and popups are closed before the model and the local
                    // save take the new name.
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    GUIController.Instance.CloseEntityPopupExceptTooltip();

                    ModelManager.Instance.UserDataStorage.Nickname = nickname;
                    OfflineManager.Instance.SaveNickName(nickname);

                    // The ranking score is resent only when SaveResult is ordered before notFoundData in the
                    // enum.
                    if (OfflineManager.Instance.SaveResult < OfflineManager.SaveResultCode.notFoundData)
                    {
                        Hashtable requestParams2 = CHAPacketInfo.SendPacketInfo();
                        requestParams2.Add("UID", ModelManager.Instance.UserDataStorage.UID);
                        requestParams2.Add("Score", ModelManager.Instance.UserDataStorage.Score);
                        // No callbacks are passed, so success or failure of the ranking update is
                        // not handled here.
                        ApiManager.Instance.CallApi("ReqSetRankingProcessor", requestParams2);
                    }

                    string title = TextManager.Instance["Settings.UserIdSettingOK.Title"];
                    string message = string.Format(TextManager.Instance["Settings.UserIdSettingOK.Contents"]);
                    PopupUtil.ShowAlertPopup(title, message, SettingAction);
                }, delegate(int code, string message, Hashtable param) {
                    // On failure only the overlay is closed. This popup stays open with the typed
                    // name, and the shared handler reports the error.
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                });
            }
        }

        private void OnRandomNickNameSetting()
        {
            // Range with int bounds excludes the upper bound, so picks run from 0 to Count minus
            // one.
            ArrayList nicknameList = ModelManager.Instance.LocalDataStorage.NickNamesHashTable["RandomNickname"] as ArrayList;

            int randomValue = -1;
            // Draws again until the pick differs from randomIndex. For example, with 3 names and
            // randomIndex 0, only 1 or 2 is accepted.
            do
            {
                randomValue = UnityEngine.Random.Range(0, nicknameList.Count);
            }
            while (randomIndex == randomValue);

            randomIndex = randomValue;
            nicknameInput.text = nicknameList[randomIndex].ToString();
        }
        #endregion
    }
}
