/*
 * Adds no members; every behavior is inherited from PopupController.
 */
namespace Telreto.FxR.GUI {
	public class WeeklyRankingController : PopupController {
	}
}
