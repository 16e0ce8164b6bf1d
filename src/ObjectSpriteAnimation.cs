/*
 * Builds an actor's skin object on each LoadResource. The previous instance is destroyed, and the
 * resource name is rebuilt from the slot's Actor/SkinName between preFix and postFix. The loaded
 * prefab is then instantiated as a child with the configured offset, size and zero rotation.
 * Subclasses reach the instance through currenltyUsingObject.
 */
using UnityEngine;

/// <summary>
/// 몬스터 전용 스킨 스프라이트에 붙는 애니메이션
/// </summary>
 
public class ObjectSpriteAnimation : ObjectAnimation
{
    [SerializeField]
    private Transform objectToUse;
    protected Transform currenltyUsingObject;

    [SerializeField]
    private Vector3 offset = Vector3.zero;

    [SerializeField]
    private Vector3 size = Vector3.one;

    public override void LoadResource(Telreto.FxR.SlotToActor slotToActor)
    {
        base.LoadResource(slotToActor);

        // Destroyed immediately, so the old instance is gone before this call creates the new one.
        if (currenltyUsingObject != null)
            DestroyImmediate(currenltyUsingObject.gameObject);

        if (slotToActor != null)
        {
            string resultString = slotToActor.GetDictionaryString("Actor/SkinName");
            if (resultString != null && resultString != string.Empty)
            {
                // For example, preFix "M_", skin "Red" and postFix "_Body" give "M_Red_Body".
                this.animationName = this.preFix + resultString + this.postFix;
            }
        }

        // With no skin in the slot, the existing animationName is used; if it is empty, the
        // serialized objectToUse is kept.
        if (animationName != string.Empty)
        {
            if(slotToActor == null)
                Debug.LogWarning("Skin name is not assigned by slot model.");

            objectToUse = ResourceManager.Instance.LoadStageResource(animationName);
        }

        if (objectToUse != null)
        {
            currenltyUsingObject = Instantiate(objectToUse) as Transform;
            currenltyUsingObject.parent = transform;
            currenltyUsingObject.localPosition = offset;
            currenltyUsingObject.transform.localScale = size;
            currenltyUsingObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
    }
}
