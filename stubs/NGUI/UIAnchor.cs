// Stand-in for the NGUI UI kit: UIAnchor and UIAnchorByPixel, which pin an object to a screen side. They hold
// their settings; nothing is laid out.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    /// <summary>Offset from the anchor point, as a fraction of the screen.</summary>
    public Vector2 relativeOffset = Vector2.zero;
}

public class UIAnchorByPixel : MonoBehaviour
{
}
