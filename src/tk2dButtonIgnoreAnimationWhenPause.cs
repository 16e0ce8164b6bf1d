/*
 * Defines a tk2dButton subclass that adds no members of its own.
 */
using UnityEngine;

public class tk2dButtonIgnoreAnimationWhenPause : tk2dButton
{

}
