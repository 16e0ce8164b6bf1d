// Stand-in for the 2D Toolkit sprite plug-in: tk2dSpriteCollectionData, a collection of named sprite
// definitions and their textures, and tk2dSpriteDefinition, one sprite of it.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Texture[] textures = new Texture[0];

    internal int IndexOf(string name)
    {
        if (spriteDefinitions == null) return -1;
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
        return -1;
    }
}

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
    public Vector2[] uvs = new Vector2[0];
}
