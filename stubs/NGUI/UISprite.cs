// Stand-in for the NGUI UI kit: UISprite and UISlicedSprite, sprites drawn from a UIAtlas. They hold the atlas and
// sprite name.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>Scales the sprite to its size in the atlas, when the atlas lists it.</summary>
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite sprite = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sprite == null) return;
        transform.localScale = new Vector3(sprite.outer.width, sprite.outer.height, 1f);
    }
}

public class UISlicedSprite : UISprite
{
}
