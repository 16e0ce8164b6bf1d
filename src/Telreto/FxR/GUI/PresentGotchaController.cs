using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaController : ControllerBase
    {
        /// <summary>
        /// ControllerBase의 view
        /// </summary>
        private PresentGotchaView presentGotchaView;

        /// <summary>
        /// 받은 선물의 종류와 개수
        /// </summary>
        private class RewardInfo
        {
            private AwardTypeEnum type;
            private int amount;

            public RewardInfo(Hashtable item)
            {
                type = EnumParser.Parse<AwardTypeEnum>(item["type"] as string, AwardTypeEnum.None);
                // Numbers arrive as double from the parsed response and are truncated to int, so
                // 3.9 becomes 3.
                amount = (int)(double)item["amount"];
            }

            public AwardTypeEnum Type { get { return type; } }
            public int Amount { get { return amount; } }
        }

        /// <summary>
        /// 선택한 상자의 번호.
        /// </summary>
        private int selectedBox;
        /// <summary>
        /// 다른 상자들을 여는데 걸리는 시간을 결정한다.
        /// </summary>
        [SerializeField]
        private float waitTimeOpenOtherTreasureBoxes;
        /// <summary>
        /// Gotcha Result Popup이 생성될 때까지의 시간을 결정한다.
        /// </summary>
        [SerializeField]
        private float waitTimeOpenResultPopup;
        /// <summary>
        /// Gotcha를 진행한 후 획득한 선물을 보여주는 팝업. 
        /// 'Assets/Resources/_entities/Popups/'에 존재하는 팝업 이름을 입력하면 됨.
        /// </summary>
        [SerializeField]
        private string presentGotchaResultPopup;

        /// <summary>
        /// PresentPoint의 컨트롤러. 부모 컨트롤러.
        /// </summary>
        private PresentPointController parentController;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            presentGotchaView = view as PresentGotchaView;
            parentController = transform.root.GetComponentInChildren<PresentPointController>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region OnPressed
        /// <summary>
        /// 선택한 상자를 기억하고 present_point_gotcha Api를 호출한다.
        /// </summary>
        /// <param name="sender">선택한 treasure box 자신</param>
        public void OnBoxPressed(GameObject sender)
        {
            // The box number comes from the NumberTag on the pressed object.
            selectedBox = sender.GetComponent<NumberTag>().IntTag;

            // Colliders are disabled so a second box cannot start another draw while the request
            // is pending.
            presentGotchaView.DisableAllBoxCollider();
            PopupUtil.ShowLoadingOverlayPopupTextKey("PresentPoint.PresentGotchaLoading");
            ApiManager.Instance.CallApi("present_point_gotcha", null, OnPresentPointGotchaSucceed, (int code, string message, Hashtable param) =>
            {
                GUIController.Instance.CloseEntityAllOverlayPanels();
            });
        }

        /// <summary>
        /// 보낼 선물을 뽑은 후 Api 콜백함수.
        /// OpenTreasure(selectedBox, type, amount, true)로 선택한 상자를 엶.
        /// StartCoroutine으로 OpenOtherTreasures를 시작함.
        /// </summary>
        /// <param name="hashtable"></param>
        private void OnPresentPointGotchaSucceed(Hashtable hashtable)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            Hashtable gotcha = hashtable["present_gotcha"] as Hashtable;
            ArrayList awards = gotcha["awards"] as ArrayList;
            // idx is the position in awards of the reward the player actually gets. It is
            // independent of which box was pressed.
            int selectedIdx = (int)(double)gotcha["idx"];

            List<RewardInfo> rewards = new List<RewardInfo>();
            foreach (object reward in awards)
            {
                rewards.Add(new RewardInfo(reward as Hashtable));
            }

            // The pressed box always shows the player's reward, whatever its position.
            presentGotchaView.OpenTreasure(selectedBox, rewards[selectedIdx].Type, rewards[selectedIdx].Amount, true);

            StartCoroutine(OpenOtherTreasures(selectedBox, selectedIdx, rewards));
        }
        #endregion

        #region IEnumerator
        /// <summary>
        /// 다른 상자들을 엶. 
        /// 선택한 상자를 제외한 모든 상자를 비활성화 함. 
        /// waitTimeOpenOtherTreasureBoxes 만큼의 시간을 대기함.
        /// 선택된 보상을 제외한 다른 보상들로 나머지 상자를 엶.
        /// StartCoroutine으로 OpenResultPopup를 시작함.
        /// </summary>
        /// <param name="selectedBox">선택한 상자</param>
        /// <param name="selectedIdx">rewards 리스트에서 선택된 보상의 원소 번호</param>
        /// <param name="rewards">모든 상자의 보상이 들어있는 리스트</param>
        /// <returns></returns>
        private IEnumerator OpenOtherTreasures(int selectedBox, int selectedIdx, List<RewardInfo> rewards)
        {
            int count = 0;

            for (int i = 0; i < rewards.Count; ++i)
            {
                // Assumes the number of boxes equals the number of rewards.
                if (i != selectedBox) presentGotchaView.DisableTreasure(i);
            }

            yield return new WaitForSeconds(waitTimeOpenOtherTreasureBoxes);

            count = 0;
            // The remaining rewards fill the other boxes in order, skipping selectedIdx. Example
            // with 4 rewards, selectedBox 1 and selectedIdx 2: boxes 0, 2 and 3 get rewards 0, 1
            // and 3.
            for (int i = 0; i < rewards.Count; ++i)
            {
                if (i != selectedBox)
                {
                    if (count == selectedIdx)
                    {
                        ++count;
                    }
                    presentGotchaView.OpenTreasure(i, rewards[count].Type, rewards[count].Amount, false);
                    ++count;
                }
            }

            StartCoroutine(OpenResultPopup(rewards[selectedIdx].Amount, rewards[selectedIdx].Type));
        }

        /// <summary>
        /// waitTimeOpenResultPopup 시간을 대기함. 
        /// 메시지를 채우고 GUIController의 OpenEntityPopup으로 Result Popup을 생성함.
        /// PresentPoint 팝업을 닫음.
        /// </summary>
        /// <param name="amount">받은 선물의 개수</param>
        /// <param name="type">받은 선물의 종류</param>
        /// <returns></returns>
        private IEnumerator OpenResultPopup(int amount, AwardTypeEnum type)
        {
            yield return new WaitForSeconds(waitTimeOpenResultPopup);

            GUIController.Instance.OpenEntityPopup(presentGotchaResultPopup, new PopupEntityMetaData()
            {
                { "title", string.Format("{0} {1}{2} {3}", EnumToText.AwardTypeToString(type)
                                                         , amount.ToString(), EnumToText.EaTypeToString(type)
                                                         , TextManager.Instance["PresentPoint.Gotcha"]) },
                { "award_type", type.ToString() }
            });

            // Closes the whole present-point popup through the parent of its controller, after the
            // result popup has been opened.
            GUIController.Instance.CloseEntityPopup(parentController.transform.parent.gameObject);
        }
        #endregion
    }
}
