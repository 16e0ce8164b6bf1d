/*
 * Hosts the actor or weapon detail panel inside the popup. MakeGotchaInfoPanel clones the matching
 * template under this transform and stores it in InfoPanel, and each Set method passes its model
 * to the actor or weapon panel controller on that clone. The calls must come in that order. An
 * actor Set call needs an ACTOR panel and a weapon call a WEAPON panel; otherwise GetComponent
 * returns null.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class GotchaPopupInfoController : ControllerBase
    {
        [SerializeField]
        private Transform ActorPanel;
        [SerializeField]
        private Transform WeaponPanel;
        [SerializeField]
        private Transform ItemPanel;
        /// <summary>
        /// Holds the latest clone and is replaced on every MakeGotchaInfoPanel call, so Set calls
        /// reach the newest panel.
        /// </summary>
        private Transform InfoPanel;

        public void MakeGotchaInfoPanel( GotchaType type )
        {
            Transform infopanel = null;
            // Only ACTOR and WEAPON pick a template; any other type leaves infopanel null.
            switch( type )
            {
            case GotchaType.ACTOR:
                infopanel = ActorPanel;
                break;
            case GotchaType.WEAPON:
                infopanel = WeaponPanel;
                break;
            }

            Transform instPanel = Instantiate( infopanel ) as Transform;
            // Assigning parent keeps the world transform, which can change the local scale, so the
            // scale is reset to 1 afterwards.
            instPanel.parent = transform;
            instPanel.transform.localScale = new Vector3( 1f, 1f, 1f );
            InfoPanel = instPanel.transform;
        }

        public void SetActor( ActorModel target, bool isHaveItem, bool isGotchIn )
        {
            // Forwards to the actor panel controller on the current clone; the upgrade,
            // option-change and reinforce variants below do the same.
            GotchaActorPanelController actorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
            actorPanel.SetActor( target, isHaveItem, isGotchIn );
        }

        public void SetActorUpgrade( ActorModel target, System.Action Retrain )
        {
            GotchaActorPanelController actorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
            actorPanel.SetActorUpgrade( target, Retrain );
        }

        public void SetActorOpChange( ActorModel target )
        {
            GotchaActorPanelController actorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
            actorPanel.SetActorOpChange( target );
        }

        public void SetActorReinforce( ActorModel target )
        {
            GotchaActorPanelController actorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
            actorPanel.SetActorReinforce( target );
        }

        public void SetWeapon( WeaponModel target, bool isHaveItem, bool isGotchIn )
        {
            GotchaWeaponPanelController weaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
            weaponPanel.SetWeapon( target, isHaveItem, isGotchIn );
        }

        public void SetWeaponUpgrade( WeaponModel target, System.Action Retrain )
        {
            GotchaWeaponPanelController weaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
            weaponPanel.SetWeaponUpgrade( target, Retrain );
        }

        public void SetWeaponOpChange( WeaponModel target )
        {
            GotchaWeaponPanelController weaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
            weaponPanel.SetWeaponOpChange( target );
        }

        public void SetWeaponReinforce( WeaponModel target )
        {
            GotchaWeaponPanelController weaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
            weaponPanel.SetWeaponReinforce( target );
        }
    }
}
