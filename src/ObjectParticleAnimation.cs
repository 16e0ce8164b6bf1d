/*
 * When started, instantiates a particle prefab as a child of this object; the prefab is loaded by
 * animationName from the effect resources. Stopping or despawning destroys it. Starting is skipped
 * in low-spec mode when opted in, when PerformanceManager refuses the priority, or while the
 * target physics is following with disableWhenFollowing set. That same following check also blocks
 * stopping. Only one instance is tracked at a time, and CheckTimeLeft reports the longest particle
 * lifetime among its emitters.
 */
using UnityEngine;
using Telreto.FxR;

public class ObjectParticleAnimation : ObjectAnimation
{
    [SerializeField]
    private Transform particleToUse;
    private Transform currentlyUsingParticle;

    [SerializeField]
    private int priority;
    [SerializeField]
    protected bool disableWhenFollowing;
    [SerializeField]
    protected ObjectPhysics targetPhysics;
    [SerializeField]
    private bool isLowSpecificationAgree;

    [SerializeField]
    private Vector3 particleOffset = Vector3.zero;

    [SerializeField]
    private Vector3 size = new  Vector3(0.5f, 0.5f, 0.5f);
    
    [SerializeField]
    private bool shouldConsiderBoneAnimation;
    
    [SerializeField]
    private ObjectBoneSystem boneSystem;

    [SerializeField]
    private bool detachAfterCreation;
    
    private void OnDespawned()
    {
        this.StopAnimation();
    }

    public override void LoadResource(Telreto.FxR.SlotToActor slotToAtor)
    {
        if(isLowSpecificationAgree)
        {
            if(ModelManager.Instance.SettingStorage.IsLowsSecificationMode)
                return;
        }
        
        base.LoadResource(slotToAtor);
        if (animationName != string.Empty)
        {
            // The path is "Particle Ingame/" plus animationName; an empty name keeps the
            // serialized prefab.
            particleToUse = ResourceManager.Instance.LoadEffectResource("Particle Ingame/" + animationName);
        }
    }

    public override void StartAnimation()
    {
        if(isLowSpecificationAgree)
        {
            if(ModelManager.Instance.SettingStorage.IsLowsSecificationMode)
                return;
        }

        if(PerformanceManager.Instance != null)
        {
            if (PerformanceManager.Instance.CheckAvail(priority) == false)
                return;
        }
            
        if(disableWhenFollowing && targetPhysics != null && targetPhysics.IsFollowing)
            return;
        
        base.StartAnimation();

        // A still-active previous instance is destroyed first, so only one instance is tracked.
        if(currentlyUsingParticle != null)
        {
            if(currentlyUsingParticle.gameObject.activeSelf)
                StopAnimation();
        }

        if (particleToUse == null)
            return;

        currentlyUsingParticle = Instantiate(particleToUse) as Transform;
        if (currentlyUsingParticle != null)
        {
            currentlyUsingParticle.parent = transform;
            currentlyUsingParticle.localPosition = particleOffset;
            currentlyUsingParticle.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            // x keeps the size.x magnitude but takes the sign of this object's x scale, so a
            // mirrored owner mirrors the effect: x scale -2 with size.x 0.5 gives -0.5.
            currentlyUsingParticle.localScale = new Vector3(size.x * transform.localScale.x / Mathf.Abs(transform.localScale.x), size.y,  size.z);
        }
        
        if(shouldConsiderBoneAnimation && boneSystem != null)
        {
            // Lowers the effect by 0.5 in world y to match the knee pivot, which puts the bone
            // renderer at y = -0.5.
            if(boneSystem.ShouldChangePivotToKnee)
                currentlyUsingParticle.transform.position = new Vector3(currentlyUsingParticle.transform.position.x , currentlyUsingParticle.transform.position.y - 0.5f , currentlyUsingParticle.transform.position.z); 
        }

        // A detached instance is released: StopAnimation no longer destroys it, and CheckTimeLeft
        // returns 0.
        if(detachAfterCreation)
        {
            currentlyUsingParticle.transform.parent = null;
            currentlyUsingParticle = null;
        }
    }

    public override void StopAnimation()
    {
        if(disableWhenFollowing && targetPhysics != null && targetPhysics.IsFollowing)
        {
            return;
        }

        base.StopAnimation();
        if (currentlyUsingParticle != null)
        {
            Destroy(currentlyUsingParticle.gameObject);
            currentlyUsingParticle = null;
        }
    }

    public override float CheckTimeLeft()
    {
        base.CheckTimeLeft();
        
        if(currentlyUsingParticle == null)
        {
            return 0.0f;
        }
        
        // Returns the largest maxEnergy among the instance's ParticleEmitter children, so emitters
        // with 1.2 and 2.5 give 2.5; no emitters or no tracked instance give 0.
        var particleList = currentlyUsingParticle.GetComponentsInChildren<ParticleEmitter>(); 

        var returnTimer = float.MinValue;
        foreach(var particle in particleList)
        {
            returnTimer = Mathf.Max(returnTimer, particle.maxEnergy);
        }
        
        if(returnTimer != float.MinValue)
            return returnTimer;
        
        return 0.0f;
    }

}
