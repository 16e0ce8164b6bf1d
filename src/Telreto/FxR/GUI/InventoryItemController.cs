/*
 * Backs one inventory row. It keeps whichever actor or weapon the list assigned and passes it to
 * the row's view. On selection, it asks the InventoryListController under the same root to center
 * that item.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class InventoryItemController : ControllerBase, ItemControllerBase
    {
        private InventoryItemView inventoryItemView;
        private ActorModel actorModel;
        private WeaponModel weaponModel;

        /// <summary>
        /// Row index written by InventoryListController.GetListItem.
        /// </summary>
        private int count;
        public ActorModel ActorModel
        {
            get { return actorModel; }
        }

        public WeaponModel WeaponModel
        {
            get { return weaponModel; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            inventoryItemView = view as InventoryItemView;
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so a subclass of ActorModel or WeaponModel matches
        /// neither branch and changes nothing; modelToUse must be non-null.
        /// </summary>
        public void SetItemInfo(ModelBase modelToUse)
        {
            if (modelToUse.GetType() == typeof(ActorModel))
            {
                this.SetItemInfo(modelToUse as ActorModel);
            }
            else if (modelToUse.GetType() == typeof(WeaponModel))
            {
                this.SetItemInfo(modelToUse as WeaponModel);
            }
        }

        private void SetItemInfo(ActorModel actorModel)
        {
            if (inventoryItemView != null)
            {
                inventoryItemView.SetItemInfo(actorModel);
            }

            // Clearing the other model keeps at most one of ActorModel and WeaponModel set, which
            // OnItemSelected relies on to pick the overload; the model is stored even when the
            // view is missing.
            this.weaponModel = null;
            this.actorModel = actorModel;
        }

        private void SetItemInfo(WeaponModel weaponModel)
        {
            if (inventoryItemView != null)
            {
                inventoryItemView.SetItemInfo(weaponModel);
            }

            this.weaponModel = weaponModel;
            this.actorModel = null;
        }

        public void OnItemSelected(GameObject sender)
        {
            // The models are read from the sender's own controller, not from this instance.
            var myController = sender.GetComponent<InventoryItemController>();

            var inventoryItemListController = myController.transform.root.GetComponentInChildren<InventoryListController>();

            // 껍데기 자체에는 id가 없기 때문에 entity에 넣어준 controller로 상호 참조 해주기
            if (myController.ActorModel != null)
            {
                inventoryItemListController.SetCenterForList(myController.ActorModel);
            }
            else if (myController.WeaponModel != null)
            {
                inventoryItemListController.SetCenterForList(myController.WeaponModel);
            }
        }
    }
}
