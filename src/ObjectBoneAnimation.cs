/*
 * Drives the ObjectBoneSystem found under the owner actor. Starting plays the clip named by
 * animationName, and stopping hands playback back to that system's master clip. LoadResource must
 * run first, because the system reference is only resolved there.
 */
using UnityEngine;

public class ObjectBoneAnimation : ObjectAnimation
{
    private ObjectBoneSystem objectBone;

    [SerializeField]
    private bool shouldOverridePivot;

    public override void LoadResource(Telreto.FxR.SlotToActor slotToActor)
    {
        base.LoadResource(slotToActor);
        objectBone = ownerActor.GetComponentInChildren<ObjectBoneSystem> ();
    }

    public override void StartAnimation()
    {
        base.StartAnimation();
        if(objectBone != null)
        {
            objectBone.PlayClip(animationName);
            // SetPivot runs after PlayClip because PlayClip resets the pivot to knee or zero; in
            // this order the override's zero wins.
            if (shouldOverridePivot)
                objectBone.SetPivot(0.0f);
        }
    }

    public override void StopAnimation()
    {
        base.StopAnimation();
        if(objectBone != null)
        {
            objectBone.StopClip(animationName);
        }
    }
}
