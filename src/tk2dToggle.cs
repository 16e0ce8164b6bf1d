/*
 * Subclasses tk2dButtonIgnoreAnimationWhenPause and inherits all of its behavior, and
 * tk2dButton's, unchanged.
 */
using UnityEngine;

public class tk2dToggle : tk2dButtonIgnoreAnimationWhenPause
{
    
}
