// Stand-in for NGUI's layout and scrolling (UIGrid, UITable, UIPanel, UIDrawCall, UIDraggablePanel,
// SpringPanel, SpringPosition, UIRoot) and the screen-anchor enums: children are placed in rows and
// columns, panels clip to a plain rectangle (clipRange: centre x, y, width z, height w) and scroll by
// moving their transform, springs move a transform toward a target frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UIScreenAnchor
{
    Center,
    TopCenter,
    RightCenter,
    BottomCenter,
    LeftCenter,
}

public enum UITransitionStyle
{
    None,
    Scale,
}

public class UIDrawCall
{
    public enum Clipping
    {
        None,
        HardClip,
        AlphaClip,
        SoftClip,
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted;
    public bool hideInactive = true;

    List<Transform> Children()
    {
        var list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    /// <summary>Places the children left to right (Horizontal) or top to bottom (Vertical), maxPerLine to a line.</summary>
    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in Children())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }

    /// <summary>The width and height the placed children cover, in cells.</summary>
    public Vector2 getSize()
    {
        int n = Children().Count;
        int along = maxPerLine > 0 ? Mathf.Min(n, maxPerLine) : n;
        int lines = n == 0 ? 0 : (maxPerLine > 0 ? (n + maxPerLine - 1) / maxPerLine : 1);
        return arrangement == Arrangement.Horizontal
            ? new Vector2(along * cellWidth, lines * cellHeight)
            : new Vector2(lines * cellWidth, along * cellHeight);
    }
}

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    /// <summary>Places the children top-left aligned in rows of `columns` (0: one row), each column as
    /// wide and each row as tall as its largest child's widgets.</summary>
    public void Reposition()
    {
        var items = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) items.Add(t);
        }
        int cols = columns > 0 ? columns : Mathf.Max(1, items.Count);
        var bounds = new Bounds[items.Count];
        var widths = new float[cols];
        var heights = new float[(items.Count + cols - 1) / cols];
        for (int i = 0; i < items.Count; i++)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(items[i], items[i]);
            Vector3 scale = items[i].localScale;
            widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x * scale.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y * scale.y);
        }
        float y = 0f;
        for (int row = 0; row < heights.Length; row++)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < items.Count; col++)
            {
                int i = row * cols + col;
                Vector3 scale = items[i].localScale;
                items[i].localPosition = new Vector3(x + padding.x - bounds[i].min.x * scale.x,
                    y - padding.y - bounds[i].max.y * scale.y, items[i].localPosition.z);
                x += widths[col] + padding.x * 2f;
            }
            y -= heights[row] + padding.y * 2f;
        }
    }
}

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 clipRange = Vector4.zero;

    public Transform cachedTransform { get { return transform; } }

    /// <summary>The panel that draws trans: the nearest one on it or above it.</summary>
    public static UIPanel Find(Transform trans)
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            UIPanel p = t.GetComponent<UIPanel>();
            if (p != null) return p;
        }
        return null;
    }

    /// <summary>How far a box (min, max, in the panel's space) must move to be inside the clip area,
    /// or, when larger than the area, to cover it.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        float hw = clipRange.z * 0.5f, hh = clipRange.w * 0.5f;
        return new Vector3(Constrain(min.x, max.x, clipRange.x - hw, clipRange.x + hw),
            Constrain(min.y, max.y, clipRange.y - hh, clipRange.y + hh), 0f);
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        bool fits = max - min <= areaMax - areaMin;
        if (fits ? min < areaMin : min > areaMin) return areaMin - min;
        if (fits ? max > areaMax : max < areaMax) return areaMax - max;
        return 0f;
    }

    /// <summary>Moves target so that its bounds keep to the clip area, at once or by a spring; false if it was already in.</summary>
    public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
    {
        Vector3 offset = CalculateConstrainOffset(targetBounds.min, targetBounds.max);
        if (offset.sqrMagnitude == 0f) return false;
        if (immediate)
        {
            target.localPosition += offset;
            targetBounds.center += offset;
            SpringPosition sp = target.GetComponent<SpringPosition>();
            if (sp != null) sp.enabled = false;
        }
        else
        {
            SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
        }
        return true;
    }
}

/// <summary>Scrolls its UIPanel: moving the transform shifts clipRange back, so the window stays put
/// and the content slides through it.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    public bool restrictHorizontally;
    public bool restrictVertically = true;

    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    /// <summary>A drag takes the panel over from any spring moving it.</summary>
    public void Drag()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    /// <summary>Scrolls to a place: x 0 shows the content's left edge, 1 its right; y 0 its top, 1 its bottom.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel panel = GetComponent<UIPanel>();
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        Vector3 move = Vector3.zero;
        if (restrictHorizontally)
            move.x = clip.x - (b.min.x + clip.z * 0.5f + x * (b.size.x - clip.z));
        if (restrictVertically)
            move.y = clip.y - (b.max.y - clip.w * 0.5f - y * (b.size.y - clip.w));
        MoveBy(panel, move);
    }

    internal static void MoveBy(UIPanel panel, Vector3 move)
    {
        panel.transform.localPosition += move;
        panel.clipRange = new Vector4(panel.clipRange.x - move.x, panel.clipRange.y - move.y, panel.clipRange.z, panel.clipRange.w);
    }

    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, false);
    }
}

/// <summary>Springs a panel's transform to a local position, keeping its clip window in place.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
        if ((after - target).sqrMagnitude < 0.0001f)
        {
            after = target;
            enabled = false;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) UIDraggablePanel.MoveBy(panel, after - before);
        else transform.localPosition = after;
    }
}

/// <summary>Springs a transform to a local position.</summary>
public class SpringPosition : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 after = NGUIMath.SpringLerp(transform.localPosition, target, strength, Time.deltaTime);
        if ((after - target).sqrMagnitude < 0.0001f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
    }
}

/// <summary>The UI's root: its scale against the screen, and the cloud cover (yun) that hides the
/// screen while a market is swapped for another.</summary>
public class UIRoot : MonoBehaviour
{
    public static UIRoot instance;

    public int manualHeight = 720;
    public GameObject ftueBg;
    public GameObject yun;

    public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }

    void Awake()
    {
        instance = this;
    }

    /// <summary>Covers the screen, then after `delay` seconds runs onCovered. The flag is the game's and changes nothing here.</summary>
    public static void yunShow(bool flag, Action onCovered, float delay)
    {
        if (instance == null)
        {
            if (onCovered != null) onCovered();
            return;
        }
        if (instance.yun != null) instance.yun.SetActive(true);
        instance.StartCoroutine(instance.After(delay, onCovered));
    }

    /// <summary>Lifts the cover after `delay` seconds. The flag is the game's and changes nothing here.</summary>
    public static void yunDispear(bool flag, float delay)
    {
        if (instance == null) return;
        instance.StartCoroutine(instance.After(delay, () =>
        {
            if (instance.yun != null) instance.yun.SetActive(false);
        }));
    }

    IEnumerator After(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        if (action != null) action();
    }
}
