// Stand-in for the NGUI UI kit: UISlider, a progress bar or slider. It holds its value between 0 and 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    [SerializeField] float rawValue = 1f;

    public float sliderValue
    {
        get { return rawValue; }
        set { rawValue = Mathf.Clamp01(value); }
    }
}
