/*
 * Fills a generic popup's view from the metadata it is opened with, and closes it on either
 * button. Only okay runs the caller's callback, and that callback is stored during Init, so Init
 * must run first.
 */
using Telreto.FxR;
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class CustomPopupController : ControllerBase
    {
        CustomPopupView customPopupViewView;

        System.Action _okayAction;


        private void Start()
        {

        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // The attached view must be a CustomPopupView, since the setters below call into it.
            // Each text key is applied only when present, so omitted fields keep what the view
            // already shows.
            customPopupViewView = view as CustomPopupView;

            if (metaData["title"] != null)
            {
                customPopupViewView.setTitle(metaData["title"] as string);
            }

            if (metaData["titleIcon"] != null)
            {
                customPopupViewView.setTitleIconSprite(metaData["titleIcon"] as string);
            }

            if (metaData["msg"] != null)
            {
                customPopupViewView.setMessage(metaData["msg"] as string);
            }

            if (metaData["cost"] != null)
            {
                customPopupViewView.setCost(metaData["cost"] as string);
            }


            // A missing or non-Action value leaves this null, and OnOkayPressed then only closes
            // the popup.
            _okayAction = metaData["okay_action"] as System.Action;


        }


        public virtual void OnOkayPressed()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if (_okayAction != null)
            {
                _okayAction();
            }

        }

        public virtual void OnCancelPressed()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }
    }
}
