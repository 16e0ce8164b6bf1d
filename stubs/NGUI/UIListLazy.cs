// Stand-in for the NGUI UI kit: UIListLazy, a list whose rows come from a UIListLazyDataSource. A refresh asks the
// source for the row count and, for each row, GetListItem(idx, the transform made for that row before or null);
// the row is put under the list at idx * cell size along the arrangement (Horizontal: +x, Vertical: -y) and
// activated. Rows past the count are deactivated and kept for reuse. The source is the dataSource field, or else
// the nearest component implementing UIListLazyDataSource on this object or above it.
using System.Collections.Generic;
using UnityEngine;

public class UIListLazy : MonoBehaviour
{
    public enum UIOrientation
    {
        Horizontal,
        Vertical,
    }

    public enum Alignment
    {
        Front,
        Center,
        End,
    }

    [SerializeField] MonoBehaviour dataSource;
    [SerializeField] UIOrientation arrangement = UIOrientation.Vertical;
    [SerializeField] Vector3 cellSize;

    readonly List<Transform> rows = new List<Transform>();
    int itemCount;
    Bounds bounds;

    public UIOrientation Arrangement
    {
        get { return arrangement; }
    }

    /// <summary>The size set here, or when none is set, the data source's cell size.</summary>
    public Vector3 CellSize
    {
        get
        {
            if (cellSize != Vector3.zero) return cellSize;
            UIListLazyDataSource source = DataSource;
            return source != null ? source.GetCellSize() : Vector3.zero;
        }
        set { cellSize = value; }
    }

    /// <summary>Number of rows at the last refresh.</summary>
    public int ItemCount
    {
        get { return itemCount; }
    }

    /// <summary>Extent of the rows in the list's local space: computed by RefreshAll, kept by RefreshAllManualBounds.</summary>
    public Bounds Bounds
    {
        get { return bounds; }
        set { bounds = value; }
    }

    UIListLazyDataSource DataSource
    {
        get
        {
            var source = dataSource as UIListLazyDataSource;
            if (source != null && dataSource != null) return source;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (MonoBehaviour c in t.GetComponents<MonoBehaviour>())
                    if (c is UIListLazyDataSource) return (UIListLazyDataSource)c;
            return null;
        }
    }

    public void RefreshAll()
    {
        Refresh();
        Vector3 cell = CellSize;
        int n = Mathf.Max(itemCount, 1);
        bounds = arrangement == UIOrientation.Horizontal
            ? new Bounds(new Vector3(cell.x * (itemCount - 1) / 2f, 0f, 0f), new Vector3(cell.x * n, cell.y, cell.z))
            : new Bounds(new Vector3(0f, -cell.y * (itemCount - 1) / 2f, 0f), new Vector3(cell.x, cell.y * n, cell.z));
    }

    public void RefreshAllManualBounds()
    {
        Refresh();
    }

    /// <summary>Refreshes the rows and scrolls the panel above so row idx sits at the front, centre or end of the view.</summary>
    public void SetVisibleIdx(int idx, Alignment alignment)
    {
        RefreshAll();
        ScrollTo(idx, alignment);
    }

    void Refresh()
    {
        UIListLazyDataSource source = DataSource;
        itemCount = source != null ? Mathf.Max(0, source.GetListItemCount()) : 0;
        for (int i = 0; i < itemCount; i++)
        {
            Transform recycle = i < rows.Count && rows[i] != null ? rows[i] : null;
            Transform row = source.GetListItem(i, recycle);
            while (rows.Count <= i) rows.Add(null);
            rows[i] = row;
            if (row == null) continue;
            if (row.parent != transform) row.SetParent(transform, false);
            row.localPosition = PositionOf(i);
            row.gameObject.SetActive(true);
        }
        for (int i = itemCount; i < rows.Count; i++)
            if (rows[i] != null) rows[i].gameObject.SetActive(false);
    }

    Vector3 PositionOf(int idx)
    {
        Vector3 cell = CellSize;
        return arrangement == UIOrientation.Horizontal ? new Vector3(cell.x * idx, 0f, 0f) : new Vector3(0f, -cell.y * idx, 0f);
    }

    /// <summary>Moves the UIDraggablePanel above the list so that row idx lines up with the clip rectangle.</summary>
    internal void ScrollTo(int idx, Alignment alignment)
    {
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag == null || itemCount == 0) return;
        idx = Mathf.Clamp(idx, 0, itemCount - 1);
        UIPanel panel = drag.GetComponent<UIPanel>();
        Vector4 clip = panel != null ? panel.clipRange : Vector4.zero;
        Vector3 p = drag.transform.InverseTransformPoint(transform.TransformPoint(PositionOf(idx)));
        Vector3 cell = CellSize;
        float side = alignment == Alignment.Front ? -1f : alignment == Alignment.End ? 1f : 0f;
        if (arrangement == UIOrientation.Horizontal)
        {
            float target = clip.x + side * (clip.z - cell.x) / 2f;
            drag.MoveRelative(new Vector3(target - p.x, 0f, 0f));
        }
        else
        {
            float target = clip.y - side * (clip.w - cell.y) / 2f;
            drag.MoveRelative(new Vector3(0f, target - p.y, 0f));
        }
    }
}
