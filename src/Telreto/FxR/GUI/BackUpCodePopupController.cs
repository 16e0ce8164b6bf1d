/*
 * Popup that takes a backup code typed by the user. On OK, it stores the code in the backup
 * manager before the normal OK handling of the base popup runs.
 */
using UnityEngine;
using Telreto.FxR.Api;



namespace Telreto.FxR.GUI
{
    public class BackUpCodePopupController : PopupController
    {
        [SerializeField]
        private UIInput2 couponInput;


        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

        }

        public override void OnOkayPressed()
        {
            BackupManager.Instance.InputCode = couponInput.text;

            base.OnOkayPressed();
        }


    }

}
