/*
 * Shows one combined badge for the epic gift entry. Its count is the claimable rewards plus task
 * kinds 1 and 2, recomputed on six EpicGiftManager events. If the event has already ended at
 * Start, the parent object is hidden, but the handlers are still added. OnDestroy removes every
 * handler that Start added.
 */
using UnityEngine;
public class EpicGiftRedPoint : MonoBehaviour
{
    public UISprite redpoint;
    public UILabel pointCount;
    private void Start()
    {
        if (EpicGiftManager.instance.IsEnd)
        {
            base.transform.parent.gameObject.SetActive(false);
        }
        this.CheckRedPoint();
        EpicGiftManager.OnFinishTaskEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnGetRewardEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnTaskCompeleteEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnUnlockEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnLevelChangeEvent += new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnFinishBoxEvent += new EpicEvent(this.CheckRedPoint);
    }
    private void OnDestroy()
    {
        EpicGiftManager.OnFinishTaskEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnGetRewardEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnTaskCompeleteEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnUnlockEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnLevelChangeEvent -= new EpicEvent(this.CheckRedPoint);
        EpicGiftManager.OnFinishBoxEvent -= new EpicEvent(this.CheckRedPoint);
    }
    private void CheckRedPoint()
    {
        // Uses the reward-only count, the same figure the reward tab's badge shows.
        int num = EpicGiftManager.instance.CheckEpicGiftRedPointForReward();
        int num2 = EpicGiftManager.instance.CheckEpicTaskRedPoint(1);
        int num3 = EpicGiftManager.instance.CheckEpicTaskRedPoint(2);
        // For example, 2 claimable rewards, 1 daily task and 0 weekly tasks show "3". A total of
        // zero blanks the label and hides the sprite.
        int num4 = num + num2 + num3;
        if (num4 > 0)
        {
            this.pointCount.text = num4.ToString();
            this.redpoint.alpha = 1f;
        }
        else
        {
            this.pointCount.text = string.Empty;
            this.redpoint.alpha = 0f;
        }
    }
}
