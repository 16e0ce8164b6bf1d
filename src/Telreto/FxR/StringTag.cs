/*
 * Component holding a single free-form string tag on a GameObject.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public class StringTag : MonoBehaviour
	{
		public string StrTag;
	}
}
