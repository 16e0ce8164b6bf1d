/*
 * Tracks the hero party's temporary power-ups (berserk, magnet, attack raise, cooldown decrease,
 * invisibility, short invincibility, shield, ruby plus, lightning, explosion) and ends them on
 * time. Each ProcessX method checks the game phase, raises a flag, copies the duration into a
 * ...Used field and zeroes a ...Passed counter, then notifies HeroController and other singletons.
 * Update calls ProcessFinishingEffects every frame, which advances those counters and calls the
 * matching StopX once a counter exceeds its duration. Most entry points first call Init, which
 * runs once and registers one "Option_"-prefixed BoolCarrier per configured option name with
 * SettingController. ApplyHeroGlobalSettings resets those options and turns on the ones granted by
 * weapon, actor and party bonus lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class HeroEffect : MonoBehaviour {
  /// <summary>
  /// Values are bit flags tested by StopEffects. A composite member matches only when every one of
  /// its bits is present: STORE_MAGNET is 22 (2+4+16), so StopEffects(ATTACKRAISE |
  /// COOLTIMEDECREASE) = 6 does not stop the store magnet, because bit 16 is missing.
  /// </summary>
  public enum EffectType {
    MAGNET = 1,
    ATTACKRAISE = 2,
    COOLTIMEDECREASE = 4,
    INVISIBLE = 8,
    STORE_MAGNET = 2 + 4 + 16,
    STORE_SHIELD = 2 + 16 + 32,
    STORE_RUBY_PLUS = 64 + 32 + 4,
    
    /// <summary>
    /// Equals 15, covering the four timer-driven in-game effects; it lacks bits 16, 32 and 64, so
    /// no STORE_ composite matches it.
    /// </summary>
    IN_GAME_ALL = MAGNET + ATTACKRAISE + COOLTIMEDECREASE + INVISIBLE,
    /// <summary>
    /// Equals 127, which contains every bit used above, so all seven checks in StopEffects match.
    /// </summary>
    ALL = 1 + 2 + 4 + INVISIBLE + 16 + 32 + 64
  }

  protected bool isInited = false;
  
  /// <summary>
  /// Created in Start. Before Start runs, IsBerserk reads false and writes to it are ignored.
  /// </summary>
  SecureInt isBerserk;
  
  [SerializeField]
  float berserkDuration = 3.0f;
  /// <summary>
  /// Length of the current berserk run. It is -1 for an infinite run, and it may differ from
  /// berserkDuration, for example when it is doubled by the option or multiplied by 2.5 at game
  /// start.
  /// </summary>
  float berserkDurationUsed;
  /// <summary>
  /// Seconds elapsed in the current run. The value -1 marks an infinite run and keeps the timer
  /// branch in ProcessFinishingEffects from running.
  /// </summary>
  float berserkPassed;

  public bool IsBerserk
  {
    get {
      if (isBerserk == null)
        return false;
      return isBerserk.Value == 1;
    }
    set{
      if (isBerserk != null){
        if (value)
          isBerserk.Value = 1;
        else
          isBerserk.Value = 0;
      }
    }
  }
  public float BerserkDuration
  {
    get {return berserkDuration;}
  }

  /// <summary>
  /// Assigned only when globalOptionNamesToMange contains "Berserk". ProcessBerserk() and the
  /// berserk timer read its value.
  /// </summary>
  BoolCarrier berserkBoolCarrier;

  BoolCarrier magnetTimeBonus;
  BoolCarrier stageSales;
  BoolCarrier selfExplosion;
  BoolCarrier evade;
  [SerializeField]
  List<string> globalOptionNamesToMange = new List<string>();

  public bool IsStageSales
  {
    get {return stageSales.value;}
  }

  public bool IsSelfExplosion
  {
    get {return selfExplosion.value;}
  }

  public bool IsEvade
  {
    get {return evade.value;}
  }

  [SerializeField]
  bool isMiniInvincible;
  [SerializeField]
  float miniInivincibleDuration = 1.0f;
  /// <summary>
  /// Copied from miniInivincibleDuration on each start, so the inspector value can change between
  /// runs without affecting a running timer.
  /// </summary>
  float miniInvincibleDurationUsed;
  float miniInivinciblePassed;

  public bool IsMiniInvincible
  {
    get {return isMiniInvincible;}
  }

  SecureInt isMagnet;

  [SerializeField]
  float magnetDuration = 3.0f;
  float magnetDurationused;
  float magnetPassed;

  public bool IsMagnet
  {
    get {
      if (isMagnet == null)
        return false;
      return isMagnet.Value == 1;
    }
    set{
      if (isMagnet != null){
        if (value)
          isMagnet.Value = 1;
        else
          isMagnet.Value = 0;
      }
    }
  }
  [SerializeField]
  bool isAttackRaise = false;
  [SerializeField]
  float attackRaiseDuration = 3.0f;
  [SerializeField]
  float attackRaiseValue = 0.5f;
  float attackRaiseDurationused;
  float attackRaisePassed;

  public bool IsAttackRaise
  {
    get { return isAttackRaise; }
  }

  public float AttackRaiseValue
  {
    get { return attackRaiseValue; }
  }

  [SerializeField]
  bool isCooltimeDecrease = false;
  [SerializeField]
  float cooltimeDecreaseDuration = 3.0f;
  float cooltimeDecreaseDurationused;
  float cooltimeDecreasePassed;

  public bool IsCooltimeDecrease
  {
    get { return isCooltimeDecrease; }
  }

  [SerializeField]
  bool isInvisible = false;

  [SerializeField]
  float invisibleDuration = 3.0f;
  float invisibleDurationused;
  float invisiblePassed;

  public bool IsInvisible
  {
    get { return isInvisible; }
  }

  [SerializeField]
  bool isLightning;
  [SerializeField]
  bool isExplosion;
  [SerializeField]
  bool isStoreMagnet = false;
  [SerializeField]
  bool isRubyPlus = false;
  [SerializeField]
  float rubyPlusDuration = -1f;
  float rubyPlusDurationused;
  float rubyPlusPassed;

  [SerializeField]
  bool isShield = false;
  /// <summary>
  /// With -1 the shield is never timed out. It ends only through StopShield, ShieldBreak or
  /// StopEffects.
  /// </summary>
  [SerializeField]
  float shieldDuration = -1f;
  float shieldDurationused;
  float shieldPassed;

  [SerializeField]
  string berserkStartSound;
  [SerializeField]
  string berserkStopSound;
  [SerializeField]
  string shieldBreakSound;
  
  public bool IsLightning{
    get {return isLightning;}
  }
  public bool IsExplosion{
    get {return isExplosion;}
  }
  public bool IsStoreMagnet{
    get {return isStoreMagnet;}
  }
  public bool IsRubyPlus{
    get {return isRubyPlus;}
  }
  public bool IsShield{
    get {return isShield;}
  }

  /// <summary>
  /// Still true for the mini-invincibility window that StopBerserk opens, so protection continues
  /// briefly after berserk ends.
  /// </summary>
  public bool ShouldBeInvincible{
    get {return IsBerserk || isMiniInvincible;}
  }

  /// <summary>
  /// Guarded by isInited, so carriers are registered with SettingController only once even though
  /// nearly every public method calls Init.
  /// </summary>
  public void Init(){
    if(isInited)
      return;
    isInited = true;
    foreach(string option in globalOptionNamesToMange)
    {
      BoolCarrier bc = new BoolCarrier();
      bc.name = "Option_" + option;
      bc.value = false;
      SettingController.Instance.ListBoolCarrier.Add(bc);
      if(option == "Berserk")
        berserkBoolCarrier = bc;
      if(option == "MagnetTime")
        magnetTimeBonus = bc;
      if(option == "StageSale")
        stageSales = bc;
      if(option == "SelfExplosion")
        selfExplosion = bc;
      if(option == "Evade")
        evade = bc;
    }

  }
  void Start () {
    // SecureInt fields are created here rather than in Init, so IsBerserk and IsMagnet have no
    // effect until Start has run.
    isBerserk = new SecureInt(0);
    isMagnet = new SecureInt(0);
  }
  
  void Update () {
    isMagnet.Update();
    isBerserk.Update();
    ProcessFinishingEffects();
  }

  /// <summary>
  /// Awards 100 points when an item is used outside the PLAY phase. Callers invoke it before their
  /// own phase check, so such an item still gives a score instead of an effect.
  /// </summary>
  void IgnoredScore()
  {
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      ScoreController.Instance.AddScore(100);
  }

  /// <summary>
  /// Each timed block compares the elapsed time before adding this frame's deltaTime. An effect
  /// therefore stops on the first frame after its counter has passed its duration. After a Stop
  /// call clears the flag, the counter stops growing.
  /// </summary>
  void ProcessFinishingEffects(){
    
    
    if(IsBerserk && berserkPassed != -1f)
    {
      // Three cases. A duration that differs from the base duration stops after that duration. The
      // base duration stops after itself when the "Berserk" option is off and after twice itself
      // when the option is on. Example with base 3: ProcessBerserk(3) with the option on stops
      // after more than 6 s. ProcessBerserk(7.5) stops after 7.5 s whatever the option is.
      if((
        berserkDurationUsed < berserkPassed &&
        berserkDuration != berserkDurationUsed) ||
        (berserkDurationUsed < berserkPassed &&
        berserkBoolCarrier.value == false &&
        berserkDuration == berserkDurationUsed) ||
         (berserkDurationUsed * 2f < berserkPassed &&
        berserkBoolCarrier.value == true &&
        berserkDuration == berserkDurationUsed))
        StopBerserk();
      berserkPassed += Time.deltaTime;
    }
    if(IsMagnet)
    {
      if(magnetDurationused < magnetPassed)
        StopMagnet();
      magnetPassed += Time.deltaTime;
    }
    if(isAttackRaise)
    {
      if(attackRaiseDurationused < attackRaisePassed)
        StopAttackRaise();
      attackRaisePassed += Time.deltaTime;
    }
    if(isCooltimeDecrease)
    {
      if(cooltimeDecreaseDurationused < cooltimeDecreasePassed)
        StopCooltimeDecrease();
      cooltimeDecreasePassed += Time.deltaTime;
    }
    if(isInvisible)
    {
      if(invisibleDurationused < invisiblePassed)
        StopInvisible(true);
      invisiblePassed += Time.deltaTime;
    }
    if(isMiniInvincible)
    {
      // The extra isMiniInvincible test repeats the outer condition and does not change the
      // result.
      if(miniInvincibleDurationUsed < miniInivinciblePassed &&
        isMiniInvincible)
        StopMiniInvincible();
      miniInivinciblePassed += Time.deltaTime;
    }
    // Timed only when the inspector duration is not -1.
    if(isShield && shieldDuration != -1f)
    {
      if(shieldDurationused < shieldPassed)
        StopShield();
      shieldPassed += Time.deltaTime;
    }
    if(isRubyPlus && rubyPlusDuration != -1f)
    {
      if(rubyPlusDurationused < rubyPlusPassed)
        StopRubyPlus();
      rubyPlusPassed += Time.deltaTime;
    }
  }

  /// <summary>
  /// Doubles the base duration when the "Berserk" option carrier is set. Example: 3 s becomes 6 s.
  /// The timer's first case then ends the run at 6 s.
  /// </summary>
  public void ProcessBerserk()
  {
    Init();
    if(berserkBoolCarrier.value == true)
      ProcessBerserk(berserkDuration * 2);
    else
      ProcessBerserk(berserkDuration);
  }
  public void ProcessBerserk(float duration)
  {
    Init();
    IgnoredScore();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    // A run already in progress is not restarted or extended. An infinite request (-1) always goes
    // through and replaces a timed run.
    if(!IsBerserk || duration == -1f)
    {
      // Starting berserk clears magnet, attack raise, cooldown decrease and invisibility.
      // Invisibility ends through StopInvisible(false), so no mini invincibility follows.
      StopEffects(EffectType.IN_GAME_ALL);
      SoundController.Instance.PlayEffect(berserkStartSound);
      VisualizationController.Instance.ShowWhite();
      IsBerserk = true;
      HeroController.Instance.BroadcastEffect(EventTypeForAction.BERSERK_START);
      HeroController.Instance.SetBoneAnimationPlayNewClipRestriction(true);
      TileController.Instance.SetOnlyDecoNoHeightChange(true, true, duration);
      if(duration == -1f)
      {
        SpeedController.Instance.ProcessInfiniteBerserk();
        // Setting -1 here makes ProcessFinishingEffects skip berserk entirely until StopBerserkNow
        // overwrites the counter.
        berserkPassed = -1f;
      }
      else
      {
        SpeedController.Instance.ProcessBerserk(duration);
        berserkPassed = 0f;
      }
      berserkDurationUsed = duration;
    }
  }

  /// <summary>
  /// Does not reset berserkPassed. The next ProcessBerserk sets it again.
  /// </summary>
  public void StopBerserk()
  {
    Init();
    SoundController.Instance.PlayEffectIndependant(berserkStopSound);
    VisualizationController.Instance.ShowWhite();
    if(TileController.Instance.OnlyDecoNoHeightChange)
      TileController.Instance.SetOnlyDecoNoHeightChange(false, false, 0);
    IsBerserk = false;
    // Gives the heroes the short blinking invincibility right after berserk, which keeps
    // ShouldBeInvincible true a little longer.
    ProcessMiniInvincible();
    HeroController.Instance.BroadcastEffect(EventTypeForAction.BERSERK_END);
    HeroController.Instance.SetBoneAnimationPlayNewClipRestriction(false);
  }

  public void ProcessMagnet()
  {
    Init();
    IgnoredScore();
    // A running store magnet blocks the timed magnet completely.
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY ||
      isStoreMagnet)
      return;
    IsMagnet = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_START);
    BoolCarrier optionMagnet = SettingController.Instance.GetBoolCarrierWithName("Option_Magnet");
    if(optionMagnet != null)
      optionMagnet.value = true;
    // Picking up another magnet restarts the count from zero, which extends an active magnet.
    magnetPassed = 0;
    // The duration is only set when the "MagnetTime" carrier exists. Without it,
    // magnetDurationused keeps its previous value, 0 on the first use.
    if(magnetTimeBonus != null) 
    {
      if(magnetTimeBonus.value == true)
      {
        magnetDurationused = magnetDuration * 2;
      }
      else
        magnetDurationused = magnetDuration;
    }
  }

  public void StopMagnet()
  {
    Init();
    // While the store magnet runs, the timed magnet keeps its flag. The timer keeps calling this
    // method until StopStoreMagnet has run.
    if(isStoreMagnet)
      return;
    IsMagnet = false;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_END);
    BoolCarrier optionMagnet = SettingController.Instance.GetBoolCarrierWithName("Option_Magnet");
    if(optionMagnet != null)
      optionMagnet.value = false;
  }

  public void ProcessMiniInvincible()
  {
    Init();
    isMiniInvincible = true;
    miniInivinciblePassed = 0;
    miniInvincibleDurationUsed = miniInivincibleDuration;
    HeroController.Instance.BlinkHeroes(miniInivincibleDuration);
  }

  public void StopMiniInvincible()
  {
    Init();
    isMiniInvincible = false;
  }
  public void ProcessResurrection(bool isBoosterResurrection)
  {
    ProcessResurrection(isBoosterResurrection, true);
  }
  public void ProcessResurrection(bool isBoosterResurrection, bool isTypicalResurrection)
  {
    Init();
    
    // Resurrection is allowed during PLAY and TELEPORT only.
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY &&
      PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT)
      return;
    
    // A booster revives up to the original party size. Otherwise heroes are regenerated only when
    // some but not all heroes are alive. A full or empty party gets 100 points instead.
    if(isBoosterResurrection)
    {
      HeroController.Instance.GenerateResurrectingHeroes(true, isTypicalResurrection, HeroController.Instance.OriginalMaxHeroesCount);
    }
    else if(HeroController.Instance.ActiveHeroCount < HeroController.Instance.CurrentMaxHeroesCount &&
      HeroController.Instance.ActiveHeroCount > 0)
    {
      HeroController.Instance.GenerateResurrectingHeroes(false, true, HeroController.Instance.OriginalMaxHeroesCount);
    }
    else
      ScoreController.Instance.AddScore(100);

    // After a booster revival, the tile mode is switched on and immediately off again, but only
    // when it is not already on.
    if(TileController.Instance.OnlyDecoNoHeightChange == false && isBoosterResurrection)
    {
      TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0);
      TileController.Instance.SetOnlyDecoNoHeightChange(false, false, 0);
    }
  }

  // Weapons and items
  public void ApplyHeroGlobalSettings(ObjectActor actorPossesingWeapons)
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY &&
      PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT)
      return;
    
    // Every managed option is cleared first, so options granted by a previous actor do not carry
    // over before the new lists are applied.
    foreach(string option in globalOptionNamesToMange)
    {
      BoolCarrier boolCarrier = SettingController.Instance.GetBoolCarrierWithName("Option_" + option);
      if(boolCarrier != null)
      {
        boolCarrier.value = false;
      }
    }
    SlotToActor slotToActor = actorPossesingWeapons.GetComponent<SlotToActor>();
    if(slotToActor != null)
    {
      // Option names from the weapon list, the actor list and party bonuses are all turned on.
      // Names with no registered carrier are skipped.
      List<string> weaponOptionList = slotToActor.GetDictionaryList("Weapon/OptionList");
      if(weaponOptionList != null)
      {
        foreach(string option in weaponOptionList)
        {
          BoolCarrier boolCarrier = SettingController.Instance.GetBoolCarrierWithName("Option_" + option);
          if(boolCarrier != null)
          {
            boolCarrier.value = true;
          }
        }
      }
    
    
    List<string> decoOptionList = slotToActor.GetDictionaryList("Actor/OptionList");
    if(decoOptionList != null)
    {
      foreach(string option in decoOptionList)
      {
        BoolCarrier boolCarrier = SettingController.Instance.GetBoolCarrierWithName("Option_" + option);
        if(boolCarrier != null)
        {
          boolCarrier.value = true;
        }
      }
    }

      // Party bonuses are applied only when the actor has a SlotToActor component, as are both
      // option lists.
      LoadPartyBonusToGlobalSettings();
    }
  }

  void LoadPartyBonusToGlobalSettings(){
    // Maps AllBerserk to "Option_Berserk" and AllStep to "Option_Step", for activated party
    // bonuses only.
    PartyStorage.PartyBonusType[] globalTypes = {PartyStorage.PartyBonusType.AllBerserk, 
      PartyStorage.PartyBonusType.AllStep};
    
    foreach(PartyStorage.PartyBonusType type in globalTypes){
      string name = null;
    if(ModelManager.Instance.PartyStorage.IsActivatedParty(type))
      {
        switch(type)
        {
          case PartyStorage.PartyBonusType.AllBerserk:
          name = "Berserk";
          break;
          case PartyStorage.PartyBonusType.AllStep:
          name = "Step";
          break;
         
        }
        if(! string.IsNullOrEmpty(name))
        {
          BoolCarrier boolCarrier = 
            SettingController.Instance.GetBoolCarrierWithName("Option_" + name);
          if(boolCarrier != null)
          {
            boolCarrier.value = true;
          }
        }
      }
    }
  }

  /// <summary>
  /// Ends even an infinite run. With berserkPassed at MaxValue, durationUsed (-1 or any finite
  /// value) is smaller than it, and -1 differs from the base duration, so the first timer case
  /// calls StopBerserk on the next frame while IsBerserk is true.
  /// </summary>
  public void StopBerserkNow()
  {
    berserkPassed = float.MaxValue;
    SpeedController.Instance.ProcessStopBerserkNow();
  }

  public void ProcessAttackRaise()
  {
    Init();
    IgnoredScore();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    // Attack raise and cooldown decrease are mutually exclusive. Both are stopped first, which
    // broadcasts their END events even when neither was active.
    StopEffects(EffectType.ATTACKRAISE | EffectType.COOLTIMEDECREASE);
    isAttackRaise = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.ATTACK_RAISE_START);
    attackRaisePassed = 0;
    attackRaiseDurationused = attackRaiseDuration;
  }

  public void StopAttackRaise()
  {
    Init();
    isAttackRaise = false;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.ATTACK_RAISE_END);
  }

  public void ProcessCooltimeDecrease()
  {
    Init();
    IgnoredScore();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    StopEffects(EffectType.ATTACKRAISE | EffectType.COOLTIMEDECREASE);
    isCooltimeDecrease = true;
    HeroController.Instance.CooltimeDecreaseHeroes(true);
    HeroController.Instance.BroadcastEffect(EventTypeForAction.COOL_TIME_DECREASE_START);
    cooltimeDecreasePassed = 0;
    cooltimeDecreaseDurationused = cooltimeDecreaseDuration;
  }

  public void StopCooltimeDecrease()
  {
    Init();
    isCooltimeDecrease = false;
    HeroController.Instance.CooltimeDecreaseHeroes(false);
    HeroController.Instance.BroadcastEffect(EventTypeForAction.COOL_TIME_DECREASE_END);
  }

  public void ProcessInvisible()
  {
    Init();
    IgnoredScore();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    isInvisible = true;
    // Half alpha marks the heroes as invisible. StopInvisible restores full alpha.
    HeroController.Instance.ChangedAlphaHeroes(0.5f);
    invisiblePassed = 0;
    invisibleDurationused = invisibleDuration;
  }

  public void StopInvisible()
  {
    StopInvisible(false);
  }
  /// <summary>
  /// Only a timeout (true) grants mini invincibility. A manual stop, including through StopEffects,
  /// does not.
  /// </summary>
  public void StopInvisible(bool isTimeOver)
  {
    Init();
    isInvisible = false;
    if(isTimeOver)
      ProcessMiniInvincible();
    HeroController.Instance.ChangedAlphaHeroes(1);
  }

  public void ProcessTime()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    // Passes the negated party time item value to AddTime.
    ScoreController.Instance.AddTime(-ScoreController.Instance.PartyTimeItem);
    HeroController.Instance.BroadcastEffect(EventTypeForAction.EAT_TIME_ITEM);
  }

  /// <summary>
  /// Not timed. It stays on until StopStoreMagnet, and it shares the "Option_Magnet" carrier with
  /// the timed magnet, so stopping either one clears that carrier.
  /// </summary>
  public void ProcessStoreMagnet() // : from shop
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    isStoreMagnet = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_START);
    BoolCarrier optionMagnet = SettingController.Instance.GetBoolCarrierWithName("Option_Magnet");
    if(optionMagnet != null)
      optionMagnet.value = true;
  }

  public void StopStoreMagnet()
  {
    Init();
    isStoreMagnet = false;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_END);
    BoolCarrier optionMagnet = SettingController.Instance.GetBoolCarrierWithName("Option_Magnet");
    if(optionMagnet != null)
      optionMagnet.value = false;
  }

  public void ProcessShield()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    isShield = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_START);
  }

  public void StopShield()
  {
    isShield = false;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_END);
  }

  /// <summary>
  /// Unlike StopShield, this also plays a sound, sends SHIELD_BREAK after SHIELD_END and grants
  /// mini invincibility.
  /// </summary>
  public void ShieldBreak()
  {
    isShield = false;
    SoundController.Instance.PlayEffect(shieldBreakSound);
    HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_END);
    HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_BREAK);
    ProcessMiniInvincible();
  }

  public void ProcessRubyPlus()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    isRubyPlus = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.RUBY_PLUS_START);
  }

  public void StopRubyPlus()
  {
    isRubyPlus = false;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.RUBY_PLUS_END);
  }

  public void ProcessLightning()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    isLightning = true;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.LIGHTNING);
    // The string-based Stop/Start pair restarts the effect. A second lightning within 0.6 s
    // cancels the pending reset and spawns another actor.
    StopCoroutine("ShowLightningCoroutine");
    StartCoroutine("ShowLightningCoroutine");
  }
  public void StopLightning()
  {
    StopCoroutine("ShowLightningCoroutine");
    isLightning = false;
  }

  IEnumerator ShowLightningCoroutine()
  {
    ObjectActor actor = ObjectController.Instance.AddObjectActor("Global_Attack_Lightning");
    // The spawned actor is pushed 3 units further along z from its spawn position.
    actor.transform.position = new Vector3(actor.transform.position.x, 
      actor.transform.position.y, 
      actor.transform.position.z + 3);
    // isLightning stays true for 0.6 s of scaled time after the strike.
    yield return new WaitForSeconds(0.6f);
    isLightning = false;
  }

  public void ProcessExplosion()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    HeroController.Instance.BroadcastEffect(EventTypeForAction.EXPLOSION);
    isExplosion = true;
    // Same restart pattern as lightning: a repeated explosion restarts the 0.6 s window.
    StopCoroutine("ShowExplosionCoroutine");
    StartCoroutine("ShowExplosionCoroutine");
  }
  public void StopExplosion()
  {
    StopCoroutine("ShowExplosionCoroutine");
    isExplosion = false;
  }
  IEnumerator ShowExplosionCoroutine()
  {
    ObjectActor actor = ObjectController.Instance.AddObjectActor("Global_Attack_Explosion");
    if(actor == null)
      Debug.Log("attack prefab is null");
    actor.transform.position = new Vector3(actor.transform.position.x, 
      actor.transform.position.y, 
      actor.transform.position.z + 3);
    yield return new WaitForSeconds(0.6f);
    isExplosion = false;
  }
  
  public void ProcessChangedPosition()
  {
    Init();
    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
      return;
    HeroController.Instance.ChangedPositionHeroes(false);
  }

  
  public void StopEffects()
  {
    StopEffects(EffectType.ALL);
  }
  
  /// <summary>
  /// Unlike most methods here, this does not call Init. The Stop methods it calls do that where
  /// needed.
  /// </summary>
  public void StopEffects(EffectType effectType)
  {
    if((effectType & EffectType.MAGNET) == EffectType.MAGNET)
      StopMagnet();
    if((effectType & EffectType.ATTACKRAISE) == EffectType.ATTACKRAISE)
      StopAttackRaise();
    if((effectType & EffectType.COOLTIMEDECREASE) == EffectType.COOLTIMEDECREASE)
      StopCooltimeDecrease();
    if((effectType & EffectType.INVISIBLE) == EffectType.INVISIBLE)
      StopInvisible();
    if((effectType & EffectType.STORE_MAGNET) == EffectType.STORE_MAGNET)
      StopStoreMagnet();
    if((effectType & EffectType.STORE_SHIELD) == EffectType.STORE_SHIELD)
      StopShield();
    if((effectType & EffectType.STORE_RUBY_PLUS) == EffectType.STORE_RUBY_PLUS)
      StopRubyPlus();
  }
}
