// Stand-in for the NGUI UI kit: UIGrid. Reposition places its active children in a row (Horizontal: x = i *
// cellWidth) or a column (Vertical: y = -i * cellHeight), in the order the given comparison gives, or in child
// order without one. It repositions once at Start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    void Start()
    {
        Reposition(null);
    }

    /// <summary>Orders children by name.</summary>
    public int SortBySorter(Transform a, Transform b)
    {
        return string.CompareOrdinal(a.name, b.name);
    }

    public void Reposition(Comparison<Transform> sorter)
    {
        var children = new List<Transform>();
        foreach (Transform t in transform)
            if (t.gameObject.activeSelf) children.Add(t);
        if (sorter != null)
            children = children.OrderBy(t => t, Comparer<Transform>.Create(sorter)).ToList();
        for (int i = 0; i < children.Count; i++)
        {
            Transform t = children[i];
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * i, 0f, z)
                : new Vector3(0f, -cellHeight * i, z);
        }
    }
}
