/*
 * Steers the owner toward the nearest non-dying actor on the OBJECT_WRAP layer in the actor pool,
 * accelerating it with a distance-dependent pull and capping its speed. A new target is searched
 * for only when none is held. The target is kept across applications until it is dying or
 * inactive, and Reset clears both it and the accumulated velocity. Each application advances the
 * position by one frame's worth of velocity.
 */
using UnityEngine;

public class ActionFollowEnemy : ActionBase
{
    private ObjectActorInteractive target;
    private Vector3 velocity = Vector3.zero;
    [SerializeField]
    private float gravityConstant = 30;
    [SerializeField]
    private float maxRange = 20;
    [SerializeField]
    private float maxSpeed = 10;

    public ActionFollowEnemy()
        : base()
    {
    }

    protected override void Init()
    {
        base.Init();
    }
	
    protected override void Reset()
    {
        base.Reset();

        velocity = Vector3.zero;
        target = null;
    }

    protected override void ProcessApplying()
    {
        FindNearestTarget();

        if (HeroController.Instance.FirstHero != null && target != null && ownerActor != null)
        {
            // A dying or inactive target is dropped, and this application ends early without
            // running the base sub-action, so the next application searches again.
            if (target.IsDying || !target.gameObject.activeInHierarchy || !target.gameObject.activeSelf)
            {
                target = null;
                return;
            }

            // When the target lies to the left, horizontal velocity is zeroed before the new pull
            // is added.
            if (target.transform.position.x < ownerActor.transform.position.x)
            {
                velocity = new Vector3(0, velocity.y, velocity.z);
            }
            Vector2 distVec = target.transform.position - ownerActor.transform.position;
            distVec = new Vector3(distVec.x, distVec.y, 0);
            float distance = distVec.magnitude;
            distVec = distVec.normalized;
            // Acceleration is gravityConstant divided by the distance to the target, so the pull
            // grows as the owner gets closer.
            if (distance > 0 && distance < maxRange)
            {
                // Example: gravityConstant 30 at distance 10 gives 3 units/s², adding 0.06 to
                // velocity on a 0.02 s frame.
                Vector2 accelaration = (gravityConstant / distance) * distVec;
                velocity += new Vector3(accelaration.x * Time.deltaTime, accelaration.y * Time.deltaTime, 0);
                // Speed is capped at maxSpeed, 10 by default, keeping the direction.
                if (velocity.magnitude > maxSpeed)
                {
                    velocity = velocity.normalized * maxSpeed;
                }
                ownerActor.transform.position += velocity * Time.deltaTime;
            }
        }

        base.ProcessApplying();
    }

    private void FindNearestTarget()
    {
        if (target == null && HeroController.Instance.FirstHero != null)
        {
            float minDist = float.MaxValue;
            SpawnPool sp = ObjectController.Instance.ActorPool;
            for (int index = 0; index < sp.Count; ++index)
            {
                // Distance is measured from the first hero, not the owner, using local positions.
                // Candidates must be on the OBJECT_WRAP layer, within maxRange, not dying, and at
                // a world x of zero or more.
                Vector3 distVec = HeroController.Instance.FirstHero.transform.localPosition - sp[index].transform.localPosition;
                distVec = new Vector3(distVec.x, distVec.y, 0);
                float dist = distVec.magnitude;
                if (sp[index].gameObject.layer == (int)PhysicsLayer.OBJECT_WRAP && dist < maxRange && !sp[index].GetComponentInChildren<ObjectActor>().IsDying)
                {
                    if (sp[index].transform.position.x >= 0 && minDist > dist)
                    {
                        target = sp[index].GetComponentInChildren<ObjectActorInteractive>();
                        minDist = dist;
                    }
                }
            }
        }
    }
}
