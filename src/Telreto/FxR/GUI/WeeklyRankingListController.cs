/*
 * Adds no members; every behavior is inherited from ListControllerBase2.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class WeeklyRankingListController : ListControllerBase2 {
	}
}
