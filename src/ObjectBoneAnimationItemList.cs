/*
 * Holds the AnimationItem entries from which ObjectBoneSystem builds its named clips.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectBoneAnimationItemList : MonoBehaviour
{
    public List<AnimationItem> itemList;
}
