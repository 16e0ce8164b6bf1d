/*
 * Deals damage to a target actor on a configured layer when applied, rolling for a one-turn kill,
 * a critical hit or a normal hit. Base and critical damage are precomputed by the Damage setter or
 * LoadSettings, and the hit is scaled at apply time by vanguard and combo multipliers. Each actor
 * is hit at most once until Reset clears the list of actors already attacked, and the owner may
 * then die unless the action is penetrating.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ActionGiveDamage : ActionBase
{
    /// <summary>
    /// Resolved from targetLayerName once in Init; it keeps its default of 0 when the name is
    /// empty.
    /// </summary>
    private int targetLayer;
    [SerializeField]
    private string targetLayerName = string.Empty;
    [SerializeField]
    protected int damage = 0;
    private int originalDamage = 0;
    /// <summary>
    /// Damage used on a critical roll: three times the base damage, or six times with over-power
    /// critical.
    /// </summary>
    private int criticalDamage = 0;
    [SerializeField]
    private bool isVanguard;
    [SerializeField]
    private bool isComboDamageBonus;
    [SerializeField]
    private bool isOneTurnKill;
    [SerializeField]
    private bool isPenetrating;
    [SerializeField]
    private bool isSuperKnockBack;
    [SerializeField]
    private bool isRecycle;
    [SerializeField]
    private bool isOverPowerCritical;

    protected Vector2 knockBackDegree = new Vector2(0, 30);
    protected Vector2 superKnockBackDegree = new Vector2(5, 30);

    [SerializeField]
    protected List<string> strongerAgainstList = new List<string>();
    [SerializeField]
    protected List<NameIntPair> killBonusList = new List<NameIntPair>();
    /// <summary>
    /// Critical chance as a percentage, compared against a roll from 0 to 100.
    /// </summary>
    [SerializeField]
    private float critical = 50;
    private float originalCritical = 0;
    /// <summary>
    /// Actors already hit since the last Reset; each is skipped on later applications.
    /// </summary>
    private readonly List<ObjectActor> actorAttackedPreviously = new List<ObjectActor>();
    [SerializeField]
    private bool shouldDieAfterGivingDamage;

    public ActionGiveDamage()
        : base()
    {
    }

    #region properties

    public string TargetLayerName
    {
        get
        {
            return targetLayerName;
        }
    }

    /// <summary>
    /// isOverPowerCritical is read here, so it must be set before Damage for the six-times
    /// multiplier to take effect.
    /// </summary>
    public int Damage
    {
        set
        {
        	originalDamage = value;
			
			int superCriticalMultipier = 3;
			if (isOverPowerCritical)
			{
				superCriticalMultipier = 6;
			}
			
            if (HeroController.Instance.HeroEffect.IsAttackRaise)
            {
                // The cast truncates, so 10 × 0.15 = 1.5 adds only 1.
                originalDamage += (int)((float)originalDamage * HeroController.Instance.HeroEffect.AttackRaiseValue);
            }  
            // Example: a value of 10 with a hero attack raise of 0.2 becomes 12. With no party
            // bonus, damage is 12 and criticalDamage 36; with an attack bonus of 5 they are 17 and
            // 41. The party attack raise multiplier applies to damage only.
            if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.AttackRaise))
            {
                criticalDamage = originalDamage * superCriticalMultipier;
                damage = (int)(originalDamage * Telreto.FxR.ModelManager.Instance.PartyStorage.Multiplied(Telreto.FxR.PartyStorage.PartyBonusType.AttackRaise));
            }
            else if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.AttackBonus))
            {
                criticalDamage = originalDamage * superCriticalMultipier + Telreto.FxR.ModelManager.Instance.PartyStorage.Plus(Telreto.FxR.PartyStorage.PartyBonusType.AttackBonus);
                damage = originalDamage + Telreto.FxR.ModelManager.Instance.PartyStorage.Plus(Telreto.FxR.PartyStorage.PartyBonusType.AttackBonus);
            }
            else
            {
                criticalDamage = originalDamage * superCriticalMultipier;
                damage = originalDamage;
            }
        }
    }

    public bool IsVanguard
    {
        get
        {
            return isVanguard;
        }
        set
        {
            isVanguard = value;
        }
    }

    public bool IsComboDamageBonus
    {
        get
        {
            return isComboDamageBonus;
        }
        set
        {
            isComboDamageBonus = value;
        }
    }

    public bool IsOneTurnKill
    {
        get
        {
            return isOneTurnKill;
        }
        set
        {
            isOneTurnKill = value;
        }
    }

    public bool IsPenetrating
    {
        get
        {
            return isPenetrating;
        }
        set
        {
            isPenetrating = value;
        }
    }

    public bool IsSuperKnockBack
    {
        get
        {
            return isSuperKnockBack;
        }
        set
        {
            isSuperKnockBack = value;
        }
    }

    public bool IsRecycle
    {
        get
        {
            return isRecycle;
        }
        set
        {
            isRecycle = value;
        }
    }

    public List<string> StrongerAgainstList
    {
        get
        {
            return strongerAgainstList;
        }
        set
        {
            strongerAgainstList = value;
        }
    }

    public List<NameIntPair> KillBonusList
    {
        get
        {
            return killBonusList;
        }
        set
        {
            killBonusList = value;
        }
    }

    public bool IsOverPowerCritical
    {
        get
        {
            return isOverPowerCritical;
        }
        set
        {
            isOverPowerCritical = value;
        }
    }

    /// <summary>
    /// Stores the raw chance and applies the party critical-raise multiplier if that bonus is
    /// active; for example, 20 with a multiplier of 1.5 gives a 30 percent chance.
    /// </summary>
    public float Critical
    {
        get
        {
            return critical;
        }
        set
        {
            originalCritical = value;
            if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.CriticalRaise))
            {
                critical = originalCritical * Telreto.FxR.ModelManager.Instance.PartyStorage.Multiplied(Telreto.FxR.PartyStorage.PartyBonusType.CriticalRaise);
            }
            else
            {
                critical = originalCritical;
            }
        }
    }

    public bool ShouldDieAfterGivingDamage
    {
        get
        {
            return shouldDieAfterGivingDamage;
        }
        set
        {
            shouldDieAfterGivingDamage = value;
        }
    }

    #endregion properties

    /// <summary>
    /// Reads attack and critical straight from the slot settings, without the hero or party bonuses
    /// that the Damage and Critical setters apply. Convert.ToInt32 rounds the float to the nearest
    /// integer, with halves going to the even value. isOverPowerCritical must already be set for
    /// the right critical multiplier.
    /// </summary>
    public override void LoadSettings(Telreto.FxR.SlotToActor slotToActor)
    {
        if (slotToActor != null)
        {
            damage = Convert.ToInt32(slotToActor.GetDictionaryFloat("Actor/Attack"));
            criticalDamage = damage * (isOverPowerCritical ? 6 : 3);
            critical = slotToActor.GetDictionaryFloat("Actor/Critical");
        }
    }

    protected override void ProcessApplying()
    {
        // The target is recorded before the null and layer checks, so a target on the wrong layer
        // is never retried. A null target is recorded too, so later target-less applications
        // return here.
        if (actorAttackedPreviously.Contains(targetActor))
        {
            return;
        }

        actorAttackedPreviously.Add(targetActor);

        if (targetActor != null)
        {
            // A wrong-layer target ends the application before the owner can die or the base
            // sub-action runs.
            if (targetActor.gameObject.layer != targetLayer)
            {
                return;
            }

            float multipliedCombo = Multiply();

            Vector2 knockBackDegree = new Vector2();
            if (isSuperKnockBack)
            {
                knockBackDegree = superKnockBackDegree;
            }
            else
            {
                knockBackDegree = this.knockBackDegree;
            }

            // ignore effect
            float percent = UnityEngine.Random.value * 100;
            // With one-turn kill on, the first 5 points of the roll go to the kill. With critical
            // 50, a roll below 5 kills, 5 to 50 is critical, and the rest is normal. Outside the
            // PLAY phase the kill shows the ignored HUD.
            if (isOneTurnKill && percent < 5.0f)
            {
                targetActor.OnAttacked(-1, true, strongerAgainstList, killBonusList, knockBackDegree);

                if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
                {
                    VisualizationController.Instance.ShowIgnoredHUD();
                }
                else
                {
                    VisualizationController.Instance.ShowOneTurnKillHUD();
                }
            }
            else if (percent < critical)
            {
                targetActor.OnAttacked(criticalDamage * multipliedCombo, true, strongerAgainstList, killBonusList, knockBackDegree);
            }
            else
            {
                // Example: damage 12 with vanguard and a combo of 30 is passed as 12 × 1.5 × 1.1 =
                // 19.8.
                targetActor.OnAttacked(damage * multipliedCombo, false, strongerAgainstList, killBonusList, knockBackDegree);
            }
        }

        // A penetrating action keeps its owner alive even when shouldDieAfterGivingDamage is set.
        if (ownerActor != null && shouldDieAfterGivingDamage && !isPenetrating)
        {
            ownerActor.Die(EventTypeForAction.DYING_ATTACKED);
        }

        base.ProcessApplying();
    }

    /// <summary>
    /// Combines the vanguard factor of 1.5 with one combo tier, checked from the top with strict
    /// greater-than, so a combo of exactly 100 gets 1.2 and exactly 10 gets no bonus.
    /// </summary>
    private float Multiply()
    {
        float multply = 1;

        if (isVanguard)
        {
            multply *= 1.5f;
        }

        if (isComboDamageBonus)
        {
            int combo = ScoreController.Instance.ScoreModel.Combo;
            if (combo > 100)
            {
                multply *= 1.3f;
            }
            else if (combo > 50)
            {
                multply *= 1.2f;
            }
            else if (combo > 25)
            {
                multply *= 1.1f;
            }
            else if (combo > 10)
            {
                multply *= 1.05f;
            }
        }

        return multply;
    }

    protected override void Reset()
    {
        base.Reset();
        // Clearing after base.Reset lets actors hit in an earlier spawn be hit again.
        actorAttackedPreviously.Clear();
    }

    /// <summary>
    /// Resolves the target layer once, before base.Init sets isInited; the base Reset that
    /// base.Init triggers calls back into this Init, which then returns at the guard.
    /// </summary>
    protected override void Init()
    {
        if (isInited)
        {
            return;
        }

        if (targetLayerName != string.Empty)
        {
            targetLayer = LayerMask.NameToLayer(targetLayerName);
        }

        base.Init();
    }
}
