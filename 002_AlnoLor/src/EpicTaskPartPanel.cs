/*
 * Shows the epic gift task page: the level and point progress bar, the top reward for one level,
 * the daily or weekly point chest bar and a pooled list of task rows, all read from
 * EpicGiftManager.instance. OnEnable hooks Refresh to the manager's unlock, finish-task,
 * get-reward and level-change events and redraws at once, and OnDisable removes the same four
 * handlers. Setup is static and works through the instance stored in Awake. It picks the daily or
 * weekly set and turns on the top reward section. Every redraw goes through UpdateUI, which
 * rebuilds the sorted task list and point boxes before it updates anything else.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// 史诗礼包任务界面
/// </summary>
public class EpicTaskPartPanel : MonoBehaviour
{
    public UILabel rewardLevelText;
    public UILabel rewardPointText;
    public UISprite pointSlider;

    public EpicAwardItem norReward;         //普通奖励
    public EpicAwardItem goldReward_1;      //尊贵奖励
    public EpicAwardItem goldReward_2;      //尊贵奖励
    public GameObject getBtn;               //领取按钮
    public GameObject cantGetBtn;           //当前任务未完成
    public UILabel cantGetText;             //提示文本
    public GameObject effect;               //领取特效

    public GameObject buyBtn;
    public GameObject buyedBtn;

    public UISlider boxSlider;          //宝箱
    public UILabel curPoints;           //当前点数
    public Transform thumb;
    /// <summary>
    /// Chest widgets are filled in order from pointBoxs; widgets past pointBoxs.Count are not
    /// touched and keep whatever they last showed.
    /// </summary>
    public EpicTaskBox[] boxs;

    public UIGrid uiGrid;
    public GameObject prefab;
    public GameObject hitZone;
    public GameObject dragPanel;        // dragScrollView

    public UISprite redPoint;
    public UILabel pointCount;

    private List<EpicTask> epicTasks = new List<EpicTask>();                        // 当前任务列表   
    private List<EpicTaskPointBox> pointBoxs = new List<EpicTaskPointBox>();        // 当前任务宝箱列表
    /// <summary>
    /// Pool of task rows that only grows; rows beyond the current task count are hidden, not
    /// destroyed.
    /// </summary>
    private List<EpicTaskItem> itemList = new List<EpicTaskItem>();

    /// <summary>
    /// Stays false until the first Setup call and is never reset, so UpdateUI skips the top reward
    /// until Setup has run once.
    /// </summary>
    private bool refreshReward = false;         //是否重置显示奖励
    private int showLevel = 0;                  //显示奖励的等级
    private EpicReward showReward = null;       //显示的奖励

    /// <summary>
    /// Static, so the daily or weekly choice is shared by every instance and survives after the
    /// panel is disabled.
    /// </summary>
    public static bool isDailyPart = false;     //是否每日任务
    public static EpicTaskPartPanel instance;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        EpicGiftManager.OnUnlockEvent += Refresh;
        EpicGiftManager.OnFinishTaskEvent += Refresh;
        EpicGiftManager.OnGetRewardEvent += Refresh;
        EpicGiftManager.OnLevelChangeEvent += Refresh;
        Refresh();
    }
    void OnDisable()
    {
        EpicGiftManager.OnUnlockEvent -= Refresh;
        EpicGiftManager.OnFinishTaskEvent -= Refresh;
        EpicGiftManager.OnGetRewardEvent -= Refresh;
        EpicGiftManager.OnLevelChangeEvent -= Refresh;
    }

    /// <summary>
    /// Needs Awake to have run first, because instance is null until then and this would throw. It
    /// redraws at once, even while the panel is disabled.
    /// </summary>
    public static void Setup(bool isDaily)
    {
        isDailyPart = isDaily;
        if (!instance.refreshReward)
        {
            instance.refreshReward = true;
        }
        instance.Init();
    }

    /// <summary>
    /// 关闭领取特效
    /// </summary>
    public void CloseEffect()
    {
        effect.SetActive(false);
    }

    void Init()
    {
        UpdateUI();
    }

    // 外部刷新界面
    void Refresh()
    {
        UpdateUI();
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    void UpdateUI()
    {
        // Sorting puts unclaimed tasks first (false orders before true), then finished before
        // unfinished within each group; for example, order is unclaimed and finished, then
        // unclaimed and unfinished, then claimed.
        epicTasks = EpicGiftManager.instance.GetTaskList(isDailyPart)                           //当前grid需要显示的任务
            .OrderBy(x => x.TaskData.IsGot).ThenByDescending(x => x.TaskData.IsFinish()).ToList();
        pointBoxs = EpicGiftManager.instance.GetTaskPointBoxList(isDailyPart);

        //等级
        rewardLevelText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftLevel1"), EpicGiftManager.instance.EpicLevel);

        // 进度条
        int cur = EpicGiftManager.instance.GetCurrentPoint();
        rewardPointText.text = string.Format("{0}/{1}", cur, EpicGiftManager.perLevelEpicPoint);
        // Multiplying by 1f forces float division: cur 30 out of 100 gives 0.3, where integer
        // division would give 0.
        pointSlider.fillAmount = cur * 1f / EpicGiftManager.perLevelEpicPoint;

        // 顶部奖励
        if (refreshReward)
        {
            UpdateReward();
        }

        // 宝箱
        UpdateBoxs();

        // Fills the row list; it runs as a coroutine that finishes one frame after the grid
        // reposition.
        StartCoroutine(UpdateList());

        //解锁、已解锁
        buyBtn.SetActive(!EpicGiftManager.instance.isUnLock);
        buyedBtn.SetActive(EpicGiftManager.instance.isUnLock);

        CheckRedPoint();
    }

    /// <summary>
    /// 边框红点数量检测
    /// </summary>
    void CheckRedPoint()
    {
        int num = EpicGiftManager.instance.CheckEpicGiftRedPointForReward();
        redPoint.alpha = num > 0 ? 1 : 0;
        pointCount.text = num > 0 ? num.ToString() : string.Empty;
        effect.SetActive(num > 0);
    }

    /// <summary>
    /// 刷新顶部奖励显示
    /// </summary>
    /// <remarks>
    /// 未解锁没有尊贵奖励
    /// 有未领取时显示该等级奖励
    /// 否则显示下一级奖励
    /// </remarks>
    void UpdateReward()
    {
        // Shows the level returned by GetNotGetRewardLevel; when no reward exists for it, the
        // reward widgets keep their previous contents but the button state below is still set.
        showLevel = EpicGiftManager.instance.GetNotGetRewardLevel();
        showReward = EpicGiftManager.instance.GetEpicReward(showLevel);
        if (showReward != null)
        {
            // Needs Reward to hold at least one entry; only the first normal reward is displayed.
            norReward.Setup(showReward.Reward[0].Key, showReward.Reward[0].Value, showReward.id);
            // An empty GoldReward list matches neither branch and leaves both gold widgets as last
            // set; entries past the second are ignored.
            if (showReward.GoldReward.Count == 1)
            {
                goldReward_1.Setup(showReward.GoldReward[0].Key, showReward.GoldReward[0].Value, showReward.id);
                goldReward_2.gameObject.SetActive(false);
            }
            else if (showReward.GoldReward.Count >= 2 && goldReward_1 != null && goldReward_2 != null)
            {
                goldReward_1.Setup(showReward.GoldReward[0].Key, showReward.GoldReward[0].Value, showReward.id);
                goldReward_2.Setup(showReward.GoldReward[1].Key, showReward.GoldReward[1].Value, showReward.id);
                goldReward_2.gameObject.SetActive(true);
            }
        }

        //最大等级了且已领取过，则显示已领取
        if (showLevel == EpicGiftManager.MaxLevel && EpicGiftManager.instance.CheckIsGotReward(showLevel))
        {
            cantGetText.text = LanguageConfManager.Instance.GetLanguageStrByKey("Already Claim");
            getBtn.SetActive(false);
            cantGetBtn.SetActive(true);
        }
        //满足领取资格，则显示领取按钮
        else if (showLevel <= EpicGiftManager.instance.EpicLevel)
        {
            getBtn.SetActive(true);
            cantGetBtn.SetActive(false);
        }
        else
        {
            //提示文本
            cantGetText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftUnlock1"), showLevel);
            getBtn.SetActive(false);
            cantGetBtn.SetActive(true);
        }
    }

    /// <summary>
    /// 刷新进度条宝箱
    /// </summary>
    void UpdateBoxs()
    {
        if (isDailyPart)
        {
            // Daily points fill the bar at 100: 50 points gives 0.5 and a thumb x of 360; anything
            // over 100 clamps to 1 and x 720.
            float process = Mathf.Clamp(EpicGiftManager.instance.dailyPoint / 100f, 0, 1);
            boxSlider.sliderValue = process;
            curPoints.text = EpicGiftManager.instance.dailyPoint.ToString();
            thumb.localPosition = new Vector3(720 * process, 0, 0);
        }
        else
        {
            // Weekly points fill the bar at 500: 250 points gives 0.5 and a thumb x of 360.
            float process = Mathf.Clamp(EpicGiftManager.instance.weeklyPoint / 500f, 0, 1);
            boxSlider.sliderValue = process;
            curPoints.text = EpicGiftManager.instance.weeklyPoint.ToString();
            thumb.localPosition = new Vector3(720 * process, 0, 0);
        }
        for (int i = 0; i < boxs.Length; i++)
        {
            if (i < pointBoxs.Count)
            {
                boxs[i].Setup(pointBoxs[i]);
            }
        }
    }

    /// <summary>
    /// 刷新领取列表
    /// </summary>
    IEnumerator UpdateList()
    {  
        int targetIndex = -1;

        // Zero or negative when the pool is already big enough. With 8 tasks and 5 rows, 3 rows
        // are created; a later refresh with 6 tasks hides rows 6 and 7.
        int needCount = epicTasks.Count - itemList.Count;          //需要生成的任务数

        if (needCount > 0)
        {
            for (int i = 0; i < needCount; i++)
            {
                GameObject child = NGUITools.AddChild(uiGrid.gameObject, prefab);
                EpicTaskItem item = child.GetComponent<EpicTaskItem>();
                // A clone without EpicTaskItem stays in the grid but is not pooled, so the next
                // refresh counts it as missing again.
                if (item != null)
                {
                    itemList.Add(item);
                }
            }
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            if (i < epicTasks.Count)
            {
                itemList[i].Setup(epicTasks[i]);
                itemList[i].gameObject.SetActive(true);
            }
            else
            {
                itemList[i].gameObject.SetActive(false);
            }
        }

        if (dragPanel != null)
        {
            float value = 0f;
            // targetIndex is still -1 at this point, so value is 0 and the drag panel springs back
            // to x 0 with strength 10 on every refresh.
            if (targetIndex != -1)
            {
                value = -Mathf.Clamp(targetIndex * 120, 0, itemList.Count * 120 - dragPanel.GetComponent<UIPanel>().clipRange.z);
            }
            else
            {
                value = 0;
            }
            SpringPanel.Begin(dragPanel, Vector3.right * value, 10);
        }
        // Runs after rows are shown or hidden, so the layout covers the final set.
        uiGrid.Reposition();
        yield return 0;
    }

    public void OnUnlock()
    {
        // A tap after unlocking does nothing; otherwise the buy window prefab is loaded from
        // Resources and opened.
        if(EpicGiftManager.instance.isUnLock)
        {
            return;
        }
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"));
    }
    public void OnGetReward()
    {
        // OnOnceGet is called only while at least one reward is counted as claimable.
        if (EpicGiftManager.instance.CheckEpicGiftRedPointForReward() > 0)
        {
            EpicGiftManager.instance.OnOnceGet();
        }
    }
}
