/*
 * Each frame shows the on sprite when IsOn is true and the off sprite otherwise; unassigned
 * sprites are skipped.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class OnOffSwitch : MonoBehaviour
	{
		[SerializeField]
		private UISprite on;
		[SerializeField]
		private UISprite off;

		public bool IsOn = true;

		void Update()
		{
			if(on != null)
			{
				on.gameObject.SetActive(IsOn);
			}

			if(off != null)
			{
				off.gameObject.SetActive(!IsOn);
			}
		}
	}
}
