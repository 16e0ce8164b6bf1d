/*
 * Delays a sprite's appearance, then fades it in from alpha 0 and grows its Y scale from 0 back to
 * the scale captured at load, using HOTween. LoadResource records the full scale and then flattens
 * Y; StartAnimation waits for the delay in a coroutine before tweening. StopAnimation kills both
 * tweens and hides the sprite again.
 */
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Holoville.HOTween;
using UnityEngine;

public class ObjectAlphaSizeAnimation : ObjectSpriteSequenceAnimation
{
	[SerializeField]
	private float delay = 1f;
	
	// alpha
	[SerializeField]
    private float alphaDuration = 2f;
	
	[SerializeField]
	private EaseType alphaEase;
	
	// scale
	[SerializeField]
    private float motionDuration = 2f;
	
	[SerializeField]
	private EaseType motionEase = EaseType.EaseOutElastic;
	
	/// <summary>
	/// Scale the motion tween grows back to, taken from the sprite when resources load.
	/// </summary>
	private Vector3 originalScale = new Vector3();

	private ObjectAlphaSizeAnimation objectBone = null;

	protected void OnDespawned()
	{
		this.StopAnimation();
	}
	
	public override void LoadResource(Telreto.FxR.SlotToActor slotToActor)
	{
		base.LoadResource(slotToActor);
		// Y is zeroed just below, so a later reload would see 0 here; the check keeps the earlier
		// full scale instead of recording a flattened one.
		if (this.spriteToUse.transform.localScale.y != 0f)
		{
			this.originalScale = this.spriteToUse.transform.localScale;
		}
		this.spriteToUse.transform.localScale = new Vector3(this.spriteToUse.transform.localScale.x,0f,this.spriteToUse.transform.localScale.z);
	}

	public override void StartAnimation()
	{
		this.StartCoroutine(this.ReallyStartAnimationAfterDelay());
	}
	
	private IEnumerator ReallyStartAnimationAfterDelay()
	{
		yield return new WaitForSeconds(this.delay);
		
		base.StartAnimation();
		
	    // The tween is skipped when the setting exists and its value equals checkSettingIfNot; it
	    // runs when no setting was resolved.
	    if (this.globalSettingBoolCarrier != null
	            && ((this.globalSettingBoolCarrier.value == false && this.checkSettingIfNot == false)
			     || (this.globalSettingBoolCarrier.value == true && this.checkSettingIfNot == true)))
		{
			// when setting is off
		}
		else
		{
			// Killing existing tweens first stops an earlier run from fighting the new one over
			// color and scale.
			HOTween.Kill(this.spriteToUse);
			HOTween.Kill(this.spriteToUse.transform);
			
			this.spriteToUse.color = new Color(this.spriteToUse.color.r, this.spriteToUse.color.g, this.spriteToUse.color.b, 0f);
			this.spriteToUse.transform.localScale = new Vector3(this.spriteToUse.transform.localScale.x, 0f, this.spriteToUse.transform.localScale.z);
			
			HOTween.To(this.spriteToUse,alphaDuration, new TweenParms().Prop("color", new Color(this.spriteToUse.color.r, this.spriteToUse.color.g, this.spriteToUse.color.b, 1f)).Ease(this.alphaEase));
	        HOTween.To(this.spriteToUse.transform, motionDuration, new TweenParms().Prop("localScale", this.originalScale ).Ease(this.motionEase));
		}
	}
	
	public override void StopAnimation()
	{
		base.StopAnimation();
		
		// Leaves the sprite invisible and flat, which is the same state StartAnimation tweens
		// from.
		HOTween.Kill(this.spriteToUse);
		HOTween.Kill(this.spriteToUse.transform);
		this.spriteToUse.color = new Color(this.spriteToUse.color.r, this.spriteToUse.color.g, this.spriteToUse.color.b, 0f);
		this.spriteToUse.transform.localScale = new Vector3(this.spriteToUse.transform.localScale.x, 0f, this.spriteToUse.transform.localScale.z);
	}
}
