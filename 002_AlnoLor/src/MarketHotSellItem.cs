/*
 * Shows one market shelf's hot-sell panel and starts a hot sale when the player clicks it. SetUp
 * binds the shelf and fills in the stock label, bar and icon, and Update keeps the stock numbers
 * current every frame. A click passes several guards, then records mission progress, marks the
 * shelf HotSell, sets its end time and plays a short fill animation. When the fill ends, the panel
 * switches to its on-sale layout and destroys itself. The panel also removes itself when UIFrozen
 * is raised with false or the shelf's good id turns -1, and OnDestroy may restore the shelf's
 * bubble and effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LTFamily;

public class MarketHotSellItem : MonoBehaviour {

    public UILabel desc;
    public UISprite icon;
    public UILabel labelProgress;
    public UISprite progress;
    public UILabel lastTime;
    public MarketShelf cur_shelf;
    public GameObject time;
    public GameObject unHotsell;

    //显示热卖倒计时服务器时间点,本地时间是否准确
    public GameObject remaiTipGo;
    public UILabel shezhiLabel;

    /// <summary>
    /// Subscribes to UIFrozen here, and OnDestroy unsubscribes, so the handler lives only as long
    /// as this object.
    /// </summary>
    private void Start()
    {
        SVEngineNotifications.UIFrozen += UIFrozenCallback;
        LogAnalyticsManager.instance.SendShowPageLog(1132, false);
    }

    /// <summary>
    /// Only a false value removes the panel; a true value leaves it as it is.
    /// </summary>
    private void UIFrozenCallback(bool obj)
    {
        if(obj == false)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Its active state also serves as the "start animation running" flag: OnStartHotSell turns it
    /// on and checks it first, and SetRemai turns it off.
    /// </summary>
    public GameObject jinduGo;
    public UISprite weiJindutiao;
    /// <summary>
    /// Every removal path ends here (freeze, finished fill, emptied shelf). The shelf's bubble and
    /// effect come back only when the shelf is still HotSell and cur_HotsellQipao is null.
    /// </summary>
    private void OnDestroy()
    {
        if(cur_shelf != null && cur_shelf.shelfOffer.state == MarketShelfState.HotSell && cur_shelf.cur_HotsellQipao == null)
        {
            cur_shelf.ShowHotsellQipao();
            cur_shelf.ShowHotsellEffect();
        }
        SVEngineNotifications.UIFrozen -= UIFrozenCallback;
    }

    public void SetUp(MarketShelf shelf, MarketGoodConf conf)
    {
        cur_shelf = shelf;
        // Stock comes from the manager, keyed by the shelf's current good and shelf id. For
        // example, remainNum 3 and totalNum 12 give the label "3/12" and a fill of 0.25.
        MarketShelfGoodData data = SuperMarketMgr.GetGoodData2ShelfData(shelf.shelfOffer.cur_goodId, shelf.shelfId);
        labelProgress.text = string.Format("{0}/{1}", data.remainNum, data.totalNum);
        progress.fillAmount = (float)data.remainNum / (float)data.totalNum;
        desc.text = conf.NameForCureentLanguage();

        icon.spriteName = conf.IconForCurrentLanguage();
        var iconSprite = icon.GetAtlasSprite();
        // The icon is scaled to 75% of the atlas sprite's outer size, so a 100x80 sprite gives a
        // scale of 75x60.
        icon.transform.localScale = new Vector3(iconSprite.outer.width * 0.75f, iconSprite.outer.height * 0.75f, 1);

        // If the shelf is already on hot sale, the panel opens straight in the finished layout.
        if(cur_shelf.shelfOffer.state == MarketShelfState.HotSell)
        {
            SetRemai();
        }
    }

    void OnClick()
    {
        OnStartHotSell();
    }

    void OnStartHotSell()
    {
        // While the fill runs, any further click only shows a toast (and only when no InfoToaster
        // is up), then returns.
        if(jinduGo.activeSelf)
        {
            if(InfoToaster.Instance == null)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZHotting"), 1.5f);
            }
            return;
        }
        if (cur_shelf.ShelfState() == MarketShelfState.HotSell)
        {
            if (InfoToaster.Instance == null)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZHotted"), 1.5f);
            }
            return;
        }
        // Only one shelf may be on hot sale at a time, so a HotSell entry for any other shelf id
        // blocks this one.
        var shelf = DalsaVan.Singleton<SuperMarketMgr>.Instance.shelfDatas.Find(v => v.state == MarketShelfState.HotSell);
        if (shelf != null && shelf.id != cur_shelf.shelfId)
        {
            if (InfoToaster.Instance == null)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZHotTwo"), 1.5f);
            }
            return;
        }
        // A good id of -1 marks an empty shelf. A click on an empty shelf does nothing, and Update
        // destroys the panel in that case.
        if (cur_shelf.shelfOffer.cur_goodId!=-1)
        {
            MarketMissionManager.instance.OnMissionProcessChanged(SuperMarketMissionType.HotLineGoods);
            EpicGiftManager.instance.RecordTask(RequstType.andHotLineNumberItem);
            // Daily work counts the sale once as it starts, not each time a panel shows it on sale.
            EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.设置热卖);
            var mission = RandomMissionManager.instance.dailyMissionDatas.Find(v => v.missionType == RandomMission.RandomMissionType.HotLine);
            // The daily HotLine mission counts only when its missionName equals the good id as
            // text; for example, good 205 matches "205".
            if(mission != null && mission.missionName == cur_shelf.shelfOffer.cur_goodId.ToString())
            {
                mission.completeNum++;
            }
            cur_shelf.shelfOffer.state = MarketShelfState.HotSell;
            // The end time comes from the local clock, not the server clock.
            GotCurrentTime();
            jinduGo.SetActive(true);
            // While the bar fills, unHotsell is shrunk to 60% and moved to y=5. SetRemai later
            // restores scale one and y=-7.
            var scale = unHotsell.transform.localScale;
            scale *= 0.6f;
            unHotsell.transform.localScale = scale;
            var pos = unHotsell.transform.localPosition;
            pos.y = 5f;
            unHotsell.transform.localPosition = pos;

            StartCoroutine(PlayweiJindutiao());
            SuperMarket.NotiFyAllBuyerHotSell(cur_shelf);           
        }

    }
    // 已经拿到服务器时间
    private void GotServerTime(long serverTime)
    {
        // Sets the end time to server time plus hotsellTime, then unsubscribes from GetServerTime
        // so it runs once per subscription.
        cur_shelf.shelfOffer.hotSellEndTime = SVTime.ServerTimeUnix() + cur_shelf.shelfConf.hotsellTime;
        SVGameNotifications.GetServerTime -= GotServerTime;
    }
    // 没有拿到服务器时间
    private void GotCurrentTime()
    {
        // For example, a local time of 1,000,000 and a hotsellTime of 600 give an end time of
        // 1,000,600.
        cur_shelf.shelfOffer.hotSellEndTime = SVTime.CurrentUnix() + cur_shelf.shelfConf.hotsellTime;
    }

    // 尝试上传
    private void TryRestock(System.Action callBack)
    {
        // The tip opens before the reachability check. With no network, it shows the GNotice15
        // text and returns without calling callBack.
        FamilyNetTip.Open();
        // 网络监测
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LTFamily.FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
            LtLog.Info("socket", "连接服务器失败，请稍后重试");
            return;
        }
        // After 5 seconds, a socket still in the networking state is marked fail.
        FamilyBackgroundMgr.WaitTime(5, () =>
        {
            if (SocketManager.socketState == ConnectStateType.networking)
            {
                SocketManager.socketState = ConnectStateType.fail;
            }
        });
        SocketManager.Instance.TrySend(result =>
        {
            // An empty result runs callBack; any other text is shown in the tip and logged.
            if (result == string.Empty)
            {
                //回掉
                callBack();
            }
            else
            {
                FamilyNetTip.ShowTip(true, result);
                LtLog.Info("socket", result);
            }
        });
    }

    /// <summary>
    /// The bar fills at 1.2 per second during the guided flow (about 0.83 s) and at 1 per second
    /// otherwise, starting from its current fill. When it is full, the panel applies the final
    /// layout and destroys itself, which triggers OnDestroy.
    /// </summary>
    IEnumerator PlayweiJindutiao()
    {
        while(weiJindutiao.fillAmount < 1)
        {
            if (FTUEManager.IsOnRails())
            {
                weiJindutiao.fillAmount += Time.deltaTime * 1.2f;
            }
            else
            {
                weiJindutiao.fillAmount += Time.deltaTime * 1f;
            }
            yield return null;
        }
        SetRemai();
        Destroy(this.gameObject);

    }

    /// <summary>
    /// Builds the on-sale layout: hides the bar and tip, resets unHotsell, shows the OnHotSale text
    /// and centres that label on x.
    /// </summary>
    void SetRemai()
    {
        jinduGo.SetActive(false);
        remaiTipGo.SetActive(false);
        unHotsell.transform.localScale = Vector3.one;
        var pos = unHotsell.transform.localPosition;
        pos.y = -7f;
        unHotsell.transform.localPosition = pos;
        shezhiLabel.text = LanguageConfManager.Instance.GetLanguageStrByKey("OnHotSale");
        pos = shezhiLabel.transform.localPosition;
        pos.x = 0f;
        shezhiLabel.transform.localPosition = pos;
    }

    private void Update()
    {
        // Polling each frame catches a shelf cleared elsewhere and removes the panel at once.
        if(cur_shelf.shelfOffer.cur_goodId.Equals(-1))
        {
            Destroy(gameObject);
        }
        else
        {
            MarketShelfGoodData data = SuperMarketMgr.GetGoodData2ShelfData(cur_shelf.shelfOffer.cur_goodId, cur_shelf.shelfId);
            labelProgress.text = string.Format("{0}/{1}", data.remainNum, data.totalNum);
            progress.fillAmount = (float)data.remainNum / (float)data.totalNum;
        }
    }

    public void Clearance()
    {
        cur_shelf.Clearance();
    }
}
