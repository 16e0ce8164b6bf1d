/*
 * Shows an integer on the EasyFontTextMesh of the same object, optionally between a prefix and
 * suffix, and rewrites the text only when the value changes. Setting IntValue calls SetText, which
 * first runs the one-time Init so the component and strings are ready.
 */
using UnityEngine;

public class EasyFontIntCache : MonoBehaviour
{
    bool hasSet;
    bool isInited;
    EasyFontTextMesh easyFontToUse;
    [SerializeField]
    bool usePrefixPostFix;
    [SerializeField]
    string previousString;
    [SerializeField]
    string nextString;
    [SerializeField]
    bool loadFromTextManager;
    [SerializeField]
    int previousValue;

    public int IntValue
    {
        get
        {
            return previousValue;
        }

        set
        {
            // Before Init has run, an equal value is still written, so the first assignment always
            // shows text.
            if (previousValue != value || !isInited)
            {
                previousValue = value;
                SetText(previousValue);
            }
        }
    }

    void Start()
    {
        Init();
    }

    void SetText(int intValueToUse)
    {
        Init();
        if (easyFontToUse != null)
        {
            if (usePrefixPostFix)
            {
                easyFontToUse.Text = previousString + intValueToUse.ToString() + nextString;
            }
            else
            {
                easyFontToUse.Text = intValueToUse.ToString();
            }
        }
    }

    void Init()
    {
        if (isInited)
        {
            return;
        }

        // Set first so the lookups below run once; running them again would use the already
        // looked-up text as a key.
        isInited = true;
        if (loadFromTextManager)
        {
            previousString = Telreto.FxR.TextManager.Instance[previousString];
            nextString = Telreto.FxR.TextManager.Instance[nextString];
        }

        if (easyFontToUse == null)
        {
            easyFontToUse = GetComponent<EasyFontTextMesh>();
        }
    }
}
