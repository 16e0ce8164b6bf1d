/*
 * Runs the purchase flow for a draw popup. The draw type comes from metadata, three buttons pick a
 * product row by offset, and a confirm popup shows the price before the draw request goes to the
 * server. On success it refreshes the parent view, opens the result popup with the drawn entries
 * from the cache, records quest progress and advances the tutorial; on failure it sends the error
 * code to specific handlers. BuyCountType is shared state: each button sets it before the confirm,
 * and it is read again when the request is built.
 */
using Telreto.FxR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{

    public class GotchaBuyPopupController : PopupController
    {
        private GotchaBuyPopupView gotchaBuyView;
        private GotchaNewView gotchaNewView;

        private string GotchaType;
        /// <summary>
        /// Holds the chosen button, 1 to 3. It offsets the product number and is reset to 1 in
        /// Init.
        /// </summary>
        private int BuyCountType = 1;

        /// <summary>
        /// The tooltip steps and button names used only in phase 1 of the shop tutorial.
        /// </summary>
        [SerializeField]
        List<TutorialManager.TutorialInfo> Gotcha_2_Tooltips;
        [SerializeField]
        List<string> Gotcha_2_TooltipsButtons;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // GotchaType must be present, since ToString is called on it directly. It chooses the
            // product base number and the quest type, while GotchaNewView may be absent.
            this.GotchaType = metaData["GotchaType"].ToString();
            this.gotchaNewView = metaData["GotchaNewView"] as GotchaNewView;
            BuyCountType = 1;
            gotchaBuyView = view as GotchaBuyPopupView;

            gotchaBuyView.setGotchaType(this.GotchaType);

            StartCoroutine(TutorialCheck());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnCloseButtoon()
        {
            GUIController.Instance.CloseEntityAllPopups();
        }

        public void OnBuyButtoon_1()
        {
            BuyCountType = 1;
            BtnGotchaSomething();
        }

        public void OnBuyButtoon_2()
        {
            BuyCountType = 2;
            BtnGotchaSomething();
        }

        public void OnBuyButtoon_3()
        {
            BuyCountType = 3;
            BtnGotchaSomething();
        }


        void BtnGotchaSomething()
        {
            string confirmTitle = null;
            string confirmMsg = null;

            // Each draw type has a base product number, and 96 is kept for any unmatched type. The
            // button offset is added next; for example, HighGotcha_W with the third button gives
            // 105 + 2 = 107.
            int priceTableNum = 96;

            if (this.GotchaType.Equals("LowGotcha_C"))
            {
                priceTableNum = 96;
            }
            else if (this.GotchaType.Equals("LowGotcha_W"))
            {
                priceTableNum = 99;
            }

            else if (this.GotchaType.Equals("HighGotcha_C"))
            {
                priceTableNum = 102;
            }
            else if (this.GotchaType.Equals("HighGotcha_W"))
            {
                priceTableNum = 105;
            }

            priceTableNum += (BuyCountType - 1);

            Hashtable PruductItem = ModelManager.Instance.LocalDataStorage.GetPruductItem(priceTableNum);
            // A price_type of 0 shows the Ruby label, and any other value shows the Crystal label.
            // These are display strings only; the request uses its own lowercase names.
            string priceType = int.Parse(PruductItem["price_type"].ToString()) == 0 ? TextManager.Instance["Message.ItemType.Ruby"] : TextManager.Instance["Message.ItemType.Crystal"];
            int Price = int.Parse(PruductItem["price"].ToString());
            int drawCount = int.Parse(PruductItem["amount"].ToString());

            // In shop tutorial phase 1, the confirm shows a fixed tutorial message with a single
            // OK, and the draw is sent with TutorialCheck true. Otherwise it shows currency, price
            // and draw count with OK/Cancel, and the flag is false.
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP
                && TutorialManager.Instance.currentPhase == 1)
            {
                confirmTitle = TextManager.Instance["Gotcha.SummonStoneAlert.Title"];
                confirmMsg = TextManager.Instance["Gotcha.SummonStoneAlert2.Contents"];
                PopupUtil.ShowAlertPopup(confirmTitle
                    , confirmMsg, () =>
                    {
                        GotchaSomething(true);
                    });
            }
            else
            {
                confirmTitle = TextManager.Instance["Gotcha.SummonStoneAlert.Title"];
                confirmMsg = string.Format(TextManager.Instance["Gotcha.SummonStoneAlert.Contents"], priceType, Price, drawCount);
                PopupUtil.ShowAlertPopupOKCancel(confirmTitle
                    , confirmMsg, () =>
                    {
                        GotchaSomething(false);
                    });
            }
        }

        void GotchaSomething(bool tutorialCheck)
        {
            // The success path and the failure path both close this overlay through
            // CloseEntityAllOverlayPanels.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");

            // This repeats the product lookup from BtnGotchaSomething and must stay in step with
            // it, or the confirm text and the request would describe different products.
            int priceTableNum = 96;

            if (this.GotchaType.Equals("LowGotcha_C"))
            {
                priceTableNum = 96;
            }
            else if (this.GotchaType.Equals("LowGotcha_W"))
            {
                priceTableNum = 99;
            }

            else if (this.GotchaType.Equals("HighGotcha_C"))
            {
                priceTableNum = 102;
            }
            else if (this.GotchaType.Equals("HighGotcha_W"))
            {
                priceTableNum = 105;
            }

            priceTableNum += (BuyCountType - 1);

            Hashtable PruductItem = ModelManager.Instance.LocalDataStorage.GetPruductItem(priceTableNum);
            // Unlike the confirm text, the request sends price_type as "ruby" or "crystal".
            string priceType = int.Parse(PruductItem["price_type"].ToString()) == 0 ? "ruby" : "crystal";
            int Price = int.Parse(PruductItem["price"].ToString());
            int drawCount = int.Parse(PruductItem["amount"].ToString());

            ApiManager.Instance.CallApi("ReqCountDrawGotchaProcessor"
                , new Hashtable() {
                    {"UID",ModelManager.Instance.UserDataStorage.UID},
                    {"DrawType",this.GotchaType},
                    {"PriceType",priceType},
                    {"Price",Price},
                    {"DrawCount",drawCount},
                    {"TutorialCheck",tutorialCheck}
                }
                ,
                (datas) =>
                {
                    // drawCount comes from the product row, not from the server reply, and it
                    // becomes the quest progress value.
                    OnGotchaSuccess(drawCount);
                },
                (code, message, param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    // Code 206 goes to the payment handler with the currency name. Code 212 goes
                    // to the generic handler with an OK action that opens the inventory add flow
                    // for characters or weapons, chosen by draw type, and then refreshes the
                    // parent's previews. Any other code goes to the generic handler with the
                    // server message.
                    if (code == 206)
                    {
                        ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT(priceType);
                    }
                    else if (code == 212)
                    {
                        System.Action okAction = () =>
                        {
                            if (this.GotchaType.Equals("HighGotcha_C") || this.GotchaType.Equals("LowGotcha_C"))
                            {
                                PageInfoUtil.InventoryAdd(InventoryType.character
                                    , () =>
                                    {
                                        gotchaNewView.SetInvenPreviews();
                                    });
                            }
                            else if (this.GotchaType.Equals("HighGotcha_W") || this.GotchaType.Equals("LowGotcha_W"))
                            {
                                PageInfoUtil.InventoryAdd(InventoryType.weapon
                                    , () =>
                                    {
                                        gotchaNewView.SetInvenPreviews();
                                    });
                            }
                        };

                        ErrorHandleUtil.ApiErrorHandler(code, null, null, okAction);
                    }
                    else
                    {
                        ErrorHandleUtil.ApiErrorHandler(code, message, param, null);
                    }
                });
        }

        private void OnGotchaSuccess(int drawCount)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            Telreto.FxR.Common.MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // gotchaNewView is optional in the metadata, so the parent refresh is skipped when
            // none was passed.
            if (this.gotchaNewView != null)
            {
                this.gotchaNewView.SetInvenPreviews();
                this.gotchaNewView.SetInfoChange();
            }

            // The drawn entries are read from the shared API cache, not from the success data. If
            // that key is absent, no result popup opens and the popups stay open.
            ArrayList GotchaList = cache["UpdateGotchaList"] as ArrayList;
            if (GotchaList != null)
            {
                ArrayList InvenTypeList = new ArrayList();
                ArrayList InvenIdxList = new ArrayList();
                // Each entry adds a type and an inventory index at the same position, so the two
                // lists stay parallel for the result popup.
                for (int i = 0; i < GotchaList.Count; i++)
                {
                    Hashtable gotchaEntry = GotchaList[i] as Hashtable;

                    InvenTypeList.Add(
                        int.Parse(gotchaEntry["GotchaType"].ToString())
                        );
                    InvenIdxList.Add(
                        int.Parse(gotchaEntry["InventoryIdx"].ToString())
                        );

                }

                GUIController.Instance.CloseEntityAllPopups();
                EntityMetaData metaData = new EntityMetaData();
                metaData["InvenTypeList"] = InvenTypeList;
                metaData["InvenIdxList"] = InvenIdxList;
                GUIController.Instance.OpenEntityPopup("Popup/GotchaResultPopupPanel", metaData);
            }


            // Low draw types count toward the gotcha quest and high types toward high_gotcha, each
            // by the product's draw count.
            if (this.GotchaType.Equals("LowGotcha_C")
                    | this.GotchaType.Equals("LowGotcha_W"))
            {
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.gotcha, drawCount.ToString());
            }
            else if (this.GotchaType.Equals("HighGotcha_C")
                    || this.GotchaType.Equals("HighGotcha_W"))
            {
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.high_gotcha, drawCount.ToString());
            }

            // The tutorial is advanced after every successful draw, whether or not the tutorial
            // flag was sent.
            TutorialManager.Instance.NewNextPhase();
        }

        private IEnumerator TutorialCheck()
        {
            // Waits 0.3 seconds after Init before checking the tutorial phase.
            yield return new WaitForSeconds(0.3f);
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP)
            {
                ShopTutorial();
            }
        }

        private void ShopTutorial()
        {
            var currentPhase = TutorialManager.Instance.currentPhase;
            // Only phase 1 of the shop tutorial has tooltips here; other phases do nothing.
            switch (currentPhase)
            {
                case 1:
                    // The tooltip text is cached before the current scene ends and the single
                    // tooltip list starts with its button names.
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Gotcha_2_Tooltips);

                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Gotcha_2_Tooltips }
                                                , Gotcha_2_TooltipsButtons.ToArray());
                    break;
            }
        }
    }
}
