/*
 * Plain data holders: one daily work task definition and one point reward tier, filled by
 * EverydayWorkConfigManager.
 */
using UnityEngine;

public class EverydayWorkItem
{
    public int id;
    public int times;
    public string icon;
    public string icon_En;
    public string description;
    public string descDetail;
    public int point;
}

public class EverydayWorkReward
{
    public int id;
    public int needPoint;
    public string rewardItem;
    public int rewardCount;
}
