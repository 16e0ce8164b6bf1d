/*
 * A ControllerBase subclass whose Init and OnDestroy only call the base versions.
 */
namespace Telreto.FxR.GUI{
	public class DraggableListWrapperController : ControllerBase {
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
