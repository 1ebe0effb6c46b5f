/*
 * A hidden debug overlay. Start switches the object off unless DebugHelp.isDebug() holds. Holding
 * five or more touches for over five seconds toggles a mode in which OnGUI offers buttons that add
 * LocalMonitor or ShowMemoryInfo to this object. The static instance exposes the serialized
 * payment-log switch to other code.
 */
using UnityEngine;

public class DebugScripts : MonoBehaviour
{

    private bool isDebugMode = false;
    [SerializeField]
    public bool _showPaymentLog = false;

    private static DebugScripts instance;
    public static bool isShowPaymentLog
    {
        get
        {
			if(instance!=null)
			{
				return instance._showPaymentLog;
			}
			return false;
        }
    }

    private float time;
    public void Start()
    {
		// The instance is set here rather than in Awake, so isShowPaymentLog reads false until
		// some Start has run.
		instance = this;
        if (!DebugHelp.isDebug())
        {
            this.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // The timer resets on any frame with fewer than five touches, so the hold must be
        // unbroken; after a toggle it restarts, so a longer hold toggles again every five seconds.
        if (Input.touchCount >= 5)
        {
            time += Time.deltaTime;
            if (time > 5)
            {
                setDebug();
                time = 0;
            }
        }
        else
        {
            time = 0;
        }
    }

    void setDebug()
    {
        isDebugMode = !isDebugMode;
    }

    public void OnGUI()
    {
        if (isDebugMode)
        {
            // Each button hides once its component exists, so this UI adds each component at most
            // once.
            if (this.gameObject.GetComponent<LocalMonitor>() == null)
            {
                if (GUILayout.Button("打开引导", new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.2f), GUILayout.Height(Screen.height * 0.2f) }))
                {
                    this.gameObject.AddComponent<LocalMonitor>();
                }
            }

            if (this.gameObject.GetComponent<ShowMemoryInfo>() == null)
            {
                if (GUILayout.Button("显示内存状况", new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.2f), GUILayout.Height(Screen.height * 0.2f) }))
                {
                    this.gameObject.AddComponent<ShowMemoryInfo>();
                }
            }
        }
    }
}
