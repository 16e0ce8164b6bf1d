/*
 * Applies a picked-up item's effect and then kills the owner actor with DYING_ANYWAY. Rubies add
 * gold and, outside low-specification mode, show a ruby visual for 5 and 10. Every non-ruby item
 * is skipped while the hero is berserk. For most effects the effect is processed in any phase, and
 * the phase only decides whether the effect HUD or the ignored HUD appears.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionAddItem : ActionBase
{
	[SerializeField]
	private ItemToAdd itemToAdd;

	protected override void ProcessApplying ()
	{
		switch(this.itemToAdd) {
		case ItemToAdd.RUBY_1:
			// A single ruby gives 2 gold instead of 1 only when the party bonus is active and the
			// hero is berserk.
			if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.BerserkRubyBonus) && HeroController.Instance.HeroEffect.IsBerserk) {
				ScoreController.Instance.AddGold(2);
			} else {
				ScoreController.Instance.AddGold(1);
			}
			break;
		case ItemToAdd.RUBY_5:
			ScoreController.Instance.AddGold(5);
			if(!ModelManager.Instance.SettingStorage.IsLowsSecificationMode) {
				VisualizationController.Instance.ShowRubies(5);
			}
			break;
		case ItemToAdd.RUBY_10:
			ScoreController.Instance.AddGold(10);
			if(!ModelManager.Instance.SettingStorage.IsLowsSecificationMode) {
				VisualizationController.Instance.ShowRubies(10);
			}
			break;
		case ItemToAdd.BERSERK:
			// The effect is processed before the HUD check, so it applies in every phase; outside
			// PLAY only the ignored HUD is shown.
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessBerserk();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowBerserkerHUD();
				}
			}
			break;
		case ItemToAdd.MAGNET:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessMagnet();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowMagnetHUD();
				}
			}
			break;
		case ItemToAdd.RESURRECT:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				
				// Resurrection is also accepted during TELEPORT. The ignored HUD shows outside
				// PLAY and TELEPORT, or when the active hero count already equals the current
				// maximum, and ProcessResurrection is called in every case.
				if( (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT) ||
				   HeroController.Instance.ActiveHeroCount == HeroController.Instance.CurrentMaxHeroesCount) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowResurrectHUD();
				}
				HeroController.Instance.HeroEffect.ProcessResurrection(false);
			}
			break;
		case ItemToAdd.ATTACK_RAISE:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessAttackRaise();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowAttackRaiseHUD();
				}
			}
			break;
		case ItemToAdd.COOLTIME_DECREASE:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessCooltimeDecrease();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowCooltimeDecreaseHUD();
				}
			}
			break;
		case ItemToAdd.INVISIBLE:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessInvisible();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowInvisibleHUD();
				}
			}
			break;
		case ItemToAdd.TIME:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessTime();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowTimeHUD();
				}
			}
			break;
		case ItemToAdd.LIGHTNING:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				
				// Unlike the other effects, outside PLAY or while lightning is already active,
				// ProcessLightning is not called at all.
				if( PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY ||
				   HeroController.Instance.HeroEffect.IsLightning) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					HeroController.Instance.HeroEffect.ProcessLightning();
					VisualizationController.Instance.ShowLightningHUD();
				}
			}
			break;
		case ItemToAdd.CHANGED_POSITION:
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				HeroController.Instance.HeroEffect.ProcessChangedPosition();
				
				if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
					VisualizationController.Instance.ShowIgnoredHUD();
				} else {
					VisualizationController.Instance.ShowChangedPositionHUD();
				}
			}
			break;
		}
		
		// The item actor removes itself after applying, whether or not the effect was taken.
		if(this.ownerActor != null) {
			this.ownerActor.Die(EventTypeForAction.DYING_ANYWAY);
		}
		base.ProcessApplying();
	}
}
