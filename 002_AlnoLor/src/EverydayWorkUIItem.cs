/********************************************************************

purpose:   每日工作条目挂载类

********************************************************************/
using UnityEngine;
using DalsaVan;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 每日活动条目挂载类
/// </summary>
public class EverydayWorkUIItem : MonoBehaviour
{
    public UILabel descText;

    public UILabel countText;

    /// <summary>
    /// Receives the task's done count as {0} and its required times as {1}.
    /// </summary>
    public string countTextFormat;

    public UILabel pointText;

    /// <summary>
    /// {0} is the points earned so far (done × point) and {1} is the total available (point ×
    /// times). Example: point 5, times 3, done 2 gives 10 and 15.
    /// </summary>
    public string pointTextFormat;

    public UISprite icon;

    /// <summary>
    /// Init sets this by casting item.id to the enum, so task ids must equal the enum values.
    /// </summary>
    public EverydayWorkManager.EverydayWorkType taskType;

    public EverydayWorkItem item;

    public GameObject joinBtn;

    public SVDialog detailDialog;

    public GameObject fishedTip;

    /// <summary>
    /// Shared by every item: it is the next sibling slot for an unfinished task in SortItem.
    /// ResetSortIndex must be called before each sorting pass, or slots keep counting up from the
    /// last pass.
    /// </summary>
    private static int _sortIndex = 0;

    /// <summary>
    /// 排序索引标记
    /// </summary>
    private static int sortIndex
    {
        get
        {
            return _sortIndex;
        }
        set
        {
            _sortIndex = value;
        }
    }

	/// <summary>
	/// 待显示UI
	/// </summary>
	private static GameObject panTarget;

	/// <summary>
	/// 初始化
	/// </summary>
	public void Start()
    {
        // The handler refreshes with this.item, so Init must have received an item before any
        // task-done event fires.
        EverydayWorkManager.instance.OnWorkItemDoneEvent += instance_OnWorkItemDoneEvent;
    }

    public void OnDestroy()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent -= instance_OnWorkItemDoneEvent;
    }

    void instance_OnWorkItemDoneEvent(EverydayWorkManager.EverydayWorkType obj)
    {
        this.Init(this.item);
    }

    /// <summary>
    /// 重置排序索引
    /// </summary>
    public static void ResetSortIndex()
    {
        sortIndex = 0;
    }

    /// <summary>
    /// 初始化UI显示
    /// </summary>
    /// <param name="item">任务数据资源</param>
    public void Init(EverydayWorkItem item)
    {
        this.item = item;
        this.taskType = (EverydayWorkManager.EverydayWorkType)item.id;
        this.descText.text = LanguageConfManager.Instance.GetLanguageStrByKey(item.description);
        var lang = descText.GetComponent<LanguageLocalization>();
        if (lang != null)
        {
            // The localization component's key is set to "EveryDayWorkItem_" plus the task id.
            lang.key = "EveryDayWorkItem_" + item.id;
        }
        if (countText != null)
        {
            countText.text = string.Format( countTextFormat, EverydayWorkManager.instance.getTaskDoneTimes(item.id), item.times);
        }
        if (pointText != null)
        {
            pointText.text = string.Format(pointTextFormat, EverydayWorkManager.instance.getTaskDoneTimes(item.id) * item.point, item.point * item.times);
        }
        // Simplified Chinese uses item.icon and every other language uses icon_En. The "re" and
        // "En_re" icons are swapped for "Jpn_re" when the game language is Japanese.
        string icon = LanguageMgr.Instance.CurLanguageType == SystemLanguage.ChineseSimplified ? item.icon : item.icon_En;
        if (icon.Equals("re") || icon.Equals("En_re"))
        {
            if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese) { 
                icon = "Jpn_re";
            }
        }
        this.icon.SetSprite(icon);
        // When done times reach the required times, the join button is hidden and the finished tip
        // shown; otherwise the reverse.
        if (EverydayWorkManager.instance.getTaskDoneTimes(item.id) >= item.times)
        {
            this.joinBtn.SetActive(false);
            this.fishedTip.SetActive(true);
        }
        else
        {
            this.joinBtn.SetActive(true);
            this.fishedTip.SetActive(false);
        }
    }

    /// <summary>
    /// 根据条目排序
    /// </summary>
    public void SortItem()
    {
        // Finished tasks move to the end. Unfinished ones take successive slots from the shared
        // index. Example: after a reset, sorting A (unfinished), B (finished) and C (unfinished)
        // puts A at 0, C at 1 and B last.
        if (EverydayWorkManager.instance.getTaskDoneTimes(item.id) >= item.times)
        {
            this.transform.SetAsLastSibling();
        }
        else
        {
            this.transform.SetSiblingIndex(sortIndex++);
        }
    }

    /// <summary>
    /// 加入事件
    /// </summary>
    public void OnJoinClick()
    {
        // Clicks on finished tasks are ignored.
        if (EverydayWorkManager.instance.getTaskDoneTimes(item.id) >= item.times)
        {
            return;
        }

        SVUIManager.Instance.CloseAllDialogs(closeBackground: false);
        // Cleared so a target from an earlier click is not focused again when this task type sets
        // none.
        panTarget = null;
        switch (taskType)
        {
            case EverydayWorkManager.EverydayWorkType.种植:
            case EverydayWorkManager.EverydayWorkType.饲养:
            case EverydayWorkManager.EverydayWorkType.生产:

                // The first entity returned for this work type becomes the camera target; an empty
                // list leaves no target.
                List<GameObject> list = SVEntitiesManager.Instance.getEntitiesForGuidWork((int)taskType);
                if (list.Count > 0)
                {
					panTarget = list[0];
				} 
                break;
            case EverydayWorkManager.EverydayWorkType.好友:
                SVUIManager.Instance.OpenDialog(((GameObject)Resources.Load("ui/prefabs/friend/FriendMainDialog")).GetComponent<SVDialog>());
                break;
            case EverydayWorkManager.EverydayWorkType.钓鱼:
                LtLog.Warning("TODO here!");
                break;
            case EverydayWorkManager.EverydayWorkType.挖矿:
                panTarget = GameActionUtils.FindObjectByName("Mine_01");
                break;
            case EverydayWorkManager.EverydayWorkType.订单:
                panTarget = GameActionUtils.FindObjectByName("Order_Board_01");
                break;
            case EverydayWorkManager.EverydayWorkType.超市上货:
                break;
            case EverydayWorkManager.EverydayWorkType.飞机订单:
                panTarget = GameActionUtils.FindObjectByName("Wholesaler_01");
                break;
            case EverydayWorkManager.EverydayWorkType.分享:
                string content = "{\"title\":\"梦想超市\",\"content\":\"好玩到停不下来的超市经营类游戏，还等什么，赶快下载体验吧！\"}";
                // Sharing starts only when GoogleSymble.isGoogle is true; the result arrives in
                // ShareFaceBook.
                if (GoogleSymble.isGoogle)
                {
                    ShareGoogle();
                }
                break;
            case EverydayWorkManager.EverydayWorkType.牧场:
                break;
            case EverydayWorkManager.EverydayWorkType.套牛:
                SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("TinyGame/CatchCow"));
                break;
            case EverydayWorkManager.EverydayWorkType.家族任务:
                break;
            case EverydayWorkManager.EverydayWorkType.超级寻宝家:
                panTarget = GameActionUtils.FindObjectByName("Sunny_Glade_01");
                break;
            case EverydayWorkManager.EverydayWorkType.摊位大亨:
                panTarget = GameActionUtils.FindObjectByName("Market_Stand_01");
                break;
            case EverydayWorkManager.EverydayWorkType.好友成群:
                break;
            case EverydayWorkManager.EverydayWorkType.排行榜:
                break;
        }

        // If a target was found, the camera focuses on it, an arrow points down at it, and
        // handlers are registered to remove that arrow later.
        if (panTarget != null)
        {
            SVRtsCameraController.FocusCameraAt(panTarget.transform.position, 0, null, 1);
            BouncyArrow.AttachArrow(panTarget, BouncyArrow.ArrowDirection.Down);
            RegisterResetArrow();
        }
    }

    private void ShareGoogle()
    {
        GMGSDK.ShareFacebookDynmic(ShareFaceBook);
    }

    /// <summary>
    /// On success the share task is reported done and a success toaster shows for 1.5 seconds;
    /// otherwise a failure toaster shows.
    /// </summary>
    private void ShareFaceBook(bool result)
    {
        if (result)
        {
            EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.分享);
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ShareSuccess"), 1.5f);
        }
        else
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ShareFail"), 1.5f);
        }
    }

    /// <summary>
    /// Copies share.jpg from streaming assets to the given path only if no file exists there. The
    /// coroutine waits on the request and shows the error as a toaster if the download fails.
    /// </summary>
    private IEnumerator UpdateImage(string shareImagePath)
    {
        if (!File.Exists(shareImagePath))
        {
            var shareTex = new WWW(Application.streamingAssetsPath + "/share.jpg");
            yield return shareTex;
            if (shareTex.isDone && string.IsNullOrEmpty(shareTex.error))
            {
                File.WriteAllBytes(shareImagePath, shareTex.bytes);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(shareTex.error);
            }
        }
    }

    /// <summary>
    /// Static handlers tied to the static panTarget; HideArrow removes both.
    /// </summary>
    private static void RegisterResetArrow()
    {
        SVEngineNotifications.UIFrozen += HideArrow;
        PlayStateTapGestureHandler.Instance.hanlers += OnTaped;
    }

    /// <summary>
    /// Only tap events hide the arrow; other gestures leave it in place.
    /// </summary>
    static void OnTaped(SVGestureEvent obj)
    {
        if (obj is SVTapEvent)
        {
            HideArrow(true);
        }
    }

    /// <summary>
    /// Only when frozen is true does this detach the arrow from panTarget and unsubscribe both
    /// handlers. The arrow therefore stays until the first tap or UI freeze.
    /// </summary>
    public static void HideArrow(bool frozen)
    {
        if (frozen)
        {
            BouncyArrow.DetachArrow(panTarget);
            SVEngineNotifications.UIFrozen -= HideArrow;
            PlayStateTapGestureHandler.Instance.hanlers -= OnTaped;
        }
    }

    /// <summary>
    /// 开启详情面板
    /// </summary>
    public void OnDetailClick()
    {
        // The dialog is opened before the detail dialog's singleton is given this item.
        SVUIManager.Instance.OpenDialog(this.detailDialog);
        EverydayWorkDetailDiaog.instance.Init(this.item);
    }
}
