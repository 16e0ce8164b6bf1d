/*
 * Shows a popup for one actor or weapon after a draw, an upgrade, a reinforcement, a composition
 * or a world award, with everything taken from the metadata passed to Init. Init stores the
 * targets and callbacks in fields and sets popupType and the actor/weapon kind. It then calls the
 * SetPopupType overload that fits the metadata; that overload fills the view and builds a
 * GotchaPopupInfoController panel through SetInfoPanel, and SetPopupButton enables the buttons for
 * popupType. The later steps read popupType and the target fields as shared state, so both must be
 * assigned before those steps run. The button handlers run the stored callbacks and close or
 * replace popups, and selling runs through Sell, an ApiManager request, and then OnSellSucceed or
 * OnSellFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class GotchaPopupController : PopupController
    {
        [SerializeField]
        private string mainPath;
        [SerializeField]
        private string readyPopupPath;

        /// <summary>
        /// Actor or weapon kind. Whichever metadata branch in Init runs last sets it, and
        /// SetInfoPanel and OnSellButtonPressed branch on it.
        /// </summary>
        private GotchaType gotcha;
        private GotchaPopupType popupType;
        /// <summary>
        /// Sent to GotchaSomething by the next and re-draw handlers, except for the ticket fallback
        /// in OnReGotchaButtonPressed.
        /// </summary>
        private string gotchaType; //GOTCHA 타입
        /// <summary>
        /// Non-null only when metadata supplies close_type. Init then relabels the close button,
        /// and OnMainButtonPressed closes every popup instead of opening the main page.
        /// </summary>
        private string closeType; // 하위팝업에서 닫을때 두번 연속해서 닫기...

        /// <summary>
        /// Takes a draw kind string. The next and re-draw handlers call it only after closing this
        /// popup.
        /// </summary>
        private Action<string> GotchaSomething;
        private Action ActionInWorld;

        /// <summary>
        /// The close, next, main, re-draw and retrain handlers and OnSellSucceed each call this
        /// first, before closing anything.
        /// </summary>
        private Action nonherited_okAction;
        /// <summary>
        /// Stored only when popupType is UPGRADE and metadata has a retrain entry.
        /// OnRetrainButtonPressed runs it after closing the popup.
        /// </summary>
        private Action Retrain;

        private GotchaPopupView gotchaPopupView;

        private GotchaModel targetGotcha;
        private WorldAwardModel targetWorld;
        private SlotModel targetSlot;
        private WeaponModel targetWeapon;

        [SerializeField] private List<TutorialManager.TutorialInfo> infoTooltips;
        [SerializeField] private List<string> infoTooltipsButtons;
        [SerializeField] private List<TutorialManager.TutorialInfo> upgradeTooltips;
        [SerializeField] private List<string> upgradeTooltipsButtons;

        public override void Init( EntityMetaData metadata )
        {
            base.Init(metadata);
            // The as cast gives null if the base view is another type, and every later view call
            // goes through this field.
            gotchaPopupView = view as GotchaPopupView;

            // Must be set here, first: SetInfoPanel and the GotchaModel and world SetPopupType
            // overloads branch on this field, not on a parameter.
            popupType = EnumParser.Parse<GotchaPopupType>( metadata[ "popup" ] as string, popupType );

            if( metadata[ "okay_action" ] is Action ) {
            	nonherited_okAction = metadata[ "okay_action" ] as Action;
            }

            // When both the weapon and slot keys are present, both branches run, and a gotcha or
            // world branch below overrides gotcha afterwards. So for a draw result the kind comes
            // from the GotchaModel, while targetWeapon and targetSlot stay available for
            // GOTCHA_COMPOSE and for the level shown in SetName.
            if( ( metadata[ "weapon" ] as WeaponModel ) != null )
            {
                targetWeapon = metadata[ "weapon" ] as WeaponModel;
                gotcha = GotchaType.WEAPON;

                // GOTCHA_COMPOSE is not in this list, so for it the weapon is only stored here and
                // the gotcha branch below fills the view.
                if( popupType == GotchaPopupType.GOTCHA 	||
                	popupType == GotchaPopupType.INFO 	||
                	popupType == GotchaPopupType.UPGRADE 	||
                	popupType == GotchaPopupType.NEXTINFO 	||
                	popupType == GotchaPopupType.OPTIONCHANGE 		||
                	popupType == GotchaPopupType.REINFORCE_SUC 		||
                	popupType == GotchaPopupType.REINFORCE_FAIL 	||
                	popupType == GotchaPopupType.COMPOSE
                ) {
                    SetPopupType( popupType, targetWeapon );
                }
            }

            // Same handling as the weapon branch, but for a slot. A slot given after a weapon
            // makes gotcha ACTOR.
            if( ( metadata[ "slot" ] as SlotModel ) != null )
            {
                targetSlot = metadata[ "slot" ] as SlotModel;
                gotcha = GotchaType.ACTOR;

                // 위와 동일
                if( popupType == GotchaPopupType.GOTCHA 	||
                	popupType == GotchaPopupType.INFO 	||
                	popupType == GotchaPopupType.UPGRADE 	||
                	popupType == GotchaPopupType.NEXTINFO 	||
                	popupType == GotchaPopupType.OPTIONCHANGE 		||
                	popupType == GotchaPopupType.REINFORCE_SUC 		||
                	popupType == GotchaPopupType.REINFORCE_FAIL 	||
                	popupType == GotchaPopupType.COMPOSE
                ) {
                    SetPopupType( popupType, targetSlot );
                }
            }

            // 가챠
            if( ( metadata[ "gotcha" ] as GotchaModel ) != null )
            {
                targetGotcha = metadata[ "gotcha" ] as GotchaModel;
                // The drawn model decides the kind, overriding anything set by the slot or weapon
                // branches above.
                gotcha = targetGotcha.GotchaType;
                gotchaType = metadata[ "gotcha_type" ] as string;
                closeType = metadata[ "close_type" ] as string;
                // A close_type of any value, even an empty string, counts here.
                if(closeType != null){
                    gotchaPopupView.setCloseButtonLabel();
                }
                // Adding a null delegate to a null field leaves it null, so a missing
                // gotcha_action makes the next and re-draw handlers skip the call.
                GotchaSomething += metadata[ "gotcha_action" ] as Action<string>;
                SetPopupType( targetGotcha, gotcha );
            }
            // 월드정보
            else if( ( metadata[ "world_award" ] as WorldAwardModel ) != null )
            {
                targetWorld = metadata[ "world_award" ] as WorldAwardModel;

                if( targetWorld.Type == WorldAwardModel.AwardType.Character )
                {
                    gotcha = GotchaType.ACTOR;
                }
                else if( targetWorld.Type == WorldAwardModel.AwardType.Weapon )
                {
                    gotcha = GotchaType.WEAPON;
                }

                ActionInWorld += metadata[ "world_action" ] as Action;
                // World awards always display as INFO, whatever popup was given, so SetPopupButton
                // enables the OK button. An award type other than Character or Weapon leaves
                // gotcha unchanged.
                popupType = GotchaPopupType.INFO;
                SetPopupType( targetWorld, gotcha );
            }

            if( popupType == GotchaPopupType.UPGRADE && metadata[ "retrain" ] != null )
            {
                Retrain = metadata[ "retrain" ] as Action;
            }

            // Runs after every branch, so it sees the final popupType, including the INFO forced
            // for world awards.
            SetPopupButton( popupType );
            Logging( targetGotcha, popupType );

            StartCoroutine( OpenTutorial() );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Subtracting a delegate from itself yields null, so these clear every callback Init
            // added.
            GotchaSomething -= GotchaSomething;
            ActionInWorld -= ActionInWorld;
        }

        private void SetPopupButton( GotchaPopupType popuptype )
        {
            // All four buttons are turned off first so that only those for the type end up on. A
            // type with no case below leaves every button off and the title unchanged.
            gotchaPopupView.SetOKButtonEnable(false);
            gotchaPopupView.SetNextButtonEnable(false);
            gotchaPopupView.SetResultButtonEnable(false);
            gotchaPopupView.SetRetrainButtonEnable(false);
            switch( popuptype )
            {
            // GOTCHA and GOTCHA_COMPOSE show the result button under the same title. UPGRADE is
            // the only type that also enables retrain.
            case GotchaPopupType.GOTCHA:
                gotchaPopupView.SetResultButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.Result" ]);

                break;
            case GotchaPopupType.INFO:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.Info" ]);
                break;
            case GotchaPopupType.OPTIONCHANGE:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.OpChange" ]);

                break;
            case GotchaPopupType.UPGRADE:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetRetrainButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.Upgrade" ]);

                break;
            case GotchaPopupType.GOTCHA_COMPOSE:
                gotchaPopupView.SetResultButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.Result" ]);

                break;
            case GotchaPopupType.NEXTINFO:
                gotchaPopupView.SetNextButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "Gotcha.GotchaTitle.Result" ]);

                break;
            case GotchaPopupType.REINFORCE_SUC:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "ReinforceCompose.reinforceResult" ]);

                break;
            case GotchaPopupType.REINFORCE_FAIL:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetGotchaTitle(TextManager.Instance[ "ReinforceCompose.reinforceResult" ]);
                
                break;
            case GotchaPopupType.COMPOSE:
                gotchaPopupView.SetOKButtonEnable(true);
                gotchaPopupView.SetGotchaTitle( TextManager.Instance[ "ReinforceCompose.composeResult" ] );

                break;
            }
        }

        private void Logging( GotchaModel gotchaModel, GotchaPopupType popuptype )
        {
            Dictionary<string, string> customData = new Dictionary<string, string>();

            if( gotchaModel != null )
            {
                customData.Add( "type", gotcha.ToString().ToLower() );
                customData.Add( "rank", gotchaModel.GetRank() );

                switch( gotcha )
                {
                case GotchaType.ACTOR:
                    customData.Add( "id", gotchaModel.SlotModel.ActorModel.Id );
                    break;
                case GotchaType.WEAPON:
                    customData.Add( "id", gotchaModel.WeaponModel.Id );
                    break;
                default:
                    break;
                }
            }

        }

        // slot/weapon 화면에서 가챠,강화,합성,돌파
        #region SetType

        private void SetPopupType( GotchaPopupType popupType, SlotModel slotModel )
        {
            // The popupType parameter shadows the field, but SetInfoPanel still reads the field;
            // Init passes the same value, so the two agree. Here the dialog box is always off.
            gotchaPopupView.SetDialogBoxEnable(false);
            SetInfoPanel( slotModel, true );
            gotchaPopupView.SetDialog( TextManager.Instance[ "Hero." + slotModel.Id + ".Quote" ] );
            gotchaPopupView.SetActor( slotModel );
            gotchaPopupView.SetRibbon( slotModel.ActorModel.Rank );
            gotchaPopupView.SetName( TextManager.Instance[ "Hero." + slotModel.ActorModel.Id + ".Name" ], slotModel.ActorModel.Rank, slotModel.ActorModel.Level, slotModel.ActorModel.ReinforceVal );
            gotchaPopupView.SetType( TextManager.Instance[ "Gotcha.GotchaType.Actor" ] );

            // A level-up takes priority over the result effects. For example, REINFORCE_SUC with
            // ActorLevelChanged set and a previous model shows only ShowLevelUp. INFO, UPGRADE,
            // OPTIONCHANGE, GOTCHA and NEXTINFO get neither a level-up nor a result effect unless
            // the level changed.
            if( slotModel.ActorModel.PrevActorModel != null && slotModel.ActorModel.ActorLevelChanged )
            {
                gotchaPopupView.ShowLevelUp();
            }
            else
            {
                if( popupType == GotchaPopupType.REINFORCE_SUC )
                {
                    gotchaPopupView.ShowResult_S( GotchaPopupType.REINFORCE_SUC );
                }
                else if( popupType == GotchaPopupType.REINFORCE_FAIL )
                {
                    gotchaPopupView.ShowResult_F( GotchaPopupType.REINFORCE_FAIL );
                }
                else if( popupType == GotchaPopupType.COMPOSE )
                {
                    gotchaPopupView.ShowResult_S( GotchaPopupType.COMPOSE );
                }
            }
        }

        private void SetPopupType( GotchaPopupType popupType, WeaponModel weaponModel )
        {
            // Same flow as the slot overload, but for weapons and with no dialog text. For
            // example, REINFORCE_FAIL with no level change plays ShowResult_F.
            gotchaPopupView.SetDialogBoxEnable( false );
            SetInfoPanel( weaponModel, true );
            gotchaPopupView.SetWeapon( weaponModel );
            gotchaPopupView.SetName( TextManager.Instance[ "Weapon." + weaponModel.Id + ".Name" ], weaponModel.Rank, weaponModel.Level, weaponModel.ReinforceVal );
            gotchaPopupView.SetRibbon( weaponModel.Rank );
            gotchaPopupView.SetType( TextManager.Instance[ "Gotcha.GotchaType.Weapon" ] );

            if( weaponModel.PrevWeaponModel != null && weaponModel.WeaponLevelChanged )
            {
                gotchaPopupView.ShowLevelUp();
            }
            else
            {
                if( popupType == GotchaPopupType.REINFORCE_SUC )
                {
                    gotchaPopupView.ShowResult_S( GotchaPopupType.REINFORCE_SUC );
                }
                else if( popupType == GotchaPopupType.REINFORCE_FAIL )
                {
                    gotchaPopupView.ShowResult_F( GotchaPopupType.REINFORCE_FAIL );
                }
                else if( popupType == GotchaPopupType.COMPOSE )
                {
                    gotchaPopupView.ShowResult_S( GotchaPopupType.COMPOSE );
                }
            }
        }

        private void SetPopupType( GotchaModel gotchaModel, GotchaType gotcha )
        {    
            // The dialog box is on only for an actor shown as GOTCHA or NEXTINFO. The quote sound
            // below uses the same condition, and only GOTCHA plays the congratulation effect.
            gotchaPopupView.SetDialogBoxEnable( gotchaModel.isActor() && (popupType == GotchaPopupType.GOTCHA || popupType == GotchaPopupType.NEXTINFO) );

            if(   popupType == GotchaPopupType.GOTCHA || popupType == GotchaPopupType.NEXTINFO )
            {
                if( gotcha == GotchaType.ACTOR && SoundController.Instance != null ) {
					SoundController.Instance.PlayEffectIndependant( 0.5f, targetGotcha.SlotModel.ActorModel.quoteSoundName );
	    		}
            }

            if( popupType == GotchaPopupType.GOTCHA )
            {
                gotchaPopupView.ShowGotchaCongratulationEffect( gotchaModel.GetRank() );
            }

            // Passes the field targetGotcha, which Init set to the same model as gotchaModel, with
            // isHaveItem true and isGotchIn false.
            SetInfoPanel( targetGotcha, gotcha, true, false );

            switch( gotcha )
            {
            case GotchaType.ACTOR:
                gotchaPopupView.SetDialog( TextManager.Instance[ "Hero." + gotchaModel.SlotModel.ActorModel.Id + ".Quote" ] );

                gotchaPopupView.SetActor( gotchaModel.SlotModel );
                // Without a slot, level is -1 and reinforcement 0. With a slot, level comes from
                // targetSlot and reinforcement from the drawn model's actor.
                gotchaPopupView.SetName( TextManager.Instance[ "Hero." + gotchaModel.SlotModel.ActorModel.Id + ".Name" ], gotchaModel.GetRank(), 
                    targetSlot == null ? -1 : targetSlot.ActorModel.Level, 
                    targetSlot == null ? 0 : gotchaModel.SlotModel.ActorModel.ReinforceVal );
                gotchaPopupView.SetType( TextManager.Instance[ "Gotcha.GotchaType.Actor" ] );
                break;
            case GotchaType.WEAPON:
                gotchaPopupView.SetWeapon( gotchaModel.WeaponModel );
                // Unlike the actor case, both level and reinforcement come from targetWeapon when
                // one was given; otherwise they are -1 and 0.
                gotchaPopupView.SetName( TextManager.Instance[ "Weapon." + gotchaModel.WeaponModel.Id + ".Name" ], gotchaModel.GetRank(), 
                    targetWeapon == null ? -1 : targetWeapon.Level, 
                    targetWeapon == null ? 0 : targetWeapon.ReinforceVal );
                gotchaPopupView.SetType( TextManager.Instance[ "Gotcha.GotchaType.Weapon" ] );
                break;
            }
            // The ribbon always uses the drawn rank, for both kinds.
            gotchaPopupView.SetRibbon( gotchaModel.GetRank() );
        }

        private void SetPopupType( WorldAwardModel worldModel, GotchaType gotcha )
        {
            // The dialog box follows IsActor alone. The level passed to SetName below is always -1
            // in both cases.
            gotchaPopupView.SetDialogBoxEnable( worldModel.IsActor() );

            if( popupType == GotchaPopupType.GOTCHA || popupType == GotchaPopupType.NEXTINFO )
            {
                if( gotcha == GotchaType.ACTOR && SoundController.Instance != null ) {
					SoundController.Instance.PlayEffectIndependant( 0.5f, targetWorld.Slot.ActorModel.quoteSoundName );
	    		}
            }
            
            // isHaveItem is false for world awards, unlike the draw path, which passes true.
            SetInfoPanel( worldModel, gotcha, false );
            switch( gotcha )
            {
            case GotchaType.ACTOR:
                gotchaPopupView.SetDialog( TextManager.Instance[ "Hero." + worldModel.Slot.ActorModel.Id + ".Quote" ] );
                gotchaPopupView.SetActor( worldModel.Slot );
                gotchaPopupView.SetName( TextManager.Instance[ "Hero." + worldModel.Slot.ActorModel.Id + ".Name" ], worldModel.Slot.ActorModel.Rank, -1, worldModel.Slot.ActorModel.ReinforceVal );
                gotchaPopupView.SetRibbon( worldModel.Slot.ActorModel.Rank );
                gotchaPopupView.SetType(  TextManager.Instance[ "Gotcha.GotchaType.Actor" ] );
                break;
            case GotchaType.WEAPON:
                gotchaPopupView.SetWeapon( worldModel.Weapon );
                gotchaPopupView.SetName( TextManager.Instance[ "Weapon." + worldModel.Weapon.Id + ".Name" ], worldModel.Weapon.Rank, -1, worldModel.Weapon.ReinforceVal );
                gotchaPopupView.SetRibbon( worldModel.Weapon.Rank );
                gotchaPopupView.SetType( TextManager.Instance[ "Gotcha.GotchaType.Weapon" ] );
                break;
            }
        }

        #endregion

        #region InfoPanel
        /// <summary>
        /// Builds the info panel for a draw result. For GOTCHA_COMPOSE it shows the upgrade view of
        /// targetSlot or targetWeapon rather than the drawn model, so Init must also have received
        /// slot or weapon metadata; otherwise the dereference throws NullReferenceException.
        /// </summary>
        private void SetInfoPanel( GotchaModel targetGotcha, GotchaType type, bool isHaveItem, bool isGotchIn )
        {
            // MakeGotchaInfoPanel must run before any Set call, so that InfoPanel points at a
            // fresh clone of the right kind.
            GotchaPopupInfoController infoPopup = transform.GetComponentInChildren<GotchaPopupInfoController>();
            infoPopup.MakeGotchaInfoPanel( type );

            switch( type )
            {
            case GotchaType.ACTOR:
                if( popupType == GotchaPopupType.GOTCHA_COMPOSE )
                {
                    infoPopup.SetActorUpgrade( targetSlot.ActorModel, null );

                    if( targetSlot.ActorModel.PrevActorModel != null && targetSlot.ActorModel.ActorLevelChanged )
                    {
                        gotchaPopupView.ShowLevelUp();
                    }

                    // DoAfter1Frame yields before acting, so the preview popup, given only the
                    // slot, opens on a later frame after Init has returned.
                    StartCoroutine( DoAfter1Frame( () => {
						GUIController.Instance.OpenEntityPopup( "Popup/InfoPopup/PreviewPanel", new GotchaPopupEntityMetaData(){ Slot = targetSlot } );
					}));
                }
                else
                {
                    // Uses the drawn model's actor, not targetSlot.
                    infoPopup.SetActor( targetGotcha.SlotModel.ActorModel, isHaveItem, isGotchIn );
                }
                break;
            case GotchaType.WEAPON:
                if( popupType == GotchaPopupType.GOTCHA_COMPOSE )
                {
                    infoPopup.SetWeaponUpgrade( targetWeapon, null );

                    if( targetWeapon.PrevWeaponModel != null && targetWeapon.WeaponLevelChanged )
                    {
                        gotchaPopupView.ShowLevelUp();
                    }

                    StartCoroutine( DoAfter1Frame( () => {
						GUIController.Instance.OpenEntityPopup( "Popup/InfoPopup/PreviewPanel", new GotchaPopupEntityMetaData(){ Weapon = targetWeapon } );
					}));
                }
                else
                {
                    infoPopup.SetWeapon( targetGotcha.WeaponModel, isHaveItem, isGotchIn );
                }
                break;
            }
        }

        /// <summary>
        /// isGotchIn is always false here. Both cases read from the award, either Slot.ActorModel
        /// or Weapon.
        /// </summary>
        private void SetInfoPanel( WorldAwardModel world, GotchaType type, bool isHaveItem )
        {
            GotchaPopupInfoController infoPopup = transform.GetComponentInChildren<GotchaPopupInfoController>();
            infoPopup.MakeGotchaInfoPanel( type );
            switch( type )
            {
            case GotchaType.ACTOR:
                infoPopup.SetActor( world.Slot.ActorModel, isHaveItem, false );
                break;
            case GotchaType.WEAPON:
                infoPopup.SetWeapon( world.Weapon, isHaveItem, false );
                break;
            }
        }

        /// <summary>
        /// The content comes from the popupType field. For example, REINFORCE_SUC and
        /// REINFORCE_FAIL both give SetActorReinforce, while COMPOSE and every type not listed fall
        /// to SetActor with isGotchIn false.
        /// </summary>
        private void SetInfoPanel( SlotModel slot, bool isHaveItem )
        {
            GotchaPopupInfoController infoPopup = transform.GetComponentInChildren<GotchaPopupInfoController>();
            infoPopup.MakeGotchaInfoPanel( GotchaType.ACTOR );

            if( popupType == GotchaPopupType.UPGRADE )
            {
                // The panel gets null for its retrain callback. The stored Retrain is run by
                // OnRetrainButtonPressed instead.
                infoPopup.SetActorUpgrade( slot.ActorModel, null );
            }
            else if( popupType == GotchaPopupType.OPTIONCHANGE )
            {
                infoPopup.SetActorOpChange( slot.ActorModel );
            }
            else if( popupType == GotchaPopupType.REINFORCE_SUC || popupType == GotchaPopupType.REINFORCE_FAIL )
            {
                infoPopup.SetActorReinforce( slot.ActorModel );
            }
            else if( popupType == GotchaPopupType.COMPOSE )
            {
                infoPopup.SetActor(slot.ActorModel, isHaveItem, false);
            }
            else // INFO
            {
                infoPopup.SetActor( slot.ActorModel, isHaveItem, false );
            }
        }

        /// <summary>
        /// The same popupType mapping as the slot overload, applied to a weapon panel.
        /// </summary>
        private void SetInfoPanel( WeaponModel weapon, bool isHaveItem )
        {
            GotchaPopupInfoController infoPopup = transform.GetComponentInChildren<GotchaPopupInfoController>();
            infoPopup.MakeGotchaInfoPanel( GotchaType.WEAPON );

            if( popupType == GotchaPopupType.UPGRADE )
            {
                infoPopup.SetWeaponUpgrade( weapon, null );
            }
            else if( popupType == GotchaPopupType.OPTIONCHANGE )
            {
                infoPopup.SetWeaponOpChange( weapon );
            }
            else if( popupType == GotchaPopupType.REINFORCE_SUC || popupType == GotchaPopupType.REINFORCE_FAIL )
            {
                infoPopup.SetWeaponReinforce( weapon );
            }
            else if( popupType == GotchaPopupType.COMPOSE )
            {
                infoPopup.SetWeapon(weapon, isHaveItem, false);
            }
            else // INFO
            {
                infoPopup.SetWeapon( weapon, isHaveItem, false );
            }
        }
        #endregion
        #region Buttons
        /// <summary>
        /// Order: the stored ok action, then closing this popup, then the world callback if one was
        /// given.
        /// </summary>
        public void OnCloseButtonPressed( GameObject sender )
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }
        	GUIController.Instance.CloseEntityPopupExceptTooltip();
            if( ActionInWorld != null )
            {
                ActionInWorld();
            }
        }

        /// <summary>
        /// Order: the ok action, closing this popup, the draw callback with gotchaType, and then
        /// the world callback.
        /// </summary>
        public void OnNextButtonPressed( GameObject sender )
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }
            
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if( GotchaSomething != null )
            {
                GotchaSomething( gotchaType );
            }

            if( ActionInWorld != null )
            {
                ActionInWorld();
            }
        }

        public void OnMainButtonPressed( GameObject sender )
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }
            
            // A popup opened with close_type closes every popup. Otherwise only this one closes
            // and the page at mainPath opens.
            if(closeType != null){
                GUIController.Instance.CloseEntityAllPopups();
            }else{
                GUIController.Instance.CloseEntityPopupExceptTooltip();
                GUIController.Instance.OpenEntityPage( mainPath, null );
            }
        }

        public void OnReGotchaButtonPressed( GameObject sender )
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if( GotchaSomething != null )
            {
                // Falls back to a premium draw when tickets are gone. For example, GotchaTicket 0
                // with gotchaType ticket_gotcha passes premium_gotcha, while GotchaTicket 2 passes
                // ticket_gotcha unchanged.
                if( ModelManager.Instance.UserDataStorage.GotchaTicket == 0 && gotchaType == "ticket_gotcha" )
                {
                    GotchaSomething( "premium_gotcha" );
                }
                else
                {
                    GotchaSomething( gotchaType );
                }
            }
        }

        public void OnRetrainButtonPressed()
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }

            GUIController.Instance.CloseEntityPopupExceptTooltip();

            // Closes first and then runs Retrain; with no retrain metadata it only closes.
            if( Retrain != null )
            {
                Retrain();
            }
        }

        /// <summary>
        /// Asks for confirmation with the price, looked up by InvenID, and the localized name, and
        /// sells only on OK. Any kind other than ACTOR or WEAPON just gets an alert. A null
        /// InventoryStorage does nothing.
        /// </summary>
        public void OnSellButtonPressed( GameObject sender )
        {
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;

            if( inventoryStorage != null )
            {
                if( this.gotcha == GotchaType.ACTOR )
                {
                    PopupUtil.ShowAlertPopupOKCancel( "Gotcha.SellActor", new string[]{ inventoryStorage.GetActorByKey( targetGotcha.InvenID ).Price.ToString(), TextManager.Instance[ "Hero." + targetGotcha.SlotModel.ActorModel.Id + ".Name" ] },
                        () => {
                        this.Sell( InventoryStorage.EquipType.Actor, targetGotcha.InvenID.ToString() );
                    },
                    () => {});
                }
                else if( this.gotcha == GotchaType.WEAPON )
                {
                    PopupUtil.ShowAlertPopupOKCancel( "Gotcha.SellWeapon", new string[]{ inventoryStorage.GetWeaponByKey( targetGotcha.InvenID ).Price.ToString(), TextManager.Instance[ "Weapon." + targetGotcha.WeaponModel.Id + ".Name" ] },
                        () => {
                        this.Sell( InventoryStorage.EquipType.Weapon, targetGotcha.InvenID.ToString() );
                    },
                    () => {});
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey( "Gotcha.SellItem", () => {} );
                }
            }
        }
        #endregion

        private void OnSellSucceed( Hashtable response, int prevMoney, String type )
        {
            if( nonherited_okAction != null ) {
            	nonherited_okAction( );
            }
            
            // Searches from the root transform, so the views are found anywhere in this hierarchy.
            // Each refresh runs only if that view exists.
            GotchaView gotchaView = transform.root.GetComponentInChildren<GotchaView>();
            if( gotchaView != null )
            {
                gotchaView.SetInvenPreviews();
            }

            GotchaNewView gotchaNewView = transform.root.GetComponentInChildren<GotchaNewView>();
            if( gotchaNewView != null )
            {
                gotchaNewView.SetInfoChange();
            }
            
            // Closes all overlay panels, then this popup.
            GUIController.Instance.CloseEntityAllOverlayPanels();
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }

        private void OnSellFailed( int errorCode, string errorMsg, Hashtable param )
        {
            // Only overlays close here, so this popup stays open after a failed sale.
            GUIController.Instance.CloseEntityAllOverlayPanels();
        }

        private void OpenPage( InventoryItemType type, string targetId )
        {
            InventoryEntityMetaData metadata = new InventoryEntityMetaData();

            metadata.InventoryKey = targetId;
            metadata.InventoryType = type.ToString();

            GUIController.Instance.OpenEntityPopup( mainPath, metadata );
        }

        #region Api
        /// <summary>
        /// Checks ownership and equip state before any request, and either failure shows an alert
        /// and returns. Convert.ToInt64 requires a numeric key, so a non-numeric one throws
        /// FormatException before the loading overlay appears.
        /// </summary>
        public void Sell(InventoryStorage.EquipType equipType, string inventoryKey)
        {
            var inventoryStorage = ModelManager.Instance.InventoryStorage;

            if (!inventoryStorage.HasItem(equipType, inventoryKey))
            {
                PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", () =>
                {

                });
                return;
            }

            if (inventoryStorage.IsEquipped(equipType, inventoryKey))
            {
                PopupUtil.ShowAlertPopupTextKey("Inventory.CannotSellEquippedItemPopup",
                () =>
                {
                });
                return;
            }

            Hashtable param = new Hashtable() {
                { "UID", ModelManager.Instance.UserDataStorage.UID },
                { "Type", (int)equipType},
                { "ItemIdx", Convert.ToInt64( inventoryKey ) },
                { "Ruby", OfflineManager.Instance.Ruby },
            };

            // The success lambda captures these two values as they were before the request.
            int prevMoney = ModelManager.Instance.UserDataStorage.Money;
            string prevType = ToApiString(equipType);

            PopupUtil.ShowLoadingOverlayPopupTextKey( "Inventory.SellLoading" );

            Telreto.FxR.Api.ApiManager.Instance.CallApi
            (
                "ReqItemSellProcessor",
                param,
                (datas) => OnSellSucceed(datas, prevMoney, prevType ),
                OnSellFailed
            );

        }

        /// <summary>
        /// Only Actor and Weapon map to API strings; any other type returns null.
        /// </summary>
        public static string ToApiString(InventoryStorage.EquipType equipType)
        {
            switch (equipType)
            {
                case InventoryStorage.EquipType.Actor:
                    return "character";
                case InventoryStorage.EquipType.Weapon:
                    return "weapon";
                default:
                    return null;
            }
        }
        #endregion

        #region TooltipFunction

        /// <summary>
        /// Unity treats a yielded float like null and resumes on the next frame, so the action runs
        /// one frame later. A null action is skipped.
        /// </summary>
        private IEnumerator DoAfter1Frame( Action action )
        {
            yield return 1f; 
            
            if( action != null ) {
                action();
            }
        }
        
        private IEnumerator OpenTutorial()
        {
            yield return 1f;
        }
        #endregion

    }
}
