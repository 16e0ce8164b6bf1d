/*
 * View with no members of its own; Init and OnDestroy only forward to ViewBase.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class GlobalRankingListView : ViewBase
		{
				public GlobalRankingListView()
				{
				}
				public override void Init ()
				{
						base.Init ();
				}
				protected override void OnDestroy ()
				{
						base.OnDestroy ();
				}
				
		}
}
