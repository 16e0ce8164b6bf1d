/*
 * Binds a party list row to a FriendModel and, when a row is selected, asks the
 * InventoryListController found under that row's scene root to center on the row's friend.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PartyItemController : ControllerBase, ItemControllerBase
	{
		PartyItemView	partyItemView;
		FriendModel		friendModel;

		int				count;


		public FriendModel FriendModel { get { return friendModel; } }
		public int Count { get { return count; } set { count = value; } }

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			partyItemView = view as PartyItemView;
		}

		public void SetItemInfo(ModelBase modelToUse)
		{
			// Exact type match, so subclasses of FriendModel are ignored, as is any other model.
			if (modelToUse.GetType() == typeof(FriendModel))
			{
				SetItemInfo(modelToUse as FriendModel);
			}
			else
			{
			}
		}
		void SetItemInfo(FriendModel friendModel)
		{
			if (partyItemView != null)
			{
				partyItemView.SetItemInfo(friendModel);
			}

			this.friendModel = friendModel;
		}

		public void OnItemSelected(GameObject sender)
		{
			PartyItemController partyItem = sender.GetComponent<PartyItemController>();
			// Works from the sender's controller, not this one, so one handler can serve every
			// row.
			InventoryListController inventoryList = partyItem.transform.root.GetComponentInChildren<InventoryListController>();

			if (partyItem.FriendModel != null)
			{
				inventoryList.SetCenterForList(partyItem.FriendModel);
			}
		}
	}
}
