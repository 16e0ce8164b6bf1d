/*
 * Wraps an EasyMotion2D SpriteAnimation and SpriteRenderer for one actor. It builds named
 * sub-clips from a single base clip and applies per-slot settings: pivot, skin, weapon sprite
 * swaps and the master clip. It plays clips that fall back to the master clip and runs colour
 * effects through coroutines. Every public entry calls Init first, so each works whether or not
 * Start has run. LoadResources applies a slot only when its SlotModel differs from the last one
 * applied, and the values it stores feed PlayClip, ResetPivot and ApplySkin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telreto.FxR;
using EasyMotion2D;
using System.Collections;

public class ObjectBoneSystem : MonoBehaviour
{
    private Dictionary<string, SpriteAnimationState> stateCache = new Dictionary<string, SpriteAnimationState>();

    [SerializeField]
    private SpriteAnimation boneAnimation;
    [SerializeField]
    private SpriteRenderer boneRenderer;

    [SerializeField]
    private string originalAtlasName = string.Empty;
    [SerializeField]
    private string skinName = string.Empty;
    [SerializeField]
    private string masterAnimationLookupName = string.Empty;
    [SerializeField]
    private string masterAnimationName = string.Empty;

    /// <summary>
    /// Maps attached sprite names to weapon frame names; LoadResources rebuilds it and ApplySkin
    /// reads it.
    /// </summary>
    private Dictionary<string, string> replaceDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Fallback keys used when the slot has no Weapon/SkinNameList; each is added with an empty
    /// frame name.
    /// </summary>
    [SerializeField]
    private List<string> replaceDictionaryContentsWhenEmpty = new List<string>();

    /// <summary>
    /// When false, PlayClip and so PlayMasterClip do nothing; StopClip is not affected.
    /// </summary>
    private bool canChangePlaying = true;

    /// <summary>
    /// Last SlotModel applied; LoadResources compares against it to skip repeat loads.
    /// </summary>
    private SlotModel slotModelToUse;

    [SerializeField]
    private bool isDebug;

    private bool isInited;
    [SerializeField]
    private bool shouldIgnorePivotSettings;
    [SerializeField]
    private bool showWhenNotAlive;
    [SerializeField]
    private SpriteGroup weaponSpriteGroup;
    [SerializeField]
    private ObjectBoneAnimationItemList itemList;
    
    /// <summary>
    /// Set from the slot's Actor/Pivot value; when true, ResetPivot puts the renderer at y = -0.5
    /// instead of 0.
    /// </summary>
    private bool shouldChangePivotToKnee;
    
    public bool ShouldChangePivotToKnee 
    {
        get{
            return this.shouldChangePivotToKnee;
        }
    }
    
    public bool CanChangePlaying
    {
        get
        {
            return this.canChangePlaying;
        }
        set
        {
            this.canChangePlaying = value;
        }
    }
    
    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (isInited)
            return;

        // The flag is set before any work, so the setup below runs once even though every public
        // method calls Init.
        isInited = true;
        boneAnimation = GetComponentInChildren<SpriteAnimation>();
        boneAnimation.rotateClosestWhenCrossFade = true;
        // Automatic play is off and everything is stopped, so nothing plays until PlayClip or
        // PlayMasterClip picks a clip.
        boneAnimation.playAutomatically = false;
        boneAnimation.Stop();
        boneRenderer = GetComponentInChildren<SpriteRenderer>();
        // Clips must be added before any PlayClip call looks them up by name.
        BuildAnimation();
        StartCoroutine(FirstFrame());
    }

    /// <summary>
    /// Hides the renderer until the end of the first frame, then shows it again.
    /// </summary>
    IEnumerator FirstFrame()
    {
        boneRenderer.visible = false;
        boneRenderer.renderer.enabled = false;
        yield return new WaitForEndOfFrame();
        boneRenderer.visible = true;
        boneRenderer.renderer.enabled = true;
    }

    public void OnSpawned()
    {
        Init();
        // Unless showWhenNotAlive is set, the renderer is shown again and reset to opaque white,
        // undoing OnDespawned's hiding and any tint left by DoBlink, DoHitWhite or DoChangedAlpah.
        if (boneRenderer != null)
        {
            if(showWhenNotAlive == false)
            {
                boneRenderer.visible = true;
                boneRenderer.renderer.enabled = true;
                boneRenderer.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        // Reapplies the knee or zero pivot chosen by the last LoadResources.
        ResetPivot();
    }
    
    public void OnDespawned()
    {
        Init();
        if (boneAnimation != null)
        {
            boneAnimation.StopAll();
            boneAnimation.Stop();
        }

        // With showWhenNotAlive set, the renderer stays visible after despawn.
        if (boneRenderer != null)
        {
            if(showWhenNotAlive == false)
            {
                boneRenderer.visible = false;
                boneRenderer.renderer.enabled = false;
            }
        }
    }
    
    public void LoadResources(SlotToActor slotToActor)
    {
        Init();
        // Slot settings are reapplied only when the slot model changed; otherwise the else branch
        // only restarts the master clip.
        if (this.slotModelToUse != slotToActor.SlotModelToUse)
        {
            this.slotModelToUse = slotToActor.SlotModelToUse;
            if (slotToActor != null)
            {
                string resultString = null;
                
                // With shouldIgnorePivotSettings set, the knee flag keeps whatever value it had.
                if (shouldIgnorePivotSettings == false)
                {
                    resultString = slotToActor.GetDictionaryString("Actor/Pivot");
                    // A slot without "Actor/Pivot" gets the default pivot.
                    if (resultString != null && resultString.Equals("Knee"))
                        shouldChangePivotToKnee = true;
                    else
                        shouldChangePivotToKnee = false;
                }

                // A missing Actor/SkinName keeps the previous or serialized skinName.
                resultString = slotToActor.GetDictionaryString("Actor/SkinName");
                if (resultString != null)
                    this.skinName = resultString;

                Dictionary<string, string> d = slotToActor.GetDictionaryDictionary("Weapon/SkinNameList");
                if (d != null)
                {
                    // Cleared before copying so keys from an earlier slot don't linger;
                    // Dictionary.Add throws on a duplicate key, which can only happen with the
                    // fallback list.
                    this.replaceDictionary.Clear();
                    foreach (KeyValuePair<string, string> pair in d)
                    {
                        this.replaceDictionary.Add(pair.Key, pair.Value);
                    }
                }
                else
                {
                    this.replaceDictionary.Clear();
                    // Without a slot list, the serialized fallback keys are used.
                    foreach (var content in replaceDictionaryContentsWhenEmpty)
                    {
                        this.replaceDictionary.Add(content, string.Empty);
                    }
                }

                // masterAnimationLookupName is a key into the slot's data whose value, when
                // non-empty, names the master clip; otherwise the current master name is kept.
                resultString = slotToActor.GetDictionaryString(masterAnimationLookupName);
                if (resultString != null && resultString != string.Empty)
                {
                    masterAnimationName = resultString;
                }
                
                // The master clip starts before CalculateData and ApplySkin run.
                PlayMasterClip();
              
                boneAnimation.CalculateData();
                ApplySkin();
            }
        }
        else
        {
            Debug.Log("Aleady Applied Settings: " + transform.parent.name);
            PlayMasterClip();
        }
    }

    private void ApplySkin()
    {
        Init();

        // With no skin name, neither the weapon swaps nor the texture replacement are applied.
        if (skinName == string.Empty)
            return;

        if (this.boneAnimation != null)
        {
            //weapon
            var count = this.boneRenderer.GetAttachSpriteCount();
            // For each attached sprite, every replaceDictionary key equal to the sprite's name
            // selects the weapon frame named by its value. A found frame overrides the sprite and
            // forces it visible, and a missing one forces it hidden. For example, an entry
            // {"Weapon": "Sword"} with no frame named Sword hides the sprite named Weapon.
            for (int i = 0; i < count; i++)
            {
                var sprite = boneRenderer.GetSpriteTransform(i);
                foreach (var tmp in replaceDictionary)
                {
                    if(sprite != null)
                    {
                        if (sprite.name == tmp.Key)
                        {
                            var spriteFrame = weaponSpriteGroup.frames.FirstOrDefault(n => n.name == tmp.Value);
                            if(spriteFrame != null)
                            {
                                sprite.overrideSprite = spriteFrame;
                                sprite.useOverrideVisible = true;
                                sprite.overrideVisible = true;
                            }
                            else
                            {
                                sprite.useOverrideVisible = true;
                                sprite.overrideVisible = false;
                            }
                        }
                    }
                }
            }

            //personalcolor
            var personalTexture = ResourceManager.Instance.LoadSkinResource(skinName);
            // When a texture for the skin name loads, it is registered on the renderer as the
            // replacement for the texture loaded under originalAtlasName.
            if (personalTexture != null)
            {
                var originalTexture = ResourceManager.Instance.LoadSkinResource(originalAtlasName, true);
                this.boneRenderer.AddReplaceTexture(originalTexture, personalTexture);
            }
        }
    }

    private void BuildAnimation()
    {
        // Each item becomes a named clip over the base clip. Bounds of 0 and 0 mean the whole
        // clip, otherwise the start..end range is used. The item's wrap mode is then set on that
        // named state, which PlayClip and GetLengthOfClip read.
        foreach(var tmp in itemList.itemList)
        {
            if(tmp.animationStart == 0 && tmp.animationEnd == 0)
                this.boneAnimation.AddClip(boneAnimation.clip, tmp.animationName);
            else
                this.boneAnimation.AddClip(boneAnimation.clip, tmp.animationName, tmp.animationStart, tmp.animationEnd);

            this.boneAnimation[tmp.animationName].wrapMode = tmp.wrapMode;
        }
    }

    public void SetPivot(float yOffset)
    {
        // Only y takes yOffset; x and z come from this object's own localPosition, not from the
        // renderer's.
        this.boneRenderer.transform.localPosition = new Vector3(transform.localPosition.x, yOffset, transform.localPosition.z);
    }
    
    private void ResetPivot()
    {
        // Knee pivot lowers the renderer by 0.5; otherwise y is 0.
        if (shouldChangePivotToKnee)
            SetPivot(-0.5f);
        else
            SetPivot(0f);
    }
    
    public void DoBlink(float period, int times)
    {
        StartCoroutine(DoBlinkCoroutine(period, times));
    }

    /// <summary>
    /// In each of the times cycles the renderer is black for a fifth of period and white for the
    /// other four fifths. For example, period 1 and times 3 give 0.2 s black and 0.8 s white, three
    /// times, 3 s in all, ending white.
    /// </summary>
    IEnumerator DoBlinkCoroutine(float period, int times)
    {
        for (int i = 0; i < times; i++)
        {
            boneRenderer.color = new Color(0f, 0f, 0f, 1f);
            yield return new WaitForSeconds(period / 5.0f);

            boneRenderer.color = new Color(1f, 1f, 1f, 1f);
            yield return new WaitForSeconds(4 * period / 5.0f);
        }
    }

    public void DoHitWhite(float duration)
    {
        StartCoroutine(DoHitWhiteCoroutine(duration));
    }
    
    IEnumerator DoHitWhiteCoroutine(float duration)
    {
        // Colours the renderer black for duration seconds, then opaque white; any alpha set by
        // DoChangedAlpah is overwritten.
        boneRenderer.color = new Color(0f, 0f, 0f, 1f);
        yield return new WaitForSeconds(duration);
        boneRenderer.color = new Color(1f, 1f, 1f, 1f);
    }
    
    public void DoChangedAlpah(float value)
    {
        // RGB stays white, so this also clears any colour tint.
        boneRenderer.color = new Color(1f, 1f, 1f, value);
    }

    public void PlayMasterClip()
    {
        Init();
        PlayClip(masterAnimationName);
    }
    
    public void PlayClip(string name)
    {
        Init();
        // An empty name or a locked player leaves the current clip running.
        if (name == string.Empty)
            return;
        
        if(canChangePlaying == false)
                return;

        // The pivot is reset on every play, so an earlier SetPivot is overwritten; callers that
        // want another pivot must set it afterwards.
        ResetPivot();

        if (this.boneAnimation != null)
        {
            this.boneAnimation.StopAll();
            this.boneAnimation.Play(name);
            
            // Clips that neither loop nor clamp forever get the master clip queued, so a one-shot
            // returns to the master clip when it ends.
            if (boneAnimation[name].wrapMode != WrapMode.ClampForever && boneAnimation[name].wrapMode != WrapMode.Loop)
            {
                this.boneAnimation.PlayQueued(masterAnimationName);
            }
        }

    }

    public void StopClip(string name)
    {
        if (isDebug)
            Debug.Log(transform.parent.name + "," + name);

        Init();
        if (name == string.Empty)
            return;

        if(boneAnimation != null)
        {
            // Stopping any clip other than the master, when a master is set, falls back to playing
            // the master clip; stopping the master itself, or stopping with no master, leaves
            // nothing playing.
            if (name != masterAnimationName && masterAnimationName != string.Empty)
            {
                boneAnimation.StopAll();
                boneAnimation.Play(masterAnimationName);
            }
            else
                boneAnimation.StopAll();
        }
    }


    /// <summary>
    /// 반복되는 애니메이션은 -1.0f 리턴
    /// 그 외에는 클립 길이 리턴
    /// </summary>
    public float GetLengthOfClip(string name)
    {
        Init();

        if (boneAnimation != null)
        {
            // ClampForever also counts as repeating here; with no SpriteAnimation the result is
            // 1.0.
            if (boneAnimation[name].wrapMode == WrapMode.Loop || boneAnimation[name].wrapMode == WrapMode.ClampForever)
                return -1.0f;

            return boneAnimation[name].length;
        }
        else
            return 1.0f;
    }
}
