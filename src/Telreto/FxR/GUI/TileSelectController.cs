/*
 * Shows TestStorage's tile names in a lazily filled UI list and numbers them in reverse. Init and
 * OnItemListChanged both call InitList, which rebuilds the names, scrolls to the first entry and
 * refreshes every row. GetListItemCount and GetListItem are overridden to supply the rows from
 * tileNameList.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TileSelectController : ListControllerBase2 
    {
        public TileSelectController()
        {
        }
        // Use this for initialization
        void Start()
        {
        }

        public override void Init(EntityMetaData metaData)
        {
            Debug.Log("TielSelectController Init");
            base.Init(metaData);


            InitList();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void OnItemListChanged() {
            Debug.Log("TielSelectController OnItemListChanged");
            InitList();
        }
        protected void InitList() {

            // TileNameInit runs before the refresh, so the count and the rows are read from the
            // rebuilt list.
            ModelManager.Instance.TestStorage.TileNameInit();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            UiList.RefreshAll();
        }

        // Update is called once per frame
        public void Update()
        {
        }

        public override int GetListItemCount()
        {
            return ModelManager.Instance.TestStorage.tileNameList.Count;
        }

        /// <summary>
        /// Reuses the passed row or makes a new one. The number counts down from the end: with 5
        /// names, idx 0 shows 4 and idx 4 shows 0. That number is also the index handed to the row
        /// controller.
        /// </summary>
        public override Transform GetListItem(int idx, Transform tile)
        {

            if (tile == null) {
                tile = MakeItemToAdd();
            }

            TileSelectItemController tileSelectItemController = tile.GetComponent<TileSelectItemController>();
            int index = ModelManager.Instance.TestStorage.tileNameList.Count-1;
            string name = ModelManager.Instance.TestStorage.tileNameList[idx] + " : " + (index - idx);
            tileSelectItemController.SetItemInfo(name,index-idx);

            return tile;
        }
    }
}
