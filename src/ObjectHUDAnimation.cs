/*
 * Feeds an owner actor's state to the HUD on hudCarrier. A gauge shows either the HP ratio or, for
 * the first hero only, attack cooldown progress. Floating texts show one-kill, clash and HP-change
 * messages through HUDController. The gauge is located one frame after spawn and dropped on
 * despawn, so Update skips gauge work until then. Init is lazy and guarded; Update and every Show
 * method call it, so localized texts and owner lookups exist before use.
 */
using System.Collections;
using UnityEngine;

using Telreto.FxR;
using Telreto.FxR.GUI;

public class ObjectHUDAnimation : MonoBehaviour
{
    private string criticalMessage = string.Empty;
    private string clashMessage = string.Empty;
    private string onekillMessage = string.Empty;

    [SerializeField]
    private ObjectActor owner;
    /// <summary>
    /// Null when owner is not an ObjectActorInteractive; Update compares it with HeroController's
    /// FirstHero.
    /// </summary>
    private ObjectActorInteractive ownerInteractive;
    private ActionAddAttackActor ownerAttackAction;

    [SerializeField]
    private HUDCarrier hudCarrier;
    private HUDGauge hudGauge;
    /// <summary>
    /// Last CurrentHP pushed to the gauge; reset to 0 on despawn so the next differing HP refreshes
    /// it.
    /// </summary>
    private float previousValue;
    [SerializeField]
    private HUDAnimationType animationType;

    private bool isInited;

    private void OnSpawned()
    {
        StartCoroutine(FindAfter1Tic());
    }

    private void OnDespawned()
    {
        hudGauge = null;
        previousValue = 0f;
    }

    IEnumerator FindAfter1Tic()
    {
        // Waits one frame before searching the carrier's HUD list.
        yield return 1;

        // Only the first HUDGauge in the list is used; if there is none, hudGauge stays null and
        // Update skips gauge work.
        HUD tmp = hudCarrier.HUDList.Find(n=>n is HUDGauge);
        if ( tmp != null )
        {
            hudGauge = tmp as HUDGauge;
        }
    }

    private void Update()
    {
        Init();
        
        if (hudGauge != null)
        {
            if (owner != null)
            {
                if(animationType == HUDAnimationType.HP)
                {
                    // The gauge is refreshed only when HP changed. HP 80 seen twice sends one
                    // SetValue, and HP 0 while previousValue is still 0 sends none.
                    if (previousValue != owner.CurrentHP)
                    {
                        hudGauge.SetValue(owner.HpLeftRatio);
                        previousValue = owner.CurrentHP;
                    }
                }
                else
                {
                    // Non-HP types show cooldown only for the first hero, with CoolCompleted
                    // clamped into 0..1; any other owner's gauge is held at 0.
                    if(HeroController.Instance.FirstHero == ownerInteractive)
                    {
                        hudGauge.SetValue(Mathf.Clamp01(ownerAttackAction.CoolCompleted));
                    }
                    else
                    {
                        hudGauge.SetValue(0f);
                    }
                }
            }
        }
    }

    public void Init()
    {
        if (isInited)
            return;

        isInited = true;

        criticalMessage = TextManager.Instance["Ingame.Critical"];
        clashMessage = TextManager.Instance["Ingame.Clash"];
        onekillMessage = TextManager.Instance["Ingame.Onekill"];

        ownerInteractive = owner as ObjectActorInteractive;
        ownerAttackAction = owner.GetComponentInChildren<ActionAddAttackActor>();
    }

    public void ShowOnekill(bool isAfterCritical)
    {
        Init();
        
        if (owner != null)
        {
            // A one-kill straight after a critical is placed higher, at 150 instead of 100.
            float yDistance = 100.0f;
            if (isAfterCritical)
                yDistance = 150.0f;
            
            HUDController.Instance.ShowHUDText(hudCarrier.gameObject, onekillMessage, new Vector3(0f, yDistance, 0f), 30.0f, 0.5f, HUDController.Instance.onekillColorTop, HUDController.Instance.onekillColorBottom, HUDController.Instance.onekillColorOutline, HUDController.Instance.onekillColorShadow);
        }
    }

    public void ShowClash()
    {
        Init();
        
        if (owner != null)
        {
            HUDController.Instance.ShowHUDText(hudCarrier.gameObject, clashMessage, new Vector3(0f, 100f, 0f), 30.0f, 0.5f, HUDController.Instance.clashColorTop, HUDController.Instance.clashColorBottom, HUDController.Instance.clashColorOutline, HUDController.Instance.clashColorShadow);
        }
    }

    public void ShowHPChange(int damage, bool isCritical)
    {
        Init();
        
        if(owner != null)
        {
            if (isCritical)
            {
                // The text is the negated damage followed by two spaces, so damage 25 shows "-25
                // ". Critical and normal hits differ only in colour set and in the last argument,
                // 3 versus 1.5.
                HUDController.Instance.ShowHUDText(hudCarrier.gameObject, (-1 * damage).ToString() + "  ", new Vector3(0f, 65f, 0f), 15f, 1f, HUDController.Instance.criticalColorTop, HUDController.Instance.criticalColorBottom, HUDController.Instance.criticalColorOutline, HUDController.Instance.criticalColorShadow, 3f);
            }
            else
            {
                HUDController.Instance.ShowHUDText(hudCarrier.gameObject, (-1 * damage).ToString() + "  ", new Vector3(0f, 65f, 0f), 15f, 1f, HUDController.Instance.hpChangeColorTop, HUDController.Instance.hpChangeColorBottom, HUDController.Instance.hpChangeColorOutline, HUDController.Instance.hpChangeColorShadow, 1.5f);
            }
        }
    }
}
