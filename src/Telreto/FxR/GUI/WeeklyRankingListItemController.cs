/*
 * Adds no members; every behavior is inherited from ControllerBase.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class WeeklyRankingListItemController : ControllerBase {
	}
}
