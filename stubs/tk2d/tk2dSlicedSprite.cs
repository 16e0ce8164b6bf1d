// Stand-in for the 2D Toolkit sprite plug-in: tk2dSlicedSprite, a nine-sliced sprite with its own dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
}
