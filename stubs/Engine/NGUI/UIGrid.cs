// Stand-in for NGUI (UIGrid), written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

// Lays its active children out in cells of cellWidth x cellHeight: left to right, a new row below
// after maxPerLine of them (one row when 0), the whole block placed by pivot around the grid's
// origin. Children are taken in sibling order, or by name when sorting is Alphabetic.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    private void Start()
    {
        Reposition();
    }

    // Top to bottom: the higher child first.
    public static int SortVertical(Transform a, Transform b)
    {
        return b.localPosition.y.CompareTo(a.localPosition.y);
    }

    private List<Transform> GetChildList()
    {
        if (sorting == Sorting.Alphabetic)
        {
            return ActiveChildren(transform, (a, b) => string.CompareOrdinal(a.name, b.name));
        }
        return ActiveChildren(transform, null);
    }

    // The active children of t in sibling order, or sorted by order when one is given (stable: a
    // tie keeps the sibling order).
    internal static List<Transform> ActiveChildren(Transform t, Comparison<Transform> order)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        if (order != null)
        {
            List<Transform> sorted = new List<Transform>(list);
            sorted.Sort((a, b) =>
            {
                int c = order(a, b);
                return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
            });
            list = sorted;
        }
        return list;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0;
        int y = 0;
        int maxX = 0;
        int maxY = 0;
        foreach (Transform child in list)
        {
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (maxPerLine > 0 && ++x >= maxPerLine)
            {
                x = 0;
                ++y;
            }
            else if (maxPerLine <= 0)
            {
                ++x;
            }
        }
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float shiftX = po.x * maxX * cellWidth;
        float shiftY = (1f - po.y) * maxY * cellHeight;
        foreach (Transform child in list)
        {
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(p.x - shiftX, p.y + shiftY, p.z);
        }
    }

    // The child's place in the layout order, or -1.
    public int GetIndex(Transform trans)
    {
        return GetChildList().IndexOf(trans);
    }
}
