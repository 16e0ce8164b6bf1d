/*
 * Declares a component with no fields or methods of its own.
 */
using UnityEngine;

namespace Telreto.FxR.GUI{
	public class BackButton : MonoBehaviour {
	}
}
