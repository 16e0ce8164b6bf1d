// Stand-in for the NGUI UI kit: UIWidget, the base of the drawn widgets (colour, alpha, depth, pivot).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] Pivot mPivot = Pivot.Center;
    [SerializeField] int mDepth;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    /// <summary>The colour's alpha.</summary>
    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>Asks for a redraw; nothing is drawn here.</summary>
    public virtual void MarkAsChanged()
    {
    }

    /// <summary>Sizes the widget to its art's native size where the widget knows it.</summary>
    public virtual void MakePixelPerfect()
    {
    }
}
