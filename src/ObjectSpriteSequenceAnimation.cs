/*
 * Swaps a tk2dSprite on the skin instance between two named frames. LoadResource resolves both
 * names to sprite IDs, StartAnimation shows the changed frame, and OnSpawned restores the
 * original. LoadResource must run before StartAnimation, since both IDs stay 0 until then.
 */
using UnityEngine;

/// <summary>
/// 몬스터 전용
/// 스킨애니메이션에 시퀀스가 필요할 때.
/// </summary>
 
public class ObjectSpriteSequenceAnimation : ObjectSpriteAnimation
{
    [SerializeField]
    protected tk2dSprite spriteToUse;

    [SerializeField]
    private string original = string.Empty;
    [SerializeField]
    private string changed  = string.Empty;

    private int originalID;
    private int changedID;

    public override void StartAnimation()
    {
        base.StartAnimation();

        spriteToUse.spriteId = changedID;
    }

    private void OnSpawned()
    {
        if(spriteToUse != null)
            spriteToUse.spriteId = originalID;
    }

    public override void LoadResource(Telreto.FxR.SlotToActor slotToActor)
    {
        base.LoadResource(slotToActor);

        if (currenltyUsingObject != null)
        {
            spriteToUse = currenltyUsingObject.GetComponent<tk2dSprite>();
            originalID = spriteToUse.GetSpriteIdByName(original);
            changedID  = spriteToUse.GetSpriteIdByName(changed);
        }
    }
}
