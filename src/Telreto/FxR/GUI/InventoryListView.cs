/*
 * Adds nothing to ViewBase; Init only runs the base initialisation.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class InventoryListView : ViewBase
    {
        public override void Init()
        {
            base.Init();
        }
    }
}
