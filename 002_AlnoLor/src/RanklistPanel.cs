/*
 * Drives the ranking dialog. On start it picks the farm or market rankings depending on the
 * current game state and requests the data. Whenever a tab is chosen it rebuilds a grid of
 * RankTitle rows plus the player's own summary row (offRank). Requests go out through
 * CustomRequest.RankView, answered by DisposeRankView; through LTFamily.FamilyHelper in
 * SendWithCallback; or through GameCenter.GetRanksT, with GotRankCallback as the public entry that
 * renders CommonRankData. On success every route renders through Setup or SetupForNew, which read
 * and write the shared RankMgr singleton holding the lists, the player's own entries and per-type
 * validity and time. Rank reward messages from NotifyManager light badge sprites on the tabs, and
 * ShowAward opens a reward dialog whose confirmation removes the message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RanklistPanel : MonoBehaviour {

	/// <summary>
	/// Set in Start before any request is sent. The request callbacks reach the close label through
	/// it, and GotRankCallback ignores results while it is null.
	/// </summary>
	public static RanklistPanel instance;

	public UIGrid grid;
	public UILabel closeLabel;

	public UILabel tipLable;

	/// <summary>
	/// Row prefab that Setup and SetupForNew clone once per ranking entry under grid.
	/// </summary>
	public RankTitle ditlePrefab;

	public SVDialog familyListprefab;

	public SVDialog awardPrefab;

	public GameObject TooltipPrefab;

	/// <summary>
	/// The player's own summary row. Every tab handler and setup method rewrites its rantype and
	/// its four tile labels.
	/// </summary>
	public RankTitle offRank;

	/// <summary>
	/// Type last rendered, or last requested through the GameCenter route. It is separate from
	/// TYPE, which only the legacy Send path sets.
	/// </summary>
	public RankType cur_type;

	/// <summary>
	/// Tab widgets. Each one's sprite is the reward badge that ShowBonusWarning turns on and off;
	/// the farm and market ones also carry the TabSelect used to highlight a tab from code.
	/// </summary>
	public RankBonusTip Farm;
	public RankBonusTip Family;
	public RankBonusTip Persengongxian;
	public RankBonusTip PersonHongbao;
	public RankBonusTip Taoniu;
	public RankBonusTip Cointree;
    public RankBonusTip SuperMarket;
    public RankBonusTip SuperMarketSell;

	public static System.Action OnTabSelectCallback;

    /// <summary>
    /// Every row built by Setup or SetupForNew gets this object as its forwardEvents target.
    /// </summary>
    public GameObject hitZone;

	//排行榜类型
	private RankType TYPE;
	/// <summary>
	/// Seconds left until the next ranking activity opens. It is copied from RankMgr's validity
	/// entry when a ranking is closed, counted down in Update and formatted by GetShowTime.
	/// </summary>
	private float lastTime = 0;

	public class RankFromServer
	{
		public RankType rtype;
		public int rank;
	}

    private static System.Action pendingOpenAction;

    private static System.Action pendingEnterAction;

    /// <summary>
    /// Order matters: instance is assigned before either request path starts, because the callbacks
    /// write the close label through it.
    /// </summary>
    private void Start()
    {
        HUDTween.RaiseTween(HUDTweenType.disperse);
        if (SVGameStateManager.Instance.CurrentState() is MarketHudState)
        {
            MarketHudTween.RaiseTween(HUDTweenType.disperse);
            RankType[] types = new RankType[2] { RankType.MARKETLEVEL, RankType.MARKETSELL };
            GetComponent<RankSort>().Sort(types);
        }

        instance = this;
        LtLog.Error("是否会调获取排行榜请求的判断：" + (SVGameStateManager.Instance.CurrentState() is MarketHudState));
        // The market state goes straight to the legacy Send for MARKETLEVEL. Any other state goes
        // through the connectivity and socket checks in TryGetFarmRank, which end in the farm
        // ranking.
        if (SVGameStateManager.Instance.CurrentState() is MarketHudState)
        {
            LtLog.Error("调了获取排行榜的方法!");
            TryGetFarmRank(RankType.MARKETLEVEL);
            ShowAward(RankType.MARKETLEVEL);
            tipLable.gameObject.GetComponent<LanguageLocalization>().key = FamilyConfManager.instance.GetRankTipLocalizationKey(4);
        }
        else
        {
            TryGetFarmRank();
            ShowAward(RankType.FARMLEVEL);
            tipLable.gameObject.GetComponent<LanguageLocalization>().key = FamilyConfManager.instance.GetRankTipLocalizationKey(1);
        }

        // Paired with the removal in OnDestroy. While the panel is open, newly arriving rank
        // messages light their tab badges.
        NotifyManager.Instance.addMsgCall += AcceptBonusNotify;

        // All badges start hidden and SetBonusWarning then re-lights those with pending rank
        // messages, so these two calls must stay in this order.
        initBobusWarning();

        SetBonusWarning();

        // Opening the panel counts as reading the rankings: the unread count is zeroed and the
        // alert manager is told to refresh.
        DalsaVan.Singleton<LTRanking.RankMgr>.Instance.unreadNum = 0;
        SVEngineNotifications.RaiseAlertManagerUpdate();
		EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.排行榜);
        LogAnalyticsManager.instance.SendShowPageLog(1020, false);
    }

	private void initBobusWarning(){
		Farm.sprite.gameObject.SetActive(false);
		Family.sprite.gameObject.SetActive(false);
		Persengongxian.sprite.gameObject.SetActive(false);
		PersonHongbao.sprite.gameObject.SetActive(false);
        SuperMarket.sprite.gameObject.SetActive(false);
        SuperMarketSell.sprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Walks every pending rank message and lights the badge of each one whose type NotifyManager
	/// can extract. Messages it cannot read are skipped.
	/// </summary>
	private void SetBonusWarning()
	{
		List<FmMessage> Allmsg = NotifyManager.Instance.GetAllRankMessages();
		foreach (FmMessage msg in Allmsg) {
			int rtype = 0;
			if(NotifyManager.Instance.GetRankType(msg,out rtype))
				ShowBonusWarning((RankType)rtype,true);
		}
	}

	/// <summary>
	/// Handler for NotifyManager.addMsgCall. The content holds '|'-separated fields, the first two
	/// being ranking type and rank; for example "5|12" gives type 5 and rank 12. Messages of type
	/// 2, non-rank messages and unparsable fields are ignored. The rank is parsed only as a format
	/// check, since just the type drives the badge, and the last parameter is not read.
	/// </summary>
	private void AcceptBonusNotify(FmMessage fmsg,bool last)
	{
		if (fmsg.type == 2) {
			return;	
		}
		string[] args = fmsg.content.Split('|');
		if (fmsg.type != FmMessage.MSG_TYPE_RANK) {
			return;
		}
		int index = 0;
		int type = 0;
		if (!int.TryParse(args[index++], out type))
			return;
		int rank = 0;
		if (!int.TryParse(args[index++], out rank))
			return;
        RankType rtype = (RankType)type;
        ShowBonusWarning(rtype,true);
	}

	/// <summary>
	/// Maps a ranking type to its tab badge. Types with no branch here, such as TAONIU and
	/// COINTREE, change nothing.
	/// </summary>
	private void ShowBonusWarning(RankType type, bool view)
	{
		if (type == RankType.FARMLEVEL) {
			Farm.sprite.gameObject.SetActive( view );
		}
		if (type == RankType.FAMILYLEVEL) {
            Family.sprite.gameObject.SetActive(false);
		}
		if (type == RankType.FAMILYPERSONCONTRIBUTTION) {
			Persengongxian.sprite.gameObject.SetActive( view );
		}
		if (type == RankType.FAMILYREDPACK) {
			PersonHongbao.sprite.gameObject.SetActive( view );
		}
		if (type == RankType.MARKETLEVEL) {
			SuperMarket.sprite.gameObject.SetActive( view );
		}
		if (type == RankType.MARKETSELL) {
			SuperMarketSell.sprite.gameObject.SetActive( view );
		}
	}

    /// <summary>
    /// The market HUD tween is reset only when no other dialog is queued, so a waiting dialog keeps
    /// the HUD dispersed. Removing the handler matters because the event's delegate would otherwise
    /// keep this destroyed panel referenced and keep calling AcceptBonusNotify on it.
    /// </summary>
    void OnDestroy()
    {
        if(DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
        NotifyManager.Instance.addMsgCall -= AcceptBonusNotify;
    }

	private void SetRank(RankType obj)
	{
	}

	/// <summary>
	/// offRank.rantype is set before the level gate, so the summary row follows the chosen tab even
	/// when the request is refused. Players at level 4 or below get a toast and no request.
	/// </summary>
	private void OnTabFamilySelect()
	{
		offRank.rantype = RankType.FAMILYLEVEL;
		Clear();
		tipLable.gameObject.GetComponent<LanguageLocalization>().key = FamilyConfManager.instance.GetRankTipByType(0);
		if(SVLevelManager.Instance.Level <= 4){
			offRank.gameObject.SetActive(false);
			ToasterHelper.ShowInfoToaster("您当前等级未达到5级，5级开启家族功能", 1.5f);
			return;	
		}
		Send(RankType.FAMILYLEVEL);
	}

	/// <summary>
	/// The farm tab has no level gate and re-shows offRank, which the family tabs may have hidden.
	/// </summary>
	private void OnTabFarmSelect()
	{
		offRank.rantype = RankType.FARMLEVEL;
		offRank.gameObject.SetActive(true);
		Clear();
		tipLable.text = FamilyConfManager.instance.GetRankTipByType(1);
		Send(RankType.FARMLEVEL);
		ShowAward(RankType.FARMLEVEL);
	}

	/// <summary>
	/// Same level gate as the family tab. Here offRank is re-shown and the award dialog is offered
	/// only once the check passes.
	/// </summary>
	private void OnPersonContri()
	{
		offRank.rantype = RankType.FAMILYPERSONCONTRIBUTTION;
		Clear();
		tipLable.text = FamilyConfManager.instance.GetRankTipByType(2);
		if(SVLevelManager.Instance.Level <= 4){
			offRank.gameObject.SetActive(false);
			ToasterHelper.ShowInfoToaster("您当前等级未达到5级，5级开启家族功能", 1.5f);
			return;	
		}
		offRank.gameObject.SetActive(true);
		Send(RankType.FAMILYPERSONCONTRIBUTTION);
		ShowAward(RankType.FAMILYPERSONCONTRIBUTTION);
	}

	private void OnFamilyRedpack(){
		offRank.rantype = RankType.FAMILYREDPACK;
		Clear();
		tipLable.text = FamilyConfManager.instance.GetRankTipByType(3);
		if(SVLevelManager.Instance.Level <= 4){
			offRank.gameObject.SetActive(false);
			ToasterHelper.ShowInfoToaster("您当前等级未达到5级，5级开启家族功能", 1.5f);
			return;	
		}
		offRank.gameObject.SetActive(true);
		Send(RankType.FAMILYREDPACK);
		ShowAward(RankType.FAMILYREDPACK);
	}

	/// <summary>
	/// Placeholder tab: it hides the summary row and the closed-activity label, clears the rows and
	/// shows a toast without sending anything.
	/// </summary>
	private void OnTaoniu(){
		offRank.rantype = RankType.TAONIU;
		offRank.gameObject.SetActive(false);
		closeLabel.gameObject.SetActive(false);
		Clear();
		ToasterHelper.ShowInfoToaster("敬请期待", 1.5f);
	}

	private void OnCornTree(){
		offRank.rantype = RankType.COINTREE;
		offRank.gameObject.SetActive(false);
		offRank.rantype = RankType.COINTREE;
		closeLabel.gameObject.SetActive(false);
		Clear();
		ToasterHelper.ShowInfoToaster("敬请期待", 1.5f);
	}

    /// <summary>
    /// The page log is sent first. UseNewRank chooses between the GameCenter route, which does not
    /// pass through DisposeRankView, and the legacy Send. The award dialog is offered either way
    /// without waiting for data.
    /// </summary>
    public void OnTabMarketLevelSelect()
    {
        GameCenter.Instance.SendPageTypeLog(2, 2.ToString(), "超市等级排行");
        offRank.rantype = RankType.MARKETLEVEL;
        offRank.gameObject.SetActive(true);
        Clear();
        tipLable.gameObject.GetComponent<LanguageLocalization>().key = FamilyConfManager.instance.GetRankTipLocalizationKey(4);

        if (GlobalConfigSingleton.config.UseNewRank)
        {
            SendWithCallbackFromGamecenter(RankType.MARKETLEVEL, null);
        }
        else
        {
            Send(RankType.MARKETLEVEL);
        }
        ShowAward(RankType.MARKETLEVEL);
    }

    /// <summary>
    /// Mirror of OnTabMarketLevelSelect for the daily turnover ranking; it passes 3 to the page log
    /// and 5 to the tip key lookup.
    /// </summary>
    public void OnTabMarketSellSelect()
    {
        GameCenter.Instance.SendPageTypeLog(2, 3.ToString(), "日营业额排行");
        offRank.rantype = RankType.MARKETSELL;
        offRank.gameObject.SetActive(true);
        Clear();
        tipLable.gameObject.GetComponent<LanguageLocalization>().key = FamilyConfManager.instance.GetRankTipLocalizationKey(5);

        if (GlobalConfigSingleton.config.UseNewRank)
        {
            SendWithCallbackFromGamecenter(RankType.MARKETSELL, null);
        }
        else
        {
            Send(RankType.MARKETSELL);
        }
        ShowAward(RankType.MARKETSELL);
    }

    /// <summary>
    /// The current rows are copied into a list before being destroyed, so the loop does not walk
    /// the live hierarchy. Destroy only takes effect at the end of the frame, which is why the
    /// renderers lay the grid out again through the Reposition coroutine.
    /// </summary>
    private void Clear()
    {
        RankTitle[] rts = grid.transform.GetComponentsInChildren<RankTitle>();
        List<RankTitle> tmpArray = new List<RankTitle>(rts);
        while (tmpArray.Count > 0)
        {
            RankTitle temp = tmpArray[0];
            tmpArray.Remove(temp);
            Destroy(temp.gameObject);
        }
        tmpArray = null;
    }



	/// <summary>
	/// 这个方法用来从服务器获取排行榜数据
	/// </summary>
	/// <param name="type">排行榜类型</param>

	private void Send(RankType type)
	{
		// TYPE is the only link to DisposeRankView, which reads it when the reply arrives. A
		// second Send before the first reply changes which type that reply is parsed as.
		TYPE = type;
		// The server index is the enum's integer value, except that the two market rankings are
		// remapped to 0 and 1.
		int typeIndex = (int)type;
        if (type == RankType.MARKETLEVEL) {
            typeIndex = 0;
		} else if (type == RankType.MARKETSELL) {
            typeIndex = 1;
        }
        CustomRequest.Instance.RankView(typeIndex.ToString(), DisposeRankView);
	}

	/// <summary>
	/// Callback for CustomRequest.RankView. Only state 1 together with a JSON status of 1 is
	/// processed; anything else returns without touching the UI.
	/// </summary>
	public void DisposeRankView(int state, string msg, string resultStr)
	{
        LtLog.Error("获取排行榜请求");
        if (state == 1)
		{
            int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
			{
				return;
			}
            // data.rankList is re-serialised and mapped into RankItem objects, whose string score
            // is parsed per type below.
            string tempStr = LitJson.JsonMapper.ToObject(resultStr)["data"]["rankList"].ToJson();
            List<RankItem> rankServerBack = LitJson.JsonMapper.ToObject<List<RankItem>>(tempStr);


			List<LTFamily.IRank> rankList = new List<LTFamily.IRank>();
            LitJson.JsonData myserverRank = new LitJson.JsonData();
            int selfRank = -1;
			// Only the two market types rebuild RankMgr's list here. Other types fall through, and
			// Setup renders whatever RankMgr already holds for them.
			switch (TYPE)
			{
				case RankType.MARKETLEVEL:
					{
						// The list is RankMgr's own instance, cleared and refilled in place, so
						// every other reader of mRankList sees the new entries.
						rankList = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankList[RankType.MARKETLEVEL];
						rankList.Clear();
                        foreach (RankItem rt in rankServerBack)
						{
							LTFamily.MarketRank m = new LTFamily.MarketRank();
							m.type = TYPE;
							m.playerRank = rt.rank;
							m.playerId = rt.id;
							m.playerName = rt.name;
							m.marketPrise = int.Parse(rt.score);
							rankList.Add(m);
						}
                        // A negative my_info.rank marks the player as unranked: only the rank is
                        // stored and the previous score stays. Otherwise the score string is
                        // parsed too.
                        myserverRank = LitJson.JsonMapper.ToObject(resultStr)["data"]["my_info"];
                        selfRank = (int)myserverRank["rank"];
						if (selfRank < 0)
						{
							DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketRank.playerRank = selfRank;
						}
						else
						{
							LTFamily.MarketRank temp = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketRank;
							temp.playerRank = selfRank;
                            temp.marketPrise = int.Parse((string)myserverRank["score"]);
						}
						break;
					}
                case RankType.MARKETSELL:
                    {
                        rankList = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankList[RankType.MARKETSELL];
                        rankList.Clear();
                        foreach (RankItem rt in rankServerBack)
                        {
                            LTFamily.MarketSellRank m = new LTFamily.MarketSellRank();
                            m.type = TYPE;
                            m.playerRank = rt.rank;
                            m.playerId = rt.id;
                            m.playerName = rt.name;
                            m.marketSell = int.Parse(rt.score);
                            rankList.Add(m);
                        }
                        myserverRank = LitJson.JsonMapper.ToObject(resultStr)["data"]["my_info"];
                        selfRank = (int)myserverRank["rank"];
                        if (selfRank < 0)
                        {
                            DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketSellRank.playerRank = selfRank;
                        }
                        else
                        {
                            LTFamily.MarketSellRank temp = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketSellRank;
                            temp.playerRank = selfRank;
                            temp.marketSell = int.Parse((string)myserverRank["score"]);
                        }
                        break;
                    }

			}


			// A ranking that RankMgr marks invalid shows the closed-activity message, with a
			// countdown from its stored time, and "?" and "0" in the summary row. No rows are
			// built in that case.
			if (!DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankValid[TYPE].valid)
			{
				instance.closeLabel.gameObject.SetActive(true);
				lastTime = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankValid[TYPE].time;
				instance.closeLabel.text = "上周打榜活动已结束，谢谢各位参与！\n\r下一次打榜活动将于 " + GetShowTime() + " 后开启，敬请期待！";
				offRank.tilePaiming.text = "?";
				offRank.tileFanrongdu.text = "0";
			}
			else
			{
				instance.closeLabel.gameObject.SetActive(false);
				// This first Reposition runs before the new rows exist. The coroutine repeats it
				// at the end of the frame, once old rows are destroyed and new ones added.
				grid.Reposition();
				cur_type  = TYPE;
				Setup(TYPE);
				StartCoroutine(Reposition());
			}
		}
	}

    /// <summary>
    /// Requests a ranking through LTFamily.FamilyHelper. The callback acts only when it receives
    /// 805, then applies the same valid/closed logic as DisposeRankView to the captured type. The
    /// switch below runs right after sending, not after the reply, so the farm or market tab is
    /// highlighted and the farm award offered immediately.
    /// </summary>
    private void SendWithCallback(RankType type, System.Action action)
	{		
		int types = (int)type;
		LTFamily.FamilyHelper.Send(657418u, 
						i =>{
					        if (i == 805)
					        {
						        if (!DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankValid[type].valid)
						        {
							        instance.closeLabel.gameObject.SetActive(true);
							        lastTime = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mRankValid[type].time;
							        instance.closeLabel.text = "上周打榜活动已结束，谢谢各位参与！\n\r下一次打榜活动将于 " + GetShowTime() + " 后开启，敬请期待！";
							        offRank.tilePaiming.text = "?";
							        offRank.tileFanrongdu.text = "0";
							        return;
						        }				        
						        instance.closeLabel.gameObject.SetActive(false);
						        grid.Reposition();
						        cur_type  = type;
						        Setup(type);
						        StartCoroutine(Reposition());						        
					        }
				        } ,
						action,"b",types);
		switch(type){
		case RankType.FARMLEVEL:
			Farm.GetComponent<LTFamily.TabSelect>().Select();
			ShowAward(RankType.FARMLEVEL);
			break;
        case RankType.MARKETLEVEL:
            SuperMarket.GetComponent<LTFamily.TabSelect>().Select();
			break;
		}
	}

    /// <summary>
    /// cur_type is set before the reachability check, so it changes even when nothing is sent.
    /// Offline, only a tip is shown. Otherwise the waiting tip opens and is closed after 5 seconds
    /// whether or not data has arrived.
    /// </summary>
    private void SendWithCallbackFromGamecenter(RankType type, System.Action action)
    {
        cur_type = type;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LTFamily.FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
            LtLog.Info("socket", "连接服务器失败，请稍后重试");
            return;
        }

        LTFamily.FamilyNetTip.Open();
        LTFamily.FamilyBackgroundMgr.WaitTime(5f, () =>
        {
            LTFamily.FamilyNetTip.Close();
        });

        // This method only issues the request; nothing here receives the data.
        GameCenter.Instance.GetRanksT(type, 30);
    }

    /// <summary>
    /// Renders a CommonRankData result. It returns when no panel is open, and builds rows only when
    /// both data and data.myRank are present; otherwise the grid stays as the tab handler cleared
    /// it. The MARKETLEVEL tab is highlighted in either case.
    /// </summary>
    public void GotRankCallback(RankType type, URankModule.CommonRankData data)
    {
        if (RanklistPanel.instance == null)
        {
            return;
        }
        LTFamily.FamilyNetTip.Close();
        grid.Reposition();
        cur_type = type;

        if (data != null && data.myRank != null)
        {
			SetupForNew(type, data);
            StartCoroutine(Reposition());
        }

        switch (type)
        {
            case RankType.MARKETLEVEL:
                SuperMarket.GetComponent<LTFamily.TabSelect>().Select();
                break;

        }
    }

	/// <summary>
	/// lastTime stops decreasing once it is not positive, so it ends at most one frame below zero.
	/// The label text is rebuilt every frame while visible, so the countdown stays current.
	/// </summary>
	void Update(){
		if(lastTime > 0)
			lastTime -= Time.deltaTime;
		if(closeLabel.gameObject.activeSelf){
			closeLabel.text = "上周打榜活动已结束，谢谢各位参与！\n\r下一次打榜活动将于 " + GetShowTime() + " 后开启，敬请期待！";
		}
	}

	/// <summary>
	/// Formats lastTime as days, hours, minutes and seconds, leaving out zero parts. For example,
	/// 90061 gives 1 day (rest 3661), 1 hour (rest 61), 1 minute (rest 1) and 1 second. The first
	/// three tests use a strict '&gt;', so exactly 86400 shows as 24 hours and exactly 60 as 60
	/// seconds; any value below 1 yields an empty string.
	/// </summary>
	string GetShowTime(){
		int min = (int)lastTime;
		string showTime = string.Empty;
		if(min > 86400){//day
			int tmp = min / 86400;
			showTime += string.Format("{0}天", tmp);
			min -= 86400 * tmp;
		}
		if(min > 3600){//hour
			int h = min / 3600;
			showTime += string.Format("{0}小时", h);
			min -= 3600 * h;
		}
		if(min > 60){//min
			int tmp = min / 60;
			showTime += string.Format("{0}分钟", tmp);
			min -= 60 * tmp;
		}
		if(min >= 1){//s
			showTime += string.Format("{0}秒", min);
		}
		return showTime;
	}

    private void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject,false,false);
    }

    /// <summary>
    /// GameCenter counterpart of Setup's market branches. The summary row comes from data.myRank,
    /// where -1 shows "?", and uses GameCenter.realUid where Setup uses SocialNet.UserID. Players
    /// flagged by isCheatPlayer see "?" in every tile. Other types skip the summary row and go
    /// straight to building rows from data.ranks with RankTitle.SetupNew.
    /// </summary>
    private void SetupForNew(RankType type, URankModule.CommonRankData data)
    {
		if(type == RankType.MARKETLEVEL)
		{
            if (PlayerManager.isCheatPlayer())
            {
                offRank.market_level_obj.SetActive(false);
                offRank.tileFanrongdu.gameObject.SetActive(true);
                offRank.tilePaiming.text = "?";
				offRank.tileJiazuming.text = "?";
				offRank.tileJiazudengji.text = "?";
				offRank.tileFanrongdu.text = "?";
            }
            else
            {
                if (data.myRank.rankNum.Equals(-1))
                {
                    offRank.tilePaiming.text = "?";
                }
                else
                {
                    offRank.tilePaiming.text = data.myRank.rankNum.ToString();
                }
                offRank.tileJiazuming.text = GameRegister.getPlayerName();
                offRank.tileJiazudengji.text = GameCenter.Instance.realUid.ToString();
                offRank.tileFanrongdu.text = data.myRank.score.ToString();
                offRank.market_level_obj.SetActive(true);
                offRank.tileFanrongdu.gameObject.SetActive(false);
                // The score is truncated to int, mapped to a prise level and then to its config.
                // For example, smallLevel 3 lights the first three entries of market_level, all
                // drawn with the config's icon, and hides the rest. Without a config the icons
                // keep their previous state.
                int priseLevel = MarketConfManager.instance.GetPriseLevel((int)data.myRank.score);
                MarketPriseLevelConf confByPriseLevel = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(priseLevel);
                if (confByPriseLevel != null)
                {
                    for (int i = 0; i < offRank.market_level.Length; i++)
                    {
                        offRank.market_level[i].GetComponent<UISprite>().spriteName = confByPriseLevel.icon;
                        if (i < confByPriseLevel.smallLevel)
                            offRank.market_level[i].SetActive(true);
                        else
                            offRank.market_level[i].SetActive(false);
                    }
                }
            }            
		}

        if (type == RankType.MARKETSELL)
        {
            if (PlayerManager.isCheatPlayer())
            {
                offRank.tilePaiming.text = "?";
                offRank.tileJiazuming.text = "?";
                offRank.tileJiazudengji.text = "?";
                offRank.tileFanrongdu.text = "?";
            }
            else
            {
                if (data.myRank.rankNum.Equals(-1))
                {
                    offRank.tilePaiming.text = "?";
                }
                else
                {
                    offRank.tilePaiming.text = data.myRank.rankNum.ToString();
                }
                offRank.tileJiazuming.text = GameRegister.getPlayerName();
                offRank.tileJiazudengji.text = GameCenter.Instance.realUid.ToString();
                offRank.tileFanrongdu.text = data.myRank.score.ToString();
            }

            // For turnover the icon row is hidden and the score tile shown whether or not the
            // player is flagged.
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);

        }
		// titleId is the row's position in data.ranks (0, 1, 2…), not the server rank.
		List<URankModule.CommonRankItem> rankData = data.ranks;
		if (rankData != null && rankData.Count > 0)
		{
			int index = 0;
			foreach (URankModule.CommonRankItem lm in rankData)
			{
				RankTitle go = NGUITools.AddChild (grid.gameObject, ditlePrefab.gameObject).GetComponent<RankTitle>();
				go.titleId = index;

				go.SetupNew(type, lm);
				index ++;

                go.forwardEvents.target = hitZone;
			}
		}
	}

    /// <summary>
    /// Renders the data RankMgr holds for the given type. Family rankings below level 5 show "?"
    /// and a toast, then return before any row is built. Each type fills offRank from its own
    /// RankMgr self entry, where -1 means unranked (any negative value for farm). Contribution and
    /// red packet rankings further separate a player with no family (all "?") from one in a family
    /// but unranked (score "0").
    /// </summary>
    private void Setup(RankType type)
    {
		if(type == RankType.FAMILYLEVEL || type == RankType.FAMILYPERSONCONTRIBUTTION || type == RankType.FAMILYREDPACK){
			if(SVLevelManager.Instance.Level < 5){
				offRank.tilePaiming.text = "?";
				offRank.tileJiazuming.text = "?";
				offRank.tileJiazudengji.text = "?";
				offRank.tileFanrongdu.text = "?";
				ToasterHelper.ShowInfoToaster("5级解锁家族系统后开启此功能", 1.5f);
				return;
			}
		}
		if(type == RankType.FAMILYLEVEL){
			LTFamily.FamilyRank myfamily = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFamilyRank;
			if(myfamily.familyRank == -1){
				offRank.tilePaiming.text = "?";
				offRank.tileJiazuming.text = "?";
				offRank.tileJiazudengji.text = "?";
				offRank.tileFanrongdu.text = "?";
			}else{
				offRank.tilePaiming.text = myfamily.familyRank.ToString();
				offRank.tileJiazuming.text = myfamily.familyName;
				offRank.tileJiazudengji.text = myfamily.familyLevel.ToString();
				offRank.tileFanrongdu.text = myfamily.familyLeaderName;
			}
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);
		}

		if(type == RankType.FARMLEVEL){
			LTFamily.FarmRank myrank = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFarmRank;
			if(myrank.playerRank < 0){
				offRank.tilePaiming.text = "?";
			}else{
				offRank.tilePaiming.text = myrank.playerRank.ToString();
			}
			offRank.tileJiazuming.text = GameRegister.getPlayerName();
		    offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
			offRank.tileFanrongdu.text = SVLevelManager.Instance.Level.ToString();
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);
		}
		if(type == RankType.FAMILYPERSONCONTRIBUTTION){
			LTFamily.FamilyPersonGongxianRank myrank = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFamilygongxianRank;
			if(myrank.playerRank == -1){
				if(DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFamilyRank.familyRank == -1){
					offRank.tilePaiming.text = "?";
					offRank.tileJiazuming.text = "?";
					offRank.tileJiazudengji.text = "?";
					offRank.tileFanrongdu.text = "?";
				}
				else{
					offRank.tilePaiming.text = "?";
					offRank.tileJiazuming.text = GameRegister.getPlayerName();
					offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
					offRank.tileFanrongdu.text = "0";
				}
			}else{
				offRank.tilePaiming.text = myrank.playerRank.ToString();
				offRank.tileJiazuming.text = GameRegister.getPlayerName();
				offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
				offRank.tileFanrongdu.text = myrank.playerGongxian.ToString();
			}
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);
		}
		if(type == RankType.FAMILYREDPACK)
		{
			LTFamily.FamilyPersonRedPackRank myrank = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFamilyRedPackRank;
			if(myrank.playerRank == -1){
				if(DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfFamilyRank.familyRank == -1){
					offRank.tilePaiming.text = "?";
					offRank.tileJiazuming.text = "?";
					offRank.tileJiazudengji.text = "?";
					offRank.tileFanrongdu.text = "?";
				}
				else{
					offRank.tilePaiming.text = "?";
					offRank.tileJiazuming.text = GameRegister.getPlayerName();
					offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
					offRank.tileFanrongdu.text = "0";
				}
			}else{
				offRank.tilePaiming.text = myrank.playerRank.ToString();
				offRank.tileJiazuming.text = GameRegister.getPlayerName();
				offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
				offRank.tileFanrongdu.text = myrank.playerRedPack.ToString();
			}
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);
		}

		if(type == RankType.MARKETLEVEL)
		{
            if (PlayerManager.isCheatPlayer())
            {
                offRank.market_level_obj.SetActive(false);
                offRank.tileFanrongdu.gameObject.SetActive(true);
                offRank.tilePaiming.text = "?";
                offRank.tileJiazuming.text = "?";
                offRank.tileJiazudengji.text = "?";
                offRank.tileFanrongdu.text = "?";
            }
            else
            {
                LTFamily.MarketRank myrank = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketRank;
                if (myrank.playerRank.Equals(-1))
                {
                    offRank.tilePaiming.text = "?";
                }
                else
                {
                    offRank.tilePaiming.text = myrank.playerRank.ToString();
                }
                offRank.tileJiazuming.text = GameRegister.getPlayerName();
                offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
                offRank.tileFanrongdu.text = myrank.marketPrise.ToString();
                offRank.market_level_obj.SetActive(true);
                offRank.tileFanrongdu.gameObject.SetActive(false);
                // Same icon display as in SetupForNew, driven by the stored marketPrise instead of
                // the GameCenter score.
                int priseLevel = MarketConfManager.instance.GetPriseLevel(myrank.marketPrise);
                MarketPriseLevelConf confByPriseLevel = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(priseLevel);
                if (confByPriseLevel != null)
                {
                    for (int i = 0; i < offRank.market_level.Length; i++)
                    {
                        offRank.market_level[i].GetComponent<UISprite>().spriteName = confByPriseLevel.icon;
                        if (i < confByPriseLevel.smallLevel)
                            offRank.market_level[i].SetActive(true);
                        else
                            offRank.market_level[i].SetActive(false);
                    }
                }
            }

        }
        if (type == RankType.MARKETSELL)
        {
            if (PlayerManager.isCheatPlayer())
            {
                offRank.tilePaiming.text = "?";
                offRank.tileJiazuming.text = "?";
                offRank.tileJiazudengji.text = "?";
                offRank.tileFanrongdu.text = "?";
            }
            else
            {
                LTFamily.MarketSellRank myMarketSellRank = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.mSelfMarketSellRank;
                if (myMarketSellRank.playerRank.Equals(-1))
                {
                    offRank.tilePaiming.text = "?";
                }
                else
                {
                    offRank.tilePaiming.text = myMarketSellRank.playerRank.ToString();
                }
                offRank.tileJiazuming.text = GameRegister.getPlayerName();
                offRank.tileJiazudengji.text = SocialNet.UserID.ToString();
                offRank.tileFanrongdu.text = myMarketSellRank.marketSell.ToString();
            }
            offRank.market_level_obj.SetActive(false);
            offRank.tileFanrongdu.gameObject.SetActive(true);
        }


        // A missing or empty list leaves the grid empty. Otherwise rows are indexed 0, 1, 2… in
        // list order.
        List<LTFamily.IRank> rankData = DalsaVan.Singleton<LTRanking.RankMgr>.Instance.GetrankById(type);
		if(rankData != null && rankData.Count > 0)
		{
			int index = 0;
			foreach(LTFamily.IRank lm in rankData)
			{
				RankTitle go = NGUITools.AddChild (grid.gameObject, ditlePrefab.gameObject).GetComponent<RankTitle>();
				go.titleId = index;

				go.Setup(lm);
				index ++;

                go.forwardEvents.target = hitZone;
			}
		}
	}

    /// <summary>
    /// Waits for the end of the frame, so rows destroyed by Clear are gone and new rows are in the
    /// hierarchy before the grid lays them out.
    /// </summary>
    private IEnumerator Reposition()
    {
        yield return new WaitForEndOfFrame();
        grid.Reposition();
    }

	/// <summary>
	/// 提示框
	/// </summary>
	/// <param name="_tooltipText">提示内容</param>
	/// <param name="attachGo">提示框指向</param>
	public void ShowTooltip(string _tooltipText, GameObject attachGo){

		// Works only when a prefab is set. The tooltip gets a UIForwardEvents that forwards drag,
		// press and click, and none is added if it already has one.
		if (TooltipPrefab != null) {
			SVTooltip tip = SVTooltip.AddTooltip (attachGo, TooltipPrefab, _tooltipText);
			if(tip != null && tip.gameObject.GetComponent<UIForwardEvents>() == null)
			{
				UIForwardEvents forwardEvents = tip.gameObject.AddComponent<UIForwardEvents>();
				forwardEvents.onDrag = true;
				forwardEvents.onPress = true;
				forwardEvents.onClick = true;
			}
		}
	}

	public void RemoveRankBonus(FmMessage msg){
		List<FmMessage> AllFmMessage = NotifyManager.Instance.GetAllRankMessages();
		AllFmMessage.Remove(msg);
	}

	/// <summary>
	/// Opens the reward dialog for this type's pending rank message, if there is one. The content
	/// is parsed as in AcceptBonusNotify; for example "4|3" gives type 4 and rank 3, which select
	/// the gift config. A rank above 30 shows the NotRanking text instead of the place.
	/// </summary>
	private void ShowAward(RankType type){
		FmMessage msg = NotifyManager.Instance.GetRankMessageByType(type);
        if (msg != null)
        {
            string[] args = msg.content.Split('|');
            int index = 0;
            int rtype = 0;
            if (!int.TryParse(args[index++], out rtype))
                return;
            int rank = 0;
            if (!int.TryParse(args[index++], out rank))
                return;

            LTFamily.RankBonusConf conf = FamilyConfManager.instance.getRankingGiftConf(rtype, rank);
            GameObject dialogObject = SVUIManager.Instance.OpenDialog(awardPrefab, false);
            RankAwardPanle panle = dialogObject.GetComponent<RankAwardPanle>();
            panle.conf = conf;
            if (rtype.Equals(5))
            {//超市打榜
                panle.numlabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("RankPlace"), rank);
            }
            else
            {
                panle.numlabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("RankPlace"), rank);
            }
            if (rank > 30)
            {
                panle.numlabel.text = LanguageConfManager.Instance.GetLanguageStrByKey("NotRanking");
            }
            // The message and config are captured, so confirming later removes exactly this
            // message and hides the badge of the config's type.
            panle.onOk = delegate ()
            {
                NotifyManager.Instance.Remove(msg);
                ShowBonusWarning((RankType)conf.type, false);
            };

            SVDialog dialog = dialogObject.GetComponent<SVDialog>();
            // Clicking the dialog's scrim also runs the panel's OnCollect.
            dialog.dialogScrim.AddComponent<UIEventListener>().onClick += new UIEventListener.VoidDelegate(panle.OnCollect);

            RankAwardItem[] items = null;
            // The bonus count picks one of four prepared layouts: 8 items use tip1, 5 use tip3, 2
            // use tip2 and 1 uses tip4.
            if (conf.bonus.Count == 8)
            {
                panle.tip1.SetActive(true);
                panle.tip2.SetActive(false);
                panle.tip3.SetActive(false);
                panle.tip4.SetActive(false);
                items = panle.tip1.GetComponentsInChildren<RankAwardItem>();
            }
            else if (conf.bonus.Count == 5)
            {
                panle.tip1.SetActive(false);
                panle.tip2.SetActive(false);
                panle.tip3.SetActive(true);
                panle.tip4.SetActive(false);
                items = panle.tip3.GetComponentsInChildren<RankAwardItem>();
            }
            else if (conf.bonus.Count == 2)
            {
                panle.tip1.SetActive(false);
                panle.tip2.SetActive(true);
                panle.tip3.SetActive(false);
                panle.tip4.SetActive(false);
                items = panle.tip2.GetComponentsInChildren<RankAwardItem>();
            }
            else if (conf.bonus.Count == 1)
            {
                panle.tip1.SetActive(false);
                panle.tip2.SetActive(false);
                panle.tip3.SetActive(false);
                panle.tip4.SetActive(true);
                items = panle.tip4.GetComponentsInChildren<RankAwardItem>();
            }
            // Each item's amount is found by matching its icon sprite name to a bonus key and
            // shown as "X" plus the amount, for example X20.
            for (int i = 0; i < items.Length; i++)
            {
                items[i].numlabel.text = string.Format("X{0}", conf.bonus.Find(v => v.key == items[i].icon.spriteName).amount.ToString());
            }
        }
	}

    /// <summary>
    /// Farm path used from Start. Offline, it shows a tip and stops. Otherwise a waiting tip opens,
    /// and a 5-second timer resets SocketManager.socketState from 1 to 0. TrySend's result decides
    /// what follows: an empty result closes the tip and requests the farm ranking through
    /// SendWithCallback, and any other text is shown as the tip and logged.
    /// </summary>
    void TryGetFarmRank()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LTFamily.FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
            LtLog.Info("socket", "连接服务器失败，请稍后重试");
            return;
        }

        LTFamily.FamilyNetTip.Open();
        LTFamily.FamilyBackgroundMgr.WaitTime(5f, () =>
        {
            if (SocketManager.socketState == 1)
            {
                SocketManager.socketState = 0;
            }
        });

        SocketManager.Instance.TrySend(result =>
        {
            if (result == string.Empty)
            {
                LTFamily.FamilyNetTip.Close();

                SendWithCallback(RankType.FARMLEVEL, ConnectFailed);

            }
            else
            {
                LTFamily.FamilyNetTip.ShowTip(true, result);
                LtLog.Info("socket", result);
            }
        });
    }
	
	private void ConnectFailed()
    {
    }

    /// <summary>
    /// Market path used from Start: no connectivity check, straight to the legacy Send.
    /// </summary>
    void TryGetFarmRank(RankType _type)
    {
        Send(_type);
    }

	/// <summary>
	/// Waits 0.3 seconds, then places the panel at local position (0, 0, -100).
	/// </summary>
	private IEnumerator UpdatePos(){
		yield return new WaitForSeconds(0.3f);
		gameObject.transform.localPosition = new Vector3(0, 0, -100);
	}
}
