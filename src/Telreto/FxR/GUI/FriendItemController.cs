/*
 * Binds one row of the friend list to a FriendModel and turns the row's buttons into server
 * requests. SetItemInfo hands the model and tab to the row view and keeps the model for the button
 * handlers. Each handler parses a numeric friend id from the model's UserId, shows a loading
 * overlay and calls a named API. On success it closes the overlays and shows an alert whose
 * callback removes the model from a FriendsStorage list; on failure it closes the overlays and
 * passes the error to ErrorHandleUtil. Deleting a friend first asks for confirmation.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class FriendItemController : ControllerBase, ItemControllerBase
	{
		private FriendItemView friendItemView;
		/// <summary>
		/// Model shown by this row; every button handler reads it, so SetItemInfo must have run
		/// with a view present before any button is pressed.
		/// </summary>
		private FriendModel friendModelToUse;
        private int count;
		
		public FriendModel FriendModelToUse
		{
			get
			{
				return friendModelToUse;
			}
		}
		
		/// <summary>
		/// Row position, set by FriendController.GetListItem each time the row is bound.
		/// </summary>
		public int Count
		{
            get
            {
                return count;
            }
            set
            {
				count = value;	
			}
		}
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init(metaData);
			
			friendItemView = view as FriendItemView;
		}

		public void SetItemInfo(ModelBase modelToUse, FriendController.FriendTapMenu friendType)
		{
			// A model that is not a FriendModel becomes null here and is still passed on to the
			// view.
			FriendModel friendModelToUse = modelToUse as FriendModel;

			// Without a view the model is not stored either, so the previous model, or null, stays
			// in place.
			if(friendItemView != null)
			{
                friendItemView.SetItemInfo(friendModelToUse, friendType);
				this.friendModelToUse = friendModelToUse;
			}
		}

        public void SetItemInfo(ModelBase modelToUse)
        {
        }

        public void OnWingButtonPressed()
        {
            // FriendUID is the second '_'-separated segment of UserId, e.g. "u_1024" gives 1024. A
            // UserId with no '_' or with non-digits in that segment throws before the overlay or
            // the request. Of the handlers, only this request also sends the model's FriendType.
            Hashtable parameters = 
                new Hashtable { { "FriendUID", System.Convert.ToInt64(this.FriendModelToUse.UserId.Split('_')[1]) },
                                { "FriendType", FriendModelToUse.FriendType },
                                { "UID", ModelManager.Instance.UserDataStorage.UID} };

            // Both the success and error callbacks close this overlay with
            // CloseEntityAllOverlayPanels.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");

            // The callbacks read FriendModelToUse when they run, so they use whatever model the
            // row holds at that moment, not necessarily the one the request was sent for.
            ApiManager.Instance.CallApi("ReqSendApToFriendProcessor", parameters,
                (Hashtable datas) => 
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    PopupUtil.ShowAlertPopup(TextManager.Instance["Friend.SendWingforFriend.Title"], 
                                             string.Format(TextManager.Instance["Friend.SendWingforFriend.Contents"], FriendModelToUse.Name),   
                                              new System.Action(
                        () => 
                        {
                            // The removal is handed to the alert as its action, so storage changes
                            // only when the popup invokes it; a sent wing takes the entry off the
                            // recommend list.
                            ModelManager.Instance.FriendsStorage.DeleteFriendModel((int)FriendsStorage.FriendsType.RECOMMEND_FRIEND, FriendModelToUse);    
                        }        
                    ));
                },
                (int code, string message, Hashtable param) =>
                {
                    // On error the model stays in storage; only the overlay is closed, and the
                    // code, message and parameters are forwarded unchanged.
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }    
            );
        }

        public void OnInviteButtonPressed()
        {
            Hashtable parameters =
                new Hashtable { { "FriendUID", System.Convert.ToInt64(this.FriendModelToUse.UserId.Split('_')[1]) },
                                { "UID", ModelManager.Instance.UserDataStorage.UID} };

            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");

            // A sent invite also removes the friend from the recommend list once the alert's
            // action runs.
            ApiManager.Instance.CallApi("ReqInvitFriendProcessor", parameters,
                (Hashtable datas) => 
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    PopupUtil.ShowAlertPopup(TextManager.Instance["GameResult.sendFriendAddMessageSucceed.Title"], 
                                             string.Format(TextManager.Instance["GameResult.sendFriendAddMessageSucceed.Contents"], FriendModelToUse.Name),   
                                              new System.Action(
                        () => 
                        {
                            ModelManager.Instance.FriendsStorage.DeleteFriendModel((int)FriendsStorage.FriendsType.RECOMMEND_FRIEND, FriendModelToUse);    
                        }        
                    ));
                },
                (int code, string message, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }    
            );

        }
            
        public void OnInviteAcceptButtonPressed()
        {
            Hashtable parameters =
                new Hashtable { { "FriendUID", System.Convert.ToInt64(this.FriendModelToUse.UserId.Split('_')[1]) },
                                { "UID", ModelManager.Instance.UserDataStorage.UID} };

            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");

            // Accepting here and rejecting below both drop the entry from the invited list; they
            // differ only in the endpoint and the alert texts.
            ApiManager.Instance.CallApi("ReqAcceptInvitedFriendProcessor", parameters,
                (Hashtable datas) => 
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    PopupUtil.ShowAlertPopup(TextManager.Instance["Invite.InviteMessageSucceed.Title"], 
                                             string.Format(TextManager.Instance["Invite.InviteMessageSucceed.Contents"], FriendModelToUse.Name),   
                                             new System.Action(
                        () => 
                        {
                            ModelManager.Instance.FriendsStorage.DeleteFriendModel((int)FriendsStorage.FriendsType.INVITED_FRIEND, FriendModelToUse);    
                        }        
                    ));
                },
                (int code, string message, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }    
            );
        }

        public void OnInviteDeleteButtonPressed()
        {
            Hashtable parameters =
                new Hashtable { { "FriendUID", System.Convert.ToInt64(this.FriendModelToUse.UserId.Split('_')[1]) },
                                { "UID", ModelManager.Instance.UserDataStorage.UID} };

            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");

            ApiManager.Instance.CallApi("ReqRejectInvitedFriendProcessor", parameters,
                (Hashtable datas) => 
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    PopupUtil.ShowAlertPopup(TextManager.Instance["Invite.InviteMessageReject.Title"], 
                                             string.Format(TextManager.Instance["Invite.InviteMessageReject.Contents"], FriendModelToUse.Name),   
                                             new System.Action(
                                () => 
                                {
                                    ModelManager.Instance.FriendsStorage.DeleteFriendModel((int)FriendsStorage.FriendsType.INVITED_FRIEND, FriendModelToUse);    
                                }        
                            ));
                },
                (int code, string message, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }    
            );
        }

        /// <summary>
        /// Private, and reached only through the confirmation in OnDeleteFriendButtonPressed; on
        /// success the model is removed with the BOOKED_FRIEND_ALL type.
        /// </summary>
        private void OnDeleteFriend()
        {
            Hashtable parameters =
                new Hashtable { { "FriendUID", System.Convert.ToInt64(this.FriendModelToUse.UserId.Split('_')[1]) },
                                { "UID", ModelManager.Instance.UserDataStorage.UID} };

            PopupUtil.ShowLoadingOverlayPopupTextKey("Invite.InviteInfoLoading");

            ApiManager.Instance.CallApi("ReqDeleteFriendProcessor", parameters,
                (Hashtable datas) => 
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();

                    PopupUtil.ShowAlertPopup(TextManager.Instance["Friend.FriendDelete.Title"], 
                                             string.Format(TextManager.Instance["Friend.FriendDelete.Contents"], FriendModelToUse.Name),   
                                             new System.Action(
                        () => 
                        {
                            ModelManager.Instance.FriendsStorage.DeleteFriendModel((int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL, FriendModelToUse);    
                        }        
                    ));
                },
                (int code, string message, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }    
            );
        }

        public void OnDeleteFriendButtonPressed()
        {
            // The delete request is sent only from the OK action of this confirmation popup, which
            // names the friend to be removed.
            PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["Friend.TryFriendDelete.Title"], 
                                             string.Format(TextManager.Instance["Friend.TryFriendDelete.Contents"], FriendModelToUse.Name),   
                                             new System.Action(
                        () =>
                        {
                            this.OnDeleteFriend();
                        }
                ));
        }
	}
}
