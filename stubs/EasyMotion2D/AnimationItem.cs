// Stand-in for the EasyMotion2D sprite-animation plug-in: AnimationItem, one named clip that a skeleton cuts
// from its source clip (frames animationStart..animationEnd, both 0 for the whole clip) with its wrap mode.
using System;
using UnityEngine;

[Serializable]
public class AnimationItem
{
    public string animationName = "";
    public int animationStart;
    public int animationEnd;
    public WrapMode wrapMode;
}
