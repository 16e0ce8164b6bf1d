/*
 * Declares a ViewBase subclass that adds no members of its own.
 */
using UnityEngine;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
	public class WeeklyRankingListItemView : ViewBase
    {
    }
}
