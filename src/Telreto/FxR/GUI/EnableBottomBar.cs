/*
 * Shows the GUI controller's bottom bar when this component starts.
 */
namespace Telreto.FxR.GUI
{
	public class EnableBottomBar : UnityEngine.MonoBehaviour
	{
		public void Start()
		{
			GUIController.Instance.ShowBottomBar();
		}
	}
}
