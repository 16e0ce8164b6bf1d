/*
 * Shows one actor in a panel in one of four modes, each a different set of flags passed to the
 * view's SetActorModel. The setters may be called before Init, so each resolves the view when
 * needed. Only the upgrade mode stores a retrain callback, which the retrain button then runs.
 */
using Telreto.FxR;
using UnityEngine;
using Telreto.FxR.Api;
using System;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
    public class GotchaActorPanelController : ControllerBase
    {
        private GotchaActorPanelView gotchaActorPanelView;

        private bool isInited = false;

        System.Action retrain;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Resolves the view and marks the panel ready; it is called from Init or from any setter
        /// that finds the panel not yet set up.
        /// </summary>
        public void Init()
        {
            gotchaActorPanelView = view as GotchaActorPanelView;
            isInited = true;
        }

        public void SetActor(ActorModel target, bool isHaveItem, bool isGotchIn)
        {
            if (!isInited)
            {
                Init();
            }
            // Plain display: all three mode flags are off, and the item and draw flags come from
            // the caller.
            gotchaActorPanelView.SetActorModel(target, false, false, false, isHaveItem, isGotchIn);
        }

        public void SetActorUpgrade(ActorModel target, System.Action retrainAction)
        {
            if (!isInited)
            {
                Init();
            }
            // Upgrade mode sets the first mode flag and forces the item flag on. The retrain
            // action is kept for OnRetrainButtonPressed.
            gotchaActorPanelView.SetActorModel(target, true, false, false, true,false);
            retrain = retrainAction;
        }

        public void SetActorOpChange(ActorModel target)
        {
            if (!isInited)
            {
                Init();
            }
            // Sets the second mode flag and forces the item flag on.
            gotchaActorPanelView.SetActorModel(target, false, true, false, true,false);
        }

        public void SetActorReinforce(ActorModel target)
        {
            if (!isInited)
            {
                Init();
            }
            // Sets the third mode flag and forces the item flag on.
            gotchaActorPanelView.SetActorModel(target, false, false, true, true, false);
        }


        public void OnRetrainButtonPressed()
        {
            if (retrain != null)
            {
                retrain();
            }
        }



    }
}
