// Stand-in for the NGUI UI kit: UILabel2, a text label. It holds its text (and the text shown while a count-up
// animation runs), reports text changes to its listeners, and measures its text in font-size units.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel2 : UIWidget
{
    static readonly Regex colorCodes = new Regex(@"\[([0-9a-fA-F]{6}|-)\]");

    [SerializeField] string mText = "";
    [SerializeField] Font mFont;
    [SerializeField] int mFontSize;
    [SerializeField] int mLineWidth;
    [SerializeField] Color mEffectColor = Color.black;

    string shownText;

    /// <summary>Called with (previous, new) each time <see cref="text"/> changes.</summary>
    public Action<string, string> textChanged;

    /// <summary>Called with (previous, new) each time <see cref="animateText"/> is set.</summary>
    public Action<string, string> animateTextChanged;

    public string text
    {
        get { return mText; }
        set
        {
            string next = value ?? "";
            string prev = mText;
            shownText = null;
            if (prev == next) return;
            mText = next;
            if (textChanged != null) textChanged(prev, next);
        }
    }

    /// <summary>The text on screen while an animation runs; setting it leaves <see cref="text"/> as it is.</summary>
    public string animateText
    {
        get { return shownText ?? mText; }
        set
        {
            string prev = animateText;
            shownText = value ?? "";
            if (animateTextChanged != null) animateTextChanged(prev, shownText);
        }
    }

    public Font font
    {
        get { return mFont; }
        set { mFont = value; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public int lineWidth
    {
        get { return mLineWidth; }
        set { mLineWidth = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    /// <summary>
    /// Size of the shown text in font-size units: x is the widest line (a full-width glyph counts 1, any other 0.5),
    /// y the number of lines. Colour codes such as [ff0000] and [-] take no room.
    /// </summary>
    public Vector2 relativeSize
    {
        get
        {
            string s = colorCodes.Replace(animateText, "");
            if (s.Length == 0) return Vector2.zero;
            string[] lines = s.Split('\n');
            float widest = 0f;
            foreach (string line in lines)
            {
                float w = 0f;
                foreach (char c in line) w += c >= '\u2E80' ? 1f : 0.5f;
                widest = Mathf.Max(widest, w);
            }
            return new Vector2(widest, lines.Length);
        }
    }
}
