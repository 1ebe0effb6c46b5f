/*
 * Works as a static event hub for the market: each event has a Raise method that calls its
 * subscribers only if there are any. Handlers run at once, on the caller's thread, in the order
 * they subscribed. The events are static, so a subscriber stays referenced until it unsubscribes.
 * One Raise method also drives the camera: the shelf-decoration overload of
 * RaiseMarketDecorateSelect raises its event and then springs the view to the matching shelf or to
 * the cashier.
 */
using UnityEngine;

public static class MarketNotifications {

	#region Decorate

	public static event System.Action<MarketDecorateConf> MarketDecorateInBox;
	/// <summary>
	/// Each Raise checks for null before invoking, so raising with no subscribers does nothing
	/// instead of throwing.
	/// </summary>
	public static void RaiseMarketDecorateInBox(MarketDecorateConf conf){
		if (MarketDecorateInBox != null) {
			MarketDecorateInBox(conf);
		}
	}

	/// <summary>
	/// Carries shelf decoration configs, kept apart from MarketDecorateInBox, which carries general
	/// decoration configs.
	/// </summary>
	public static event System.Action<MarketShelveDecorateConf> MarketShelfDecorateInBox;
	public static void RaiseMarketShelfDecorateInBox(MarketShelveDecorateConf conf){
		if(MarketShelfDecorateInBox != null){
			MarketShelfDecorateInBox(conf);
		}
	}
	/// <summary>
	/// Uses the same config type as MarketShelfDecorateInBox but is a separate list of subscribers.
	/// </summary>
	public static event System.Action<MarketShelveDecorateConf> MarketShelfDecorateChange;
	public static void RaiseMarketShelfDecorateChange(MarketShelveDecorateConf conf){
		if(MarketShelfDecorateChange != null){
			MarketShelfDecorateChange(conf);
		}
	}

	#endregion

	#region UI

	//Header population
	public delegate void MarketLevelUpHandler(MarketLevel level);
	public static event MarketLevelUpHandler MarketLevelUp;
	/// <summary>
	/// Passes the MarketLevel object itself, so handlers read the new values from it.
	/// </summary>
	public static void RaiseMarketLevelUp(MarketLevel level){
		if(MarketLevelUp!=null){
			MarketLevelUp(level);
		}
	}
	
	//Header praise
	public delegate void MarketPraiseHandler(int value);
	public static event MarketPraiseHandler MarketPraise;
	public static void RaiseMarketPraise(int value){
		if(MarketPraise!=null){
			MarketPraise(value);
		}
	}
	
	//Header Today Income
	public delegate void MarketTodayIncomeChangeHandler(int value);
	public static event MarketTodayIncomeChangeHandler MarketTodayIncomeChange;
	public static void RaiseMarketTodayIncomeChange(int value){
		if(MarketTodayIncomeChange!=null){
			MarketTodayIncomeChange(value);
		}
	}

	/// <summary>
	/// Passes a bare int type; raisers and handlers must agree on what it means.
	/// </summary>
	public static event System.Action<int> MarketSellEvent;
	public static void RaiseMarketSellEvent(int type){
		if (MarketSellEvent != null) {
			MarketSellEvent(type);
		}
	}

	//Payment Price Level
	public delegate void MarketPriseLevelHandler(int priseLevel);
	public static event MarketPriseLevelHandler MarketPriseLevel;
	public static void RaiseMarketPriseLevel(int priseLevel){
		if (MarketPriseLevel!=null) {
			MarketPriseLevel(priseLevel);
		}
	}
	//shelve
	//Shelve level up
	public delegate void MarketShelveLevelUpHandler(MarketShelfType kind,MarketShelfLevel level);
	/// <summary>
	/// Handlers get both the shelf type and its level, so one handler can serve every shelf.
	/// </summary>
	public static event MarketShelveLevelUpHandler MarketShelveLevelUp;
	public static void RaiseMarketShelveLevelUp(MarketShelfType kind,MarketShelfLevel level){
		if (MarketShelveLevelUp!=null) {
			MarketShelveLevelUp(kind,level);
		}
	}

	//Restock Start
	public delegate void MarketShelveRestockStartHandler(MarketShelfType kind,MarketShelfLevel level);
	/// <summary>
	/// Raisers and handlers of restock start must pair with ShelveRestockEnd, not with
	/// MarketShelfRestockEnd.
	/// </summary>
	public static event MarketShelveRestockStartHandler MarketRestockStart;
	public static void RaiseMarketRestockStart(MarketShelfType kind,MarketShelfLevel level){
		if (MarketRestockStart!=null) {
			MarketRestockStart(kind,level);
		}
	}

	//Restock End
	public delegate void MarketShelveRestockEndHandler(MarketShelfType kind,MarketShelfLevel level);
	/// <summary>
	/// Passes shelf type and level, while MarketShelfRestockEnd passes the MarketShelf instance;
	/// subscribing to one never delivers the other.
	/// </summary>
	public static event MarketShelveRestockEndHandler ShelveRestockEnd;
	public static void RaiseShelveRestockEnd(MarketShelfType kind,MarketShelfLevel level){
		if (ShelveRestockEnd!=null) {
			ShelveRestockEnd(kind,level);
		}
	}
	//Good State Change
	public delegate void MarketShelveGoodStateChangeHandler(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind,MarketGoodState state);
	/// <summary>
	/// The widest signature here: shelf type, level, good type and the new good state.
	/// </summary>
	public static event MarketShelveGoodStateChangeHandler ShelveGoodStateChange;
	public static void RaiseShelveGoodStateChange(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind,MarketGoodState state){
		if (ShelveGoodStateChange!=null) {
			ShelveGoodStateChange(kind,level,goodkind,state);
		}
	}
	//Good UnLock
	public delegate void MarketShelveGoodUnLockHandler(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind);
	/// <summary>
	/// Unlock and authorize share a signature but are separate events, so a handler must subscribe
	/// to each one it needs.
	/// </summary>
	public static event MarketShelveGoodUnLockHandler ShelveGoodUnlock;
	public static void RaiseShelveGoodUnlock(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind){
		if (ShelveGoodUnlock!=null) {
			ShelveGoodUnlock(kind,level,goodkind);
		}
	}
	//Good Authorize
	public delegate void MarketShelveGoodAuthorizeHandler(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind);
	public static event MarketShelveGoodAuthorizeHandler ShelveGoodAuthorize;
	public static void RaiseShelveGoodAuthorize(MarketShelfType kind,MarketShelfLevel level,MarketGoodType goodkind){
		if (ShelveGoodAuthorize!=null) {
			ShelveGoodAuthorize(kind,level,goodkind);
		}
	}	

	/// <summary>
	/// Carries no data; handlers must read whatever NPC state they need themselves.
	/// </summary>
	public delegate void MarketNPCAtLimitHandler();
	public static event MarketNPCAtLimitHandler NPCAtLimit;
	public static void RaiseNPCAtLimit(){
		if(NPCAtLimit!=null){
			NPCAtLimit();
		}
	}
	
	//UItutorial panel event in Marketmanager 
	public delegate void MarketGoodsselloutHandler();
	public static event MarketGoodsselloutHandler Goodssellout;
	public static void RaiseGoodssellout(){
		if(Goodssellout!=null){
			Goodssellout();
		}
	}
	
	//StartPanel_Revised
	public delegate void MarketClickNewOperationHandler();
	public static event MarketClickNewOperationHandler ClickNewOperation;
	public static void RaiseClickNewOperation(){
		if(ClickNewOperation!=null){
			ClickNewOperation();
		}
	}
	
	public delegate void MarketPopularityHandler(int value);
	public static event MarketPopularityHandler MarketPopularityChange;
	public static void RaisePopularityChange(int value){
		if(MarketPopularityChange!=null){
			MarketPopularityChange(value);
		}
	}

	
	
	public delegate void MarketShelfHotSellHandler(bool hotSell);
	public static event MarketShelfHotSellHandler MarketShelfHotSell;
	public static void RaiseMarketShelfHotSell(bool hotSell){
		if(MarketShelfHotSell!=null){
			MarketShelfHotSell(hotSell);
		}
	}
	
	
	/// <summary>
	/// The instance form of the restock-end notification, for handlers that need the actual shelf
	/// object.
	/// </summary>
	public delegate void MarketShelfRestockEndHandler(MarketShelf shelf);
	public static event MarketShelfRestockEndHandler MarketShelfRestockEnd;
	public static void RaiseMarketShelfRestockEnd(MarketShelf shelf){
		if(MarketShelfRestockEnd!=null){
			MarketShelfRestockEnd(shelf);
		}
	}
	#endregion
	#region Buyer
	/// <summary>
	/// The buyer events carry no arguments. BuyerEnterShop is the one that passes the
	/// MarketNpcBuyer.
	/// </summary>
	public delegate void NpcEnterMarketHandler();
	public static event NpcEnterMarketHandler NpcEnterMarket;
	public static void RaiseNpcEnterMarket(){
		if(NpcEnterMarket!=null){
			NpcEnterMarket();
		}
	}
	
	public delegate void NpcPayMarketHandler();
	public static event NpcPayMarketHandler NpcPayMarket;
	public static void RaiseNpcPayMarket(){
		if(NpcPayMarket!=null){
			NpcPayMarket();
		}
	}
	
	public delegate void NpcLeaveMarketHandler();
	public static event NpcLeaveMarketHandler NpcLeaveMarket;
	public static void RaiseNpcLeaveMarket(){
		if(NpcLeaveMarket!=null){
			NpcLeaveMarket();
		}
	}
	
	//FewerGoods
	public delegate void NpcFewerGoodsHandler();
	public static event NpcFewerGoodsHandler NpcFewerGoods;
	public static void RaiseNpcFewerGoods(){
		if(NpcFewerGoods!=null){
			NpcFewerGoods();
		}
	}
	
	//existgoods
	public delegate void NpcExistGoodsHandler();
	public static event NpcExistGoodsHandler NpcExistGoods;
	public static void RaiseNpcExistGoods(){
		if(NpcExistGoods!=null){
			NpcExistGoods();
		}
	}
	
	
	//CannotBuyItem
	public delegate void NpcCannotBuyGoodHandler();
	public static event NpcCannotBuyGoodHandler NpcCannotBuyGood;
	public static void RaiseNpcNpcCannotBuyGood(){
		if(NpcCannotBuyGood!=null){
			NpcCannotBuyGood();
		}
	}
	
	#endregion
	#region Other

	/// <summary>
	/// The bool tells handlers whether to show or hide progress.
	/// </summary>
	public static event System.Action<bool> MarketProgressEvt;
	public static void RaiseMarketProgressEvt(bool show){
		if(MarketProgressEvt != null){
			MarketProgressEvt(show);
		}
	}

	//========================Market camera
	public static event System.Action<MarketDecorateConf> MarketDecorateSelect;
	public static void RaiseMarketDecorateSelect(MarketDecorateConf conf){
		if(MarketDecorateSelect != null){
			MarketDecorateSelect(conf);
		}
	}
	public static event System.Action<MarketShelveDecorateConf> MarketShelfDecorateSelect;
	/// <summary>
	/// Same method name as the MarketDecorateConf overload, but only this one moves the camera, so
	/// the argument type chooses the behaviour.
	/// </summary>
	public static void RaiseMarketDecorateSelect(MarketShelveDecorateConf conf){
		if(MarketShelfDecorateSelect != null){
			MarketShelfDecorateSelect(conf);
		}
		// Kinds below 6 are matched to a shelf by casting shelf.Kind to int; any other kind
		// targets the cashier.
		if(conf.kind<6){
			// Only the first shelf whose kind matches is used, because of the break; if none
			// matches, the view does not move.
			foreach(MarketShelf shelf in SuperMarket.Instance.shelfList)
			{
				if((int)shelf.Kind == conf.kind){
					// MarketSpringBg is added lazily to the MarketDragBg object. If no
					// MarketDragBg exists, instance stays null and DoAction is skipped.
					if(MarketSpringBg.instance == null)
					{
						MarketDragBg hall = (MarketDragBg)GameObject.FindObjectOfType(typeof(MarketDragBg));
						if(hall != null){
							hall.gameObject.AddComponent<MarketSpringBg>();
						}
					}
					if(MarketSpringBg.instance != null){
						MarketSpringBg.instance.DoAction(shelf.gameObject);
					}
					break;
				}
			}
		}else{
			// Reads MarketCashier.Instance.gameObject before the spring check.
			GameObject target = MarketCashier.Instance.gameObject;
			if(MarketSpringBg.instance == null)
			{
				MarketDragBg hall = (MarketDragBg)GameObject.FindObjectOfType(typeof(MarketDragBg));
				if(hall != null){
					hall.gameObject.AddComponent<MarketSpringBg>();
				}
			}
			if(MarketSpringBg.instance != null){
				MarketSpringBg.instance.DoAction(target);
			}
		}
	}

	public static event System.Action<bool> DecorateEditorMode;
	/// <summary>
	/// Handlers receive only isEditor.
	/// </summary>
	public static void RaiseDecorateEditorMode(bool isEditor, bool isShelf = false ){
		if(DecorateEditorMode != null){
			DecorateEditorMode(isEditor);
		}
	}

	public static event System.Action<int> EditorMove;
	public static void RaiseEditorMove(int containerID){
		if(EditorMove != null){
			EditorMove(containerID);
		}
	}


	/// <summary>
	/// The bool says whether placement starts or ends, and the item is the decoration being placed.
	/// </summary>
	public static event System.Action<bool,DecorateItem> EnterPlacement;
	public static void RaiseEnterPlacement(bool enter,DecorateItem item){
		if(EnterPlacement != null){
			EnterPlacement(enter,item);
		}
	}
	public static event System.Action<string, int> DecoratePayTips;
	public static void RaiseDecoratePayTips(string item, int count){
		if(DecoratePayTips != null){
			DecoratePayTips(item, count);
		}
	}

	/// <summary>
	/// LimitChange and LimitBuyed both carry a LimitType but are separate events.
	/// </summary>
	public static event System.Action<LimitType> LimitChange;
	public static void RaiseLimitChange(LimitType type){
		if(LimitChange != null){
			LimitChange(type);
		}
	}
	public static event System.Action<LimitType> LimitBuyed;
	public static void RaiseLimitBuyed(LimitType type){
		if(LimitBuyed != null){
			LimitBuyed(type);
		}
	}

	public static event System.Action PlayerControl;
	public static void RaisePlayerControl(){
		if(PlayerControl != null){
			PlayerControl();
		}
	}

	

	#region robot

	/// <summary>
	/// Raised by the month-gift reward flow only when a robot is bought while none is owned; an
	/// extension does not raise it.
	/// </summary>
	public static event System.Action BuyRobot;
	public static void RaiseBuyRobot()
	{
		if(BuyRobot != null)
		{
			BuyRobot();
		}
	}

	/// <summary>
	/// Carries no data, so handlers must read robot state from its owner.
	/// </summary>
	public static event System.Action RobotExpire;
	public static void RaiseRobotExpire()
	{
		if(RobotExpire != null)
		{
			RobotExpire();
		}
	}

	#endregion

	
	#region upgrade

	/// <summary>
	/// The upgrade events pass the config or data object with the upgrade type, so handlers read
	/// the new values from it.
	/// </summary>
	public static event System.Action<MarketGoodConf> GoodsUpGrade;
	public static void RaiseGoodsUpGrade(MarketGoodConf conf){
		if(GoodsUpGrade != null){
			GoodsUpGrade(conf);
		}
	}
	public static event System.Action<MarketShopData,JzUpgradeType> MarketShopUpGrade;
	public static void RaiseMarketShopUpGrade(MarketShopData data, JzUpgradeType upgradeType){
		if(MarketShopUpGrade != null){
			MarketShopUpGrade(data, upgradeType);
		}
	}
	public static event System.Action<MarketHouseData,JzUpgradeType> MarketHouseUpGrade;
	public static void RaiseMarketHouseUpGrade(MarketHouseData data, JzUpgradeType upgradeType){
		if(MarketHouseUpGrade != null){
			MarketHouseUpGrade(data, upgradeType);
		}
	}
	/// <summary>
	/// The bool switches the market mask on or off.
	/// </summary>
	public static event System.Action<bool> MarketMask;
	public static void RaiseMarketMask(bool mask){
		if(MarketMask != null){
			MarketMask(mask);
		}
	}
	

	#endregion

	//npc enter dialogue;
	public static event System.Action<MarketNpcBuyer> BuyerEnterShop;
	/// <summary>
	/// Passes the entering buyer, unlike the argument-free NPC events above.
	/// </summary>
	public static void RaiseBuyerEnterShop(MarketNpcBuyer buyer){
		if(BuyerEnterShop != null){
			BuyerEnterShop(buyer);
		}
	}

	//visit friend park
	public static event System.Action<bool> VisitMarketPark;
	/// <summary>
	/// True when the park being visited belongs to a friend.
	/// </summary>
	public static void RaiseVisitMarketPark(bool friendPark){
		if(VisitMarketPark != null){
			VisitMarketPark(friendPark);
		}
	}

	public static event System.Action SellCar;
	public static void RaiseSellCar(){
		if(SellCar != null){
			SellCar();
		}
	}
	#endregion

    /// <summary>
    /// Passes the uid whose park data changed, so handlers can ignore other users.
    /// </summary>
    public static event System.Action<ulong> ParkDataChange;
    public static void RaiseParkDataChange(ulong uid)
    {
        if (ParkDataChange != null)
        {
            ParkDataChange(uid);
        }
    }
	/// <summary>
	/// Carries no arguments; handlers reload car data themselves.
	/// </summary>
	public static event System.Action CarDataChange;
	public static void RaiseCarDataChange(){
		if(CarDataChange != null){
			CarDataChange();
		}
	}
}
