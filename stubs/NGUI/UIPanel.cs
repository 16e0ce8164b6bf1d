// Stand-in for the NGUI UI kit: UIPanel, the drawing group of the widgets below it. It holds its alpha and clip
// rectangle (clipRange: centre x, centre y, width, height in the panel's local units).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] Vector4 mClipRange;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    /// <summary>Rebuilds the panel's text after a font texture change; nothing is drawn here.</summary>
    public void LateUpdateForFont()
    {
    }
}
