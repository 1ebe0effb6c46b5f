/*
 * Draws one task row and handles its buttons. The row shows progress as finished/total and the
 * point reward, and it shows exactly one of the jump, claim and done buttons based on the progress
 * record. OnJump closes the epic gift dialog and then, by record type, opens the screen where the
 * task can be advanced. In most cases it first resets the dispersed HUD when the prize level is
 * below that case's threshold. OnFinish asks the manager to finish the task only when it is
 * complete and not yet claimed.
 */
using UnityEngine;
public class EpicTaskItem : MonoBehaviour
{
    public UILabel taskName;
    public UILabel taskCount;
    public EpicAwardItem award;
    public GameObject jumpBtn;
    public GameObject getBtn;
    public GameObject finishBtn;
    private EpicTask taskInfo;
    public void Setup(EpicTask task)
    {
        this.taskInfo = task;
        this.Refresh();
    }
    private void Refresh()
    {
        if (this.taskInfo != null)
        {
            this.taskName.text = LanguageConfManager.Instance.GetLanguageStrByKey(this.taskInfo.taskName);
            this.taskCount.text = string.Format("{0}/{1}", this.taskInfo.TaskData.finishTimes, this.taskInfo.TaskData.totalTimes);
            // The reward is always shown under the fixed key "TaskFire" with the task's point
            // value.
            this.award.Setup("TaskFire", this.taskInfo.point, 0, null);
            // Finished and claimed shows done. Finished but not claimed shows claim. Unfinished
            // shows jump.
            if (this.taskInfo.TaskData.IsFinish())
            {
                this.jumpBtn.SetActive(false);
                if (this.taskInfo.TaskData.IsGot)
                {
                    this.getBtn.SetActive(false);
                    this.finishBtn.SetActive(true);
                }
                else
                {
                    this.getBtn.SetActive(true);
                    this.finishBtn.SetActive(false);
                }
            }
            else
            {
                this.jumpBtn.SetActive(true);
                this.getBtn.SetActive(false);
                this.finishBtn.SetActive(false);
            }
        }
    }
    private void OnJump()
    {
        // The dialog is closed first. Because Close skips the dialog's own HUD reset, each case
        // below restores the HUD itself.
        EpicGiftPanel.instance.Close();
        switch ((RecordType)this.taskInfo.recordType)
        {
            case RecordType.CollectGoldInPerDay:
            {
                MarketGoodConf goodDataById = MarketConfManager.instance.GetGoodDataById(4000);
                DalsaVan.Singleton<MarketMissionGuideManager>.Instance.GuideMainMissionGoodsJinHuo(goodDataById);
                break;
            }
            case RecordType.CollectCustomerCount:
            {
                // The threshold is different for each case: 3 here, then 4, 5, 7 and 8.
                if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 3)
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }
                MarketHud.Instance.OnStarNpcClick();
                break;
            }
            case RecordType.EarnMoneyInPerDay:
            {
                if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 4)
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }
                MarketHud.Instance.OnBuid();
                break;
            }
            case RecordType.UnlockSkill1:
            case RecordType.UnlockSkill2:
            case RecordType.UnlockSkill3:
            case RecordType.UnlockSkill4:
            {
                if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 5)
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }
                MarketHud.Instance.OnSkill();
                break;
            }
            case RecordType.UnlockJz1:
            case RecordType.UnlockJz2:
            case RecordType.UnlockJz3:
            case RecordType.UnlockJz4:
            case RecordType.UnlockJz5:
            {
                // For these unlocks below level 7, only the HUD is reset and no screen opens.
                if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 7)
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }
                else
                {
                    MarketHud.Instance.OnJz(MarketJzCategory.Shop);
                }
                break;
            }
            case RecordType.FinishComSupply:
            {
                if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 8)
                {
                    MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                }
                MarketHud.Instance.OpenCarDialog();
                break;
            }
            // The station area case opens the build dialog with no level check and no HUD reset.
            case RecordType.UnlockStationAreaLevel:
            {
                MarketHud.Instance.OpenMarketBuildDialog();
                break;
            }
            default:
            {
                // Unlisted record types only restore the HUD.
                MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
                break;
            }
        }
    }
    private void OnFinish()
    {
        // Checks again that the task is finished and unclaimed, so a repeated press does not
        // finish the same task twice.
        if (this.taskInfo.TaskData != null && !this.taskInfo.TaskData.IsGot && this.taskInfo.TaskData.IsFinish())
        {
            EpicGiftManager.instance.FinishTask(this.taskInfo.TaskData.id);
        }
    }
}
