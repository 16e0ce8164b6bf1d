// Stand-in for the NGUI UI kit: UITexture, a widget that draws one texture. It holds the texture.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    /// <summary>Scales the widget to the texture's size in pixels.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture == null) return;
        transform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
    }
}
