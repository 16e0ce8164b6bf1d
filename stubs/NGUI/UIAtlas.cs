// Stand-in for the NGUI UI kit: UIAtlas, the list of the sprites in one atlas texture with their rectangles.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name = "";
        public Rect outer;
        public Rect inner;
    }

    [SerializeField] List<Sprite> sprites = new List<Sprite>();

    /// <summary>The sprite of that name, or null.</summary>
    public Sprite GetSprite(string name)
    {
        foreach (Sprite s in sprites)
            if (s.name == name) return s;
        return null;
    }
}
