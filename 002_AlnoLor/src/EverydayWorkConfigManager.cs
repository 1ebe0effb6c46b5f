/*
 * Loads the daily work task definitions and point reward tiers from an XML TextAsset into two
 * dictionaries keyed by id, and exposes them through a static instance set in Start. The asset
 * path depends on the build: the Google path on Android Google builds, and the 4399 path on
 * non-Google builds where PaymentSDK reports 4399. It also records the largest needPoint among the
 * reward tiers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EverydayWorkConfigManager : MonoBehaviour
{
    public string EverydayWorkConfigPath = "Xml/EverydayWorkConfig";
    public string EverydayWorkConfigPath_Google = "Xml/EverydayWorkConfig_Google";
    public string EverydayWorkConfigPath_4399 = "Xml/EverydayWorkConfig_4399";
    public Dictionary<int, EverydayWorkItem> workConfig;
    public Dictionary<int, EverydayWorkReward> workReward;
    public int workRewardMaxPoint = 0;
    public static EverydayWorkConfigManager instance = null;

    // Use this for initialization
    public void Start()
    {
        LtLog.Info("initChannelId : Complete Load EverydayWorkConfigManager");
        instance = this;
        InitEverydayWorkConfig();
    }

    public void InitEverydayWorkConfig()
    {
        string EverydayWorkConfigPath_ = EverydayWorkConfigPath;
        if (Application.platform == RuntimePlatform.Android && GoogleSymble.isGoogle)
        {
            EverydayWorkConfigPath_ = EverydayWorkConfigPath_Google;
        }
        // This check runs after the Google one but only when isGoogle is false, so the two
        // overrides never both apply; it is not limited to Android.
        if (!GoogleSymble.isGoogle && PaymentSDK.getInstance.Is4399())
        {
            EverydayWorkConfigPath_ = EverydayWorkConfigPath_4399;
        }
        TextAsset textAsset = Resources.Load<TextAsset>(EverydayWorkConfigPath_);
        // A missing asset returns early, leaving the dictionaries null if they were not created
        // before.
        if(textAsset==null)
        {
            return;
        }
        // Existing dictionaries are reused without being cleared, so entries loaded earlier stay.
        if (workConfig == null)
            workConfig = new Dictionary<int, EverydayWorkItem>();

        if (workReward == null)
            workReward = new Dictionary<int, EverydayWorkReward>();

        // Reset before parsing so the maximum comes only from the tiers read below.
        workRewardMaxPoint = 0;

        XMLParser parser = new XMLParser();
        XMLNode xmlNode = parser.Parse(textAsset.text);
        var nodes = xmlNode.GetNodeList("EverydayWorkList>0>EverydayWork");
        foreach (XMLNode info in nodes)
        {
            EverydayWorkItem item = new EverydayWorkItem();
            // A non-numeric attribute makes Convert.ToInt32 throw FormatException and stops the
            // load.
            item.id = Convert.ToInt32(info.GetValue("@id"));
            item.times = Convert.ToInt32(info.GetValue("@times"));
            item.point = Convert.ToInt32(info.GetValue("@point"));
            item.description = info.GetValue("@description");
            item.descDetail = info.GetValue("@descDetail");
            item.icon = info.GetValue("@icon");
            item.icon_En = info.GetValue("@icon_En");
            // Dictionary.Add throws ArgumentException when an id is already present, so ids must
            // be unique.
            workConfig.Add(item.id, item);
        }
        var workRewardlist = xmlNode.GetNodeList("EverydayWorkList>0>EverydayWorkReward");
        foreach (XMLNode info in workRewardlist)
        {
            EverydayWorkReward item = new EverydayWorkReward();
            item.id = Convert.ToInt32(info.GetValue("@id"));
            item.needPoint = Convert.ToInt32(info.GetValue("@needPoint"));
            item.rewardCount = Convert.ToInt32(info.GetValue("@rewardCount"));
            item.rewardItem = info.GetValue("@rewardItem");

            workReward.Add(item.id, item);
            // Keeps the highest threshold; tiers needing 20, 50 and 100 leave 100.
            workRewardMaxPoint = Mathf.Max(workRewardMaxPoint, item.needPoint);
        }

    }
}
