/*
 * Component that only holds one integer, IntTag, on a GameObject.
 */
using UnityEngine;

namespace Telreto.FxR {
	public class NumberTag : MonoBehaviour {

		public int IntTag;
	}
}
