/*
 * Opening screen view that adds nothing to ViewBase.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class OpeningView : ViewBase
	{
    } // OpeningView
} // Telreto.FxR.GUI
