/*
 * Carries the player's previous score to the result ranking popup under the "prv_score" key, which
 * ResultRankingPopupController.Init reads directly.
 */
using UnityEngine;


namespace Telreto.FxR.GUI
{
    public class ResultRankingEntityMetaData : PopupEntityMetaData
    {
        public ResultRankingEntityMetaData()
        {

        }


        public int PrvScore
        {
            get { return (int)this["prv_score"]; }
            set { this["prv_score"] = value; }
        }
                
    }
}
