/*
 * Shows the present inbox as a lazy list backed directly by PresentStorage: GetListItemCount and
 * GetListItem read Present_count and Presents, so no local copy needs syncing. Init subscribes to
 * PresentListChanged, marks the message screen as focused in GUIController, and refreshes the list
 * scrolled to the top. Later storage changes refresh the list without resetting the scroll. Each
 * row receives VersionInvalidate as a callback, and once it is invoked, receive-all stops with a
 * version error popup. OnReceiveAllButtonPressed checks inventory room against the presents being
 * claimed before calling the server's take-all request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    using System.Collections;
    using Telreto.FxR.Api;

    public class MessageController : ListControllerBase2
    {
        [SerializeField]
        private UIDraggablePanel uiDraggablePanel;

        [SerializeField]
        private Transform background;

        private MessageView messageView;
        /// <summary>
        /// Set through VersionInvalidate and not cleared in this class. While it is true,
        /// receive-all shows the version error instead of claiming.
        /// </summary>
        private bool isVersionInvalidate = false;

        #region IControllerBase methods

        private void Start()
        {

        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.messageView = this.view as MessageView;
            PresentStorage presentStorage = ModelManager.Instance.PresentStorage;

            if (presentStorage != null)
            {
                presentStorage.PresentListChanged += this.OnItemListChanged;
            }

            if (GUIController.Instance != null)
            {
                // Records that the message screen holds focus. The null check covers a missing
                // GUIController instance.
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Message;
            }

            // Passing true resets the scroll to the first present when the screen opens.
            this.InitList(true);
        }


        #endregion

        #region MonoBehaviour methods

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // These checks let teardown proceed when the manager or its present storage is null.
            if (ModelManager.Instance != null)
            {
                PresentStorage presentStorage = ModelManager.Instance.PresentStorage;

                if (presentStorage != null)
                {
                    presentStorage.PresentListChanged -= this.OnItemListChanged;
                }
            }
        }

        #endregion
        #region OnPress handle methods

        /// <summary>
        /// Passed to each row through SetItemInfo. Once it is invoked, receive-all refuses to run
        /// for the rest of this controller's life.
        /// </summary>
        private void VersionInvalidate()
        {
            isVersionInvalidate = true;
        }


        #endregion

        #region OnChange handle methods
       

        /// <summary>
        /// A storage change keeps the current scroll position.
        /// </summary>
        private void OnItemListChanged()
        {
            this.InitList(false);
        }



        #endregion
        #region IListController methods
        /// <summary>
        /// Updates the count label from Present_count and Max_present, optionally scrolls to the
        /// top, then re-pulls every row from storage. The draggable panel gets Press(false) last.
        /// </summary>
        protected void InitList(bool refreshScroll)
        {
            PresentStorage present = ModelManager.Instance.PresentStorage;
            messageView.SetCount(present.Present_count, present.Max_present);
            if(refreshScroll)
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            UiList.RefreshAll();

            uiDraggablePanel.Press(false);
        }
        #endregion

        #region Animation methods

        #endregion

        #region OnPress event methods

        /// <summary>
        /// Claims every present in one request. The order is: loading overlay, version check,
        /// tally, character room check, weapon room check, then the API call. Each early exit
        /// closes the overlays, so the loading popup does not remain.
        /// </summary>
        public void OnReceiveAllButtonPressed()
        {
            if (ModelManager.Instance.PresentStorage != null)
            {
                if (ModelManager.Instance.PresentStorage.Receivable)
                {
                    PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["Message.TryAcceptAll"]);

                    Dictionary<string, string> dicData = new Dictionary<string, string>();


                    Int32 presentCount = 0;
                    Int32 unitCount = 0;

                    // This check runs after the loading overlay appears, so it closes the overlays
                    // before showing its alert.
                    if (isVersionInvalidate)
                    {
                        GUIController.Instance.CloseEntityAllOverlayPanels();
                        string title = TextManager.Instance["Message.MessageInfoVersionErrorPopup.Title"];
                        string contents = string.Format(
                            TextManager.Instance["Message.MessageInfoVersionErrorPopup.Contents"]);
                        PopupUtil.ShowAlertPopup(title, contents);
                        return;
                    }

                    // Counts item presents by inventory type and totals amounts per reward,
                    // inventory and usable-item key. Example: two item weapon presents of the same
                    // usable type with amounts 3 and 5 give unitCount 2 and a value of 8 under
                    // their shared received_item_weapon_ key.
                    foreach (PresentModel present in ModelManager.Instance.PresentStorage.Presents)
                    {
                        if (present.RewardType == RewardType.item)
                        {
                            if (present.InventoryType == InventoryType.character)
                                presentCount++;

                            if (present.InventoryType == InventoryType.weapon)
                                unitCount++;
                        }                        

                        string key = "received_" + present.RewardType.ToString() + "_" +
                        present.InventoryType.ToString() + "_" + present.UseableItemType.ToString();

                        if (dicData.ContainsKey(key))
                        {
                            dicData[key] = (int.Parse(dicData[key]) + present.Amount).ToString();
                        }
                        else 
                        {
                            dicData.Add(key, present.Amount.ToString());
                        }
                    }

					// Compares present counts, not amounts, with capacity, and >= refuses a claim
					// that would exactly fill the inventory. Example: 48 actors plus 2 character
					// presents against MaxActor 50 gives 50 >= 50, so the claim stops and the
					// error handler gets a callback that calls InventoryAdd for characters.
					if (ModelManager.Instance.InventoryStorage.Actors.Count + presentCount >= ModelManager.Instance.InventoryStorage.MaxActor)
					{
						GUIController.Instance.CloseEntityAllOverlayPanels();

						ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate 
						{
							PageInfoUtil.InventoryAdd(InventoryType.character);
						});
						return;
					}

					// Same check for weapons. Because the character check runs first, only one of
					// the two errors appears.
					if (ModelManager.Instance.InventoryStorage.Weapons.Count + unitCount >= ModelManager.Instance.InventoryStorage.MaxWeapon)
					{
						GUIController.Instance.CloseEntityAllOverlayPanels();

						ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate 
						{
							PageInfoUtil.InventoryAdd(InventoryType.weapon);
						});
						return;
					}

                    // Sends the user's UID and the offline Ruby value. A response with a non-empty
                    // PostIdxList is treated as a successful claim.
                    ApiManager.Instance.CallApi("ReqPostTakeAllProcessor",
                                                new Hashtable()
                                                {
                                                    { "UID", ModelManager.Instance.UserDataStorage.UID },
                                                    {"Ruby", OfflineManager.Instance.Ruby}
                                                },
                                                delegate(Hashtable datas)
                                                {
                                                    if (datas.Contains("PostIdxList"))
                                                    {
                                                        // An empty PostIdxList means nothing was claimed,
                                                        // and the no-present error is shown.
                                                        if ((datas["PostIdxList"] as ArrayList).Count != 0)
                                                        {
                                                            // The success popup's OK action shows the
                                                            // summon-stone conversion alert when OfflineManager
                                                            // flags one, formatting its four counts into the
                                                            // text.
                                                            HandleInviteSucceed("PresentAcceptPopup", delegate
                                                                    {
                                                                        if (OfflineManager.Instance.IsSummonStoneToMoney)
                                                                        {
                                                                            string summonStoneTitle = TextManager.Instance["Error.SummonStoneTransformPopup.Title"];
                                                                            string summonStonecontents = string.Format(
                                                                                TextManager.Instance["Error.SummonStoneTransformPopup.Contents"],
                                                                                OfflineManager.Instance.SummonStoneRubyCount,
                                                                                OfflineManager.Instance.SummonStoneRubyToRuby,
                                                                                OfflineManager.Instance.SummonStoneGoldCount,
                                                                                OfflineManager.Instance.SummonStoneGoldToCrystal
                                                                            );
                                                                            PopupUtil.ShowAlertPopup(summonStoneTitle, summonStonecontents);
                                                                        }
                                                                    }
                                                                    );
                                                        }
                                                        else
                                                        {
                                                            GUIController.Instance.CloseEntityAllOverlayPanels();

                                                            PopupUtil.ShowAlertPopupTextKey("Error.NoPresentError");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A response without PostIdxList only closes the
                                                        // loading overlay and shows no message.
                                                        GUIController.Instance.CloseEntityAllOverlayPanels();
                                                    }
                                                },
                                                delegate(int code, string message, Hashtable param)
                                                {
                                                    // The failure handler shows the raw error code in
                                                    // the alert text.
                                                    GUIController.Instance.CloseEntityAllOverlayPanels();
                                                    PopupUtil.ShowAlertPopup("Err Code not fix", "code index : " + code);
                                                });

                }
                else
                {
                    // When nothing is receivable, the button only shows the no-present error.
                    PopupUtil.ShowAlertPopupTextKey("Error.NoPresentError");
                }
            }			
		}

        private void HandleInviteSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("Message." + popupName);
        }

        /// <summary>
        /// Closes the loading overlay, then shows the text stored under the key Message. followed
        /// by popupName. okAction runs from that popup.
        /// </summary>
        private void HandleInviteSucceed(string popupName, System.Action okAction)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("Message." + popupName, okAction);
        }

		#endregion
        #region IListController implementations

        /// <summary>
        /// Reads the storage count directly, so Present_count must not exceed Presents.Count, or
        /// GetListItem indexes out of range.
        /// </summary>
        public override int GetListItemCount()
        {
            PresentStorage presentStorage = ModelManager.Instance.PresentStorage;
            return presentStorage.Present_count;
        }

        /// <summary>
        /// Rows are recycled. Each bind passes VersionInvalidate to the row and stores idx in the
        /// row's Count.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            if (recycle == null)
            {
                recycle = this.MakeItemToAdd();
            }

            PresentStorage presentStorage = ModelManager.Instance.PresentStorage;

            PresentModel presentModel = presentStorage.Presents[idx];
            MessageItemController viewItemController = recycle.GetComponent<MessageItemController>();
            viewItemController.SetItemInfo(presentModel, VersionInvalidate);
            viewItemController.Count = idx;

            return recycle;
        }

        #endregion
        /// <summary>
        /// Closes entity popups while leaving tooltips open.
        /// </summary>
        private void OnCancelPressed()
        {
		    GUIController.Instance.CloseEntityPopupExceptTooltip();
        }

    }
}
