/*
 * Shows the GUI controller's top bar when this component starts.
 */
namespace Telreto.FxR.GUI
{
	public class EnableTopBar : UnityEngine.MonoBehaviour
	{
		public void Start()
		{
			GUIController.Instance.ShowTopBar();
		}
	}
}
