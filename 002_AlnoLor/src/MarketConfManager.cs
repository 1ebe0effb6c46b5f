/*
 * Loads the market game's configuration tables from TextAssets assigned in the Unity inspector and
 * answers lookups against them for the rest of the game. Awake publishes the component as the
 * static instance and, when Md5CheckKey is set, times an MD5 check of every asset. Start then
 * calls LoadData, which parses each XML or colon-separated text asset into the public lists and
 * dictionaries, sorting some and splitting others into derived lists. The getters below are linear
 * scans or Find calls over those collections. They return null, zero, empty or a fixed default
 * when nothing matches, so they only give real answers after Start has run.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System;
using DalsaVan;

public class MarketConfManager : MonoBehaviour {
	/// <summary>
	/// 商店建筑路径
	/// </summary>
	public List<MarketPrefabPathConf> marketPrefabPath = new List<MarketPrefabPathConf>();
	/// <summary>
	/// 商品
	/// </summary>
	public List<MarketGoodConf> markeGoods = new List<MarketGoodConf>();
	/// <summary>
	/// 超市等级
	/// </summary>
	public List<MarkeLevelConf> markeLevels = new List<MarkeLevelConf>();
	/// <summary>
	/// 声望等级
	/// </summary>
	public List<MarketPriseLevelConf> marketPriseLevels = new List<MarketPriseLevelConf>();
	/// <summary>
	/// 货架等级
	/// </summary>
	public List<MarketShelfLevelConf> marketShelfLevels = new List<MarketShelfLevelConf>();
	/// <summary>
	/// Npc
	/// </summary>
	public List<MarketNpcConf> marketNpcs = new List<MarketNpcConf>();
	/// <summary>
	/// 存储挂斗解锁配置表
	/// </summary>
	public List<StoreHouseManager.StockSlotConfig> marketStockSlotConfig = new List<StoreHouseManager.StockSlotConfig>();
	/// <summary>
	/// 仓库大小  各等级下商店大小的对应表
	/// </summary>
	public List<StoreHouseManager.StorageConfig> marketStorageConfig = new List<StoreHouseManager.StorageConfig>();
	/// <summary>
	/// 主线任务
	/// </summary>
	public List<MainTask> mainTaskList = new List<MainTask>();
	/// <summary>
	/// 商城任务
	/// </summary>
	public List<MarketMission> marketMisssionList = new List<MarketMission>();
	/// <summary>
	/// 每日随机任务奖励
	/// </summary>
	public List<DailyRandomMissionReward> dailyRandomMissionRewards = new List<DailyRandomMissionReward>();
	/// <summary>
	/// 明星顾客
	/// </summary>
	public Dictionary<int, MarketStarNpcConf> marketStarNpcs = new Dictionary<int, MarketStarNpcConf>();
	/// <summary>
	/// 明星顾客任务
	/// </summary>
	public List<MarketStarNpcTaskConfig> marketStarNpcTasks = new List<MarketStarNpcTaskConfig>();
	/// <summary>
	/// 路线
	/// </summary>
	public Dictionary<MarketLevel, List<MarketPathDirectionConf>> marketPathDirections = new Dictionary<MarketLevel, List<MarketPathDirectionConf>>();
	/// <summary>
	/// NpcBubbletext
	/// </summary>
	public List<MarketNpcBubbleText> marketNpcBubbleTexts = new List<MarketNpcBubbleText>();
	/// <summary>
	/// 行人路线
	/// </summary>
	public List<MarketPedestrianPathText> marketPedestrianPathTexts = new List<MarketPedestrianPathText>();
	/// <summary>
	/// 任务气泡
	/// </summary>
	public Dictionary<string, string> marketQuestBubbleTexts = new Dictionary<string, string>();
	/// <summary>
	/// 不进入NPC
	/// </summary>
	public List<MarketPathInValidate> pathInValidateTexts = new List<MarketPathInValidate>();
	/// <summary>
	/// 货架更换车间种类
	/// </summary>
	public List<MarketShelfKindConf> marketShelfKindConfs = new List<MarketShelfKindConf>();
	/// <summary>
	/// 选择货架上的商品
	/// </summary>
	public List<MarketShelfSelectConf> marketShelfSelects = new List<MarketShelfSelectConf>();
	/// <summary>
	/// 装饰商品
	/// </summary>
	public List<MarketDecorateConf> marketDecorates = new List<MarketDecorateConf>();
	/// <summary>
	/// 货架装饰
	/// </summary>
	public Dictionary<int, MarketShelveDecorateConf>  marketshelveDecorateDic = new Dictionary<int, MarketShelveDecorateConf>();
	/// <summary>
	/// 货架装饰
	/// </summary>
	public List<MarketShelveDecorateConf>  marketshelveDecorates = new List<MarketShelveDecorateConf>();
	/// <summary>
	/// 货架装饰
	/// </summary>
	public List<string> marketShelfType = new List<string>();
	/// <summary>
	/// 各种类型装饰品的解锁等级与货架等级及超市等级相关
	/// </summary>
	public Dictionary<string, int> marketShelfUnlockLevel = new Dictionary<string, int>();
	/// <summary>
	/// 背景板装饰
	/// </summary>
	public List<MarketContainerConf> marketContainers = new List<MarketContainerConf>();
	/// <summary>
	/// 商店装饰
	/// </summary>
	public List<MarketShopConf> marketShops = new List<MarketShopConf>();
	/// <summary>
	/// 电影院分类
	/// </summary>
	public List<MarketShopConf> movieShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 美发店分类
	/// </summary>
	public List<MarketShopConf> barberShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 宠物店分类
	/// </summary>
	public List<MarketShopConf> petShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 火锅店分类
	/// </summary>
	public List<MarketShopConf> hotPotShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 玩具店分类
	/// </summary>
	public List<MarketShopConf> toyShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 早餐店分类
	/// </summary>
	public List<MarketShopConf> breakfastShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 咖啡店分类
	/// </summary>
	public List<MarketShopConf> cafesShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 甜点店分类
	/// </summary>
	public List<MarketShopConf> cakeShopCategory = new List<MarketShopConf>();
	/// <summary>
	/// 研究店
	/// </summary>
	public List<MarketYanJiuDianConf> yanJiuDians = new List<MarketYanJiuDianConf>();
	/// <summary>
	/// 市场店
	/// </summary>
	public List<MarketHouseConf> marketHouses = new List<MarketHouseConf>();
	/// <summary>
	/// 市场车 
	/// </summary>
	public List<CarConf> marketCars = new List<CarConf>();
	/// <summary>
	/// 市场购买的车 
	/// </summary>
	public List<CarConf> marketCarsStore = new List<CarConf>();
	/// <summary>
	/// 市场停车场
	/// </summary>
	public List<ParkConf> marketParks = new List<ParkConf>();
	/// <summary>
	/// 市场停车场扩容
	/// </summary>
	public List<CarportExpand> carportExpands = new List<CarportExpand>();
	/// <summary>
	/// 头像
	/// </summary>
	public List<UserIcon> userIcons = new List<UserIcon>();
	/// <summary>
	/// 男头像
	/// </summary>
	public List<UserIcon> userIconsBoy = new List<UserIcon>();
	/// <summary>
	/// 女头像
	/// </summary>
	public List<UserIcon> userIconGirl= new List<UserIcon>();
	/// <summary>
	/// 聊天表情
	/// </summary>
	public List<MarketChatEmojConf> marketChatEmojList = new List<MarketChatEmojConf>();

	/// <summary>
	/// Raw table sources, set in the inspector. Every one is read in LoadData and all but
	/// Asset_CarportExpand are also passed to Md5Check, so a missing reference throws there.
	/// </summary>
	public TextAsset marketprefabData;

	public TextAsset marketGoodsPropertyData;

	public TextAsset marketlevelData;

	public TextAsset marketPriseLevelData;

	public TextAsset marketshelfLevelData;

	public TextAsset marketNpcData;

	public TextAsset marketStarNpcData;

	public TextAsset marketPathData;

	public TextAsset bubbleText;

	public TextAsset StoreHouseStockSlotData;

	public TextAsset StoreHouseStorageData;

	public TextAsset QuestDialogText;

	public TextAsset pathInValidateText;

	public TextAsset pedestrianPathText;

	public TextAsset marketShelfKindData;
	
	public TextAsset marketShelfSelectText;

	public TextAsset marketDecorateText;

	public TextAsset marketShelfDecorateText;

	public TextAsset marketContainerText;

	public TextAsset marketShopText;

	public TextAsset YanJiuDianText;

	public TextAsset marketHouseText;

	public TextAsset marketCarText;

	public TextAsset marketParkText;

	public TextAsset Asset_CarportExpand;
	
	public TextAsset marketDailyRandomMissionReward;
	
	public TextAsset Asset_MarketMainTask;

	public TextAsset Asset_MarketMisssion;

	public TextAsset Asset_UserIcons;

	public TextAsset AssetEmojicon;
	
	/// <summary>
	/// When true, Awake runs Md5Check and logs how long it took.
	/// </summary>
	public bool Md5CheckKey;

	private ShopCategory curShopCategory;
    
	/// <summary>
	/// Set in Awake. The static getters and GetStarNpc read the tables through this reference, so
	/// they see data only once this component has run Start.
	/// </summary>
	public static MarketConfManager instance;

	public bool Md5Check()
	{
		// Each asset's bytes go to MD5EncryptCheck with a fixed label, and the results are
		// combined with &=. One false result makes the whole check false, but every asset is still
		// checked.
		bool result = true;
	 	result = Md5Verify.MD5Creater.MD5EncryptCheck(marketprefabData.bytes, "MarketPrefab");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketGoodsPropertyData.bytes, "MarketProperty");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketlevelData.bytes, "MarketLevel");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketPriseLevelData.bytes, "MarketPriseLevel");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketshelfLevelData.bytes, "MarketShelfLevel");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketNpcData.bytes, "MarketNpc");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketStarNpcData.bytes, "MarketStarNpc");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketPathData.bytes, "MarketPathDir");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(bubbleText.bytes, "Bubbletext");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(StoreHouseStockSlotData.bytes, "MarketStock");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(StoreHouseStorageData.bytes, "MarketStorage");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(QuestDialogText.bytes, "QuestDialogText");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(pathInValidateText.bytes, "PathValidateText");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(pedestrianPathText.bytes, "PedestrianPathText");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketShelfKindData.bytes, "MarketShelfKind");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketShelfSelectText.bytes, "MarketShelfSelect");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketDecorateText.bytes, "MarketDecoration");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketShelfDecorateText.bytes, "MarketShelfDecorate");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketContainerText.bytes, "MarketContainer");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketShopText.bytes, "MarketShops");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(YanJiuDianText.bytes, "MarketYanJiuDian");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketHouseText.bytes, "MarketHouses");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketCarText.bytes, "cars");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketParkText.bytes, "parks");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(marketDailyRandomMissionReward.bytes, "RandomMissionReward");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(Asset_MarketMainTask.bytes, "MainTask");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(Asset_MarketMisssion.bytes, "missionData");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(Asset_UserIcons.bytes, "UserIcons");
		result &= Md5Verify.MD5Creater.MD5EncryptCheck(AssetEmojicon.bytes, "ChatEmoticon");
		return result;
	}

	void  Awake()
	{
		// Assigned before Start, so other components' Start methods can reach the instance, but
		// its tables stay empty until this Start has run LoadData.
		instance = this;
		if (Md5CheckKey)
		{
			// Wall-clock timing around the check. The elapsed milliseconds go to the error log so
			// they show in builds that filter lower log levels. The check's boolean result is not
			// kept here.
			DateTime time1 = DateTime.Now;
			Md5Check();
			DateTime time2 = DateTime.Now;
			TimeSpan ts = time2.Subtract(time1);
			Debug.LogError("MD5验证总共花费ms = " + ts.TotalMilliseconds);
		}
	}

	// Use this for initialization
	void Start ()
	{
		LtLog.Info("sdk","initChannelId : Complete Load MarketConfManager");
		LoadData();
	}

	/// <summary>
	/// Must run only once. Every table is appended without clearing, and the Dictionary.Add calls
	/// would throw on the keys already present from a first run.
	/// </summary>
	private void LoadData()
	{
		//商店建筑路径
		XMLParser parser = new XMLParser();
		XMLNode xNode = parser.Parse(marketprefabData.text);
		XMLNodeList nodeList = xNode.GetNodeList("marketPaths>0>marketPath");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketPrefabPathConf marketPrefabPathConf = MarketPrefabPathConf.Load(node);
			marketPrefabPath.Add(marketPrefabPathConf);
		}

		//商品属性表
		xNode = parser.Parse(marketGoodsPropertyData.text);
		nodeList = xNode.GetNodeList("marketProperties>0>marketProperty");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketGoodConf marketGoodConf = MarketGoodConf.Load(node);
			markeGoods.Add(marketGoodConf);
		}

		//超市等级表
		xNode = parser.Parse(marketlevelData.text);
		nodeList = xNode.GetNodeList("markeLevels>0>markeLevel");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarkeLevelConf markeLevelConf = MarkeLevelConf.Load(node);
			markeLevels.Add(markeLevelConf);
		}
		xNode = parser.Parse(Asset_MarketMainTask.text);
		nodeList = xNode.GetNodeList("MainTasks>0>MainTask");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MainTask marketMissionConf = MainTask.Load(node);
			mainTaskList.Add(marketMissionConf);
		}
		xNode = parser.Parse(Asset_MarketMisssion.text);
		nodeList = xNode.GetNodeList("missionDatas>0>missionData");
		for (int i = 0; i < nodeList.Count; i++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketMission marketMission = MarketMission.LoadMission(node);
			marketMisssionList.Add(marketMission);
		}
		//声望等级表
		xNode = parser.Parse(marketPriseLevelData.text);
		nodeList = xNode.GetNodeList("markePriseLevels>0>markePriseLevel");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketPriseLevelConf marketPriseLevelConf = MarketPriseLevelConf.Load(node);
			marketPriseLevels.Add(marketPriseLevelConf);
		}

		//货架等级表
		xNode = parser.Parse(marketshelfLevelData.text);
		nodeList = xNode.GetNodeList("MarketShelfLevels>0>MarketShelfLevel");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketShelfLevelConf markeShelfLevelConf = MarketShelfLevelConf.Load(node);
			marketShelfLevels.Add(markeShelfLevelConf);
		}

		//Npc表
		xNode = parser.Parse(marketNpcData.text);
		nodeList = xNode.GetNodeList("marketNpcs>0>marketNpc");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketNpcConf marketNpcConf = MarketNpcConf.Load(node);
			marketNpcs.Add(marketNpcConf);
		}
        
		//存储挂斗解锁表
		xNode = parser.Parse(StoreHouseStockSlotData.text);
		nodeList = xNode.GetNodeList("StockSlotDatas>0>StockSlotData");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			StoreHouseManager.StockSlotConfig marketStockSlotConf = StoreHouseManager.StockSlotConfig.Load(node);
			marketStockSlotConfig.Add(marketStockSlotConf);
		}

		//仓库大小  各等级下商店大小的对应表
		xNode = parser.Parse(StoreHouseStorageData.text);
		nodeList = xNode.GetNodeList("StorageDatas>0>StorageData");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			StoreHouseManager.StorageConfig marketStorageConf = StoreHouseManager.StorageConfig.Load(node);
			marketStorageConfig.Add(marketStorageConf);
		}
		//排序
		marketStorageConfig.Sort(delegate(StoreHouseManager.StorageConfig a, StoreHouseManager.StorageConfig b)
		{
			// Orders storage rows by ascending level, whatever their order in the file.
			return a.level - b.level;
		});

		xNode = parser.Parse(marketDailyRandomMissionReward.text);
		nodeList = xNode.GetNodeList("RandomMissionRewards>0>RandomMissionReward");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			DailyRandomMissionReward conf = DailyRandomMissionReward.Load(node);
			dailyRandomMissionRewards.Add(conf);
		}

		xNode = parser.Parse(marketStarNpcData.text);
		// The star NPC asset holds two sections, NPCs and tasks, read from the same parsed node
		// below.
		nodeList = xNode.GetNodeList("MarketStartNPCConfig>0>marketStarNpcs>0>marketStarNpc");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketStarNpcConf conf = MarketStarNpcConf.Load(node);
			// Keyed by the row's id. A duplicate id in the file makes Dictionary.Add throw and
			// stops the rest of LoadData.
			marketStarNpcs.Add(conf.id, conf);
		}
		nodeList = xNode.GetNodeList("MarketStartNPCConfig>0>marketStarTasks>0>marketStarTask");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketStarNpcTaskConfig conf = MarketStarNpcTaskConfig.Load(node);
			marketStarNpcTasks.Add(conf);
		}
		// Tasks are kept in ascending index order so callers can walk them in sequence.
		marketStarNpcTasks.Sort(delegate(MarketStarNpcTaskConfig i, MarketStarNpcTaskConfig j)
		                        {
			return i.index - j.index;;
		});

		//路线表
		xNode = parser.Parse(marketPathData.text);
		// Walks the public static fields of MarketLevel, i.e. its enum members, and uses each
		// member's name as the XML element holding that level's rows. A level with no rows gets no
		// dictionary entry, and the indexers in GetPathDirection then throw for it.
		foreach (FieldInfo fi in typeof(MarketLevel).GetFields(BindingFlags.Public | BindingFlags.Static))  
		{
			MarketLevel level = (MarketLevel)fi.GetValue(null);
			nodeList = xNode.GetNodeList(string.Format("PathDirections>0>{0}>0>PathDirection", level.ToString()));
			if (nodeList != null && nodeList.Count > 0)
			{
				List<MarketPathDirectionConf> pathDirections = new List<MarketPathDirectionConf>();
				for(int i = 0 ; i < nodeList.Count ; i ++)
				{
					XMLNode node = nodeList[i] as XMLNode;
					pathDirections.Add(MarketPathDirectionConf.Load(node));
				}
				marketPathDirections.Add(level, pathDirections);			

			}
		}

		string[] rows;
		// The plain-text tables are split on '\n', and TrimEnd('\r') strips Windows line endings
		// from each row. Every row, including the last, must have as many ':' fields as its parser
		// indexes. Enum.Parse throws on a name that is not in the enum.
		rows = bubbleText.text.Split('\n');
		foreach (string row in rows) 
		{
			// Row format is npcType:key:content. The content is datas[2], so any text after a
			// third ':' is dropped.
			string[] datas = row.TrimEnd('\r').Split(':');
			MarketNpcBubbleText text = new MarketNpcBubbleText();
			text.npcType = (NpcBubbleType)Enum.Parse(typeof(NpcBubbleType), datas[0]);
			text.key = (NpcBubbleKey)Enum.Parse(typeof(NpcBubbleKey), datas[1]);
			text.content = datas[2];
			marketNpcBubbleTexts.Add(text);
		}	
		rows = pedestrianPathText.text.Split('\n');
		foreach (string row in rows)
		{
			// Row format is bornPoint:path:odds. Both numbers must parse as Int32 or Convert
			// throws.
			string[] datas = row.TrimEnd('\r').Split(':');
			MarketPedestrianPathText text = new MarketPedestrianPathText();
			text.bornPoint = Convert.ToInt32(datas[0]);
			text.path = datas[1];
			text.odds = Convert.ToInt32(datas[2]);
			marketPedestrianPathTexts.Add(text);
		}

		rows = QuestDialogText.text.Split('\n');
		foreach (string row in rows)
		{
			string[] datas = row.TrimEnd('\r').Split(':');
			// Row format is key:text. The key must be unique, because Dictionary.Add throws on a
			// repeat.
			marketQuestBubbleTexts.Add(datas[0], datas[1]);
		}

		rows = pathInValidateText.text.Split('\n');
		foreach (string row in rows)
		{
			// Row format is from:to:npcTypeName. Each row marks one transition that PathInValidate
			// reports as matching.
			string[] datas = row.TrimEnd('\r').Split(':');
			MarketPathInValidate text = new MarketPathInValidate();
			text.from = datas[0];
			text.to = datas[1];
			text.npcTypeName = datas[2];
			pathInValidateTexts.Add(text);
		}

		//商店车间种类表
		xNode = parser.Parse(marketShelfKindData.text);
		nodeList = xNode.GetNodeList("MarketShelfKinds>0>MarketShelfKind");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketShelfKindConf marketShelfKindConf = MarketShelfKindConf.Load(node);
			marketShelfKindConfs.Add(marketShelfKindConf);
		}

		//货架装饰
		xNode = parser.Parse(marketShelfDecorateText.text);
		nodeList = xNode.GetNodeList("MarketDecorates>0>MarketDecorate");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketShelveDecorateConf marketShelveDecorateConf = MarketShelveDecorateConf.Load(node);
			marketshelveDecorates.Add(marketShelveDecorateConf);
			// Decoration ids must be unique for the dictionary. The type list keeps each type
			// once, in order of first appearance, and the unlock level recorded for a type comes
			// from its first row only.
			marketshelveDecorateDic.Add(marketShelveDecorateConf.id, marketShelveDecorateConf);
			if (!marketShelfType.Contains(marketShelveDecorateConf.type)) 
			{
				marketShelfType.Add(marketShelveDecorateConf.type);
				marketShelfUnlockLevel.Add(marketShelveDecorateConf.type, marketShelveDecorateConf.unlockLevel);
			}
		}

		//货架上装饰品
		xNode = parser.Parse(marketShelfSelectText.text);
		nodeList = xNode.GetNodeList("MarketShelfSelects>0>MarketShelfSelect");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketShelfSelectConf marketShelfSelectConf = MarketShelfSelectConf.Load(node);
			marketShelfSelects.Add(marketShelfSelectConf);
		}

		//价格装饰品
		xNode = parser.Parse(marketDecorateText.text);
		nodeList = xNode.GetNodeList("MarketDecorates>0>MarketDecorate");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketDecorateConf marketDecorateConf = MarketDecorateConf.Load(node);
			marketDecorates.Add(marketDecorateConf);
		}


		//背景板装饰
		xNode = parser.Parse(marketContainerText.text);
		nodeList = xNode.GetNodeList("MarketContainers>0>MarketContainer");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketContainerConf marketContainerConf = MarketContainerConf.Load(node);
			marketContainers.Add(marketContainerConf);
		}
        
		//商店装饰
		xNode = parser.Parse(marketShopText.text);
		nodeList = xNode.GetNodeList("MarketShops>0>MarketShop");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketShopConf marketContainerConf = MarketShopConf.Load(node);
			marketShops.Add(marketContainerConf);
		}

		/* 关于小店的处理 */
		movieShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Movie;
		}));
		barberShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Barber;
		}));
		petShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Pet;
		}));
		hotPotShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.HotPot;
		}));
		toyShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Toy;
		}));
		breakfastShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Breakfast;
		}));
		cafesShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Cafes;
		}));
		cakeShopCategory.AddRange(marketShops.FindAll((v)=>{
			return v.category == ShopCategory.Cake;
		}));
		
		//研究院
		xNode = parser.Parse(YanJiuDianText.text);
		nodeList = xNode.GetNodeList("YanJiuDians>0>YanJiuDian");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketYanJiuDianConf marketYanJiuDianConf = MarketYanJiuDianConf.Load(node);
			yanJiuDians.Add(marketYanJiuDianConf);
		}

		//市场店铺
		xNode = parser.Parse(marketHouseText.text);
		nodeList = xNode.GetNodeList("MarketHouses>0>MarketHouse");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketHouseConf marketHouseConf = MarketHouseConf.Load(node);
			marketHouses.Add(marketHouseConf);
		}

		//市场的车·
		xNode = parser.Parse(marketCarText.text);
		nodeList = xNode.GetNodeList("CarConfs>0>CarConf");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			CarConf marketHouseConf = CarConf.Load(node);
			marketCars.Add(marketHouseConf);
			//分类出购买的车库存
			if (marketHouseConf.level.Equals(0)) {
				marketCarsStore.Add(marketHouseConf);
			}
		}

		//市场的停车场
		xNode = parser.Parse(marketParkText.text);
		nodeList = xNode.GetNodeList("ParkConfs>0>ParkConf");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			ParkConf marketHouseConf = ParkConf.Load(node);
			marketParks.Add(marketHouseConf);
		}
		//市场停车场扩容
		xNode = parser.Parse(Asset_CarportExpand.text);
		nodeList = xNode.GetNodeList("CarportExpands>0>CarportExpand");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			CarportExpand marketHouseConf = CarportExpand.Load(node);
			carportExpands.Add(marketHouseConf);
		}




		//头像
		xNode = parser.Parse(Asset_UserIcons.text);
		nodeList = xNode.GetNodeList("UserIcons>0>UserIcon");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			UserIcon marketChatConf = UserIcon.Load(node);
			userIcons.Add(marketChatConf);
			// An icon marked ALL goes into both the male and the female list, so the two lists can
			// overlap.
			if (marketChatConf.gender.Equals(GenderType.MALE) || marketChatConf.gender.Equals(GenderType.ALL))
			{
				userIconsBoy.Add(marketChatConf);
			}
			if (marketChatConf.gender.Equals(GenderType.FEMALE) || marketChatConf.gender.Equals(GenderType.ALL))
			{
				userIconGirl.Add(marketChatConf);
			}
		}
		//聊天表情
		xNode = parser.Parse(AssetEmojicon.text);
		nodeList = xNode.GetNodeList("ChatEmoticons>0>ChatEmoticon");
		for(int i = 0 ; i < nodeList.Count ; i ++)
		{
			XMLNode node = nodeList[i] as XMLNode;
			MarketChatEmojConf marketchatEmojConf = MarketChatEmojConf.Load(node);
			marketChatEmojList.Add(marketchatEmojConf);
		}
	}

	/// <summary>
	/// 根据ID获取商店货架种类
	/// </summary>
	public MarketShelfKindConf GetShelfKindData(int kind, int marketLevel)
	{
		// Returns the first row matching both kind and market level, or null.
		return marketShelfKindConfs.Find((v)=>{
			return v.kind == kind && v.marketLevel == marketLevel;
		});
	}

	/// <summary>
	/// 通过ID获取商品信息
	/// </summary>
	public MarketGoodConf GetGoodDataById(int id)
	{
		// First good with the id, or null when no row matches.
		MarketGoodConf markeGoodConf = null;
		foreach (MarketGoodConf conf in markeGoods)
		{
			if (conf.id == id)
			{
				markeGoodConf = conf;
				break;
			}
		}
		return markeGoodConf;
	}

	/// <summary>
	/// 是否是授权商品
	/// </summary>
	/// <returns><c>true</c> if this instance need authorize the specified id; otherwise, <c>false</c>.</returns>
	/// <param name="id">Identifier.</param>
	public bool NeedAuthorize(int id)
	{
		// An id with no configured good yields false.
		bool res = false;;

		foreach (MarketGoodConf conf in markeGoods)
		{
			if (conf.id == id)
			{
				res = conf.needAuthorize;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// 通过kind获取商品信息
	/// </summary>
	public List<MarketGoodConf> GetGoodsDatasByKind(int kind)
	{
		return markeGoods.FindAll((v)=>{
			return v.kind == kind;
		});
	}
		
	/// <summary>
	/// 获取商店货架等级信息  采用通用的商店等级
	/// </summary>
	/// <param name="id">货架id</param>
	/// <param name="level">商店等级</param>
	public MarketShelfLevelConf GetShelfLevelDataByIdLevel(int id,int level, int marketLevel){
		// Matches shelf id, shelf level and market level together. The two-argument overload below
		// ignores market level and takes the first id/level match in file order.
		return marketShelfLevels.Find((v)=>{
			return v.id == id && v.level == level && v.marketLevel == marketLevel;
		});
	}
	/// <summary>
	/// 获取商店货架等级信息  采用通用的商店等级
	/// </summary>
	/// <param name="id">货架id</param>
	/// <param name="level">商店等级</param>
	public MarketShelfLevelConf GetShelfLevelDataByIdLevel(int id,int level){
		MarketShelfLevelConf markeShelfLevelConf = null;
		foreach (MarketShelfLevelConf conf in marketShelfLevels)
		{
			if (conf.id == id && conf.level == level) {
				markeShelfLevelConf = conf;
				break;
			}
		}
		return markeShelfLevelConf;
	}
    
	/// <summary>
	/// 获取对应id对应的货架等级的配置信息
	/// </summary>
	/// <returns>The max shelf level data by id level.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="marketLevel">Market level.</param>
	public MarketShelfLevel GetMaxShelfLevelDataByMarketLevel(int id, int marketLevel)
	{
		// The rows found keep file order, so the result is the level of the last matching row,
		// which is the maximum only if the file lists levels in ascending order. With no matching
		// row the result is LEVEL7.
		List<MarketShelfLevelConf> tempMarketShelfLevelConfs = marketShelfLevels.FindAll(
			(v) =>
			{
				return v.id == id && v.marketLevel == marketLevel;
			});
		if (tempMarketShelfLevelConfs == null || tempMarketShelfLevelConfs.Count == 0) 
		{
			return MarketShelfLevel.LEVEL7;
		}

		return (MarketShelfLevel)tempMarketShelfLevelConfs[tempMarketShelfLevelConfs.Count - 1].level;
	}

	/// <summary>
	/// 获取商店货架等级信息 
	/// </summary>
	/// <param name="shelfLevel">货架等级</param>
	public MarketShelfLevelConf GetMarketShelfLevelConf(int id, MarketShelfLevel shelfLevel)
	{
		// The enum is compared by its integer value, so MarketShelfLevel values must equal the
		// configured level numbers.
		return marketShelfLevels.Find((v)=>{
			return v.id == id && v.level == (int)shelfLevel;
		});
	}
	/// <summary>
	/// 获取货架升级时，产能变化的数值
	/// </summary>
	/// <returns>The shelf level up stock expansion.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="level">Level.</param>
	public int GetShelfLevelUpStockExpansion(int id, int level)
	{
		// Restock increase from one level to the next. For example, restockNum 10 at level 2 and
		// 15 at level 3 gives 5. Rows for both level and level + 1 must exist, otherwise the null
		// lookup result is dereferenced and throws.
		int beforeExpansion = GetShelfLevelDataByIdLevel(id,level).restockNum;
		int aftereExpansion = GetShelfLevelDataByIdLevel(id,level + 1).restockNum;
		return aftereExpansion - beforeExpansion;
	}
	/// <summary>
	/// 获取声望等级参数
	/// </summary>
	public MarketPriseLevelConf GetPriseLevelDataById(int id){
		return marketPriseLevels.Find((v)=>{
			return v.id == id;
		});
	}


	/// <summary>
	/// 根据声望等级计算声望积分
	/// </summary>
	/// <returns>声望积分</returns>
	/// <param name="priseLevel">商店声望等级.</param>
	public int GetPriseDataByPriseLevel(int priseLevel)
	{
		// Sums prise over the rows in list order and stops at the first level above priseLevel.
		// With levels 1, 2, 3 worth 100, 200, 300, priseLevel 2 gives 300. This assumes the rows
		// are in ascending level order.
		int prise = 0;
		foreach (MarketPriseLevelConf conf in marketPriseLevels)
		{
			if (conf.level > priseLevel)
			{
				break;
			}
			prise += conf.prise;
		}

		return prise;
	}
	/// <summary>
	/// 获取商店预置路径
	/// </summary>
	public string GetMarketPrebpath(MarketLevel level)
	{
		// Returns an empty string when no prefab row has that level.
		string path = string.Empty;
		foreach (MarketPrefabPathConf conf in marketPrefabPath)
		{
			if (conf.level == (int)level)
			{
				path = conf.path;
				break;
			}
		}
		return path;
	}

	/// <summary>
	/// 通过超市等级获取升级所需声望
	/// </summary>
	public int GetPriseByLevel(MarketLevel level)
	{
		// Returns 0 when the level has no row, so a missing row reads as needing no reputation.
		int prise = 0;
		foreach (MarkeLevelConf conf in markeLevels)
		{
			if (conf.level == (int)level)
			{
				prise = conf.prise;
				break;
			}
		}
		return prise;
	}

	/// <summary>
	/// 通过超市等级获取声望等级
	/// </summary>
	public int GetPriseLevelByLevel(MarketLevel level)
	{
		// Find returns null for an unconfigured level, and reading priseLevel then throws, so the
		// level must have a row.
		return markeLevels.Find((v)=>{
			return v.level == (int)level;
		}).priseLevel;
	}

	/// <summary>
	/// 通过超市等级获取超市等级参数
	/// </summary>
	public MarkeLevelConf GetMarketLevelConf(MarketLevel level)
	{
		MarkeLevelConf markeLevelConf = null;
		foreach (MarkeLevelConf conf in markeLevels)
		{
			if (conf.level == (int)level)
			{
				markeLevelConf = conf;
				break;
			}
		}
		return markeLevelConf;
	}

	public MarketShelfSelectConf GetMarketShelfSelectConf(int id)
	{
		return marketShelfSelects.Find((v)=>{
			return v.id == id;
		});
	}

	public bool CanUpgrade(ref string tip)
	{
		// Level 10 is treated as the cap. Otherwise the next enum value is taken and the player's
		// current mPrise is compared with that level's requirement. The tip is filled with a
		// localized message only when the result is false.
		MarketLevel curMarketLevel = SuperMarket.Instance.marketLevel;
		if (curMarketLevel == MarketLevel.Market_LV_10)
		{
			tip = LanguageConfManager.Instance.GetLanguageStrByKey("ZMarketLevelMaxTips");
			return false;
		}
		
		MarketLevel nextMarketLevel = curMarketLevel + 1;
		int marketNextLevelPrise = GetPriseByLevel(nextMarketLevel);
		if (SuperMarketMgr.Instance.mPrise < marketNextLevelPrise)
		{
			tip = LanguageConfManager.Instance.GetLanguageStrByKey("ZLevelNotEncough");
			return false;
		}

		return true;
	}
		
    public MarketLevel GetMarketLevel(int prise)
	{	
        try
        {
			// Scans the level rows in order and returns the level just below the first row whose
			// prise exceeds the input. For example, with level rows 1, 2, 3 at 0, 100, 300, an
			// input of 150 fails at rows 1 and 2 and returns level 2 at row 3. Any input at or
			// above level 10's requirement returns Market_LV_10. When no row decides, or an
			// exception is caught, the result is Market_LV_1.
			foreach (var marketLevelConf in markeLevels)
			{
				if (prise < marketLevelConf.prise)
				{
					return (MarketLevel)(marketLevelConf.level - 1);
				} 
				else if (prise >= GetPriseByLevel(MarketLevel.Market_LV_10))
				{
					return MarketLevel.Market_LV_10;
				}
			}
        }
        catch (Exception e)
        {
        }
        return MarketLevel.Market_LV_1;
    }

    public int GetPriseLevel(int prise)
    {
        try
        {
            // Thresholds are cumulative. With levels 1, 2, 3 worth 100, 200, 300 the totals are
            // 100, 300, 600, so 50 gives 0, 100 gives 1, 250 gives 1 and 600 gives 3. An input
            // above the last total returns the last level only when that row's level equals the
            // row count. Otherwise, or after an exception, the result is 0.
            int totalPrise = 0;
            foreach (var marketPriseLevelConf in marketPriseLevels)
            {
                totalPrise += marketPriseLevelConf.prise;
                if (prise < totalPrise)
                {
                    return marketPriseLevelConf.level - 1;
                }
                else if (prise == totalPrise)
                {
                    return marketPriseLevelConf.level;
                }
                else if (marketPriseLevelConf.level == marketPriseLevels.Count && prise > totalPrise)
                {
                    return marketPriseLevelConf.level;
                }
            }
		}
		catch (Exception e)
		{
			LtLog.Info(e.Message);
		}
        return 0;
    }

	/// <summary>
	/// 通过声望等级获取声望配置数据
	/// </summary>
	/// <returns>The market prise level conf by prise level.</returns>
	/// <param name="priseLevel">Prise level.</param>
	public MarketPriseLevelConf GetMarketPriseLevelConfByPriseLevel(int priseLevel)
	{
		// Null when no row has that reputation level.
		MarketPriseLevelConf config = null;
		foreach (MarketPriseLevelConf conf in marketPriseLevels)
		{
			if (conf.level == priseLevel)
			{
				config = conf;
				break;
			}
		}

		return config;
	}
	/// <summary>
	/// 根据商品总数获取出的普通客人数量
	/// </summary>
	/// <returns>The noramlNpcNum by goodsNum.</returns>
	/// <param name="goodsNum">商品数量.</param>
	/// <param name="level">商店等级.</param>
	public void GetNoramlNpcNumByGoodsNum(int goodsNum,MarketLevel level,out int normalNum,out int burstNum)
	{
		// Both outputs start at 0, so a level with no NPC row yields 0 and 0. goodsNum takes no
		// part in the result.
		normalNum = 0;
		burstNum = 0;

		try
		{
			foreach (MarketNpcConf conf in marketNpcs)
			{
				if (level == conf.level)
				{
					normalNum = conf.normalNum;
					burstNum = conf.burstNum;
					break;
				}
			}
		}
		catch (Exception ex)
		{
			
		}
		// burstNum is returned as the total of normal and burst counts. For example, a row with
		// normalNum 5 and burstNum 3 gives 5 and 8.
		burstNum = normalNum + burstNum;
	}
	/// <summary>
	/// 根据商店等级获得对应的路线方向
	/// </summary>
	public static Vector3 GetPathDirection(string from, string to)
	{
		// Uses the market's current level. That level must have a path entry, because the
		// dictionary indexer throws when the key is missing.
		MarketLevel level = SuperMarket.Instance.marketLevel;
		List<MarketPathDirectionConf> pathDirections = instance.marketPathDirections[level];
		MarketPathDirectionConf pathDirection = null;
		// First looks for the exact from→to row. Failing that, it looks for the reverse to→from
		// row and adds 180 degrees to its Y component, and failing both it returns Vector3.zero.
		foreach (MarketPathDirectionConf conf in pathDirections)
		{
			if (conf.from.Equals(from) && conf.to.Equals(to))
			{
				pathDirection = conf;
				break;
			}
		}
		//由终点起点获取需要反方向
		if (pathDirection != null)
		{
			return pathDirection.direction;
		}
		else
		{
			pathDirection = pathDirections.Find((v)=>{
				return v.from.Equals(to) && v.to.Equals(from);
			});
			if (pathDirection != null)
			{
				return pathDirection.direction + new Vector3(0, 180, 0);
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 获取货架装饰
	/// </summary>
	public List<MarketShelveDecorateConf> GetShelfDecorations(string type)
	{
		// Matches the decoration type string exactly. The result is a new list on each call.
		return marketshelveDecorates.FindAll((conf)=>{
			return conf.type == type;
		});
	}

	/// <summary>
	/// 获取某个ID的商品装饰
	/// </summary>
	public static MarketDecorateConf GetDecoration(int id)
	{
		// Reads through the static instance, so it returns null until LoadData has filled
		// marketDecorates.
		return instance.marketDecorates.Find((conf)=>{
			return conf.id == id;
		});
	}

	/// <summary>
	/// 通过超市等级获取对应方位
	/// </summary>
	/// <returns>The path direction bylevel.</returns>
	/// <param name="level">Level.</param>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public static Vector3 GetPathDirectionBylevel(MarketLevel level, string from, string to)
	{
		// Same lookup as GetPathDirection, but for a caller-supplied level instead of the current
		// one. The level must have path rows, or the indexer throws.
		List<MarketPathDirectionConf> pathDirections = instance.marketPathDirections[level];
		MarketPathDirectionConf pathDirection = null;
		foreach (MarketPathDirectionConf conf in pathDirections)
		{
			if (conf.from.Equals(from) && conf.to.Equals(to))
			{
				pathDirection = conf;
				break;
			}
		}
		//由终点起点获取需要反方向
		if (pathDirection != null)
		{
			return pathDirection.direction;
		}
		else
		{
			pathDirection = pathDirections.Find((v)=>{
				return v.from.Equals(to) && v.to.Equals(from);
			});
			if (pathDirection != null)
			{
				return pathDirection.direction + new Vector3(0, 180, 0);
			}
		}
		return Vector3.zero;
	}
	/// <summary>
	/// Npc NpcBubbleKey对应文案
	/// </summary>
	public string GetBubbleContent(NpcBubbleType npcType, NpcBubbleKey key)
	{
		// Picks one of the matching texts at random. Random.Range with ints excludes the upper
		// bound, so every index from 0 to Count - 1 can be chosen. No match gives an empty string.
		List<MarketNpcBubbleText> texts = marketNpcBubbleTexts.FindAll((v)=>{
			return v.npcType == npcType && v.key == key;
		});

		if (texts.Count == 0)
		{
			return string.Empty;
		}
		
		int index = UnityEngine.Random.Range(0, texts.Count);
		if (texts[index] != null)
		{
			return texts[index].content;
		}
		return string.Empty;
	}

	/// <summary>
	/// Shared result buffer for GetPedestrainPathTextByBornPoint.
	/// </summary>
	private List<MarketPedestrianPathText> pedestrianPathList;
	/// <summary>
	/// 每个行人出生点对应的行人路径表
	/// </summary>
	public List<MarketPedestrianPathText> GetPedestrainPathTextByBornPoint(int bornPoint)
	{
		// The same list object is returned on every call and cleared first, so a list kept from an
		// earlier call changes on the next call. Copy it to keep it.
		if (pedestrianPathList == null)
		{
			pedestrianPathList = new List<MarketPedestrianPathText>();
		}
		pedestrianPathList.Clear();
		foreach (MarketPedestrianPathText conf in marketPedestrianPathTexts)
		{
			if (conf.bornPoint == bornPoint)
			{
				pedestrianPathList.Add(conf);
			}
		}
		return pedestrianPathList;
	}

	/// <summary>
	/// 判断从状态A到状态B是否异常(目前只限Npc的)
	/// </summary>
	public bool PathInValidate(string from, string to, string npcTypeName)
	{
		// True only for an exact from, to and npc type match with a row loaded from
		// pathInValidateText.
		bool res = false;
		foreach (MarketPathInValidate text in pathInValidateTexts)
		{
			if (text.from == from && text.to == to && text.npcTypeName == npcTypeName)
			{
				res = true;
				break;
			}
		}

		return res;
	}


	/// <summary>
	/// 获取商品种类的描述文案
	/// </summary>
	public string GetGoodsKindDesc(MarketGoodConf marketGoodConf)
	{
		// The localization key is built from the good's kind number. For example, kind 3 reads the
		// key with "3" appended to the prefix.
		return LanguageConfManager.Instance.GetLanguageStrByKey("ZGoodsKind_" + marketGoodConf.kind);
	}
		
	/// <summary>
	/// Gets the market decoration.
	/// </summary>
	/// <returns>The market decoration.</returns>
	/// <param name="id">Identifier.</param>
	public MarketDecorateConf GetMarketDecoration(int id)
	{
		// First decoration with the id, or null.
		foreach (MarketDecorateConf conf in marketDecorates)
		{
			if (conf.id == id)
			{
				return conf;
			}
		}
		return null;
	}

	/// <summary>
	/// Shared result buffer for GetDecorations.
	/// </summary>
	private List<MarketDecorateConf> desList;

	/// <summary>
	/// 获取某类装饰品
	/// </summary>
	/// <returns>The decorations.</returns>
	/// <param name="type">Type.</param>
	public List<MarketDecorateConf> GetDecorations(DecorateType type)
	{
		// Like the pedestrian buffer, this list is cleared and refilled on each call, so results
		// from an earlier call do not survive. The enum is compared by its integer value with each
		// row's kind.
		if (desList == null)
		{
			desList = new List<MarketDecorateConf>();
		}
		desList.Clear();
		foreach (MarketDecorateConf conf in marketDecorates)
		{
			if (conf.kind == (int)type)
			{
				desList.Add(conf);
			}
		}
		return desList;
	}

	/// <summary>
	/// Gets the market land.
	/// </summary>
	/// <returns>The market land.</returns>
	/// <param name="marketLevel">Market level.</param>
	/// <param name="line">Line.</param>
	public MarketContainerConf GetMarketLand(int marketLevel, int line)
	{
		// First container row for that market level and line, or null.
		return marketContainers.Find((v)=>{
			return v.marketLevel == marketLevel && v.line == line;
		});
	}

	/// <summary>
	/// Gets the market containers.
	/// </summary>
	/// <returns>The market containers.</returns>
	/// <param name="marketLevel">Market level.</param>
	public List<MarketContainerConf> GetMarketContainers(int marketLevel, int kind)
	{
		return marketContainers.FindAll((v)=>{return v.marketLevel == marketLevel && v.kind == kind;});
	}

	/// <summary>
	/// Gets the container identifiers by market level.
	/// </summary>
	/// <returns>The container identifiers by market level.</returns>
	/// <param name="marketLevel">Market level.</param>
	/// <param name="kind">Kind.</param>
	public List<int> GetContainerIdByMarketLevel(int marketLevel, int kind)
	{
		List<MarketContainerConf> confs = GetMarketContainers(marketLevel, kind);
		if (confs != null && confs.Count > 0)
		{
			List<int> containersList = new List<int>();
			for (int i = 0; i < confs.Count; i ++)
			{
				string containerIds = confs[i].ContainerId;
				string[] containers = containerIds.Split(',');
				if (confs[i].line % 2 == 0)
				{
					for (int m = containers.Length - 1; m >= 0; m --)
					{
						containersList.Add(Convert.ToInt32(containers[m]));
					}
				}
				else
				{
					for (int j = 0; j < containers.Length; j ++)
					{
						containersList.Add(Convert.ToInt32(containers[j]));
					}
				}
			}

			return containersList;
		}
		return null;
	}

	/// <summary>
	/// 获取有授权的商品
	/// </summary>
	public List<MarketGoodConf> GetAuthorizeGoods()
	{
		// Whether a good is authorized comes from SuperMarketMgr's state, not from the
		// needAuthorize flag in the config.
		List<MarketGoodConf> goodConfs = new List<MarketGoodConf>();
		for (int i = 0; i < markeGoods.Count; i ++)
		{
			if (SuperMarketMgr.Instance.isGoodsAuthorize(markeGoods[i].id))
			{
				goodConfs.Add(markeGoods[i]);
			}
		}
		return goodConfs;
	}

	/// <summary>
	/// 获取小店的配置
	/// </summary>
	public List<MarketShopConf> GetMarketShopsConf(int star, ShopCategory category)
	{
		return marketShops.FindAll((v)=>{
			return v.star == star && v.category == category;
		});
	}

	/// <summary>
	/// 小店的配置
	/// </summary>
	public MarketShopConf GetMarketShopConf(ShopCategory category, int level)
	{
		MarketShopConf marketShopConf = null;
		// Each branch searches that category's pre-filtered list from LoadData. A category outside
		// these eight yields null, and so does a level missing from the list.
		if (category == ShopCategory.Movie)
		{
			foreach (MarketShopConf conf in movieShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Barber)//美发
		{
			foreach (MarketShopConf conf in barberShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Pet)//宠物
		{
			foreach (MarketShopConf conf in petShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.HotPot)//火锅
		{
			foreach (MarketShopConf conf in hotPotShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Toy)//玩具
		{
			foreach (MarketShopConf conf in toyShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Breakfast)//早餐
		{
			foreach (MarketShopConf conf in breakfastShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Cafes)//咖啡
		{
			foreach (MarketShopConf conf in cafesShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		else if (category == ShopCategory.Cake)//蛋糕
		{
			foreach (MarketShopConf conf in cakeShopCategory)
			{
				if (conf.category == category && conf.level == level)
				{
					marketShopConf = conf;
					break;
				}
			}
		}
		return marketShopConf;
	}

	/// <summary>
	/// 获取小店 最大等级
	/// </summary>
	/// <returns>The market shop maxlevel.</returns>
	/// <param name="category">Category.</param>
	public int GetMarketShopMaxlevel(ShopCategory category)
	{
		// The level of the last row of the category in file order. It is the highest level only if
		// rows are ascending, and it is 1 when the category has no rows.
		int maxLevel = 1;
	    

		List<MarketShopConf> confs = marketShops.FindAll((v)=>{
			return v.category == category;
		});
		if (confs != null && confs.Count > 0)
		{
			maxLevel = confs[confs.Count - 1].level;
		}
		return maxLevel;
	}

	/// <summary>
	/// 获取指定等级后的消费消耗
	/// </summary>
	/// <returns>The market shop consum for level.</returns>
	/// <param name="category">Category.</param>
	/// <param name="level">Level.</param>
	/// <param name="count">Count.</param>
	public int GetMarketShopConsumForLevel(ShopCategory category, int level, int count, string currency)
	{
		int amount = 0;
		// Sums the upgrade costs of the rows whose level lies in [level, level + count) and whose
		// cost key equals currency. For example, level 3 with count 2 adds the costs listed on
		// levels 3 and 4.
		int maxLevel = level + count;
		for (int i = 0; i < marketShops.Count; i ++)
		{
			if (marketShops[i].category == category && marketShops[i].level >= level && marketShops[i].level < maxLevel && marketShops[i].upgradeConsume.key == currency)
			{
				amount += marketShops[i].upgradeConsume.amount;
			}
		}
		return amount;
	}

	/// <summary>
	/// 获取市场店铺指定等级后的消耗
	/// </summary>
	/// <returns>The market house consum for level.</returns>
	/// <param name="level">Level.</param>
	/// <param name="count">Count.</param>
	/// <param name="currency">Currency.</param>
	public int GetMarketHouseConsumForLevel(int level, int count, string currency)
	{
		int amount = 0;
		// Same half-open level range as the shop version, applied to market house rows and their
		// upGradeCost.
		int maxLevel = level + count;
		for (int i = 0; i < marketHouses.Count; i ++)
		{
			if (marketHouses[i].level >= level && marketHouses[i].level < maxLevel && marketHouses[i].upGradeCost.key == currency)
			{
				amount += marketHouses[i].upGradeCost.amount;
			}
		}
		return amount;
	}

	/// <summary>
	/// 获取市场店铺的最大等级
	/// </summary>
	/// <returns>The market house maxlevel.</returns>
	public int GetMarketHouseMaxlevel()
	{
		// The level of the last house row, or 1 when there are none.
		int maxLevel = 1;
		if (marketHouses != null && marketHouses.Count > 0)
		{
			maxLevel = marketHouses[marketHouses.Count - 1].level;
		}
		return maxLevel;
	}
	/// <summary>
	/// Gets the yan jiu dian conf.
	/// </summary>
	/// <returns>The yan jiu dian conf.</returns>
	/// <param name="category">Category.</param>
	public MarketYanJiuDianConf GetYanJiuDianConf(YanJiuDianCategory category)
	{
		// First research-shop row of the category, or null. The overload below matches the string
		// id instead.
		return yanJiuDians.Find((v)=>{
			return v.category == category;
		});
	}

	/// <summary>
	/// Gets the yan jiu dian conf.
	/// </summary>
	/// <returns>The yan jiu dian conf.</returns>
	/// <param name="id">Identifier.</param>
	public MarketYanJiuDianConf GetYanJiuDianConf(string id)
	{
		return yanJiuDians.Find((v)=>{
			return v.id == id;
		});
	}

	/// <summary>
	/// 市场店铺的配置
	/// </summary>
	public MarketHouseConf GetMarketHouseConf(int level)
	{
		// First house row with that level, or null.
		MarketHouseConf houseConf = null;
		foreach (MarketHouseConf conf in marketHouses)
		{
			if (conf.level == level)
			{
				houseConf = conf;
				break;
			}
		}
		return houseConf;
	}
	/// <summary>
	/// 市场店铺的配置
	/// </summary>
	public List<MarketHouseConf> GetMarketHousesConf(int star)
	{
		return marketHouses.FindAll((v)=>{
			return v.star == star;
		});
	}

	public CarConf GetCarConf(int id, int level)
	{
		// Rows are matched on id and level together. Null when the pair is not configured.
		return marketCars.Find((v)=>{
			return v.id == id && v.level == level;
		});
	}
	
	public ParkConf GetParkConf(int id, int level)
	{
		return marketParks.Find((v)=>{
			return v.id == id && v.level == level;
		});
	}

	public MainTask GetMainMissionMaxLevel(int missionKind)
	{
		// Last task of that kind in file order, or null when the kind has none.
		List<MainTask> MissList = mainTaskList.FindAll((v) => {
			return v.TaskKind == missionKind;
		});
		if (MissList != null && MissList.Count > 0)
		{
			return MissList[MissList.Count - 1];
		}
		return null;
	}

	public MainTask GetMainMission(int kind, int id)
	{
		return mainTaskList.Find((v)=>{
			return v.TaskKind == kind && v.Taskid == id;
		});
	}

	public MarketStarNpcConf GetStarNpc(int npcId)
	{
		// Scans the dictionary values rather than indexing by key. Because LoadData keys each
		// entry by its own id, this finds the same NPC, and it returns null instead of throwing
		// when the id is absent.
		Dictionary<int, MarketStarNpcConf>.ValueCollection Valuecol = instance.marketStarNpcs.Values;
		foreach (MarketStarNpcConf npc in Valuecol)
		{
			if (npc.id == npcId)
			{
				return npc;
			}
		}
		return null;
	}
	/// <summary>
	/// 根据用户编号查找编号Id
	/// </summary>
	/// <returns>The user icon.</returns>
	/// <param name="id">Identifier.</param>
	public UserIcon GetUserIcon(int id)
	{
		// Searches the full icon list, including icons of every gender, and returns null for an
		// unknown id.
		return userIcons.Find((v)=>
		                      {
			return v.id == id;
		});
	}
	/// <summary>
	/// 停车场扩容表查询
	/// </summary>
	/// <returns>The carport expand.</returns>
	/// <param name="curCapacity">Current capacity.</param>
	public CarportExpand GetCarportExpand(int curCapacity)
	{
		// Expansion row whose current capacity equals the argument exactly, or null.
		return carportExpands.Find((v)=>
		                           {
			return v.curCapacity == curCapacity;
		});
	}
}
