/*
 * While started, mirrors targetVisual horizontally every frame to match the owner's facing: LEFT
 * sets x scale to -1 and RIGHT sets it to 1. Stopping only clears isOn, so the last applied scale
 * stays. Directions other than LEFT and RIGHT leave the scale unchanged.
 */
using UnityEngine;

public class ObjectDirectionAnimation : ObjectAnimation
{
    [SerializeField]
    private bool isOn;
    [SerializeField]
    private Transform targetVisual;

    public override void StartAnimation()
    {
        base.StartAnimation();
        isOn = true;
        SetVisualDirection();
    }

    public override void StopAnimation()
    {
        base.StopAnimation();
        isOn = false;
        SetVisualDirection();
    }

    private void Update()
    {
        SetVisualDirection();
    }

    private void SetVisualDirection()
    {
        if (isOn && ownerActor != null)
        {
            switch(ownerActor.Direction)
            {
                case ObjectFacingDirection.LEFT:
                    if(targetVisual != null)
                        targetVisual.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
                case ObjectFacingDirection.RIGHT:
                    if(targetVisual != null)
                        targetVisual.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
            }
        }
    }
}
