/*
 * While started, points the target transform along the projectile's velocity each frame, and turns
 * it to 270 degrees once the owner is dying.
 */
using UnityEngine;

/// <summary>
/// 투사체 방향 전환 전용.
/// </summary>
 
public class ObjectProjectileAnimation : ObjectAnimation
{
    [SerializeField]
    private bool isOn;
    [SerializeField]
    private ObjectPhysics physics;
    [SerializeField]
    private Transform target;

    /// <summary>
    /// Fills physics from the same GameObject when it was not assigned.
    /// </summary>
    protected override void SetRefs()
    {
        base.SetRefs();
        if(this.physics == null)
            this.physics = GetComponent<ObjectPhysics>();
    }

    public override void StartAnimation()
    {
        base.StartAnimation();
        isOn = true;
        // Rotation is zeroed on both start and stop, so no angle carries over.
        target.transform.localRotation = Quaternion.Euler(0, 0, 0);
        SetVisualDirection();
    }

    public override void StopAnimation()
    {
        base.StopAnimation();
        isOn = false;
        target.transform.localRotation = Quaternion.Euler(0, 0, 0);
        SetVisualDirection();
    }

    private void Update()
    {
        SetVisualDirection();
    }

    private void SetVisualDirection()
    {
        if(ownerActor != null)
        {
            if(ownerActor.IsDying == false)
            {
                if (isOn)
                {
                    // The angle is atan2(YSpeed, XSpeed) in degrees, clamped to -90..90. Speeds x
                    // 1, y 1 give 45, while x -1, y 0 give 180, which is clamped to 90.
                    target.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Clamp(Mathf.Atan2(physics.YSpeed, physics.XSpeed) * Mathf.Rad2Deg, -90.0f, 90.0f));
                }
            }
            else if(ownerActor.IsDying == true && isOn)
            {
                // While dying, the target is set to 270 only when this object's own z rotation
                // lies strictly between 0 and 180.
                if(transform.localRotation.eulerAngles.z > 0)
                {
                    if(transform.localRotation.eulerAngles.z < 180)
                    {
                        target.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
                    }
                }
            }
        }
    }
}
