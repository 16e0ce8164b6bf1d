// Stand-in for the NGUI UI kit: UIPopupList2, a drop-down list. A click opens it (onDropdownClicked) and another
// click folds it (onDropdownFolded). Setting selectedId picks an item: the label shows it, functionName is sent to
// eventReceiver (its own object when none is set) with the item's text, and an open list folds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList2 : MonoBehaviour
{
    public List<string> items = new List<string>();
    public UILabel2 textLabel;
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    [SerializeField] int mSelectedId;

    bool open;

    public Action onDropdownClicked;
    public Action onDropdownFolded;

    /// <summary>Index of the selected item in items.</summary>
    public int selectedId
    {
        get { return mSelectedId; }
        set
        {
            if (value < 0 || value >= items.Count) return;
            bool changed = value != mSelectedId;
            mSelectedId = value;
            Fold();
            if (!changed) return;
            string selection = items[value];
            if (textLabel != null) textLabel.text = selection;
            if (!string.IsNullOrEmpty(functionName))
            {
                GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
                receiver.SendMessage(functionName, selection, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnClick()
    {
        if (!enabled) return;
        if (open)
        {
            Fold();
            return;
        }
        open = true;
        if (onDropdownClicked != null) onDropdownClicked();
    }

    void Fold()
    {
        if (!open) return;
        open = false;
        if (onDropdownFolded != null) onDropdownFolded();
    }
}
