/*
 * Extends tk2dToggle with no additions, so it behaves exactly like tk2dToggle.
 */
using UnityEngine;

public class tkToggleFast : tk2dToggle
{
    
}
