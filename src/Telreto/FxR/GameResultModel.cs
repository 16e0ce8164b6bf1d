/*
 * Holds one finished run's totals: overall score, distance, and the scores earned from distance,
 * combos, kills and rubies.
 */
using UnityEngine;


namespace Telreto.FxR
{
    public class GameResultModel : ModelBase
    {
        public long totalScore;
        public long distance;
        public long distanceScore;
        public long comboScore;
        public long killScore;
        public long rubyScore;

        public GameResultModel()
        {
        }
    }
}
