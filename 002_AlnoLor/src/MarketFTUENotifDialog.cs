using UnityEngine;

/// <summary>引导提示: the tutorial's notice dialog; the open one is _instance.</summary>
public class MarketFTUENotifDialog : MonoBehaviour
{
    public static MarketFTUENotifDialog _instance;
    public UILabel text;

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    void OnClick()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
