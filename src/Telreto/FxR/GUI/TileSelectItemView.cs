/*
 * View for one tile-selection entry. SetItemInfo writes the given name into its single label, and
 * Init and OnDestroy only defer to the base view.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TileSelectItemView : ViewBase
    {
        [SerializeField]
        private UILabel2 tileName;


        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetItemInfo(string name)
        {
            tileName.text = name;
        }
    }
}
