using System;
using UnityEngine;

/// <summary>
/// A short message over the screen that goes away by itself. Instance is the one showing, null when
/// none is.
/// </summary>
public class InfoToaster : SVToaster
{
    public static InfoToaster Instance;

    public UILabel label;
    public UISprite icon;

    /// <summary>Runs when the toaster is tapped.</summary>
    public Action onClick;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Show(string text, float time)
    {
        label.text = text;
        Destroy(gameObject, time);
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
        Destroy(gameObject);
    }
}
