// Stand-in for the NGUI UI kit: UICenterSystem and UICenterSystemForLazy, which scroll the UIDraggablePanel above
// them so one entry sits in the view. The move is immediate; SetCenter raises onFinished on the next frame, as the
// end of the scroll.
using System;
using UnityEngine;

public class UICenterSystem : MonoBehaviour
{
    /// <summary>Scrolls so the target's position is at the centre of the panel's clip rectangle.</summary>
    public void SetCenter(Transform target)
    {
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (target == null || drag == null) return;
        UIPanel panel = drag.GetComponent<UIPanel>();
        Vector4 clip = panel != null ? panel.clipRange : Vector4.zero;
        Vector3 p = drag.transform.InverseTransformPoint(target.position);
        drag.MoveRelative(new Vector3(clip.x - p.x, clip.y - p.y, 0f));
    }
}

public class UICenterSystemForLazy : MonoBehaviour
{
    [SerializeField] UIListLazy list;
    [SerializeField] UIListLazy.Alignment alignment = UIListLazy.Alignment.Center;

    int centeredIdx;
    bool finishPending;

    public Action onFinished;

    /// <summary>Where in the view SetCenter puts its entry.</summary>
    public UIListLazy.Alignment Alignment
    {
        get { return alignment; }
        set { alignment = value; }
    }

    /// <summary>Index of the entry last scrolled to.</summary>
    public int CenteredIdx
    {
        get { return centeredIdx; }
    }

    UIListLazy List
    {
        get
        {
            if (list == null) list = GetComponent<UIListLazy>() ?? GetComponentInChildren<UIListLazy>();
            return list;
        }
    }

    public void SetCenter(int idx)
    {
        TeleportSetCenter(idx);
        finishPending = true;
    }

    /// <summary>Jumps to the entry; raises no onFinished.</summary>
    public void TeleportSetCenter(int idx)
    {
        centeredIdx = idx;
        if (List != null) List.ScrollTo(idx, alignment);
    }

    void Update()
    {
        if (!finishPending) return;
        finishPending = false;
        if (onFinished != null) onFinished();
    }
}
