/*
 * Barrier actor that ignores every attack while isUnbreakable is set; otherwise the inherited
 * damage, score and gold handling applies unchanged.
 */
using UnityEngine;

public class ObjectBarrierInteractive : ObjectActorInteractive
{
    public bool isUnbreakable = false;
    
    public override void OnAttacked(float damage, bool isCritical, System.Collections.Generic.List<string>strongerAgainst, System.Collections.Generic.List<NameIntPair> bonusWhenKilled, Vector2 knockBackDegree)
    {
        if (!isUnbreakable)
        {
            base.OnAttacked(damage, isCritical, strongerAgainst, bonusWhenKilled, knockBackDegree);
        }
    }
}
