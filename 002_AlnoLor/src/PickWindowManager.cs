using UnityEngine;

/// <summary>
/// Listens to gestures while items are being placed, for the pick window that farm items open.
/// The market has no pick window, so it takes no gesture and leaves each to the next listener.
/// </summary>
public class PickWindowManager : MonoBehaviour, IGestureListener
{
    public static PickWindowManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public bool HandleGesture(SVGestureEvent gesture)
    {
        return false;
    }
}
