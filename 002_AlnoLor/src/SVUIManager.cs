using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The UI: the HUD of the current game state and, above it, the open dialogs (instances of dialog
/// views). A dialog queued while others are open opens when the last one closes.
/// </summary>
public class SVUIManager : MonoBehaviour
{
    static SVUIManager instance;

    /// <summary>The main view's UI manager, also before its Awake has run.</summary>
    public static SVUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SVUIManager>();
                if (instance != null) instance.SetRoots();
            }
            return instance;
        }
    }

    public Camera HudCamera;
    /// <summary>Parent of the HUDs.</summary>
    public Transform hudRoot;
    /// <summary>Parent of the dialogs, drawn above the HUDs.</summary>
    public Transform dialogRoot;
    public List<UIAtlas> Atlases = new List<UIAtlas>();
    public EaseType DialogCloseEase = EaseType.Linear;
    public float DialogCloseDuration = 0.25f;
    public Vector2 FullScreenDimensions = new Vector2(1280, 720);

    readonly List<GameObject> openDialogs = new List<GameObject>();
    readonly Dictionary<GameObject, GameObject> huds = new Dictionary<GameObject, GameObject>();

    public GameObject CurrentHud { get; private set; }

    void Awake()
    {
        instance = this;
        SetRoots();
    }

    void SetRoots()
    {
        if (hudRoot == null) hudRoot = transform;
        if (dialogRoot == null) dialogRoot = transform;
    }

    /// <summary>Puts an instance of the dialog view under the dialog root and returns it.</summary>
    public GameObject OpenDialog(SVDialog dialogPrefab, bool animate = true)
    {
        GameObject dialog = Instantiate(dialogPrefab.gameObject, dialogRoot);
        dialog.name = dialogPrefab.name;
        dialog.SetActive(true);
        openDialogs.Add(dialog);
        return dialog;
    }

    public void QueueDialog(SVDialog dialogPrefab, Action<GameObject> onOpened)
    {
        QueueOrOpenDialog(dialogPrefab, true, onOpened);
    }

    /// <summary>Opens now when no dialog is open (or when queue is false), else when the open ones have closed.</summary>
    public void QueueOrOpenDialog(SVDialog dialogPrefab, bool queue, Action<GameObject> onOpened)
    {
        if (queue && AnyOpenDialogs())
        {
            DialogManager.Instance.PushDialog(dialogPrefab, onOpened);
            return;
        }
        GameObject dialog = OpenDialog(dialogPrefab);
        if (onOpened != null) onOpened(dialog);
    }

    /// <summary>Whether a dialog is open, not counting those marked IgnoreOpen (views that stay, like a visit's HUD).</summary>
    public bool AnyOpenDialogs()
    {
        openDialogs.RemoveAll(d => d == null);
        return openDialogs.Exists(d => d.GetComponent<SVDialog>() == null || !d.GetComponent<SVDialog>().IgnoreOpen);
    }

    /// <summary>Takes the dialog out of the tree; when no other is open, a queued one opens. Its CloseDelegate runs once it has gone.</summary>
    public void CloseDialog(GameObject dialog, bool animate = true, bool instant = false)
    {
        if (dialog == null) return;
        openDialogs.Remove(dialog);
        SVDialog svDialog = dialog.GetComponent<SVDialog>();
        if (svDialog != null) StartCoroutine(RunCloseDelegate(svDialog));
        dialog.SetActive(false);
        Destroy(dialog);
        if (!AnyOpenDialogs() && DialogManager.Instance != null && DialogManager.Instance.AnyQueuedDialogs())
        {
            KeyValuePair<SVDialog, Action<GameObject>> next = DialogManager.Instance.PopDialog();
            QueueOrOpenDialog(next.Key, false, next.Value);
        }
    }

    System.Collections.IEnumerator RunCloseDelegate(SVDialog dialog)
    {
        yield return null;
        if (dialog.CloseDelegate != null) dialog.CloseDelegate();
    }

    public void CloseDialog(SVDialog dialog, bool animate = true, bool instant = false)
    {
        if (dialog != null) CloseDialog(dialog.gameObject, animate, instant);
    }

    public void CloseAllDialogs(bool closeBackground = true)
    {
        if (DialogManager.Instance != null) DialogManager.Instance.ClearQueuedDialogs();
        foreach (GameObject dialog in openDialogs.ToArray())
        {
            CloseDialog(dialog, false, true);
        }
    }

    /// <summary>Puts an instance of the HUD view under the HUD root (once per view) and makes it current.</summary>
    public GameObject ShowHud(GameObject hudPrefab)
    {
        GameObject hud;
        // A HUD the scene already holds under the HUD root is that HUD itself.
        if (hudPrefab.transform.parent == hudRoot) huds[hudPrefab] = hudPrefab;
        if (!huds.TryGetValue(hudPrefab, out hud) || hud == null)
        {
            hud = Instantiate(hudPrefab, hudRoot);
            hud.name = hudPrefab.name;
            huds[hudPrefab] = hud;
        }
        hud.SetActive(true);
        CurrentHud = hud;
        return hud;
    }

    public void RemoveHud(GameObject hudPrefab)
    {
        GameObject hud;
        if (hudPrefab == null || !huds.TryGetValue(hudPrefab, out hud)) return;
        huds.Remove(hudPrefab);
        if (CurrentHud == hud) CurrentHud = null;
        if (hud != null) Destroy(hud);
    }

    public UIAtlas GetAtlasForSpriteName(string spriteName, string fallbackSprite = null)
    {
        foreach (UIAtlas atlas in Atlases)
        {
            if (atlas != null && atlas.GetSprite(spriteName) != null) return atlas;
        }
        if (!string.IsNullOrEmpty(fallbackSprite)) return GetAtlasForSpriteName(fallbackSprite);
        return null;
    }

    public bool isPad()
    {
        return (float)Screen.width / Screen.height < 1.5f;
    }

    public bool isWideScreen()
    {
        return (float)Screen.width / Screen.height > 1.8f;
    }

    /// <summary>The world position of a screen anchor (edge middle or center), moved by offset in UI units.</summary>
    public Vector3 GetWorldPositionForScreenAnchor(UIScreenAnchor anchor, Vector3 offset)
    {
        Vector3 local = offset;
        switch (anchor)
        {
            case UIScreenAnchor.TopCenter: local.y += FullScreenDimensions.y * 0.5f; break;
            case UIScreenAnchor.BottomCenter: local.y -= FullScreenDimensions.y * 0.5f; break;
            case UIScreenAnchor.LeftCenter: local.x -= FullScreenDimensions.x * 0.5f; break;
            case UIScreenAnchor.RightCenter: local.x += FullScreenDimensions.x * 0.5f; break;
        }
        return dialogRoot.TransformPoint(local);
    }

    /// <summary>A reward that flies to the HUD; the item is granted when it arrives, unless addInventory is cleared.</summary>
    public GameObject CreateDooberForResource(string item, int amount, Vector3 position, float delay, int index, bool fromReward = false)
    {
        SVDoober doober = NewDoober<SVDoober>(item, amount, position);
        doober.PauseTime = delay;
        return doober.gameObject;
    }

    /// <summary>The market's reward doober: granted when it arrives (or at once), as its settings say.</summary>
    public GameObject CreateMyDoober(string item, int amount, Vector3 position, float delay, bool dobberFromreward, int doorAmount, int index, bool inHud = false)
    {
        MyDoober doober = NewDoober<MyDoober>(item, amount, position);
        doober.pauseTime = delay;
        doober.inMarketHud = inHud;
        return doober.gameObject;
    }

    T NewDoober<T>(string item, int amount, Vector3 position) where T : SVDoober
    {
        GameObject go = new GameObject("Doober_" + item);
        go.transform.parent = dialogRoot;
        go.transform.position = position;
        T doober = go.AddComponent<T>();
        doober.item = item;
        doober.amount = amount;
        return doober;
    }
}

/// <summary>A dialog view: its container and the scrim behind it.</summary>
public class SVDialog : MonoBehaviour
{
    public GameObject dialogContainer;
    public GameObject dialogScrim;
    public Vector3 hitZone;
    public Vector3 hitZoneOffset;
    public bool overrideDefaultCloseTransitionSettings;
    public EaseType closeEaseType = EaseType.Linear;
    public float closeDuration = 0.25f;
    public bool IgnoreOpen;
    public Action CloseDelegate;

    /// <summary>A view's Close button (UIButtonMessage) for a dialog with no close of its own.</summary>
    public void CloseDialog()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}

/// <summary>A message dialog with buttons; each button runs its callback and, when asked, closes the dialog.</summary>
public class SVGenericMultifunctionDialog : MonoBehaviour
{
    public const string ViewPath = "ui/SVGenericMultifunctionDialog";

    public UILabel titleLabel;
    public UILabel messageLabel;
    public GameObject[] buttons;
    public GameObject closeButton;
    public GameObject scrim;

    public bool DismissOnAnyButton;
    public bool DismissOnFocusOutside;

    Action[] callbacks = new Action[0];
    Action outOfBounds;

    public bool ShowCloseButton
    {
        set { if (closeButton != null) closeButton.SetActive(value); }
    }

    public static SVGenericMultifunctionDialog Open(string title, string message, string[] buttonTexts)
    {
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(ViewPath));
        SVGenericMultifunctionDialog dialog = go.GetComponent<SVGenericMultifunctionDialog>();
        dialog.titleLabel.text = title;
        dialog.messageLabel.text = message;
        for (int i = 0; i < dialog.buttons.Length; i++)
        {
            bool used = i < buttonTexts.Length;
            dialog.buttons[i].SetActive(used);
            if (used) dialog.buttons[i].GetComponentInChildren<UILabel>().text = buttonTexts[i];
            int index = i;
            UIEventListener.Get(dialog.buttons[i]).onClick = g => dialog.OnButton(index);
        }
        if (dialog.closeButton != null) UIEventListener.Get(dialog.closeButton).onClick = g => dialog.Close();
        if (dialog.scrim != null) UIEventListener.Get(dialog.scrim).onClick = g => dialog.OnOutside();
        dialog.ShowCloseButton = false;
        return dialog;
    }

    public void SetButtonCallbacks(Action[] callbacks)
    {
        this.callbacks = callbacks ?? new Action[0];
    }

    public void SetButtonCallbacks(Action first, Action second)
    {
        SetButtonCallbacks(new Action[] { first, second });
    }

    public void SetOutOfBoundsCallback(Action callback)
    {
        outOfBounds = callback;
    }

    void OnButton(int index)
    {
        if (index < callbacks.Length && callbacks[index] != null) callbacks[index]();
        if (DismissOnAnyButton) Close();
    }

    void OnOutside()
    {
        if (!DismissOnFocusOutside) return;
        if (outOfBounds != null) outOfBounds();
        Close();
    }

    void Close()
    {
        if (this != null && gameObject != null) SVUIManager.Instance.CloseDialog(gameObject);
    }
}

/// <summary>A message dialog with one button.</summary>
public static class SVGenericDialog
{
    public static SVGenericMultifunctionDialog Open(string title, string message, string buttonText, Action onButton)
    {
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, message, new string[] { buttonText });
        dialog.DismissOnAnyButton = true;
        dialog.SetButtonCallbacks(new Action[] { onButton });
        return dialog;
    }
}

/// <summary>A short message shown for a while.</summary>
public class SVToaster : MonoBehaviour
{
}

/// <summary>A tooltip next to an object.</summary>
public class SVTooltip : MonoBehaviour
{
    public UILabel label;

    /// <summary>Puts an instance of the tooltip view under container, with the text.</summary>
    public static SVTooltip AddTooltip(GameObject container, GameObject tooltipPrefab, string text)
    {
        GameObject go = Instantiate(tooltipPrefab, container.transform);
        go.SetActive(true);
        SVTooltip tooltip = go.GetComponent<SVTooltip>();
        UILabel textLabel = tooltip.label != null ? tooltip.label : go.GetComponentInChildren<UILabel>();
        if (textLabel != null) textLabel.text = text;
        return tooltip;
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}

/// <summary>A label that is fitted to its box.</summary>
public class SVLabelFit : MonoBehaviour
{
    public UILabel label;
    public int DesiredFontSize;
}

/// <summary>The HUD: its resource displays by resource name.</summary>
public class SVHud : MonoBehaviour
{
    public SVHudResourceDisplay GetHudDisplayForResourceName(string resourceName)
    {
        foreach (SVHudResourceDisplay display in GetComponentsInChildren<SVHudResourceDisplay>(true))
        {
            if (display.ResourceName == resourceName) return display;
        }
        return null;
    }
}

/// <summary>Shows the amount of one resource on the HUD; a currency's count as it changes.</summary>
public class SVHudResourceDisplay : MonoBehaviour
{
    public string ResourceName;
    public UILabel label;
    public int tweenedAmount;

    void Awake()
    {
        SVEngineNotifications.InventoryCurrencyChangedEvent += OnCurrencyChanged;
    }

    void OnDestroy()
    {
        SVEngineNotifications.InventoryCurrencyChangedEvent -= OnCurrencyChanged;
    }

    void OnCurrencyChanged(string reason, string item, int delta)
    {
        if (item == ResourceName) SetDisplayAmount(item, InventoryHelper.Currency.GetCount(item), tweenedAmount);
    }

    public void SetDisplayAmount(string resourceName, int amount, int tweenFrom)
    {
        tweenedAmount = amount;
        if (label != null) label.text = amount.ToString();
    }
}

/// <summary>A reward flying from where it was won to the HUD.</summary>
public class SVDoober : MonoBehaviour
{
    const float FlyTime = 0.5f;

    public string item;
    public int amount;
    public float PauseTime;
    public bool DisperseOnMap;
    public bool EnableDooberSize;
    public string DefaultPaticleName;
    public string customDesc;
    public string spriteNames;
    public bool inMarketHud;
    public bool inStoreBuy;
    public SystemLanguage sysLanguage;
    public Action reachOutAction;
    public bool addInventory = true;

    float elapsed;

    protected virtual float Pause
    {
        get { return PauseTime; }
    }

    protected virtual bool GrantOnArrival
    {
        get { return addInventory; }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= Pause + FlyTime)
        {
            ReachOut();
            Destroy(gameObject);
            enabled = false;
        }
    }

    protected virtual void ReachOut()
    {
        if (GrantOnArrival) InventoryHelper.Currency.Add(item, amount, "dooberAnimFinished");
        if (reachOutAction != null) reachOutAction();
    }
}

/// <summary>The market's doober: grants its item when it reaches the HUD (or at once), if asked to.</summary>
public class MyDoober : SVDoober
{
    public float pauseTime;
    public bool enableDooberSize;
    public bool grantImmediately;
    public string spriteName;
    public Vector3 flyPos;
    public Vector3 desPos;
    public Transform sourceTran;
    /// <summary>Told the item and amount when the doober arrives.</summary>
    public Action<string, int> logAction;
    public Action ReachOutCallback;

    protected override float Pause
    {
        get { return pauseTime; }
    }

    protected override bool GrantOnArrival
    {
        get { return addInventory && !grantImmediately; }
    }

    void Start()
    {
        if (addInventory && grantImmediately) InventoryHelper.Currency.Add(item, amount, "dooberAnimFinished");
    }

    protected override void ReachOut()
    {
        base.ReachOut();
        if (logAction != null) logAction(item, amount);
        if (ReachOutCallback != null) ReachOutCallback();
    }
}
