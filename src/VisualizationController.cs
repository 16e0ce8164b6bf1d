/*
 * Runs the in-game heads-up display as a scene-wide singleton that other controllers reach through
 * Instance, which finds it by GameObject name. Start caches localized text patterns, chooses which
 * buttons and mode-specific labels appear, and then starts the fade, stage banner, party and quest
 * displays. Update polls ScoreController's ScoreModel every frame to refresh the counters. The
 * public Show/Set/Hide methods toggle objects, start coroutines that slide panels between two Y
 * positions with Mathf.Lerp, or run HOTween alpha fades that can end in HideInfo. The text
 * patterns are read in Start and again when the app resumes from a pause, so both lists must hold
 * the same keys.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using Telreto.FxR.GUI;
using UnityEngine;

/// <summary>
/// Every inspector-assigned reference is used without a null check in at least one method, so the
/// HUD prefab must wire all of the objects that those methods touch.
/// </summary>
public class VisualizationController : MonoBehaviour
{
    /// <summary>
    /// Unity runs this constructor before deserializing, so scene or prefab values replace these
    /// defaults. Each cached string stays empty until Start fills it from TextManager, which keeps
    /// early string.Format calls from receiving null.
    /// </summary>
    public VisualizationController()
    {
        this.ignoredString = string.Empty;
        this.comboString = string.Empty;
        this.magnetString = string.Empty;
        this.berserkString = string.Empty;
        this.resurrectString = string.Empty;
        this.rubiesString = string.Empty;
        this.coolString = string.Empty;
        this.attackRaiseString = string.Empty;
        this.cooltimeDecreaseString = string.Empty;
        this.invisibleString = string.Empty;
        this.addTimeString = string.Empty;
        this.lightningString = string.Empty;
        this.oneTurnKillString = string.Empty;
        this.evadeString = string.Empty;
        this.changedPositionString = string.Empty;
        this.teleportShowTime = 3f;
        this.teleportHideY = -400f;
        this.teleportShowY = -250f;
        this.alertShowTime = 2f;
        this.alertHideY = 80f;
    }

    /// <summary>
    /// The lookup is lazy and is cached in the static field. It returns null when no object with
    /// lookupName exists in the scene, so callers that run before this object loads, or after it is
    /// destroyed, must handle null.
    /// </summary>
    public static VisualizationController Instance
    {
        get
        {
            if (VisualizationController.instance == null)
            {
                // This works because Awake renames the host GameObject to lookupName. Find cannot
                // see inactive objects, so this also returns null while the HUD object is
                // disabled.
                GameObject gameObject = GameObject.Find(VisualizationController.lookupName);
                if (gameObject == null)
                    return null;
                // The component found is cached, so later calls skip the scene search until
                // OnDestroy clears it.
                VisualizationController.instance = gameObject.GetComponent<VisualizationController>();
                return VisualizationController.instance;
            }
            else
                return VisualizationController.instance;
        }
    }

    /// <summary>
    /// Renaming here lets the static Instance getter find this object by name whatever the prefab
    /// was called.
    /// </summary>
    private void Awake() { gameObject.name = VisualizationController.lookupName; }

    /// <summary>
    /// Kills HOTween tweens that target labels owned by this object, so no tween keeps writing
    /// alpha or color to a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (missionInfoLabel != null)
        {
            HOTween.Kill(missionInfoLabel);
        }
        if (tipInfoLabel != null)
        {
            HOTween.Kill(tipInfoLabel);
        }
        if (partyNameLabel != null)
        {
            HOTween.Kill(partyNameLabel);
        }
        if (partyEffectLabel != null)
        {
            HOTween.Kill(partyEffectLabel);
        }
        if (shadeSpriteHit != null)
        {
            HOTween.Kill(shadeSpriteHit);
        }
        // Clearing the static cache makes the next scene's controller get looked up fresh, and
        // stops Instance from handing out this destroyed one.
        VisualizationController.instance = null;
    }

    /// <summary>
    /// Reports false when no fade component is assigned, so callers can poll this without a null
    /// check.
    /// </summary>
    public bool IsFadeWorking
    {
        get
        {
            if (this.fade != null)
                return this.fade.IsWorking;
            return false;
        }
    }

    /// <summary>
    /// True only while the fade component exists and reports itself blacked out.
    /// </summary>
    public bool IsFadeHidingScreen
    {
        get
        {
            if (this.fade != null && this.fade.IsBlacked)
                return true;
            return false;
        }
    }

    //Member Function  
    private void Start()
    {
        // The pause overlay starts hidden. ShowPauseMenu toggles it later together with the pause
        // shade.
        if (pauseRoot != null)
        {
            pauseRoot.SetActive(false);
        }
        // The item controller gets its Init call before any HUD popups are shown.
        this.itemController.Init(null);

        // These are format patterns and labels read once from TextManager. comboString later
        // receives the combo count in Update, and rubiesString receives the ruby count in
        // ShowRubies.
        this.comboString = Telreto.FxR.TextManager.Instance["Ingame.Combo"];
        this.ignoredString = Telreto.FxR.TextManager.Instance["Ingame.Ignored"];
        this.magnetString = Telreto.FxR.TextManager.Instance["Ingame.Magnet"];
        this.berserkString = Telreto.FxR.TextManager.Instance["Ingame.Berserker"];
        this.resurrectString = Telreto.FxR.TextManager.Instance["Ingame.Resurrect"];
        this.rubiesString = Telreto.FxR.TextManager.Instance["Ingame.Rubies"];
        this.coolString = Telreto.FxR.TextManager.Instance["Ingame.Cooling"];
        this.addTimeString = Telreto.FxR.TextManager.Instance["Ingame.Time"];
        this.attackRaiseString = Telreto.FxR.TextManager.Instance["Ingame.AttackRaise"];
        this.cooltimeDecreaseString = Telreto.FxR.TextManager.Instance["Ingame.CooltimeDecrease"];
        this.invisibleString = Telreto.FxR.TextManager.Instance["Ingame.Invisible"];

        this.lightningString = Telreto.FxR.TextManager.Instance["Ingame.Lightning"];
        this.oneTurnKillString = Telreto.FxR.TextManager.Instance["Ingame.OneTurnKill"];
        this.evadeString = Telreto.FxR.TextManager.Instance["Ingame.Evade"];
        this.changedPositionString = Telreto.FxR.TextManager.Instance["Ingame.ChangedPosition"];

        this.normalTeleportButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.TeleportButton"];
        // The pattern receives the one-based best stage. For example, a stored BestStage of 4
        // shows 5 on the button.
        this.bestTeleportButtonLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.TeleportButton2"], Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.BestStage + 1);
        this.pauseButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.pause"];
        this.continueButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.continue"];

        // Hell mode swaps the normal target and stage counters for their hell-mode text labels.
        // Outside hell mode, only the hell target label is hidden here; Update handles the stage
        // labels.
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false)
        {
            this.targetHellModeLabel.gameObject.SetActive(false);
        }
        else
        {
            this.targetLabel.gameObject.SetActive(false);
            this.targetHellModeLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.KillsTarget"];
            this.stageHellLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.HellMode"];
        }

        // Stages past the first start with the jump and attack button sprites fully transparent.
        // Stage 0 keeps their inspector colors, so SetColorOf... can fade them step by step.
        if (ScoreController.Instance.ScoreModel.Stage != 0)
        {
            VisualizationController.Instance.SetJumpAndAttackButtonsTransparent();
        }

        // The berserk button appears only if at least one berserk item remains and berserk has not
        // been used yet in this run.
        if (Telreto.FxR.ModelManager.Instance.GamePlayStorage.BerserkItmeLeft > 0 && ScoreController.Instance.ScoreModel.BerserkUse == 0)
        {
            this.berserkButton.SetActive(true);
        }
        else
        {
            this.berserkButton.SetActive(false);
        }
        // Each call sets the price label and then either slides its teleport button in or parks it
        // below the screen.
        this.SetNormalTeleportButtonVisibility();
        this.SetBestTeleportButtonVisibility();

        // The fade-in runs first. The stage banner, tip and party labels then start their own
        // alpha fades under it.
        this.ShowFadeIn();
        this.ShowMissionInfoGUI();
        this.ShowPartyInfo();
        // This coroutine is started by name, not by IEnumerator, because Unity's
        // StopCoroutine(string) in HideQuestInfo can only stop coroutines that were started with
        // the string overload.
        this.StartCoroutine("ShowQuestInfo");

        // The frame-rate text shows only in development builds. Update calls FramePrint under the
        // same condition.
        if (Debug.isDebugBuild)
        {
            this.debugingPrintText.enabled = true;
        }
        else
        {
            this.debugingPrintText.enabled = false;
        }
    }

    /// <summary>
    /// Counters are polled every frame rather than pushed by events. Each label is optional and is
    /// skipped when it is unassigned.
    /// </summary>
    private void Update()
    {
        if (this.gemCountLabel != null)
        {
            this.gemCountLabel.IntValue = ScoreController.Instance.ScoreModel.Golds;
        }
        if (this.scoreLabel != null)
        {
            this.scoreLabel.IntValue = ScoreController.Instance.ScoreModel.Score;
        }
        if (this.distanceLabel != null)
        {
            // The distance is truncated toward zero for display, so 12.9 shows as 12.
            this.distanceLabel.IntValue = (int)ScoreController.Instance.ScoreModel.Distance;
        }
        if (this.comboLabel != null)
        {
            // The combo pattern receives the current combo count each frame. If the pattern is
            // still empty, the label shows nothing.
            this.comboLabel.Text = string.Format(this.comboString, ScoreController.Instance.ScoreModel.Combo);
        }
        // In hell mode the target counter is left alone, because Start hid it and shows the
        // hell-mode target text instead.
        if (this.targetLabel != null && Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false)
        {
            this.targetLabel.IntValue = ScoreController.Instance.ScoreModel.Target;
        }
        if (this.stageLabel != null && this.stageHellLabel != null)
        {
            if (Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false)
            {
                // Stage is zero-based in ScoreModel, so stage 0 is displayed as 1.
                this.stageLabel.IntValue = ScoreController.Instance.ScoreModel.Stage + 1;
                this.stageHellLabel.gameObject.SetActive(false);
            }
            else
            {
                this.stageLabel.gameObject.SetActive(false);
                this.stageHellLabel.gameObject.SetActive(true);
            }
        }

        // The frame-rate readout is refreshed only in development builds.
        if (Debug.isDebugBuild)
        {
            FramePrint();
        }
    }

    /// <summary>
    /// Averages the instantaneous frame rate over six frames before writing it. At a steady 60 fps,
    /// each frame adds 1/(1/60) = 60, and after six frames 360/6 shows "60".
    /// </summary>
    private void FramePrint()
    {
        // Time.deltaTime is scaled time, so this reading also changes when Time.timeScale changes.
        this.framePerSecond = 1f / Time.deltaTime;
        this.sumFrame = this.sumFrame + framePerSecond;
        this.curCount++;
        // The counter reaches 6 before the test passes, which is why six samples are averaged. The
        // sum and counter then restart for the next window.
        if (this.curCount > 5)
        {
            debugingPrintText.Text = ((int)(this.sumFrame / this.curCount)).ToString();
            this.curCount = 0;
            this.sumFrame = 0f;
        }
    }

    /// <summary>
    /// Each of these wrappers pairs one cached text pattern with its own top, bottom, outline and
    /// shadow colors from HUDController and shows it over the first hero.
    /// </summary>
    public void ShowIgnoredHUD()
    {
        this.ShowHUD(this.ignoredString, Telreto.FxR.GUI.HUDController.Instance.ignoredColorTop, Telreto.FxR.GUI.HUDController.Instance.ignoredColorBottom, Telreto.FxR.GUI.HUDController.Instance.ignoredColorOutline, Telreto.FxR.GUI.HUDController.Instance.ignoredColorShadow);
    }

    public void ShowMagnetHUD()
    {
        this.ShowHUD(this.magnetString, Telreto.FxR.GUI.HUDController.Instance.magnetColorTop, Telreto.FxR.GUI.HUDController.Instance.magnetColorBottom, Telreto.FxR.GUI.HUDController.Instance.magnetColorOutline, Telreto.FxR.GUI.HUDController.Instance.magnetColorShadow);
    }

    public void ShowBerserkerHUD()
    {
        this.ShowHUD(this.berserkString, Telreto.FxR.GUI.HUDController.Instance.berserkColorTop, Telreto.FxR.GUI.HUDController.Instance.berserkColorBottom, Telreto.FxR.GUI.HUDController.Instance.berserkColorOutline, Telreto.FxR.GUI.HUDController.Instance.berserkColorShadow);
    }

    public void ShowResurrectHUD()
    {
        this.ShowHUD(this.resurrectString, Telreto.FxR.GUI.HUDController.Instance.resurrectColorTop, Telreto.FxR.GUI.HUDController.Instance.resurrectColorBottom, Telreto.FxR.GUI.HUDController.Instance.resurrectColorOutline, Telreto.FxR.GUI.HUDController.Instance.resurrectColorShadow);
    }

    public void ShowAttackRaiseHUD()
    {
        this.ShowHUD(this.attackRaiseString, Telreto.FxR.GUI.HUDController.Instance.attackRaiseColorTop, Telreto.FxR.GUI.HUDController.Instance.attackRaiseColorBottom, Telreto.FxR.GUI.HUDController.Instance.attackRaiseColorOutline, Telreto.FxR.GUI.HUDController.Instance.attackRaiseColorShadow);
    }

    public void ShowCooltimeDecreaseHUD()
    {
        this.ShowHUD(this.cooltimeDecreaseString, Telreto.FxR.GUI.HUDController.Instance.cooltimeDecreaseColorTop, Telreto.FxR.GUI.HUDController.Instance.cooltimeDecreaseColorBottom, Telreto.FxR.GUI.HUDController.Instance.cooltimeDecreaseColorOutline, Telreto.FxR.GUI.HUDController.Instance.cooltimeDecreaseColorShadow);
    }

    public void ShowInvisibleHUD()
    {
        this.ShowHUD(this.invisibleString, Telreto.FxR.GUI.HUDController.Instance.invisibleColorTop, Telreto.FxR.GUI.HUDController.Instance.invisibleColorBottom, Telreto.FxR.GUI.HUDController.Instance.invisibleColorOutline, Telreto.FxR.GUI.HUDController.Instance.invisibleColorShadow);
    }

    public void ShowTimeHUD()
    {
        this.ShowHUD(this.addTimeString, Telreto.FxR.GUI.HUDController.Instance.timeColorTop, Telreto.FxR.GUI.HUDController.Instance.timeColorBottom, Telreto.FxR.GUI.HUDController.Instance.timeColorOutline, Telreto.FxR.GUI.HUDController.Instance.timeColorShadow);
    }

    public void ShowLightningHUD()
    {
        this.ShowHUD(this.lightningString, Telreto.FxR.GUI.HUDController.Instance.lightningColorTop, Telreto.FxR.GUI.HUDController.Instance.lightningColorBottom, Telreto.FxR.GUI.HUDController.Instance.lightningColorOutline, Telreto.FxR.GUI.HUDController.Instance.lightningColorShadow);
    }

    public void ShowOneTurnKillHUD()
    {
        this.ShowHUD(this.oneTurnKillString, Telreto.FxR.GUI.HUDController.Instance.onekillColorTop, Telreto.FxR.GUI.HUDController.Instance.OneTurnKillColorBottom, Telreto.FxR.GUI.HUDController.Instance.OneTurnKillColorOutline, Telreto.FxR.GUI.HUDController.Instance.OneTurnKillColorShadow);
    }

    public void ShowEvadeHUD()
    {
        this.ShowHUD(this.evadeString, Telreto.FxR.GUI.HUDController.Instance.EvadeColorTop, Telreto.FxR.GUI.HUDController.Instance.EvadeColorBottom, Telreto.FxR.GUI.HUDController.Instance.EvadeColorOutline, Telreto.FxR.GUI.HUDController.Instance.EvadeColorShadow);
    }

    public void ShowChangedPositionHUD()
    {
        this.ShowHUD(this.changedPositionString, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorTop, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorBottom, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorOutline, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorShadow);
    }

    /// <summary>
    /// Picks one of three color sets by ruby count: 1 uses ruby1, 5 uses ruby2 and 10 uses ruby3.
    /// </summary>
    public void ShowRubies(int count)
    {
        Color topColor = new Color();
        Color bottomColor = new Color();
        Color outlineColor = new Color();
        Color shadowColor = new Color();

        // Any other count keeps the default-constructed colors, whose components are all zero.
        if (count == 1)
        {
            topColor = Telreto.FxR.GUI.HUDController.Instance.ruby1ColorTop;
            bottomColor = Telreto.FxR.GUI.HUDController.Instance.ruby1ColorBottom;
            outlineColor = Telreto.FxR.GUI.HUDController.Instance.ruby1ColorOutline;
            shadowColor = Telreto.FxR.GUI.HUDController.Instance.ruby1ColorShadow;
        }
        else if (count == 5)
        {
            topColor = Telreto.FxR.GUI.HUDController.Instance.ruby2ColorTop;
            bottomColor = Telreto.FxR.GUI.HUDController.Instance.ruby2ColorBottom;
            outlineColor = Telreto.FxR.GUI.HUDController.Instance.ruby2ColorOutline;
            shadowColor = Telreto.FxR.GUI.HUDController.Instance.ruby2ColorShadow;
        }
        else if (count == 10)
        {
            topColor = Telreto.FxR.GUI.HUDController.Instance.ruby3ColorTop;
            bottomColor = Telreto.FxR.GUI.HUDController.Instance.ruby3ColorBottom;
            outlineColor = Telreto.FxR.GUI.HUDController.Instance.ruby3ColorOutline;
            shadowColor = Telreto.FxR.GUI.HUDController.Instance.ruby3ColorShadow;
        }

        // The count is formatted as a string into the rubies pattern. For example, count 5 fills
        // the pattern's placeholder with "5".
        this.ShowHUD(string.Format(this.rubiesString, count.ToString()), topColor, bottomColor, outlineColor, shadowColor);
    }

    /// <summary>
    /// Shows text with the base color set from HUDController.
    /// </summary>
    public void ShowHUD(string text)
    {
        this.ShowHUD(text, Telreto.FxR.GUI.HUDController.Instance.baseColorTop, Telreto.FxR.GUI.HUDController.Instance.baseColorBottom, Telreto.FxR.GUI.HUDController.Instance.baseColorShadow, Telreto.FxR.GUI.HUDController.Instance.baseColorShadow);
    }

    /// <summary>
    /// Nothing is shown while HeroController has no first hero. The popup is anchored to that
    /// hero's GameObject.
    /// </summary>
    public void ShowHUD(string text, Color topColor, Color bottomColor, Color outlineColor, Color shadowColor)
    {
        ObjectActorInteractive firstHero = HeroController.Instance.FirstHero;
        if (firstHero != null)
        {
            // The text passes through string.Format with no arguments, so doubled braces collapse
            // to single braces and a text containing a placeholder would throw. The popup is
            // offset 100 units up from the hero.
            Telreto.FxR.GUI.HUDController.Instance.ShowHUDText(firstHero.gameObject, string.Format(text), new Vector3(0f, 100f, 0f), 100f, 1f, topColor, bottomColor, outlineColor, shadowColor);
        }
    }

    /// <summary>
    /// Each call dims the jump button by multiplying RGB and alpha by 0.6, until alpha drops to 0.1
    /// or below, and then makes it fully transparent. Starting from alpha 1, five calls give 0.6,
    /// 0.36, 0.216, 0.1296 and about 0.078, and the sixth call zeroes it.
    /// </summary>
    public void SetColorOfJumpButton()
    {
        if (this.jumpButtonSprite != null)
        {
            // Above the cutoff the sprite is scaled again. At or below it, the color snaps to all
            // zero, so repeated calls stop changing it.
            if (this.jumpButtonSprite.color.a > 0.1f)
            {
                this.jumpButtonSprite.color = new Color(this.jumpButtonSprite.color.r * 0.6f, this.jumpButtonSprite.color.g * 0.6f, this.jumpButtonSprite.color.b * 0.6f, this.jumpButtonSprite.color.a * 0.6f);
            }
            else
            {
                this.jumpButtonSprite.color = new Color(0f, 0f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Same stepwise dimming as the jump button, applied to the attack button sprite.
    /// </summary>
    public void SetColorOfAttackButton()
    {
        if (this.attackButtonSprite != null)
        {
            if (this.attackButtonSprite.color.a > 0.1f)
            {
                this.attackButtonSprite.color = new Color(this.attackButtonSprite.color.r * 0.6f, this.attackButtonSprite.color.g * 0.6f, this.attackButtonSprite.color.b * 0.6f, this.attackButtonSprite.color.a * 0.6f);
            }
            else
            {
                this.attackButtonSprite.color = new Color(0f, 0f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Skips the stepwise dimming and zeroes both sprites at once. Start calls this for any stage
    /// other than 0.
    /// </summary>
    public void SetJumpAndAttackButtonsTransparent()
    {
        if (this.jumpButtonSprite != null)
        {
            this.jumpButtonSprite.color = new Color(0f, 0f, 0f, 0f);
        }

        if (this.attackButtonSprite != null)
        {
            this.attackButtonSprite.color = new Color(0f, 0f, 0f, 0f);
        }
    }

    /// <summary>
    /// The berserk button is deactivated rather than faded. Only Start turns it back on, and only
    /// when its conditions hold.
    /// </summary>
    public void SetBerserkButtonTransparent()
    {
        if (this.berserkButton != null)
        {
            this.berserkButton.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the normal teleport price and then decides whether the button slides in this time.
    /// </summary>
    public void SetNormalTeleportButtonVisibility()
    {
        if (this.normalTeleportPriceLabel != null)
        {
            this.normalTeleportPriceLabel.IntValue = ScoreController.Instance.MoneyForTeleport;
        }

        // A teleport price of int.MaxValue, the tutorial or hell mode each keep the button hidden.
        if (ScoreController.Instance.MoneyForTeleport != int.MaxValue &&
            !TutorialController.Instance.IsTutorial && Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false)
        {
            // The money needed covers the teleport price plus the money already spent this run.
            // For example, with 500 money, a price of 300 and 250 already used, 500 < 550, so the
            // button's collider is disabled and the InnerG variant is shown instead of Inner.
            if (Telreto.FxR.ModelManager.Instance.UserDataStorage.Money < ScoreController.Instance.MoneyForTeleport + ScoreController.Instance.ScoreModel.MoneyUse)
            {
                this.normalTeleportButton.collider.enabled = false;
                this.normalTeleportButtonInner.SetActive(false);
                this.normalTeleportButtonInnerG.SetActive(true);
            }
            else
            {
                this.normalTeleportButton.collider.enabled = true;
                this.normalTeleportButtonInner.SetActive(true);
                this.normalTeleportButtonInnerG.SetActive(false);
            }
            // The slide-in starts in both the affordable and the unaffordable case. Only the
            // collider and inner child differ.
            this.StartCoroutine(this.SetTeleportButtonVisibityCoroutine(this.normalTeleportButton));
        }
        else
        {
            // When the button is not offered, it is moved to teleportHideY and its Z is set to 0,
            // and no coroutine is started.
            this.normalTeleportButton.transform.localPosition = new Vector3(this.normalTeleportButton.transform.localPosition.x, this.teleportHideY, 0f);
        }
    }

    /// <summary>
    /// Same flow as the normal teleport button, but priced in OfflineManager's Crystal using
    /// MoneyForBestTeleport.
    /// </summary>
    public void SetBestTeleportButtonVisibility()
    {
        if (this.bestTeleportPriceLabel != null)
        {
            this.bestTeleportPriceLabel.IntValue = ScoreController.Instance.MoneyForBestTeleport;
        }

        // This is offered only at stage 0 or lower, only when the best recorded stage is higher
        // than the current stage, and never in the tutorial or hell mode. For example, stage 0
        // with BestStage 3 qualifies.
        if (ScoreController.Instance.ScoreModel.Stage < 1 && ScoreController.Instance.ScoreModel.Stage < Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.BestStage
            && !TutorialController.Instance.IsTutorial && Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false)
        {
            // Unlike the normal teleport check, this compares Crystal against the price alone,
            // without any amount already used.
            if (OfflineManager.Instance.Crystal < ScoreController.Instance.MoneyForBestTeleport)
            {
                this.bestTeleportButton.collider.enabled = false;
                this.bestTeleportButtonInner.SetActive(false);
                this.bestTeleportButtonInnerG.SetActive(true);
            }
            else
            {
                this.bestTeleportButton.collider.enabled = true;
                this.bestTeleportButtonInner.SetActive(true);
                this.bestTeleportButtonInnerG.SetActive(false);
            }

            this.StartCoroutine(this.SetTeleportButtonVisibityCoroutine(this.bestTeleportButton));
        }
        else
        {
            this.bestTeleportButton.transform.localPosition = new Vector3(this.bestTeleportButton.transform.localPosition.x, this.teleportHideY, 0f);
        }
    }

    /// <summary>
    /// Activates the button, waits one second of scaled time, slides it from teleportHideY to
    /// teleportShowY over 0.3 s, holds it for teleportShowTime, slides it back and deactivates it.
    /// With the defaults this takes about 1 + 0.3 + 3 + 0.3 = 4.6 s, moving between -400 and -250.
    /// </summary>
    private IEnumerator SetTeleportButtonVisibityCoroutine(GameObject button)
    {
        button.SetActive(true);
        // WaitForSeconds uses scaled time, so this delay does not advance while Time.timeScale is
        // 0.
        yield return new WaitForSeconds(1f);

        float passed = 0f;
        float duration = 0.3f;
        // The button is moved to the hidden Y before the slide, so it always starts from the same
        // place, with Z forced to 0.
        button.transform.localPosition = new Vector3(button.transform.localPosition.x, this.teleportHideY, 0);
        while (passed < duration)
        {
            button.transform.localPosition = new Vector3(button.transform.localPosition.x, Mathf.Lerp(this.teleportHideY, this.teleportShowY, passed / duration));
            passed += Time.deltaTime;
            yield return true;
        }
        button.transform.localPosition = new Vector3(button.transform.localPosition.x, this.teleportShowY);
        // Mathf.Lerp clamps its factor, so overshooting passed on the last frame cannot push the
        // button past teleportShowY. The line above also snaps it to the exact end value.
        yield return new WaitForSeconds(this.teleportShowTime);

        passed = 0f;
        while (passed < duration)
        {
            button.transform.localPosition = new Vector3(button.transform.localPosition.x, Mathf.Lerp(this.teleportShowY, this.teleportHideY, passed / duration));
            passed += Time.deltaTime;
            yield return true;
        }
        button.transform.localPosition = new Vector3(button.transform.localPosition.x, this.teleportHideY);
        // Ends hidden and inactive, so the next visibility call starts from a known state.
        button.SetActive(false);
    }

    /// <summary>
    /// A new alert is ignored while one is already on screen, so only the first alert of an
    /// overlapping pair is shown.
    /// </summary>
    public void SetAlertVisibility(Telreto.FxR.QuestContainer questContainer)
    {
        if (this.alertObject.activeSelf == false)
        {
            // A quest type equal to the enum's default value uses the MainAlertPopup2 title. Every
            // other type uses MainAlertPopup.
            if (questContainer.Type == default(Telreto.FxR.QuestType))
            {
                this.alertTitleLabel.Text = Telreto.FxR.TextManager.Instance["Main.MainAlertPopup2.Title"];
            }
            else
            {
                this.alertTitleLabel.Text = Telreto.FxR.TextManager.Instance["Main.MainAlertPopup.Title"];
            }
            this.alertDescriptionLabel.Text = questContainer.Description;

            this.StartCoroutine(this.SetAlertObjectVisibityCoroutine(this.alertObject));
        }
    }

    /// <summary>
    /// Like the teleport slide, but this plays a sound, keeps the object's own Z, needs no initial
    /// wait and holds for alertShowTime (2 s by default) between 0.3 s slides from alertHideY to
    /// alertShowY and back.
    /// </summary>
    private IEnumerator SetAlertObjectVisibityCoroutine(GameObject alertObj)
    {
        alertObj.SetActive(true);
        SoundController.Instance.PlayEffect("System/System_8");

        float passed = 0f;
        float duration = 0.3f;
        // Starts from alertHideY, which the constructor sets to 80. alertShowY has no constructor
        // default, so it comes from serialization or stays 0.
        alertObj.transform.localPosition = new Vector3(alertObj.transform.localPosition.x, this.alertHideY, alertObj.transform.localPosition.z);
        while (passed < duration)
        {
            alertObj.transform.localPosition = new Vector3(alertObj.transform.localPosition.x, Mathf.Lerp(this.alertHideY, this.alertShowY, passed / duration), alertObj.transform.localPosition.z);
            passed += Time.deltaTime;
            yield return 1;
        }
        alertObj.transform.localPosition = new Vector3(alertObj.transform.localPosition.x, this.alertShowY, alertObj.transform.localPosition.z);
        yield return new WaitForSeconds(this.alertShowTime);

        passed = 0f;
        while (passed < duration)
        {
            alertObj.transform.localPosition = new Vector3(alertObj.transform.localPosition.x, Mathf.Lerp(this.alertShowY, this.alertHideY, passed / duration), alertObj.transform.localPosition.z);
            passed += Time.deltaTime;
            yield return 1;
        }
        alertObj.transform.localPosition = new Vector3(alertObj.transform.localPosition.x, this.alertHideY, alertObj.transform.localPosition.z);
        alertObj.SetActive(false);
    }

    /// <summary>
    /// Stops every coroutine on PhaseController first, so no phase logic keeps running behind the
    /// popup. The game-over item view and its shade are then hidden before the popup is shown.
    /// </summary>
    public void ShowRevivalMoneyPopup()
    {
        // This stops all of PhaseController's coroutines, not one chosen coroutine.
        PhaseController.Instance.StopAllCoroutines();
        Instance.HideGameOverItem();
        this.revivalMoneyPopup.SetActive(true);
        this.revivalMoneyPopupTitle.Text = Telreto.FxR.TextManager.Instance["GameResult.RevivalMoneyPopup.Title"];
        this.revivalMoneyPopupDescription.Text = Telreto.FxR.TextManager.Instance["GameResult.RevivalMoneyPopup.Contents"];
    }

    public void HideRevivalMoneyPopup()
    {
        this.revivalMoneyPopup.SetActive(false);
    }

    /// <summary>
    /// Same sequence as the revival money popup, but it shows the store purchase-failure texts.
    /// </summary>
    public void ShowRevivalFailPayPopup()
    {
        PhaseController.Instance.StopAllCoroutines();
        Instance.HideGameOverItem();
        this.revivalFailPayPopup.SetActive(true);
        this.revivalFailPayPopupTitle.Text = Telreto.FxR.TextManager.Instance["Shop.ShopPurchaseFailInStore.Title"];
        this.revivalFailPayPopupDescription.Text = Telreto.FxR.TextManager.Instance["Shop.ShopPurchaseFailInStore.Contents"];
    }

    public void HideRevivalFailPayPopup()
    {
        this.revivalFailPayPopup.SetActive(false);
    }

    /// <summary>
    /// The pause shade and the pause root are toggled together. Either one may be unassigned.
    /// </summary>
    public void ShowPauseMenu(bool shoudShow)
    {
        if (this.shadeSpritePause != null)
        {
            this.shadeSpritePause.gameObject.SetActive(shoudShow);
        }

        if (this.pauseRoot != null)
        {            
            this.pauseRoot.SetActive(shoudShow);
        }
    }

    public void ShowRestart()
    {
        this.StartCoroutine(this.ShowRestartCoroutine());
    }

    /// <summary>
    /// Counts down 3, 2, 1, then shows the restart text and finally clears the label, one second
    /// apart each.
    /// </summary>
    private IEnumerator ShowRestartCoroutine()
    {
        if (this.restartCountLabel != null)
        {
            this.restartCountLabel.Text = "3";
        }
        // Real time is used here because WaitForSeconds would stall while Time.timeScale is 0, for
        // example while the game is paused.
        yield return StartCoroutine(this.WaitForRealTime(1f));
        if (this.restartCountLabel != null)
        {
            this.restartCountLabel.Text = "2";
        }
        yield return StartCoroutine(this.WaitForRealTime(1f));
        if (this.restartCountLabel != null)
        {
            this.restartCountLabel.Text = "1";
        }
        yield return StartCoroutine(this.WaitForRealTime(1f));
        if (this.restartCountLabel != null)
        {
            this.restartCountLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.Restart"];
        }
        yield return StartCoroutine(this.WaitForRealTime(1f));
        this.restartCountLabel.Text = string.Empty;
    }

    /// <summary>
    /// Waits until at least duration seconds of unscaled time pass, by adding the
    /// realtimeSinceStartup change seen on each frame. For example, frames 0.4 s apart make a 1 s
    /// wait end after the third frame, at 1.2 s.
    /// </summary>
    private IEnumerator WaitForRealTime(float duration)
    {
        float realTimePassed = 0f;
        float previousRealTime = Time.realtimeSinceStartup;
        while (realTimePassed < duration)
        {
            // The previous reading is refreshed each frame, so only the time since the last frame
            // is added.
            realTimePassed += Time.realtimeSinceStartup - previousRealTime;
            previousRealTime = Time.realtimeSinceStartup;
            yield return 1f;
        }
        yield break;
    }

    /// <summary>
    /// Passes duration and the button flag on to the item view's game-over mode, and shows the end
    /// shade.
    /// </summary>
    public void ShowGameOverItem(float duration, bool isEnableButton)
    {
        if (this.itemView != null)
        {
            this.itemView.SetGameOver(true, duration, isEnableButton);
        }

        if (this.shadeSpriteEnd != null)
        {
            this.shadeSpriteEnd.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves game-over mode by passing a duration of 1 and the button flag set to true, and hides
    /// the end shade.
    /// </summary>
    public void HideGameOverItem()
    {
        if (this.itemView != null)
        {
            this.itemView.SetGameOver(false, 1f, true);
        }

        if (this.shadeSpriteEnd != null)
        {
            this.shadeSpriteEnd.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the stage banner and tip, then fades them from alpha 1 to 0 over 3 s.
    /// </summary>
    public void ShowMissionInfoGUI()
    {
        // Kills any running fade on the four labels first, so an earlier tween cannot keep writing
        // alpha over this one.
        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyNameLabel);
        HOTween.Kill(partyEffectLabel);

        // Every five stages form one world. Stages 0–4 give 0 and show only the world name. Stage
        // 7 gives 1, and the name gets the suffix "2".
        int stage = ScoreController.Instance.ScoreModel.Stage / 5;

        if (stage == 0)
            this.missionInfoLabel.Text = Telreto.FxR.TextManager.Instance["World." + Telreto.FxR.ModelManager.Instance.GamePlayStorage.StageName];
        else
            this.missionInfoLabel.Text = Telreto.FxR.TextManager.Instance["World." + Telreto.FxR.ModelManager.Instance.GamePlayStorage.StageName] + (ScoreController.Instance.ScoreModel.Stage / 5 + 1).ToString();

        this.missionInfoLabel.gameObject.SetActive(true);
        this.missionInfoLabel.alpha = 1.0f;
        // The alpha target is boxed as an int here, where the other fades box a float.
        HOTween.To(this.missionInfoLabel, 3f, new TweenParms().Prop("alpha", (object)0).Ease(EaseType.EaseInOutQuad));

        this.tipInfoLabel.gameObject.SetActive(true);
        this.tipInfoLabel.alpha = 1.0f;
        HOTween.To(this.tipInfoLabel, 3f, new TweenParms().Prop("alpha", (object)0.0f).Ease(EaseType.EaseInOutQuad));

        // After stage 0, the tip shows the power-up text and the party labels are hidden. At stage
        // 0, the party labels fade as well.
        if (ScoreController.Instance.ScoreModel.Stage != 0)
        {
            this.tipInfoLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.PowerUp"];
            this.partyNameLabel.gameObject.SetActive(false);
            this.partyEffectLabel.gameObject.SetActive(false);
        }
        else
        {
            this.partyNameLabel.gameObject.SetActive(true);
            this.partyNameLabel.alpha = 1.0f;
            HOTween.To(this.partyNameLabel, 3f, new TweenParms().Prop("alpha", (object)0.0f).Ease(EaseType.EaseInOutQuad));

            this.partyEffectLabel.gameObject.SetActive(true);
            this.partyEffectLabel.alpha = 1.0f;
            // Only this last tween calls HideInfo, which deactivates all four labels. On later
            // stages the labels stay active at alpha 0.
            HOTween.To(this.partyEffectLabel, 3f, new TweenParms().Prop("alpha", (object)0.0f).Ease(EaseType.EaseInOutQuad).OnComplete(HideInfo));
        }
    }

    public void ShowStageUpInfoGUI()
    {
        ShowStageUpInfoGUI(false);
    }

    /// <summary>
    /// Replaces the banner with a single tip that fades over 5 s and then calls HideInfo.
    /// </summary>
    public void ShowStageUpInfoGUI(bool isBestStageTeleport)
    {
        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyEffectLabel);
        HOTween.Kill(partyNameLabel);

        // A cleared stage shows the portal text. Otherwise the teleport pattern receives either
        // the normal price or the best-stage price, depending on the flag.
        if (ScoreController.Instance.IsStageCleared)
        {
            this.tipInfoLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.Portal"];
        }
        else
        {
            if (isBestStageTeleport == false)
            {
                this.tipInfoLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.Teleport"], ScoreController.Instance.MoneyForTeleport);
            }
            else
            {
                this.tipInfoLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.Teleport2"], ScoreController.Instance.MoneyForBestTeleport);
            }
        }

        this.missionInfoLabel.gameObject.SetActive(false);
        this.partyEffectLabel.gameObject.SetActive(false);
        this.partyNameLabel.gameObject.SetActive(false);

        this.tipInfoLabel.gameObject.SetActive(true);
        this.tipInfoLabel.alpha = 1.0f;
        // This fade lasts longer than the 3 s banner fade, and its completion hides all four info
        // labels.
        HOTween.To(this.tipInfoLabel, 5f, new TweenParms().Prop("alpha", (object)0.0f).Ease(EaseType.EaseInOutQuad).OnComplete(HideInfo));
    }

    /// <summary>
    /// Used as a HOTween completion callback. It only deactivates the four info labels and leaves
    /// their alpha and text untouched.
    /// </summary>
    private void HideInfo()
    {
        this.missionInfoLabel.gameObject.SetActive(false);
        this.partyEffectLabel.gameObject.SetActive(false);
        this.partyNameLabel.gameObject.SetActive(false);
        this.tipInfoLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// value is the fraction of time used, and the slider shows the remaining fraction 1 - value.
    /// </summary>
    public void SetTimeProgress(float value)
    {
        this.timeSlider.Value = 1f - value;
        // When less than 20% remains, the warning starts. For example, value 0.85 gives 0.15, so
        // the sound plays and the icon tween starts.
        if (this.timeSlider.Value < 0.2f)
        {
            // The tween's enabled flag is the latch that makes the sound and tween start once per
            // crossing, not on every call.
            if (this.timeIconTween.enabled == false)
            {
                SoundController.Instance.PlayEffect("System/System_19");
                this.timeIconTween.enabled = true;
                this.timeIconTween.Call(string.Empty);
            }
        }
        else if (this.timeIconTween.enabled)
        {
            SoundController.Instance.StopEffect("System/System_19");
            this.timeIconTween.enabled = false;
            this.timeIconTween.KillHotweenAndReset();
        }
    }

    /// <summary>
    /// Empties the slider at once and then fills it over duration seconds.
    /// </summary>
    public void SetGaugeUpdateProgress(float duration)
    {
        this.timeSlider.Value = 0;

        this.StartCoroutine(this.SetGaugeUpdateProgressCoroutine(duration));
    }

    /// <summary>
    /// Fills the slider linearly from 0 to 1, then tells HellModeController that its start phase is
    /// complete.
    /// </summary>
    private IEnumerator SetGaugeUpdateProgressCoroutine(float duration)
    {
        float timePassed = 0f;
        // A duration of 0 or less skips the loop, so the slider is set to full and the phase is
        // marked complete before StartCoroutine returns.
        while (timePassed < duration)
        {
            timePassed += Time.deltaTime;
            this.timeSlider.Value = Mathf.Lerp(0f, 1f, timePassed / duration);
            yield return 1;
        }
        this.timeSlider.Value = 1f;

        // The hell-mode start phase advances only after the fill has finished.
        HellModeController.Instance.StartPhase = HellModeController.HellModeStartPhase.COMPLETE;
    }

    public void HideTimeProgress()
    {
        this.timeSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// When a quest is available, shows the long quest text with the arrow for five seconds of
    /// scaled time, then switches to the short text, box and check icon.
    /// </summary>
    private IEnumerator ShowQuestInfo()
    {
        if (QuestController.Instance.IsQuestAvail)
        {
            this.shortQuesetLabel.gameObject.SetActive(false);
            this.questLabel.gameObject.SetActive(true);
            this.arrowIcon.gameObject.SetActive(true);
            this.boxIcon.gameObject.SetActive(false);
            this.checkIcon.gameObject.SetActive(false);

            // HideQuestInfo can stop the coroutine during this wait, because Start launched it by
            // name.
            yield return new WaitForSeconds(5f);

            this.shortQuesetLabel.gameObject.SetActive(true);
            this.questLabel.gameObject.SetActive(false);
            this.arrowIcon.gameObject.SetActive(false);
            this.boxIcon.gameObject.SetActive(true);
            // The check icon reflects whatever SetCheckbox recorded while the long text was shown.
            this.checkIcon.gameObject.SetActive(this.isQuestCheckboxChecked);
        }
        else
        {
            this.HideQuestInfo();
        }
    }

    /// <summary>
    /// Only the short label's text changes here. The long label's presence is the guard.
    /// </summary>
    public void SetShortQuestText(string toShow, long current, long objective, bool isCompleted)
    {
        if (this.questLabel != null)
        {
            if (isCompleted)
            {
                this.shortQuesetLabel.Text = toShow + " " + Telreto.FxR.TextManager.Instance["Ingame.Quest.Completed"];
                SetCheckbox(true);
            }
            else
            {
                // Shows progress as "text current/objective". For example, current 3 and objective
                // 10 give "text 3/10".
                this.shortQuesetLabel.Text = toShow + " " + current + "/" + objective;
                SetCheckbox(false);
            }
        }
    }

    public void SetLongQuestText(string toShow)
    {
        this.questLabel.Text = toShow;
    }

    /// <summary>
    /// The flag is always stored. The icon is turned on only while the box is visible, and a false
    /// value does not hide an icon that is already shown.
    /// </summary>
    public void SetCheckbox(bool isChecked)
    {
        this.isQuestCheckboxChecked = isChecked;
        // If the box is still hidden, ShowQuestInfo applies the stored flag when it shows the box.
        if (this.boxIcon.gameObject.activeSelf && isQuestCheckboxChecked)
        {
            this.checkIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every quest element and stops the timed switch, so the coroutine cannot show them
    /// again afterwards.
    /// </summary>
    public void HideQuestInfo()
    {
        this.shortQuesetLabel.gameObject.SetActive(false);
        this.questLabel.gameObject.SetActive(false);
        this.arrowIcon.gameObject.SetActive(false);
        this.boxIcon.gameObject.SetActive(false);
        this.checkIcon.gameObject.SetActive(false);
        // The string overload matches the coroutine that Start started by name.
        StopCoroutine("ShowQuestInfo");
    }

    /// <summary>
    /// Activates both party labels and fills them from the activated party, or hides them again
    /// when no party is active.
    /// </summary>
    public void ShowPartyInfo()
    {
        partyNameLabel.gameObject.SetActive(true);
        partyEffectLabel.gameObject.SetActive(true);

        string toActivate = Telreto.FxR.ModelManager.Instance.PartyStorage.ActivatedPartyName;

        // A null or empty party name counts as no active party.
        if (toActivate != null && toActivate != string.Empty)
        {
            Telreto.FxR.PartyStorage.PartyModel toActivateType = Telreto.FxR.ModelManager.Instance.PartyStorage.PartyBonusDictionary[toActivate];
            SetPartyInfoTexts(toActivateType.PartyName, toActivateType.BonusType, toActivateType.Cycle, toActivateType.Plus, toActivateType.Multiplied);
        }
        else
        {
            HidePartyInfo();
        }
    }

    /// <summary>
    /// Builds the effect text from the localized bonus-type name plus a tier description chosen
    /// from the bonus value.
    /// </summary>
    private void SetPartyInfoTexts(string partyName, Telreto.FxR.PartyStorage.PartyBonusType type, float cycle, int plus, float multi)
    {
        string s = Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Name"] + " ";

        Color[] colors = { highLabelColor, middleLabelColor, lowLabelColor };

        // AttackBonus is tiered by its int plus value, PartyAttack by cycle, and the multiplier
        // types by multi. Any type not listed here gets the bare name with a trailing space.
        switch (type)
        {
            case Telreto.FxR.PartyStorage.PartyBonusType.AttackBonus:
                s += AddSuffix(type, plus, colors);
                break;
            case Telreto.FxR.PartyStorage.PartyBonusType.KillScoreBonus:
            case Telreto.FxR.PartyStorage.PartyBonusType.BerserkScoreBonus:
            case Telreto.FxR.PartyStorage.PartyBonusType.AttackRaise:
            case Telreto.FxR.PartyStorage.PartyBonusType.CriticalRaise:
            case Telreto.FxR.PartyStorage.PartyBonusType.RangeIncrease:
            case Telreto.FxR.PartyStorage.PartyBonusType.CooltimeDecrease:
            case Telreto.FxR.PartyStorage.PartyBonusType.GainExpensiveRuby:
                s += AddSuffix(type, multi, colors);
                break;
            case Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack:
                s += AddSuffix(type, cycle, colors);
                break;
        }

        this.partyNameLabel.Text = partyName;
        this.partyEffectLabel.Text = s;
    }

    /// <summary>
    /// Compares the boxed value against the High and Middle thresholds read from the text table. A
    /// value at or above High.Upper gives the High text, at or above Middle.Upper gives the Middle
    /// text, and anything lower gives the Low text.
    /// </summary>
    private string AddSuffix(Telreto.FxR.PartyStorage.PartyBonusType type, object number, Color[] colors)
    {
        if (number is float)
        {
            // Floats are parsed with the invariant culture, so a threshold written with a dot
            // parses the same under any device locale. For example, with thresholds of 1.5 and
            // 1.2, a multiplier of 1.3 picks the Middle text.
            if ((float)number >= float.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"], System.Globalization.CultureInfo.InvariantCulture))
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"]));
            else if ((float)number >= float.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"], System.Globalization.CultureInfo.InvariantCulture))
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"]));
            else
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"]));
        }
        else if (number is int)
        {
            // The int branch parses with the current culture and compares whole numbers against
            // the same High and Middle keys.
            if ((int)number >= int.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"]));
            else if ((int)number >= int.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"]));
            else
                return (StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"]));
        }
        // A value boxed as any other type gets no suffix.
        return string.Empty;
    }

    private void HidePartyInfo()
    {
        partyNameLabel.gameObject.SetActive(false);
        partyEffectLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Flashes the hit shade at half-gray and half alpha, and optionally fades it out over 0.5 s
    /// and then hides it.
    /// </summary>
    public void ShowHitWarningAnimation(bool hideAfterComplete)
    {
        // While a warning is showing, new calls are ignored. Without the auto-hide, the warning
        // stays until ShowHitWarning(false, ...) clears the flag.
        if (this.hitShowing)
        {
            return;
        }
        HOTween.Kill(this.shadeSpriteHit);
        // Any earlier fade on the shade is killed before the color is reset, so two tweens never
        // fight over it.
        this.ShowHitWarning(true, new Color(0.5f, 0.5f, 0.5f, 0.5f));
        if (hideAfterComplete)
        {
            HOTween.To(this.shadeSpriteHit, 0.5f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0f)).Ease(EaseType.EaseInOutQuad).OnComplete(delegate
            {
                if (hideAfterComplete)
                {
                    this.ShowHitWarning(false, new Color(0f, 0f, 0f, 0f));
                }
                return;
            }));
        }
    }

    /// <summary>
    /// Toggles the hit shade and sets its color only when showing. A hidden shade keeps its last
    /// color.
    /// </summary>
    public void ShowHitWarning(bool shouldShow, Color colorToUse)
    {
        if (this.shadeSpriteHit != null)
        {
            this.shadeSpriteHit.gameObject.SetActive(shouldShow);
            if (shouldShow)
            {
                this.shadeSpriteHit.color = colorToUse;
            }
        }
        // The flag follows shouldShow even when the sprite is unassigned, so the guard in
        // ShowHitWarningAnimation still works.
        this.hitShowing = shouldShow;
    }

    /// <summary>
    /// Each of these three wrappers passes its own fixed arguments to the fade component. The
    /// fade-in is started from Start.
    /// </summary>
    public void ShowFadeIn()
    {
        this.fade.ShowBlack(-1f, 1f, 3f);
    }

    public void ShowFadeOut()
    {
        this.fade.ShowBlack(0.5f, 0f, -1f);
    }

    public void ShowWhite()
    {
        this.fade.ShowWhite(-1f, 0f, 0.5f);
    }

    /// <summary>
    /// On resume, re-reads the same patterns and button labels as Start, so text that TextManager
    /// supplies after the pause replaces the cached copies. Any key added to Start belongs here
    /// too.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            this.comboString = Telreto.FxR.TextManager.Instance["Ingame.Combo"];
            this.ignoredString = Telreto.FxR.TextManager.Instance["Ingame.Ignored"];
            this.magnetString = Telreto.FxR.TextManager.Instance["Ingame.Magnet"];
            this.berserkString = Telreto.FxR.TextManager.Instance["Ingame.Berserker"];
            this.resurrectString = Telreto.FxR.TextManager.Instance["Ingame.Resurrect"];
            this.rubiesString = Telreto.FxR.TextManager.Instance["Ingame.Rubies"];
            this.coolString = Telreto.FxR.TextManager.Instance["Ingame.Cooling"];
            this.addTimeString = Telreto.FxR.TextManager.Instance["Ingame.Time"];
            this.attackRaiseString = Telreto.FxR.TextManager.Instance["Ingame.AttackRaise"];
            this.cooltimeDecreaseString = Telreto.FxR.TextManager.Instance["Ingame.CooltimeDecrease"];
            this.invisibleString = Telreto.FxR.TextManager.Instance["Ingame.Invisible"];

            this.lightningString = Telreto.FxR.TextManager.Instance["Ingame.Lightning"];
            this.oneTurnKillString = Telreto.FxR.TextManager.Instance["Ingame.OneTurnKill"];
            this.evadeString = Telreto.FxR.TextManager.Instance["Ingame.Evade"];
            this.changedPositionString = Telreto.FxR.TextManager.Instance["Ingame.ChangedPosition"];

            this.normalTeleportButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.TeleportButton"];
            this.bestTeleportButtonLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.TeleportButton2"], Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.BestStage + 1);
            this.pauseButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.pause"];
            this.continueButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.continue"];
        }
    }

    /// <summary>
    /// The processing title is set only when showing. Hiding just deactivates the popup.
    /// </summary>
    public void ShowRevivalProcessingPopup(bool show)
    {
        if (show)
            this.revivalPayProcessingPopupTitle.Text = Telreto.FxR.TextManager.Instance["Shop.ShopPurchaseProcessing"];
        
        this.revivalPayProcessingPopup.SetActive(show);
    }

    //Field
    protected static string lookupName = "VisualizationController";

    /// <summary>
    /// This cache is filled by the Instance getter and cleared in OnDestroy.
    /// </summary>
    private static VisualizationController instance;

    /// <summary>
    /// The cached localized patterns below are filled in Start and refreshed on resume. Each empty
    /// default stands until then.
    /// </summary>
    private string ignoredString;

    private string comboString;

    private string magnetString;

    private string berserkString;

    private string resurrectString;

    /// <summary>
    /// This pattern expects the ruby count in its first placeholder.
    /// </summary>
    private string rubiesString;

    private string coolString;

    private string attackRaiseString;

    private string cooltimeDecreaseString;

    private string invisibleString;

    private string addTimeString;

    private string lightningString;

    private string oneTurnKillString;

    private string evadeString;

    private string changedPositionString;

    [SerializeField]
    private Telreto.FxR.EnemySpawner enemySpawner;

    /// <summary>
    /// Both fade-status properties and the three fade methods use this component.
    /// </summary>
    [SerializeField]
    private Telreto.FxR.GUI.InGameFade fade;

    [SerializeField]
    private Telreto.FxR.GUI.Fade effectFade;

    [SerializeField]
    private GameObject pauseRoot;

    [SerializeField]
    private EasyFontTextMesh pauseButtonLabel;

    [SerializeField]
    private EasyFontTextMesh continueButtonLabel;

    [SerializeField]
    private tk2dSlicedSprite shadeSpritePause;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteHit;

    /// <summary>
    /// This is the latch that blocks overlapping hit warnings. Only ShowHitWarning sets it.
    /// </summary>
    private bool hitShowing;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteDanger;

    private bool dangerShowing;

    private bool dangerTextShowing;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteEnd;
    
	[SerializeField]
	private GameObject fadeRoot;
    [SerializeField]
    private EasyFontTextMesh missionInfoLabel;

    [SerializeField]
    private EasyFontTextMesh tipInfoLabel;

    [SerializeField]
    private ItemController itemController;

    [SerializeField]
    private ItemView itemView;

    [SerializeField]
    private tk2dSprite jumpButtonSprite;

    [SerializeField]
    private tk2dSprite attackButtonSprite;

    [SerializeField]
    private GameObject berserkButton;

    [SerializeField]
    private GameObject normalTeleportButton;

    [SerializeField]
    private GameObject bestTeleportButton;

    private int previousComboValue;

    [SerializeField]
    private EasyFontIntCache gemCountLabel;

    [SerializeField]
    private EasyFontIntCache scoreLabel;

    [SerializeField]
    private EasyFontIntCache targetLabel;

    [SerializeField]
    private EasyFontTextMesh targetHellModeLabel;

    [SerializeField]
    private EasyFontIntCache stageLabel;

    [SerializeField]
    private EasyFontTextMesh stageHellLabel;

    [SerializeField]
    private EasyFontIntCache distanceLabel;

    [SerializeField]
    private EasyFontTextMesh comboLabel;

    /// <summary>
    /// These price labels show the current teleport and best-teleport prices each time the
    /// visibility methods run.
    /// </summary>
    [SerializeField]
    private TextIntCache normalTeleportPriceLabel;

    [SerializeField]
    private TextIntCache bestTeleportPriceLabel;

    [SerializeField]
    private EasyFontTextMesh normalTeleportButtonLabel;

    [SerializeField]
    private EasyFontTextMesh bestTeleportButtonLabel;

    [SerializeField]
    private EasyFontTextMesh restartCountLabel;

    [SerializeField]
    private EasyFontTextMesh questLabel;

    [SerializeField]
    private EasyFontTextMesh shortQuesetLabel;

    [SerializeField]
    private EasyFontTextMesh partyNameLabel;

    [SerializeField]
    private EasyFontTextMesh partyEffectLabel;

    [SerializeField]
    private EasyFontTextMesh alertTitleLabel;

    [SerializeField]
    private EasyFontTextMesh alertDescriptionLabel;

    /// <summary>
    /// Each Inner object is the enabled look of its teleport button, and its InnerG sibling is
    /// shown instead when the player cannot pay.
    /// </summary>
    [SerializeField]
    private GameObject normalTeleportButtonInner;

    [SerializeField]
    private GameObject normalTeleportButtonInnerG;

    [SerializeField]
    private GameObject bestTeleportButtonInner;

    [SerializeField]
    private GameObject bestTeleportButtonInnerG;

    [SerializeField]
    private GameObject alertObject;

    /// <summary>
    /// These three colors are gathered into the array that SetPartyInfoTexts passes on to
    /// AddSuffix.
    /// </summary>
    [SerializeField]
    private Color highLabelColor;

    [SerializeField]
    private Color middleLabelColor;

    [SerializeField]
    private Color lowLabelColor;

    [SerializeField]
    private tk2dSprite swordIcon;

    [SerializeField]
    private tk2dSprite arrowIcon;

    [SerializeField]
    private tk2dSprite boxIcon;

    [SerializeField]
    private tk2dSprite checkIcon;

    [SerializeField]
    private tk2dSprite timeIcon;

    /// <summary>
    /// Shows the remaining time fraction, and during hell-mode startup it shows the fill gauge.
    /// </summary>
    [SerializeField]
    private tk2dUIProgressBar timeSlider;

    /// <summary>
    /// The warning tween's enabled flag doubles as the low-time latch in SetTimeProgress.
    /// </summary>
    [SerializeField]
    private TelretoTween timeIconTween;

    [SerializeField]
    private GameObject revivalMoneyPopup;

    [SerializeField]
    private EasyFontTextMesh revivalMoneyPopupTitle;

    [SerializeField]
    private EasyFontTextMesh revivalMoneyPopupDescription;

    [SerializeField]
    private GameObject revivalFailPayPopup;

    [SerializeField]
    private EasyFontTextMesh revivalFailPayPopupTitle;

    [SerializeField]
    private EasyFontTextMesh revivalFailPayPopupDescription;

    [SerializeField]
    private GameObject revivalPayProcessingPopup;

    [SerializeField]
    private EasyFontTextMesh revivalPayProcessingPopupTitle;

    [SerializeField]
    private EasyFontTextMesh debugingPrintText;

    /// <summary>
    /// Holds the last completion state that SetCheckbox received, so ShowQuestInfo can show the
    /// check after its delay.
    /// </summary>
    private bool isQuestCheckboxChecked;

    private bool isTeleportShowing;

    private float teleportShownPassed;

    /// <summary>
    /// This is the hold time between a teleport button's slide-in and slide-out, 3 s by default.
    /// </summary>
    [SerializeField]
    private float teleportShowTime;

    /// <summary>
    /// These Y positions are the two ends of the teleport slide, -400 hidden and -250 shown by
    /// default.
    /// </summary>
    [SerializeField]
    private float teleportHideY;

    [SerializeField]
    private float teleportShowY;

    [SerializeField]
    private float alertShowTime;

    /// <summary>
    /// This is the shown Y of the alert slide. It has no constructor default, unlike alertHideY.
    /// </summary>
    [SerializeField]
    private float alertShowY;

    [SerializeField]
    private float alertHideY;

    /// <summary>
    /// These fields hold the running sum and sample count for the six-frame frame-rate average,
    /// plus the last instantaneous reading.
    /// </summary>
    private float sumFrame;

    private int curCount;

    private float framePerSecond;
}
