/********************************************************************

purpose:   每日工作奖励条目挂载类

********************************************************************/

using UnityEngine;
using DalsaVan;

/// <summary>
/// 每日工作奖励条目挂载类
/// </summary>
public class EverydayWorkRweardUIItem : MonoBehaviour
{
    /// <summary>
    /// 活跃度需求文本
    /// </summary>
    public UILabel pointText;

    /// <summary>
    /// 文本格式
    /// </summary>
    public string pointTextFormat = "{0}活跃";

    /// <summary>
    /// 数量文本
    /// </summary>
    public UILabel numText;

    /// <summary>
    /// Always filled as "x" followed by the count, unlike numText, which is written only when
    /// assigned.
    /// </summary>
    public UILabel rewardCountLbl;

    /// <summary>
    /// 数量格式
    /// </summary>
    public string nunTextFormat = "{0}个";

    /// <summary>
    /// Init switches this background between two sprite names: one when the player has enough
    /// points for the reward, the other when not.
    /// </summary>
    public UISprite cellBg;

    /// <summary>
    /// 奖励图标sprite
    /// </summary>
    public UISprite itemSp;

    /// <summary>
    /// 奖励索引
    /// </summary>
    public int rewardId;

    /// <summary>
    /// 未领取可领取
    /// </summary>

    public GameObject ReceiveEnabled;

    /// <summary>
    /// 已领取不可领取
    /// </summary>

    public GameObject AlreadyGetTip;

    /// <summary>
    /// Played while the reward can be claimed and stopped otherwise. If it is left unassigned,
    /// Start takes the first Animation found on this object or its children.
    /// </summary>
    public Animation ReceiveAniEnabledAni;

    /// <summary>
    /// Enabled only while the reward can be claimed. Whenever it is disabled, its transform's
    /// rotation is reset to identity, so the icon never stays at a partly rotated angle.
    /// </summary>
    public TweenRotation tweenAni;

    /// <summary>
    /// 显示的奖励
    /// </summary>
    private EverydayWorkReward showReward;

    /// <summary>
    /// Optional hint. Init hides it first and shows it again only when this item is the first
    /// claimable reward among its siblings.
    /// </summary>
    public GameObject tipObj;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Start()
    {
        if (ReceiveAniEnabledAni == null)
        {
            ReceiveAniEnabledAni = transform.GetComponentInChildren<Animation>();
        }
        // If rewardId is not in the config, showReward stays null and the first Init is skipped.
        if (EverydayWorkConfigManager.instance.workReward.ContainsKey(rewardId))
        {
            showReward = EverydayWorkConfigManager.instance.workReward[rewardId];
        }
        if (showReward != null)
        {
            Init();
        }
        // Task completion can raise the player's points and a claim changes the claimed state, so
        // both events refresh the item. OnDestroy removes the same two handlers.
        EverydayWorkManager.instance.OnWorkItemDoneEvent += instance_OnWorkItemDoneEvent;
        EverydayWorkManager.instance.OnWorkRewardGetEvent += instance_OnWorkRewardGetEvent;
    }

    private void instance_OnWorkRewardGetEvent(int obj)
    {
        Init();
    }

    /// <summary>
    /// 打开时初始化
    /// </summary>
    public void OnEnable()
    {
        // On first activation OnEnable runs before Start, so showReward is still null and the
        // first refresh is left to Start. Later re-enables refresh from the current points and
        // claim state.
        if (showReward != null)
        {
            Init();
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public void OnDestroy()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent -= instance_OnWorkItemDoneEvent;
        EverydayWorkManager.instance.OnWorkRewardGetEvent -= instance_OnWorkRewardGetEvent;
    }

    private void instance_OnWorkItemDoneEvent(EverydayWorkManager.EverydayWorkType obj)
    {
        Init();
    }

    /// <summary>
    /// Returns the id of the first sibling reward, in the parent's child order, that has enough
    /// points and is not yet claimed; returns -1 if none. Example: with 50 points and siblings
    /// needing 20 (claimed), 40 (unclaimed) and 60, it returns the id of the 40-point reward.
    /// </summary>
    private int getUngetIndex()
    {
        int point = EverydayWorkManager.instance.getPoint();
        EverydayWorkRweardUIItem[] rewardUnits = transform.parent.GetComponentsInChildren<EverydayWorkRweardUIItem>();
        foreach (EverydayWorkRweardUIItem ewrUI in rewardUnits)
        {
            // A sibling's reward is read from the config by its id: its Start, which loads
            // showReward, may not have run yet.
            EverydayWorkReward reward;
            if (EverydayWorkConfigManager.instance.workReward.TryGetValue(ewrUI.rewardId, out reward) && reward.needPoint <= point && !EverydayWorkManager.instance.isWorkRewardGet(reward.id))
            {
                return reward.id;
            }
        }
        return -1;
    }

    /// <summary>
    /// 初始化UI显示
    /// </summary>
    public void Init()
    {
        // The hint is hidden on every refresh; only the claimable branch below can turn it back
        // on.
        if (tipObj != null)
            tipObj.SetActive(false);
        int point = EverydayWorkManager.instance.getPoint();
        pointText.text = string.Format( pointTextFormat, showReward.needPoint.ToString());
        var item = ItemManager.Instance.GetItem(showReward.rewardItem);
        string spriteName = item.icon;
        // The atlas is looked up from the sprite name and set before the sprite name itself.
        itemSp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName, string.Empty);
        itemSp.spriteName = spriteName;

        if (numText != null)
        {
            numText.text = string.Format(nunTextFormat, showReward.rewardCount);
        }

        rewardCountLbl.text = string.Format("x{0}", showReward.rewardCount);
        
            // Three states: too few points (plain background, no animation or tween); enough
            // points and already claimed (claimed tip shown, animation stopped); enough points and
            // unclaimed (tween on, animation playing).
            if (showReward.needPoint <= point)
            {
                if (EverydayWorkManager.instance.isWorkRewardGet(showReward.id))
                {
                    AlreadyGetTip.SetActive(true);
                    tweenAni.enabled = false;
                    tweenAni.transform.localRotation = Quaternion.identity;
                    if (ReceiveAniEnabledAni.isPlaying)
                    {
                        ReceiveAniEnabledAni.Stop();
                        // The rotation is reset after stopping so the icon rests upright.
                        ReceiveAniEnabledAni.transform.localRotation = Quaternion.identity;
                    }
                }
                else
                {
                    tweenAni.enabled = true;

                    AlreadyGetTip.SetActive(false);
                    ReceiveAniEnabledAni.Play();
                    if (tipObj != null)
                    {
                        // Among several claimable rewards, only the first in sibling order shows
                        // the hint.
                        tipObj.SetActive(showReward.id == getUngetIndex());
                    }
                }
                cellBg.SetSprite("haoyoutoubangzhudi");
            }
            else
            {
                AlreadyGetTip.SetActive(false);
                tweenAni.enabled = false;
                tweenAni.transform.localRotation = Quaternion.identity;
                if (ReceiveAniEnabledAni.isPlaying)
                {
                    ReceiveAniEnabledAni.Stop();
                }
                cellBg.SetSprite("haoyoutoubangzhudi1");
            }
	}

    /// <summary>
    /// 领取奖励
    /// </summary>
    public void OnClickedGetReward()
    {
            // The claim conditions are checked again here, so clicking an item that cannot be
            // claimed, or is already claimed, only refreshes and saves below.
            if (showReward.needPoint <= EverydayWorkManager.instance.getPoint() && !EverydayWorkManager.instance.isWorkRewardGet(showReward.id))
            {
				GameCenter.Instance.SendPageTypeLog(2, ((int)UIGiftType.每日任务).ToString(), "领取按钮_" + showReward.id, string.Empty);
                // key and coin stay 0 unless rewardItem is exactly "key" or "coin"; for any other
                // item both are logged as 0.
                int key = 0;
                int coin = 0;
                if (showReward.rewardItem == "key")
                {
                    key = showReward.rewardCount;
                }
                else if (showReward.rewardItem == "coin")
                {
                    coin = showReward.rewardCount;
                }

                LogAnalyticsManager.instance.SendTaskCompeleteLog(1043, 1043, key, coin);
                MarketRewardsManager.Instance.ShowRewards(showReward.rewardItem, showReward.rewardCount, false);
                // The reward is marked claimed only after the log calls and the reward display.
                EverydayWorkManager.instance.SetWrokRewardGet(showReward.id);
            }
        // Refreshes this item and saves the user data.
        Init();
        // The refresh, save and user-info send run on every click, whether or not a reward was
        // claimed.
        SVGameManager.Instance.SaveUserBlob(true, false);

            SocialNet.SendUserInfo();
    }

    /// <summary>
    /// Editor context-menu action: it overwrites showReward with config reward 1 and spawns its
    /// doober at this item, offset by -1 on z.
    /// </summary>
    [ContextMenu("测试")]
    public void tttt()
    {
        showReward = EverydayWorkConfigManager.instance.workReward[1];
        DooberReward(transform.position + new Vector3(0, 0, -1), showReward.rewardItem, showReward.rewardCount);
    }

    /// <summary>
    /// The doober is created by the UI manager; its position, pause time, size flag, language, fly
    /// target and market-HUD flag are then set here.
    /// </summary>
    protected MyDoober DooberReward(Vector3 loc, string item, int amount, int doorAmount = 1, int index = 0)
    {
        GameObject go = SVUIManager.Instance.CreateMyDoober(item, amount, loc, 0f, dobberFromreward: false, doorAmount: doorAmount, index: index);
        MyDoober md = go.GetComponent<MyDoober>();
        md.transform.position = loc;
        md.pauseTime = 1f;
        md.enableDooberSize = false;
        md.sysLanguage = LanguageMgr.Instance.CurLanguageType;
        md.flyPos = new Vector3(0.6f, -0.1f, -1f);
        md.inMarketHud = true;
        return md;
    }
}
