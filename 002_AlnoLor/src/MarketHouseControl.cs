/*
 * Runs a house building in the market scene: it finds its data, shows its star level, produces
 * timed rewards and opens the upgrade panel. Awake may reset the stored data while the house guide
 * quest is unfinished. Start then finds or creates the data and subscribes to upgrade
 * notifications. Update sends a heartbeat every 3 s until server time is confirmed. After that, it
 * spawns a reward bubble once production time has passed, and the bubble's callback restarts the
 * timer. Upgrade notifications restart production, refresh the visuals and show toasts, logs and
 * mission progress.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using LTFamily;
using UnityEngine;

public class MarketHouseControl : MonoBehaviour
{
    [CNName("住宅ID")]
    public int HouseID;


    public MarketHouseData HouseData;

    public SVDialog HouseBuildDialog;
    public SVDialog HouseUpGradeDialog;

    public GameObject[] arrLevels;

    private Animation anim;

    //寻路系统坐标
    public MarketWaypoint wayPoint;

    private string animName = "generic_tap_react_01";
    private float animTime = 1f;

    /// <summary>
    /// Clicks are refused while curPriseLevel is below 7.
    /// </summary>
    private int houseUnlockLevel = 7;
    private string PriceUnlockNeddTip = "PriceUnlockNeedTip";

    [HideInInspector]
    public bool bubbleReward = false;                                       //是否有气泡奖励

    public GameObject bubblePrefab;
    public GameObject bubbleContainer;
    public Vector3[] containerPos;

    [CNName("领取奖励剩余时间")]
    public long rewardRemainTime;                                           //领取奖励剩余时间(秒单位)

    /// <summary>
    /// Countdown in seconds to the next heartbeat. It starts at 0, so the first frame without
    /// server time sends at once.
    /// </summary>
    private float timeSend;


    /// <summary>
    /// Runs before Start's init, so a reset touches the stored record before init looks it up.
    /// </summary>
    void Awake()
    {
        CheckFtueQuest();
    }
    // Use this for initialization
    void Start()
    {
        init();
        updateMsg();
        MarketNotifications.MarketHouseUpGrade += MarketHouseUpGradeCallback;
        StartCoroutine(CheckServerTime());

 
    }

    private IEnumerator CheckServerTime()
    {
        while (!MarketShopsManager.Instance.gotServerTime)
        {
            yield return null;
        }
    }

    void Update()
    {
        if (HouseData == null) { return; }
        // Level 0 means not built, so no heartbeat or production happens.
        if (HouseData.level == 0) { return; }
        if(!MarketShopsManager.Instance.gotServerTime)
        {
            // The first frame sends and sets the countdown to 3. After about 3 s of frames it is
            // at or below 0 again and resends. Only a successful status sets the shared
            // gotServerTime flag, which stops every house.
            if(timeSend <=0)
            {
                LtLog.Info("住宅发送心跳！");
                CustomRequest.Instance.HeartBeat((state, msg, resultStr) =>
                {
                    if (state == CustomRequestDefine.REQUEST_STATUS_SUCCESS)
                    {
                        JsonData jd = JsonMapper.ToObject(resultStr);
                        int status = (int)jd["status"];
                        if (status == CustomRequestDefine.REQUEST_RESULT_SUCCESS)
                        {
                            MarketShopsManager.Instance.gotServerTime = true;
                        }
                    }
                });
                timeSend = 3;
            }
            timeSend -= Time.deltaTime;
            return;
        }
        // Spawns a bubble when the house is producing (state 1), a full ProduceTime has passed, no
        // bubble is showing and this is not a visit. For example, a start of 1000 and a
        // ProduceTime of 600 give a bubble from 1600 on.
        if (HouseData.state == 1 && SVTime.ServerTimeUnix() - HouseData.produceStartTime >= HouseData.CurHouseConf.ProduceTime && !bubbleReward && !MarketHud.isVisitMode)
        {
            bubbleReward = true;
            GameObject child = NGUITools.AddChild(bubbleContainer, bubblePrefab);
            setBubblePos();
            MarketHouseBubble house = child.GetComponent<MarketHouseBubble>();
            if (house != null)
            {
                // Clearing the flag and restarting the timer here means the next bubble waits
                // another full ProduceTime.
                house.init(this, HouseData, () =>
                {
                    bubbleReward = false;
                    setOutputStartTime();
                });
            }
        }
    }

    private void setOutputStartTime()
    {
        HouseData.produceStartTime = SVTime.ServerTimeUnix();
    }

    private void setNextOutputTime()
    {
        HouseData.produceEndTime = SVTime.ServerTimeUnix() + HouseData.CurHouseConf.ProduceTime;
    }

    /// <summary>
    /// Elapsed time is capped at 7200 s. The count of whole cycles is that time divided by
    /// ProduceTime, and each cycle adds haoping. For example, 9000 s caps to 7200, a ProduceTime of
    /// 1800 gives 4 cycles, and a haoping of 10 gives "market_prise,40". Under one cycle returns an
    /// empty list.
    /// </summary>
    public List<Currency.Item> GethouseOutput()
    {
        List<Currency.Item> outputList = new List<Currency.Item>();
        int diffTime = (int)(SVTime.ServerTimeUnix() - HouseData.produceStartTime);
        if (diffTime > 2 * 3600)
        {
            diffTime = 2 * 3600;
        }
        int canGetTimes = diffTime / HouseData.CurHouseConf.ProduceTime;
        if(canGetTimes>0)
        {
            int amount = 0;
            for (int i = 0; i < canGetTimes;i++)
            {
                amount += HouseData.CurHouseConf.haoping;
            }
            if(amount>0)
            {
                outputList.Add(new Currency.Item("market_prise," + amount));
            }
        }
        return outputList;
    }

    /// <summary>
    /// Moves the bubble only when exactly three positions are set and star is at least 1: star 1
    /// uses index 0, star 3 uses index 2.
    /// </summary>
    private void setBubblePos()
    {
        if (containerPos != null && containerPos.Length == 3 && HouseData.CurHouseConf.star >= 1)
        {
            bubbleContainer.transform.localPosition = containerPos[HouseData.CurHouseConf.star - 1];
        }
    }

    void OnDestroy()
    {
        MarketNotifications.MarketHouseUpGrade -= MarketHouseUpGradeCallback;
    }

    /// <summary>
    /// The drag-forward target is set only if it is still empty. It goes to the friend market's
    /// background when one exists, otherwise to the own drag background.
    /// </summary>
    private void init()
    {
        UIForwardEvents forward = GetComponent<UIForwardEvents>();
        if (forward != null)
        {
            if (forward.target == null)
            {
                if (MarketHud.Instance.friend_Market == null)
                {
                    forward.target = MarketDragBg.instance.gameObject;
                }
                else
                {
                    forward.target = MarketHud.Instance.friend_Market.Bg.gameObject;
                }
            }
        }


        if (anim == null)
        {
            anim = gameObject.GetComponent<Animation>();
        }
        // Visiting reads someoneHouseDatas and normal play reads houseDatas. A missing record is
        // created through AddHouseData in both cases.
        if (!MarketHud.isVisitMode)
        {
            HouseData = DalsaVan.Singleton<SuperMarketMgr>.Instance.houseDatas.Find(v => v.id == HouseID);
            //第一次进入
            if (HouseData == null)
            {
                HouseData = SuperMarketMgr.AddHouseData(HouseID);
            }
        }
        else
        {
            HouseData = DalsaVan.Singleton<SuperMarketMgr>.Instance.someoneHouseDatas.Find(v => v.id == HouseID);
            if (HouseData == null)
            {
                HouseData = SuperMarketMgr.AddHouseData(HouseID);
            }
        }
    }

    private void updateMsg()
    {

        // 更新等级显示
        if (HouseData != null && arrLevels != null)
        {
            // Runs only with exactly four level objects and activates the one whose index equals
            // star: star 0 shows arrLevels[0], star 3 shows arrLevels[3].
            if (arrLevels.Length.Equals(4))
            {
                for (int i = 0; i < arrLevels.Length; i++)
                {
                    arrLevels[i].SetActive(i == HouseData.CurHouseConf.star);
                }
            }
        }
    }

    /// <summary>
    /// Returns early in decorate mode, in editor or visit mode, or below the unlock level.
    /// Otherwise it starts the house guide quest if unfinished, opens the panel and plays the tap
    /// reaction.
    /// </summary>
    void OnClick()
    {
        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate)
        {
            return;
        }

        if (MarketDecorationSetting.Instance.isEditor.Value || MarketHud.isVisitMode)
            return;

        if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < houseUnlockLevel)
        {
            ToasterHelper.ShowUnockInfoToaster(houseUnlockLevel, 1.5f);
            return;
        }

        // 首先判断是否第一次点击
        ProtoQuest quest = SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_House");
        if (!MarketGuideManager.IsQuestCompleted(quest))
        {
            SuperMarket.Instance._quest = quest;
            LocalMonitor.cur_quest = quest;
            MarketGuideManager.StartQuest(quest);
        }
        OpenUpGradePanel();
        OnTap();
    }

    private void playAnim()
    {
        if (anim != null)
        {
            anim.Play(animName);
            anim[animName].wrapMode = WrapMode.Once;
        }
    }


    private void MarketHouseUpGradeCallback(MarketHouseData data, JzUpgradeType type)
    {
        // Every house subscribes to the same event, so the id check keeps each notification for
        // its own house.
        if (data.id.Equals(HouseData.id))
        {
            string strCurLanguage = LanguageConfManager.Instance.GetLanguageStrByKey(string.Format("ZHouseName_{0}", data.id));
            // Restarting the production time and setting state 1 makes Update count the next
            // bubble from this moment.
            setOutputStartTime();
            HouseData.state = 1;
            updateMsg();
            playAnim();
            if(type == JzUpgradeType.Init || type == JzUpgradeType.Star)
            {
                // Outside the guided flow, and once the guide quest is done, the panel reopens
                // after animTime (1 s). Invoke finds it by name, so renaming OpenUpGradePanel
                // breaks this. Otherwise the guide mask is forced off instead.
                if (!FTUEManager.IsOnRails() && MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_House"))
                {
                    Invoke("OpenUpGradePanel", animTime);
                }
                else   //功能引导，强关遮罩
                {
                    MarketNotifications.RaiseMarketMask(false);
                }
                
                if (type == JzUpgradeType.Init)
                {
                    MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("HouseUnlockTips"), 1.5f);
                }
                else
                {
                    // strCurLanguage fills StarLevelUpTips with this house's localised name.
                    MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StarLevelUpTips"), strCurLanguage), 1.5f);
                }
            }

            //日志
            // 住宅等级
            GameCenter.Instance.SendPageTypeLog((int)GuildLogHelper.MajorType.SuperMarket, GuildLogHelper.MarketFirstAdvanceType.HouseLevel.ToString(),
                string.Format("住宅:{0} 等级:{1}", LanguageConfManager.Instance.GetStrByLanguage(string.Format("ZHouseName_{0}", HouseData.id), SystemLanguage.Chinese), HouseData.level), string.Empty);

            var mission = RandomMissionManager.instance.dailyMissionDatas.Find(v => v.missionType == RandomMission.RandomMissionType.HouseUp);
            if (mission != null)
            {
                mission.completeNum++;
            }
        }
    }

    private void OpenUpGradePanel()
    {
        MarketHud.Instance.OpenJzPanel(MarketJzCategory.House, HouseData);
    }

    /// <summary>
    /// Plays the first animation component's default clip and the first particle system when they
    /// exist, and always returns true.
    /// </summary>
    bool OnTap()
    {
        TapReactionAnimation anim = GetComponent<TapReactionAnimation>();
        if (anim != null)
        {
            if (anim.animComponents.Length > 0 && anim.animComponents[0] != null && anim.defaultAnimation != null)
            {
                anim.animComponents[0].Play(anim.defaultAnimation.name);
            }
            if (anim.particleSystems.Length > 0 && anim.particleSystems[0] != null)
            {
                anim.particleSystems[0].Play();
            }
        }
        return true;
    }

    /// <summary>
    /// Resets only the player's own stored record, and only while the house guide quest is
    /// unfinished.
    /// </summary>
    private void CheckFtueQuest()
    {
        if (!MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_House"))
        {
            HouseData = DalsaVan.Singleton<SuperMarketMgr>.Instance.houseDatas.Find(v => v.id == HouseID);
            if (HouseData != null)
            {
                HouseData.Reset();
            }
        }
    }
}
