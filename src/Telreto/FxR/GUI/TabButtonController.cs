/*
 * Switches a tab button on or off by forwarding Enabled to its view, which Init must have fetched
 * first.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class TabButtonController : ControllerBase 
	{

		TabButtonView tabButtonView;


        public override void Init (EntityMetaData metadata)
		{
            
			base.Init (metadata);
			tabButtonView = view as TabButtonView;
		}



		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
        
        public void Enabled(bool enable)
        {
            tabButtonView.Enabled(enable);
        }
        
	}
}
