// Stand-in for the NGUI UI kit: UIPanelClipAreaWidthStrech. On its first update it widens the clip rectangle of the
// UIPanel on its object to the screen width in UI units, then raises MovedOnce.
using System;
using UnityEngine;

public class UIPanelClipAreaWidthStrech : MonoBehaviour
{
    bool moved;

    public event Action MovedOnce;

    void Update()
    {
        if (moved) return;
        moved = true;
        UIPanel panel = GetComponent<UIPanel>();
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root == null && UIRoot.list.Count > 0) root = UIRoot.list[0];
        if (panel != null && root != null)
        {
            Vector4 clip = panel.clipRange;
            clip.z = root.activeHeight * (float)Screen.width / Screen.height;
            panel.clipRange = clip;
        }
        if (MovedOnce != null) MovedOnce();
    }
}
