// Stand-in for the NGUI UI kit: HUDGauge, a HUD bar that shows a value between 0 and 1. It holds the value.
using UnityEngine;

public class HUDGauge : HUD
{
    [SerializeField] float value;

    public void SetValue(float v)
    {
        value = Mathf.Clamp01(v);
    }
}
