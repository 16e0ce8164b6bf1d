// Stand-in for the EasyFont plug-in: EasyFontTextMesh, a text label built as a mesh. It holds the text, size,
// colours and outline/shadow settings and draws nothing; its extents are estimated from the text.
using System;
using System.Linq;
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
    [SerializeField] string text = "";
    [SerializeField] int fontSize = 16;
    [SerializeField] Color fontColorTop = Color.white;
    [SerializeField] Color fontColorBottom = Color.white;
    [SerializeField] bool enableOutline;
    [SerializeField] Color outlineColor = Color.black;
    [SerializeField] float outlineWidth;
    [SerializeField] bool enableShadow;
    [SerializeField] Color shadowColor = Color.black;
    [SerializeField] Vector3 shadowDistance;

    public string Text { get { return text; } set { text = value ?? ""; } }
    public int FontSize { get { return fontSize; } set { fontSize = value; } }
    public Color FontColorTop { get { return fontColorTop; } set { fontColorTop = value; } }
    public Color FontColorBottom { get { return fontColorBottom; } set { fontColorBottom = value; } }
    public bool EnableOutline { get { return enableOutline; } set { enableOutline = value; } }
    public Color OutlineColor { get { return outlineColor; } set { outlineColor = value; } }
    public float OutLineWidth { get { return outlineWidth; } set { outlineWidth = value; } }
    public bool EnableShadow { get { return enableShadow; } set { enableShadow = value; } }
    public Color ShadowColor { get { return shadowColor; } set { shadowColor = value; } }
    public Vector3 ShadowDistance { get { return shadowDistance; } set { shadowDistance = value; } }

    /// <summary>The text's opacity: read from the top colour, written to all four colours.</summary>
    public float alpha
    {
        get { return fontColorTop.a; }
        set
        {
            fontColorTop.a = value;
            fontColorBottom.a = value;
            outlineColor.a = value;
            shadowColor.a = value;
        }
    }

    /// <summary>Width of the longest line, taking a glyph as half the font size wide.</summary>
    public float maxDistance
    {
        get { return Lines().Max(l => l.Length) * fontSize * 0.5f; }
    }

    /// <summary>Height of all lines, one font size each.</summary>
    public float maxHeight
    {
        get { return Lines().Length * fontSize; }
    }

    string[] Lines()
    {
        return text.Split(new[] { '\n' }, StringSplitOptions.None);
    }
}
