// Stand-in for the NGUI UI kit: UIDraggablePanel and UIDraggablePanelForLazy, the scroll views. The panel's object
// is the moving content: MoveRelative shifts it and shifts the UIPanel clip rectangle back, so the view stays in
// place on screen. Press(true) starts a drag (onDragStarted), Press(false) ends it (onDragFinished).
using System;
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public Vector3 currentMomentum = Vector3.zero;

    public Action onDragStarted;
    public Action onDragFinished;

    bool pressed;

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector4 clip = panel.clipRange;
            clip.x -= relative.x;
            clip.y -= relative.y;
            panel.clipRange = clip;
        }
    }

    /// <summary>Stops the spring that eases the content back; the content never springs here.</summary>
    public void DisableSpring()
    {
    }

    public void Press(bool isPressed)
    {
        if (isPressed == pressed) return;
        pressed = isPressed;
        currentMomentum = Vector3.zero;
        if (isPressed)
        {
            if (onDragStarted != null) onDragStarted();
        }
        else
        {
            if (onDragFinished != null) onDragFinished();
        }
    }
}

public class UIDraggablePanelForLazy : UIDraggablePanel
{
    /// <summary>
    /// Moves the content back inside the clip rectangle of the UIPanel on this object, taking the content's extent
    /// from the UIListLazy below it. Returns whether it moved.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel panel = GetComponent<UIPanel>();
        UIListLazy list = GetComponentInChildren<UIListLazy>();
        if (panel == null || list == null) return false;
        Bounds b = list.Bounds;
        Vector3 min = transform.InverseTransformPoint(list.transform.TransformPoint(b.min));
        Vector3 max = transform.InverseTransformPoint(list.transform.TransformPoint(b.max));
        Vector4 clip = panel.clipRange;
        var offset = new Vector3(
            Constrain(min.x, max.x, clip.x - clip.z / 2f, clip.x + clip.z / 2f, clip.z > 0f),
            Constrain(min.y, max.y, clip.y - clip.w / 2f, clip.y + clip.w / 2f, clip.w > 0f),
            0f);
        if (offset == Vector3.zero) return false;
        MoveRelative(offset);
        return true;
    }

    static float Constrain(float contentMin, float contentMax, float viewMin, float viewMax, bool clipped)
    {
        if (!clipped) return 0f;
        if (contentMax - contentMin >= viewMax - viewMin)
        {
            if (contentMin > viewMin) return viewMin - contentMin;
            if (contentMax < viewMax) return viewMax - contentMax;
        }
        else
        {
            if (contentMax > viewMax) return viewMax - contentMax;
            if (contentMin < viewMin) return viewMin - contentMin;
        }
        return 0f;
    }
}
