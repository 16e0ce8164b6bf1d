/*
 * Declares an empty class with a parameterless constructor that does nothing.
 */
using UnityEngine;
using Telreto.FxR.Common;
using Holoville.HOTween;

namespace AssemblyCSharp
{
	public class ScrollPopupView  
	{
		public ScrollPopupView ()
		{
		}
	}
}
