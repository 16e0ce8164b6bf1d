// Stand-in for the 2D Toolkit sprite plug-in: tk2dBaseSprite, the base of its sprites. It holds the collection,
// the sprite id and the colour, and draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;

    public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
    public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
    public Color color { get { return _color; } set { _color = value; } }

    /// <summary>The index of the named definition in the collection; 0 when the name is not there.</summary>
    public int GetSpriteIdByName(string name)
    {
        int id = collection != null ? collection.IndexOf(name) : -1;
        return id >= 0 ? id : 0;
    }

    /// <summary>Shows the named sprite of the collection. Without a collection, or for a name it lacks (logged),
    /// the sprite stays as it was.</summary>
    public void SetSprite(string name)
    {
        if (collection == null) return;
        int id = collection.IndexOf(name);
        if (id < 0)
        {
            Debug.LogWarning("tk2dBaseSprite: sprite '" + name + "' not found in the collection of " + gameObject.name);
            return;
        }
        _spriteId = id;
    }
}
