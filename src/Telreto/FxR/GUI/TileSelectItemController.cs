/*
 * Controls one tile row. It keeps the reverse-numbered index that TileSelectController passes in.
 * In debug mode, a tap stores that index in TestStorage, sets the jump flag, loads the item shop
 * info and then opens the ready popup.
 */
namespace Telreto.FxR.GUI
{
    using UnityEngine;

    public class TileSelectItemController : ControllerBase
    {
        private TileSelectItemView tileSelectItemView;
        private int tileIndex;
        public TileSelectItemController()
        {
        }
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Stays null when the view is not a TileSelectItemView. SetItemInfo then skips the
            // label but still records the index.
            tileSelectItemView = view as TileSelectItemView;
        }

        public void SetItemInfo(string name,int idx)
        {
            if(tileSelectItemView != null)
            {
                tileSelectItemView.SetItemInfo(name);
            }
            tileIndex = idx;
        }


        public void OnSelectButtonPressed()
        {
            if (ModelManager.Instance.TestStorage.IsDebug) {
                ModelManager.Instance.TestStorage.TileJumpActive = true;
                // The index and the jump flag are written before the shop info loads, so they are
                // already set when the ready popup opens.
                ModelManager.Instance.TestStorage.TileSelectIndex = tileIndex;

                PageInfoUtil.LoadShopInfo( "item" , delegate{
                GUIController.Instance.OpenEntityPopup(
                    "Popup/ReadyPopup/ReadyPopupPanel",
                    new PopupEntityMetaData
                    {
                        Title = TextManager.Instance["GamePlay.StableLabels.Title"]
                    }
                    );
                } );


            }
            // Outside debug mode the tap only clears the flag.
            else
            {
                ModelManager.Instance.TestStorage.TileJumpActive = false;
            }

        }
    }
}
