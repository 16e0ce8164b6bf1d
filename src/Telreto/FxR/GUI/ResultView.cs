/*
 * Shows one localized grade message on the result screen, picked by SetMessage; Init and OnDestroy
 * add nothing beyond the base view.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI{
    public class ResultView : ViewBase {
        [SerializeField] UILabel2 gradeMessage;


        public override void Init() {
            base.Init();
        }   
        
        protected override void OnDestroy (){
        }

        /// <summary>
        /// -1 shows the degrade text, 0 the engrade text and 1 the upgrade text; any other value
        /// leaves the label unchanged.
        /// </summary>
        public void SetMessage(int value){
            switch(value){
                case -1 :
                    gradeMessage.text = TextManager.Instance["GameResult.Degrade"];
                    break;
                case 0 :
                    gradeMessage.text = TextManager.Instance["GameResult.Engrade"];
                    break;
                case 1 :
                    gradeMessage.text = TextManager.Instance["GameResult.Upgrade"];
                    break;
            }
        }
    }
}
