/*
 * Controls one row of guidebook portraits. Portraits reports how many slots the row's view holds.
 * SetTargetItem with an id asks GuidebookStorage which model type the id belongs to, then passes a
 * temporary model of that type and its collected state to the view. The bool overload switches a
 * slot on or off with no item.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 가이드북의 하나의 속성(Portait)를 제어하기 위한 컨트롤러 입니다.
    /// </summary>
    public class GuidebookItemController : ControllerBase {
        private GuidebookItemView guidebookItemView;

        /// <summary>
        /// 가이드북의 리스트 하나가 차지하는 칸의 개수를 가져옵니다.
        /// </summary>
        public int Portraits {
            get {
                // Before Init there is no view, so the row reports 0 slots.
                if (guidebookItemView != null) {
                    return guidebookItemView.Portraits;
                }
                return 0;
            }
        }

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            guidebookItemView = this.view as GuidebookItemView;
        }
        
        protected override void OnDestroy() {
            base.OnDestroy();
        }
        

        public void SetTargetItem(int target, string id) {
            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
            
            // Ids that are neither an actor nor a weapon leave the slot unchanged.
            if (guidebookStorage.WhereIt(id) == typeof(ActorModel)) {
                guidebookItemView.SetTargetItem(target, guidebookStorage.GetInstantSlotModel(id).ActorModel, ModelManager.Instance.GuidebookStorage.checkCollectItem(InventoryType.character, id));
            }
            else if (guidebookStorage.WhereIt(id) == typeof(WeaponModel)) {
                guidebookItemView.SetTargetItem(target, guidebookStorage.GetInstantWeaponModel(id), ModelManager.Instance.GuidebookStorage.checkCollectItem(InventoryType.weapon, id));
            }
        }
        
        public void SetTargetItem(int target, bool enable) {
            guidebookItemView.SetTargetItem(target, enable);
        }
    }
}
