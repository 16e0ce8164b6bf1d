/*
 * When started, flashes the assigned bone system through DoHitWhite for duration seconds;
 * StartAnimation does not call the base method.
 */
using UnityEngine;

/// <summary>
/// 몬스터 전용 애니메이션 타입.
/// </summary>
 
public class ObjectHitAnimation : ObjectAnimation
{
    [SerializeField]
    private ObjectBoneSystem targetBoneSystem;
    [SerializeField]
    private float duration = 0.2f;

    public override void StartAnimation()
    {
        if(targetBoneSystem != null)
        {
            targetBoneSystem.DoHitWhite(duration);
        }
    }
}
