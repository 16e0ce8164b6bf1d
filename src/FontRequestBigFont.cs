using UnityEngine;

/// <summary>
/// In order to prevent the problem that Font Texture Atlas is small when the title logo is filled
/// </summary>
public class FontRequestBigFont : MonoBehaviour
{
    void Awake()
    {
        // Throws if no FontManager object is in the scene, because Instance returns null.
        FontManager.Instance.RequestBigFont();
    }
}
