// Stand-in for NGUI's helpers NGUITools and NGUIMath: object-tree chores (add a prefab as a child,
// destroy, layers, active state, a sound) and the spring and bounds maths the game's drag code uses.
using UnityEngine;

public static class NGUITools
{
    /// <summary>An instance of prefab as a child of parent, at the parent's origin, unrotated, unscaled, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Destroys obj; a GameObject leaves its parent at once, so the parent's child count drops now.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Puts go and everything below it on layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
    }

    /// <summary>Sound plays nothing here.</summary>
    public static void PlaySound(AudioClip clip)
    {
    }
}

public static class NGUIMath
{
    /// <summary>The fraction of the way a spring of this strength closes in deltaTime seconds.</summary>
    static float SpringFactor(float strength, float deltaTime)
    {
        return 1f - Mathf.Exp(-strength * deltaTime);
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return from + (to - from) * SpringFactor(strength, deltaTime);
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return from + (to - from) * SpringFactor(strength, deltaTime);
    }

    /// <summary>Slows velocity down by the spring and returns the distance it covers in deltaTime.</summary>
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        velocity *= 1f - SpringFactor(strength, deltaTime);
        return velocity * deltaTime;
    }

    /// <summary>The box around every widget at or below child, in root's local space (empty at the origin when there are none).</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        bool first = true;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize;
            for (int corner = 0; corner < 4; corner++)
            {
                Vector3 local = new Vector3((corner & 1) == 0 ? -0.5f * size.x : 0.5f * size.x,
                    (corner & 2) == 0 ? -0.5f * size.y : 0.5f * size.y, 0f);
                Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(local));
                if (first) { b = new Bounds(p, Vector3.zero); first = false; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}
