/*
 * Tile-selection view that adds nothing to the base view's Init and OnDestroy.
 */
namespace Telreto.FxR.GUI
{
    public class TileSelectView : ViewBase
    {

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
