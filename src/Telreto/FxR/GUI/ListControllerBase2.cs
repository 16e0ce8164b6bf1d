/*
 * Base for controllers that feed a UIListLazy. Subclasses override GetListItemCount and
 * GetListItem, which return 0 and null here, and build new rows with MakeItemToAdd when no
 * recycled row is passed in.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ListControllerBase2 : ControllerBase,  UIListLazyDataSource
    {
        [SerializeField]
        private Vector3 _cellSize;
        [SerializeField]
        private Transform itemToAdd;
        
        public UIListLazy UiList;
        
        [SerializeField]
        protected UICenterSystemForLazy centerSystem;

        // constructors
        public ListControllerBase2() : base() { }

        // properties
        public Transform ItemToAdd {
            set {
                itemToAdd = value;
            }
        }

        public Vector3 CellSize {
            get {
                return GetCellSize();
            }
            set  {
                _cellSize = value;    
            }
        }

        // public methods
        public Vector3 GetCellSize()
        {
            return _cellSize;
        }

        public virtual int GetListItemCount()
        {
            return 0;
        }

        public virtual Transform GetListItem(int idx, Transform recycle)
        {
            return null;
        }

        /// <summary>
        /// Clones the itemToAdd prefab and initialises its ControllerBase with null metadata so the
        /// row can set up its view. It then parents the row under UiList when UiList is set.
        /// </summary>
        public Transform MakeItemToAdd()
        {
            Transform item = Instantiate(itemToAdd) as Transform;
            if (item.GetComponent<ControllerBase>() != null) {
                item.GetComponent<ControllerBase>().Init(null);
            }
            
            if (UiList != null) {
                item.parent = UiList.transform;
            }
            
            return item;
        }
    }
}
