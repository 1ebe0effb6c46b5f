/*
 * Shows one daily random mission row in the market daily-missions panel. SetUp fills the icon,
 * progress, description and reward list, and picks which buttons show. Rewards come from the
 * market config entry whose kind and grade match the mission. Claiming shows and logs the rewards,
 * then removes the mission from RandomMissionManager's list. It then fills this same row with a
 * replacement mission through SetUp, and saves the user data.
 */
using System.Collections.Generic;
using DalsaVan;
using UnityEngine;

public class DailyRandomMissin : MonoBehaviour
{
    public GameObject rewardGrid; //奖励节点
    public GameObject rewardPrefab; //奖励预设件
    public GameObject btnCollect; //领取按钮对象
    public GameObject btnUnCollect; //未完成任务
    public GameObject btnGo; //前往按钮
    public UILabel lblProcess; //进度文本
    public UISprite iconSprite; //任务类型图片
    public UILabel lblDesc; //任务描述文本

    /// <summary>
    /// The mission shown now; OnclickCollect and OnGuideClick both read it, so it must be set by
    /// SetUp before either runs.
    /// </summary>
    private RandomMission curRandomMission;
    private MarketDailyMissionsPanel parent;

    /// <summary>
    /// 初始化奖励项目
    /// </summary>
    public void SetUp(RandomMission randommission)
    {
        iconSprite.SetSprite(randommission.missionIcon);
        curRandomMission = randommission;
        lblProcess.text = randommission.completeNum + "/" + randommission.targetNum;
        lblDesc.text = randommission.MissionDesc;
        //先删除所有子节点
        for (int i = 0, max = rewardGrid.transform.childCount; i < max; ++i)
        {
            Object.DestroyImmediate(rewardGrid.transform.GetChild(0).gameObject);
        }

        // If no reward config matches the mission's type and grade, the grid stays empty but the
        // buttons are still updated.
        var singleConf = MarketConfManager.instance.dailyRandomMissionRewards.Find(v =>
            v.kind == randommission.missionType && v.grade == randommission.rewardgrade);
        if (singleConf != null)
        {
            for (int i = 0; i < singleConf.taskReward.Count; i++)
            {
                var itemName = singleConf.taskReward[i].name;
                var itemNum = singleConf.taskReward[i].num;
                GameObject itemGo = NGUITools.AddChild(rewardGrid, rewardPrefab);
                itemGo.GetComponent<maintaskRewardItem>().SetUp(itemName, itemNum);
            }
        }

        // Reposition runs after all children are added so the table lays out the new reward items,
        // not the destroyed ones.
        rewardGrid.GetComponent<UITable>().Reposition();
        // A mission counts as done when completeNum reaches targetNum, so 5/5 or 6/5 shows the
        // collect button.
        CheckBtns(randommission.completeNum >= randommission.targetNum);
    }

    /// <summary>
    /// 点击领取
    /// </summary>
    public void OnclickCollect()
    {
        //领取奖励
        var singleConf = MarketConfManager.instance.dailyRandomMissionRewards.Find(v =>
            v.kind == curRandomMission.missionType && v.grade == curRandomMission.rewardgrade);
        // The rewards are rebuilt from the config rather than from the grid items, so the claim
        // always matches the current config entry.
        List<MarketReward> rewards = new List<MarketReward>();
        for (int i = 0; i < singleConf.taskReward.Count; i++)
        {
            var itemName = singleConf.taskReward[i].name;
            var itemNum = singleConf.taskReward[i].num;

            rewards.Add(new MarketReward(itemName, itemNum));
        }
        if (rewards.Count > 0)
        {
            MarketRewardsManager.Instance.ShowRewards(rewards, false);

            #region 日志

            int curKey = 0;
            int curCoin = 0;
            // Only "coin" and "key" rewards are summed for the log; for coin 100, key 2 and coin
            // 50 this gives curCoin 150 and curKey 2.
            for (int j = 0; j < rewards.Count; j++)
            {
                if (rewards[j].item == "coin")
                {
                    curCoin += rewards[j].amount;
                }
                else if (rewards[j].item == "key")
                {
                    curKey += rewards[j].amount;
                }
            }

            LogAnalyticsManager.instance.SendTaskCompeleteLog(1041, 1041, curKey, curCoin);

            #endregion
        }

        //首先删除这条任务记录
        var ad = RandomMissionManager.instance.dailyMissionDatas.Find(v => v.missionType == this.curRandomMission.missionType);
        RandomMissionManager.instance.dailyMissionDatas.Remove(ad);

        //领取成功后刷新列表：找一个新的任务进行替换
        var newData = RandomMissionManager.instance.GetRandommision();
        //赋值新的任务
        SetUp(newData);

        // Saving and sending user info come last, after the old mission is removed and the new one
        // is set.
        SVGameManager.Instance.SaveUserBlob(true, false);
        SocialNet.SendUserInfo();
    }

    /// <summary>
    /// 控制领取或者是未完成的按钮显示
    /// </summary>
    /// <param name="isShow"></param>
    private void CheckBtns(bool isShow)
    {
        // Complete shows only the collect button; incomplete shows the unfinished marker together
        // with the go button.
        if (isShow)
        {
            btnCollect.SetActive(true);
            btnUnCollect.SetActive(false);
            btnGo.SetActive(false);
        }
        else
        {
            btnCollect.SetActive(false);
            btnUnCollect.SetActive(true);
            btnGo.SetActive(true);
        }
    }

    /// <summary>
    /// 生成DOOBER
    /// </summary>
    public void DooberReward(string item, int amount, int doorAmount = 1, int index = 0, System.Action reachCallback = null)
    {
        // The doober is placed at local z -2 in the market HUD. Its flags stop it from adding to
        // inventory or granting on creation, so it is a visual fly-out. reachCallback runs through
        // ReachOutCallback.
        GameObject dooberGo = SVUIManager.Instance.CreateMyDoober(item,
            amount,
            new Vector3(0, 0, -2),
            0,
            false,
            doorAmount,
            index,
            true);
        MyDoober doobScript = dooberGo.GetComponent<MyDoober>();
        doobScript.pauseTime = 0;
        doobScript.enableDooberSize = true;
        doobScript.addInventory = false;
        doobScript.grantImmediately = false;
        doobScript.ReachOutCallback = reachCallback;
        doobScript.sysLanguage = LanguageMgr.Instance.CurLanguageType;
        doobScript.inMarketHud = true;
    }

    void OnGuideClick()
    {
        MarketMissionGuideManager.Instance.GuideDailyMission(curRandomMission);
    }
}
