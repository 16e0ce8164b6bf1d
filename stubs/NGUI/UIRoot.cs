// Stand-in for the NGUI UI kit: UIRoot, the root of a UI tree. UIRoot.list holds the live roots in the order
// they were enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    /// <summary>Height of the screen in UI units.</summary>
    public int manualHeight = 720;

    public int activeHeight
    {
        get { return manualHeight > 0 ? manualHeight : Screen.height; }
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
