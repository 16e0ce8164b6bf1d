using UnityEngine;
using Telreto.FxR;

/// <summary>
/// Shows an int on the label of this object (through its label adapter) and rewrites the text only
/// when the value changes.
/// </summary>
public class TextIntCache : MonoBehaviour
{
    bool isInited;
    BaseLabelAdapter labelToUse;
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
            // The first assignment is always written, even when it equals the serialized value.
            if (previousValue != value || !isInited)
            {
                previousValue = value;
                SetText(previousValue);
            }
        }
    }

    void SetText(int intValueToUse)
    {
        if (!isInited)
        {
            isInited = true;
            labelToUse = GetComponent<BaseLabelAdapter>();
        }

        // Without a label adapter on this object only the value is kept.
        if (labelToUse != null)
        {
            labelToUse.text = intValueToUse.ToString();
        }
    }
}
