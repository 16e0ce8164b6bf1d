using System.Collections;
using UnityEngine;

/// <summary>
/// Manage fonts.
/// </summary>
public class FontManager : MonoBehaviour
{
    private static FontManager instance;
    protected static string lookupName = "FontManager";

    [SerializeField]
    private Font font;

	[SerializeField]
	private Material fontMaterial;

	[SerializeField]
	private Shader shaderToUse;

    /// <summary>
    /// Frame for updating excess Font Texture Atlas
    /// </summary>
    [System.NonSerialized]
    public bool IsRecentlyFontAtlasUpdate = false;

    /// <summary>
    /// Instance
    /// </summary>
    public static FontManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject managerObject = GameObject.Find(lookupName);
                if (managerObject == null)
                {
                    return null;
                }
                else
                {
                    instance = managerObject.GetComponent<FontManager>();
                    return instance;
                }
            }
            else
            {
                return instance;
            }
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        this.gameObject.name = lookupName;

		// Replaces the material's shader at startup when it differs from shaderToUse.
		if (fontMaterial != null && fontMaterial.shader != shaderToUse)
		{
			Debug.Log("Set Font Shader from " + fontMaterial.shader + " to " + shaderToUse);
			fontMaterial.shader = shaderToUse;
		}
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // Clears the static reference so the next Instance call searches the scene again.
        instance = null;
    }

    public Font Font
    {
        get
        {
            return this.font;
        }
    }

    /// <summary>
    /// Process of updating Font Texture Atlas
    /// </summary>
    public void FontAtlasUpdate()
    {
        // Marks every label as changed so it rebuilds against the new font atlas.
        UILabel2[] labelAll = (UILabel2[]) GameObject.FindObjectsOfType(typeof(UILabel2));
        foreach (UILabel2 label in labelAll)
        {
            if (label != null)
            {
                label.MarkAsChanged();
            }
        }

        UIPanel[] panelAll = (UIPanel[])GameObject.FindObjectsOfType(typeof(UIPanel));
        foreach (UIPanel panel in panelAll)
        {
            if (panel != null)
            {
                panel.LateUpdateForFont();
            }
        }
    }

    /// <summary>
    /// LateUpdate
    /// </summary>
    void LateUpdate()
    {
        // The flag triggers the rebuild once, in LateUpdate after the frame's other updates, and
        // is cleared first.
        if (IsRecentlyFontAtlasUpdate)
        {
            IsRecentlyFontAtlasUpdate = false;
            FontAtlasUpdate();
        }
    }

    /// <summary>
    /// In order to prevent the problem that Font Texture Atlas is small when the title logo is filled
    /// </summary>
    public void RequestBigFont()
    {
        StartCoroutine(RequestBigFontCoroutine());
    }

    /// <summary>
    /// In order to prevent the problem that Font Texture Atlas is small when the title logo is filled
    /// </summary>
    private IEnumerator RequestBigFontCoroutine()
    {
        // Requests a very large glyph to force the font atlas to grow, then after two frames
        // requests a normal size.
        font.RequestCharactersInTexture("M", 1400);

        yield return (float)1;
        yield return (float)1;

        font.RequestCharactersInTexture("M", 100);
    }
}
