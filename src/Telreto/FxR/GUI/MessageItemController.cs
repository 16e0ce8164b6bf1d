/*
 * Binds one present row and claims or deletes it. SetItemInfo stores the PresentModel and hands
 * it, with the list's version callback, to the row view. The present button claims with a result
 * popup. Delete asks for confirmation, then runs the same claim with the popup suppressed. A claim
 * makes two server requests in sequence, ReqPostTakeProcessor then ReqPostTakeProcessorOffline,
 * after local version and inventory-room checks. The row also carries an event vote that sends the
 * chosen team to the server.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    using System.Collections;
    using Telreto.FxR.Api;

    public class MessageItemController : ControllerBase, ItemControllerBase
    {
        private MessageItemView messageItemView;
        private PresentModel presentToUse;
        private int count;

        #region Properties
        /// <summary>
        /// Defaults to true. When it is false, ReceivePresent stops with the version error before
        /// any request. It can only be changed through IsVersionValidate.
        /// </summary>
        private bool isVersionValidate = true;
        public bool IsVersionValidate 
        {
            get 
            {
                return isVersionValidate;
            }
            set 
            {
                isVersionValidate = value;
            }
        }
        /// <summary>
        /// MessageController sets this to the row's list index on each bind.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                this.count = value;
            }
        }

        #endregion Properties 
        #region IControllerBase methods

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.messageItemView = this.view as MessageItemView;
        }

        #endregion
        #region IItemControllerBase methods

        public void SetItemInfo(ModelBase modelToUse)
        {

        }

        /// <summary>
        /// Binds only PresentModel instances. Any other model leaves the row unchanged.
        /// </summary>
        public void SetItemInfo(ModelBase modelToUse, System.Action versionInvalidate)
        {
            if (modelToUse is PresentModel)
            {
                SetItemInfo(modelToUse as PresentModel, versionInvalidate);
            }
        }

        /// <summary>
        /// The model is stored even without a view, so the buttons still act on it.
        /// </summary>
        private void SetItemInfo(PresentModel presentToUse, System.Action versionInvalidate)
        {
            if (this.messageItemView != null)
            {
				// Binding a promotion-coupon present clears OfflineManager.IsShowPromotionPopup,
				// but only when the view exists.
				if(presentToUse.RewardType == RewardType.online_Promotion_Coupon)
				{
					OfflineManager.Instance.IsShowPromotionPopup = false;
				}

                this.messageItemView.SetItemInfo(presentToUse, versionInvalidate);
            }
            

            this.presentToUse = presentToUse;
        }

        #endregion
        #region OnPress event methods

        /// <summary>
        /// Does nothing until a present has been bound.
        /// </summary>
        public void OnPresentButtonPressed()
        {
			if (this.presentToUse != null)
			{
                ReceivePresent(presentToUse, true);
			}
        }

        /// <summary>
        /// The loading overlay is always closed. The result popup and its OK action run only when
        /// showResult is true, so deletes finish silently.
        /// </summary>
        private void HandleReceiveSucceed(string popupName, bool showResult, System.Action okAction)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            if (showResult)
            {
                PopupUtil.ShowAlertPopupTextKey("Message." + popupName, okAction);
            }
        }

        private void HandleDetailPresent(Hashtable datas)
        {
            if (datas.ContainsKey("present_detail"))
            {
                Hashtable data = datas["present_detail"] as Hashtable;
                
                if (data.ContainsKey("type") && data.ContainsKey("id") && data.ContainsKey("url_or_text"))
                {
                    AwardTypeEnum type = EnumParser.Parse<AwardTypeEnum>(data["type"] as string, AwardTypeEnum.Text);
                    switch (type)
                    {
                        case AwardTypeEnum.Image:
                            PopupUtil.ShowImagePopup(data["url_or_text"] as string, data["link"] as string);
                            break;
                        default:
                            PopupUtil.ShowAlertPopup(TextManager.Instance["Message.DefaultMessage"], 
                                                    data["url_or_text"] as string, delegate {
                                                        if(data["link"] is string)
                                                            OpenURLUtil.OpenURL((string)data["link"]);
                                                    });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Delete is the same server claim with showResult false, and it runs only if the user
        /// confirms.
        /// </summary>
        public void OnDeleteButtonPressed()
        {
            PopupUtil.ShowAlertPopupOKCancel("Message.AskReallyDelete",
                                                delegate {
                                                    ReceivePresent(presentToUse, false);
                                                });
		}

        /// <summary>
        /// Ignores a null present. Checks run after the loading overlay appears, so each early
        /// return closes the overlays first.
        /// </summary>
        private void ReceivePresent(PresentModel presentToUse, bool showResult)
        {
            if (presentToUse != null)
            {
                string key = "received_" + presentToUse.RewardType.ToString() + "_" +
                        presentToUse.InventoryType.ToString() + "_" + presentToUse.UseableItemType.ToString();
                string value = presentToUse.Amount.ToString();

                PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["Message.TryAccept"]);

                // Captured before the requests, so the nested callback tests the type this claim
                // started with.
                RewardType rewardType = presentToUse.RewardType;

                if (isVersionValidate == false)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    string title = TextManager.Instance["Message.MessageInfoVersionErrorPopup.Title"];
                    string contents = string.Format(
                        TextManager.Instance["Message.MessageInfoVersionErrorPopup.Contents"]);
                    PopupUtil.ShowAlertPopup(title, contents);
                    return;
                }

                if (presentToUse.RewardType == RewardType.item)
                {
                    // Unlike receive-all, this compares only the current count. With MaxActor 50,
                    // a character present is refused at 50 actors and allowed at 49.
                    if (presentToUse.InventoryType == InventoryType.character &&
                        ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor)
                    {
                        GUIController.Instance.CloseEntityAllOverlayPanels();

						ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate 
						{
							PageInfoUtil.InventoryAdd(InventoryType.character);
						});
                        return;
                    }

                    if (presentToUse.InventoryType == InventoryType.weapon &&
                        ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon)
                    {
                        GUIController.Instance.CloseEntityAllOverlayPanels();

						ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate 
						{
							PageInfoUtil.InventoryAdd(InventoryType.weapon);
						});
                        return;
                    }
                }

                // The first request claims the post by Id for this user. Only on success is the
                // offline request sent, with the same Id and the current Ruby value.
                ApiManager.Instance.CallApi("ReqPostTakeProcessor",
                                            new Hashtable()
                                            {
                                                { "UID", ModelManager.Instance.UserDataStorage.UID },
                                                { "PostIdx", presentToUse.Id }
                                            },
                                            delegate(Hashtable datas)
                                            {
												ApiManager.Instance.CallApi("ReqPostTakeProcessorOffline",
                                                    new Hashtable()
                                                    {
                                                        { "PostIdx", presentToUse.Id },
														{ "Ruby", OfflineManager.Instance.Ruby }
                                                    },
                                                    delegate(Hashtable offDatas) {
                                                        // For reward types other than the default, promotion
                                                        // coupon and in-game coupon, summon stones are
                                                        // converted and the accept popup appears. For the
                                                        // excluded types the overlays are only closed.
                                                        if (rewardType != default(RewardType) &&
                                                            rewardType != RewardType.online_Promotion_Coupon &&
                                                            rewardType != RewardType.in_Game_Coupon)
                                                        {
															// Runs before the popup, whose OK action then reads
															// IsSummonStoneToMoney and the four conversion
															// counts.
															OfflineManager.Instance.SummonStoneToMoney ();
															HandleReceiveSucceed ("PresentAcceptPopup", showResult, delegate {
																if (OfflineManager.Instance.IsSummonStoneToMoney) {
																	string summonStoneTitle = TextManager.Instance ["Error.SummonStoneTransformPopup.Title"];
																	string summonStonecontents = string.Format (
                                                                            TextManager.Instance ["Error.SummonStoneTransformPopup.Contents"],
                                                                            OfflineManager.Instance.SummonStoneRubyCount,
                                                                            OfflineManager.Instance.SummonStoneRubyToRuby,
                                                                            OfflineManager.Instance.SummonStoneGoldCount,
                                                                            OfflineManager.Instance.SummonStoneGoldToCrystal
                                                                        );
																	PopupUtil.ShowAlertPopup (
																summonStoneTitle,
																summonStonecontents);
																}
															});
                                                        }
                                                        else
                                                        {
                                                            GUIController.Instance.CloseEntityAllOverlayPanels();
                                                        }
                                                    },
                                                    delegate(int code, string message, Hashtable param) {
                                                        // A failure in the offline step closes the overlays
                                                        // and passes the code to the shared API error
                                                        // handler.
                                                        GUIController.Instance.CloseEntityAllOverlayPanels();

                                                        ErrorHandleUtil.ApiErrorHandler(code, message, param);
                                                    });
                                            },
                                            delegate(int code, string message, Hashtable param) {
                                                // A failure in the first request is handled the same
                                                // way, and the offline request is never sent.
                                                GUIController.Instance.CloseEntityAllOverlayPanels();

                                                ErrorHandleUtil.ApiErrorHandler(code, message, param);
                                            });
            }
        }

        #endregion
        #region Event vote methods

        /// <summary>
        /// Sends the upper-cased team and the bound present's Id. Success closes the overlays and
        /// every popup, then shows the vote image popup for that team. Failure only closes the
        /// overlays.
        /// </summary>
        private void sendVoteResult(string team)
        {
            if (this.presentToUse != null)
            {
                PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["WinVote.TryVote"]);

                ApiManager.Instance.CallApi("event/win_13_vote",
                                            new Hashtable()
                                            {
                                                { "team", team.ToUpper() },
                                                { "present_id", presentToUse.Id }
                                            },
                                            delegate(Hashtable datas)
                                            {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    GUIController.Instance.CloseEntityAllPopups();

                    PopupUtil.ShowImageButtonPopup(team.ToUpper(), "config_special_vote", "special_vote_url_noty");
                },
                                            delegate(int code, string message, Hashtable param) {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                });
            }
        }
        /// <summary>
        /// The popup's input string is ignored: only the fixed team letter is sent.
        /// </summary>
        public void OnATeamVoteButtonPressed()
        {
            string team = "a";

            PopupUtil.ShowEventVotePopup(
                team,
                delegate(string input)
                {
                    sendVoteResult(team);
                }
                );
        }

        /// <summary>
        /// Same as the A handler, with team b.
        /// </summary>
        public void OnBTeamVoteButtonPressed()
        {
            string team = "b";

            PopupUtil.ShowEventVotePopup(
                team,
                delegate(string input)
                {
                    sendVoteResult(team);
                }
                );
        }
        #endregion

        #region OnWillDestroy

        #endregion


    }
}
