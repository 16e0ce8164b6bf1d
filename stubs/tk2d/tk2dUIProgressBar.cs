// Stand-in for the 2D Toolkit UI plug-in: tk2dUIProgressBar, a bar that shows a value from 0 to 1. It holds the
// value and draws nothing.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float percent;

    public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}
