/*
 * Shop bubble the player taps to collect a shop's output. init stores the owning
 * MarketShopControl, the shop data and a callback. A tap outside decorate mode first runs a server
 * heartbeat, and only on success asks the parent for the shop's output, flies one doober per item,
 * tallies coin, key and YJ_A amounts for the daily mission and gain log, then runs the callback
 * and destroys the bubble. Separately, Start loops a waving animation at random intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalsaVan;
using LTFamily;
using UnityEngine;

/// <summary>
/// 商铺气泡,boss收钱
/// </summary>
public class MarketShopBubble : MonoBehaviour
{
    /// <summary>
    /// 收银员动画片段名
    /// </summary>
    private string animName = "ShopBubble";

    private MarketShopControl parent;
    private MarketShopData data;

    /// <summary>
    /// 收钱后回调
    /// </summary>
    private Action onclickCallback;

    /// <summary>
    /// 货币图标
    /// </summary>
    public UISprite icon;

    /// <summary>
    /// 收银员动画
    /// </summary>
    public Animation anim;

    /// <summary>
    /// 收钱时飞泡的位置
    /// </summary>
    public Transform OverrideFlyFromPos = null;

    void Start()
    {
        StartCoroutine(BubbleAnimDelay());
    }

    public void init(MarketShopControl parent, MarketShopData shopData, Action callback)
    {
        this.parent = parent;
        this.data = shopData;
        this.onclickCallback = callback;

        updateMsg();
    }

    private void updateMsg()
    {
        
    }

    /// <summary>
    /// 点击收钱
    /// </summary>
    void OnClick()
    {
        // Taps do nothing while the market is in decorate mode.
        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate) return;


        // The network tip stays up until the heartbeat answers; only state 1 grants the reward,
        // and any other state shows a connection-failure toast and leaves the bubble in place.
        FamilyNetTip.Open();
        CustomRequest.Instance.HeartBeat((state, msg, resultStr) =>
        {
            FamilyNetTip.Close();
            if (state == 1)
            {
                ShowAward();
                EpicGiftManager.instance.RecordTask(25, 0);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ConnectFail"));
            }
        });
    }

    /// <summary>
    /// 展示获得奖励
    /// </summary>
    void ShowAward()
    {
        List<Currency.Item> awards = parent.GetShopOutput();
        if (awards != null && awards.Count > 0)
        {
             // Totals go to SendGainLog as key, coin and YJ_A amounts; e.g. items coin 50, key 2
             // and coin 10 give keycoin 2, coin 60 and gold 0.
             int gold = 0, coin = 0, keycoin = 0;
            for (int i = 0; i < awards.Count; i++)
            {
                Vector3 pos = Vector3.zero;
                // Without an override each doober starts at the world origin.
                if(OverrideFlyFromPos != null) {
                    pos = OverrideFlyFromPos.position;
                }
                DooberReward(pos, awards[i].key, awards[i].amount, awards.Count, i);
                if (awards[i].key == "coin")
                {
                    // Coin also advances the active daily mission whose type is 5, if there is
                    // one.
                    RandomMission mission = RandomMissionManager.instance.dailyMissionDatas.Find(v => (int)v.missionType == 5);
                    if (mission != null)
                        mission.completeNum += awards[i].amount;
                    coin += awards[i].amount;
                }
                if (awards[i].key == "key")
                {
                    keycoin += awards[i].amount;
                }
                if (awards[i].key == "YJ_A")
                {
                    gold += awards[i].amount;
                }
            }
            LogAnalyticsManager.instance.SendGainLog(1000, keycoin, coin, gold);
        }

        // The callback and destruction run even when the output list is null or empty.
        if (null != onclickCallback)
            onclickCallback();
        DestroyImmediate(gameObject);
    }


    private void DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
    {
        GameObject go = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, false, doorAmount, index);
        MyDoober doober = go.GetComponent<MyDoober>();
        doober.transform.position = loc;
        doober.pauseTime = 1f;
        doober.enableDooberSize = true;
        doober.inMarketHud = true;
        doober.flyPos = new Vector3(0.6f, -0.1f, -1);
        doober.sysLanguage = GameCenter.Instance.GameLanguage;
        doober.customDesc = LanguageConfManager.Instance.GetLanguageStrByKey(item);
        doober.logAction = (tt, c) => { return; };

        // YJ_A doobers fly to the factory's viewport position when that transform is set.
        if (item == "YJ_A")
        {
            if (SuperMarket.Instance.gongchang != null)
            {
                Vector3 desPos = Camera.main.WorldToViewportPoint(SuperMarket.Instance.gongchang.localPosition);
                doober.desPos = desPos;
            }
            // Outside the on-rails tutorial, with the factory guide not complete and curPriseLevel
            // at 7 or more, a YJ_A reward starts the factory quest and records it in SuperMarket
            // and LocalMonitor.
            if(!FTUEManager.IsOnRails() && !MarketGuideManager.IsFactoryComplete() && DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel >= 7){
                ProtoQuest quest = SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_Factory_01");
                SuperMarket.Instance._quest = quest;
                LocalMonitor.cur_quest = quest;
                MarketGuideManager.StartQuest(quest);
            }
        }
    }

    /// <summary>
    /// 招手动画
    /// </summary>
    /// <returns></returns>
    IEnumerator BubbleAnimDelay()
    {
        // Each cycle waits 0 to 3 seconds, plays the clip once, waits 5 to 7 seconds and starts a
        // fresh coroutine, so the wave repeats for as long as the object lives.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 3f));
        anim.CrossFade(animName);
        anim[animName].wrapMode = WrapMode.Once;
        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 7f));
        StartCoroutine(BubbleAnimDelay());
    }
}
