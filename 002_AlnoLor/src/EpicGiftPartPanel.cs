/*
 * Drives the reward track tab. It shows the epic level, progress toward the next level, the lock
 * state and the buy buttons, and it fills a grid with one EpicItem per EpicReward held by the
 * manager. Awake copies the manager's reward dictionary into rewardList in enumeration order. Item
 * views are created only when more are needed and are reused on every refresh, so itemList never
 * shrinks. Four manager events and the claim-all callback lead to RefreshUI, which redraws the
 * labels, updates the list and updates the claim badge. Only a refresh with init true scrolls the
 * list toward the first unclaimed level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class EpicGiftPartPanel : MonoBehaviour
{
    public UILabel curLvText;
    public UILabel expText;
    public UISlider expSlider;
    public UIGrid uiGrid;
    public GameObject prefab;
    public GameObject hitZone;
    public GameObject dragPanel;
    public GameObject lockObj;
    public GameObject giftObj;
    public GameObject buyBtn;
    public GameObject buyedBtn;
    public GameObject buyLvBtn;
    public GameObject effect;
    public UISprite redPoint;
    public UILabel pointCount;
    /// <summary>
    /// Snapshot of the manager's rewards. It is filled once in Awake, and UpdateList matches it to
    /// itemList by index.
    /// </summary>
    private List<EpicReward> rewardList = new List<EpicReward>();
    /// <summary>
    /// Item views created so far. Entries are added but never removed.
    /// </summary>
    private List<EpicItem> itemList = new List<EpicItem>();
    public static EpicGiftPartPanel instance;
    private void Awake()
    {
        EpicGiftPartPanel.instance = this;
        Dictionary<int, EpicReward> dictionary = EpicGiftManager.instance.epicRewardDic;
        this.rewardList.Clear();
        using (Dictionary<int, EpicReward>.Enumerator enumerator = dictionary.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                KeyValuePair<int, EpicReward> current = enumerator.Current;
                this.rewardList.Add(current.Value);
            }
        }
    }
    private void Start()
    {
        // Refresh is attached to four events. Task-complete and box events reach only the badges,
        // not this view.
        EpicGiftManager.OnLevelChangeEvent += new EpicEvent(this.Refresh);
        EpicGiftManager.OnUnlockEvent += new EpicEvent(this.Refresh);
        EpicGiftManager.OnGetRewardEvent += new EpicEvent(this.Refresh);
        EpicGiftManager.OnFinishTaskEvent += new EpicEvent(this.Refresh);
        // The first draw passes init true, so the list scrolls to the next unclaimed level.
        this.RefreshUI(true);
    }
    private void OnDisable()
    {
        EpicGiftManager.OnLevelChangeEvent -= new EpicEvent(this.Refresh);
        EpicGiftManager.OnUnlockEvent -= new EpicEvent(this.Refresh);
        EpicGiftManager.OnGetRewardEvent -= new EpicEvent(this.Refresh);
        EpicGiftManager.OnFinishTaskEvent -= new EpicEvent(this.Refresh);
    }
    public void Refresh()
    {
        this.RefreshUI(false);
    }
    private void RefreshUI(bool init = false)
    {
        this.curLvText.text = EpicGiftManager.instance.EpicLevel.ToString();
        int epicPoint = EpicGiftManager.instance.EpicPoint;
        this.expText.text = string.Format("{0}/{1}", epicPoint, EpicGiftManager.perLevelEpicPoint);
        // The fill is the share of perLevelEpicPoint already earned. For example, 30 points of 100
        // gives 0.3.
        this.expSlider.sliderValue = (float)epicPoint * 1f / (float)EpicGiftManager.perLevelEpicPoint;
        bool isUnLock = EpicGiftManager.instance.isUnLock;
        // Before unlock, the lock art, the gift art and the buy button are shown. After unlock,
        // only the bought marker is shown. The level-buy button is hidden once IsMax is true.
        this.lockObj.SetActive(!isUnLock);
        this.giftObj.SetActive(!isUnLock);
        this.buyLvBtn.SetActive(!EpicGiftManager.instance.IsMax);
        this.buyBtn.SetActive(!isUnLock);
        this.buyedBtn.SetActive(isUnLock);
        // StartCoroutine runs UpdateList at once up to its yield, so the grid is filled before
        // CheckRedPoint runs.
        base.StartCoroutine(this.UpdateList(init));
        this.CheckRedPoint();
    }
    private void CheckRedPoint()
    {
        int num = EpicGiftManager.instance.CheckEpicGiftRedPointForReward();
        this.redPoint.alpha = ((num <= 0) ? 0f : 1f);
        // A zero count blanks the label instead of showing "0". The glow effect follows the same
        // count.
        this.pointCount.text = ((num <= 0) ? string.Empty : num.ToString());
        this.effect.SetActive(num > 0);
    }
    private IEnumerator UpdateList(bool init = false)
    {
        // -2 means no scroll target. GetNotGetRewardLevel() - 2 gives -2 only when that call
        // returns 0, and the list then stays at its left end.
        int targetIndex = -2;
        // Only the shortfall is created. For example, 50 rewards and no items add 50 children on
        // the first call and none after that.
        int needCount = this.rewardList.Count - this.itemList.Count;
        if (needCount > 0)
        {
            for (int i = 0; i < needCount; i++)
            {
                GameObject obj = NGUITools.AddChild(this.uiGrid.gameObject, this.prefab);
                EpicItem item = obj.GetComponent<EpicItem>();
                if (item != null)
                {
                    this.itemList.Add(item);
                }
            }
        }
        // Items beyond the reward count are hidden, not destroyed.
        for (int j = 0; j < this.itemList.Count; j++)
        {
            if (j < this.rewardList.Count)
            {
                this.itemList[j].Setup(this.rewardList[j], this.hitZone);
                this.itemList[j].gameObject.SetActive(true);
            }
            else
            {
                this.itemList[j].gameObject.SetActive(false);
            }
        }
        if (init)
        {
            targetIndex = EpicGiftManager.instance.GetNotGetRewardLevel() - 2;
            if (this.dragPanel != null)
            {
                float num = 0f;
                if (targetIndex != -2)
                {
                    // Items are 150 units wide. The offset is targetIndex*150, clamped between 0
                    // and the content width minus the panel's visible width (clipRange.z), then
                    // negated. For example, level 12 gives index 10 and 1500. With 50 items and a
                    // clip 900 wide, the cap is 6600, so the panel springs to x=-1500. Level 1
                    // gives -150, which clamps to 0.
                    num = -Mathf.Clamp((float)(targetIndex * 150), 0f, (float)(this.itemList.Count * 150) - this.dragPanel.GetComponent<UIPanel>().clipRange.z);
                }
                else
                {
                    num = 0f;
                }
                SpringPanel.Begin(this.dragPanel, Vector3.right * num, 10f);
            }
            // The grid is laid out again only on init. Later refreshes reuse the item positions
            // already in place.
            this.uiGrid.Reposition();
        }
        yield return 0;
    }
    public void CloseEffect()
    {
        this.effect.SetActive(false);
    }
    public void OnUnlock()
    {
        // The unlock purchase is offered only while the track is still locked and the event has
        // not ended.
        if (EpicGiftManager.instance.isUnLock || EpicGiftManager.instance.IsEnd)
        {
            return;
        }
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"), false);
    }
    public void OnBuyExp()
    {
        if (EpicGiftManager.instance.IsEnd)
        {
            return;
        }
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/BuyLevelWindow"), false);
    }
    public void OnOnceGet()
    {
        // Claim-all runs only while the badge count is above zero. Its callback redraws with init
        // true, so the list scrolls again to the new first unclaimed level.
        if (EpicGiftManager.instance.CheckEpicGiftRedPointForReward() > 0)
        {
            EpicGiftManager.instance.OnOnceGet(new Action(this.OnceCallback));
        }
    }
    private void OnceCallback()
    {
        this.RefreshUI(true);
    }
}
