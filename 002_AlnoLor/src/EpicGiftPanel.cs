/*
 * Runs the epic gift dialog. The dialog has a reward window and a task window that slide in and
 * out of view, three tab badges kept in step with EpicGiftManager events, and a countdown to
 * EpicGiftManager.EndTime that is redrawn twice a second. Awake adds CheckRedPoint to six static
 * manager events, and OnDestroy removes the same six so those events stop calling a destroyed
 * panel. Start opens the reward window through Init and then selects tab 0. Task rows reach the
 * dialog through the static instance and close it before they jump to another screen.
 */
using UnityEngine;
public class EpicGiftPanel : MonoBehaviour
{
    public UISprite[] redPoints;
    public TabController tabController;
    public UILabel countDownText;
    public GameObject rewardPartWindow;
    public GameObject dailyTaskPartWindow;
    /// <summary>
    /// Only OnClose sets this. OnDestroy reads it to decide whether to undo the HUD dispersal
    /// started in Awake.
    /// </summary>
    private bool tweenReset;
    private float timer;
    public static EpicGiftPanel instance;
    private void Awake()
    {
        EpicGiftPanel.instance = this;
        EpicGiftManager.OnFinishTaskEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnGetRewardEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnTaskCompeleteEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnUnlockEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnLevelChangeEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnFinishBoxEvent += new EpicEvent(this.CheckRedPoint);
        // Disperses the HUD while the dialog is open. OnDestroy resets it only when the dialog was
        // closed through OnClose and no other dialog is still open.
        MarketHudTween.RaiseTween(HUDTweenType.disperse, null);
        // This placeholder stays until the first CheckTime, which runs about half a second later.
        this.countDownText.text = "--:--:--";
    }
    private void Start()
    {
        this.Init();
        this.CheckRedPoint();
        this.tabController.SetDefault(0, true);
    }
    private void OnDestroy()
    {
        // Closing through Close alone, as a task jump does, skips this reset. The task row's jump
        // then decides on the HUD itself.
        if (this.tweenReset && !SVUIManager.Instance.AnyOpenDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
        }
        EpicGiftManager.OnFinishTaskEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnGetRewardEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnTaskCompeleteEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnUnlockEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnLevelChangeEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnFinishBoxEvent -= new EpicEvent(this.CheckRedPoint);
    }
    private void Init()
    {
        this.OnClickReward();
    }
    private void CheckRedPoint()
    {
        // Index 0 of redPoints shows the gift count, and indexes 1 and 2 show task kinds 1 and 2.
        // Any count above zero lights its badge.
        int num = EpicGiftManager.instance.CheckEpicGiftRedPoint();
        int num2 = EpicGiftManager.instance.CheckEpicTaskRedPoint(1);
        int num3 = EpicGiftManager.instance.CheckEpicTaskRedPoint(2);
        // If fewer than three sprites are assigned, no badge is changed.
        if (this.redPoints.Length >= 3)
        {
            this.redPoints[0].alpha = ((num <= 0) ? 0f : 1f);
            this.redPoints[1].alpha = ((num2 <= 0) ? 0f : 1f);
            this.redPoints[2].alpha = ((num3 <= 0) ? 0f : 1f);
        }
    }
    private void Update()
    {
        // Frame time builds up until it passes 0.5 s, then resets. At 60 fps the countdown is
        // redrawn about every 30 frames.
        this.timer += Time.deltaTime;
        if (this.timer > 0.5f)
        {
            this.timer = 0f;
            this.CheckTime();
        }
    }
    private void CheckTime()
    {
        // The remaining time from CountDownTime is cut to whole seconds before it is formatted in
        // the game's language.
        this.countDownText.text = SVTime.SecondsAsFormattedStringShort((int)SVTime.CountDownTime(EpicGiftManager.EndTime), GameCenter.Instance.GameLanguage);
    }
    private void OnTips()
    {
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicExplainWindow"), false);
    }
    public void OnClickReward()
    {
        EpicGiftPartPanel.instance.CloseEffect();
        // Tabs are switched by moving windows, not by turning them on and off. The shown window
        // sits at x=0 and the other is pushed 2200 units to the side.
        this.rewardPartWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        this.dailyTaskPartWindow.transform.localPosition = new Vector3(2200f, 0f, 0f);
        EpicGiftPartPanel.instance.Refresh();
        // Each tab logs its own page id: 1200 for reward, 1202 for daily and 1203 for weekly.
        LogAnalyticsManager.instance.SendShowPageLog(1200, false);
    }
    public void OnClickDailyTask()
    {
        EpicTaskPartPanel.instance.CloseEffect();
        this.rewardPartWindow.transform.localPosition = new Vector3(-2200f, 0f, 0f);
        this.dailyTaskPartWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        // The daily and weekly tabs share one task window. Setup(true) fills it with daily tasks
        // and Setup(false) with weekly ones.
        EpicTaskPartPanel.Setup(true);
        LogAnalyticsManager.instance.SendShowPageLog(1202, false);
    }
    public void OnClickWeekTask()
    {
        this.rewardPartWindow.transform.localPosition = new Vector3(-2200f, 0f, 0f);
        this.dailyTaskPartWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
        EpicTaskPartPanel.Setup(false);
        LogAnalyticsManager.instance.SendShowPageLog(1203, false);
    }
    public void OnClose()
    {
        // Marks this as a user close so that OnDestroy may restore the HUD.
        this.tweenReset = true;
        this.Close();
    }
    public void Close()
    {
        SVUIManager.Instance.CloseDialog(base.gameObject, false, false);
    }
}
