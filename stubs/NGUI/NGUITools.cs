// Stand-in for the NGUI UI kit: NGUITools, the kit's helper functions that the game calls.
using UnityEngine;

public static class NGUITools
{
    /// <summary>The first T on go or on one of its parents, or null.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>Sets the active state of go and of every object below it.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActiveRecursively(state);
    }

    /// <summary>Adds a child object under parent, on its layer, holding a UISprite of that atlas and sprite name.</summary>
    public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
    {
        var go = new GameObject("Sprite");
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
}
