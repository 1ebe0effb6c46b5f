/*
 * Holds one shelf level row loaded from XML, along with the goods it restocks as `goodsData`
 * pairs. Capacity (`restockNum`) is the configured base plus every size addition from the
 * decoration config matching the shelf's offer type. The matching shelf is found lazily by id in
 * SuperMarket's shelf list and then cached.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 货架等级表配置
/// </summary>
public sealed class MarketShelfLevelConf
{
	//id
	public int id;

	/// <summary>
	/// 货架分类
	/// </summary>
	public int kind;
	
	/// <summary>
	/// 名字
	/// </summary>
	public string name;
	
	/// <summary>
	/// 货架等级
	/// </summary>
	public int level;
	
	/// <summary>
	/// 等级图标
	/// </summary>
	public string levelIcon;
	
	/// <summary>
	/// 花费时间
	/// </summary>
	public int needTime;
	
	/// <summary>
	/// 货架提升数量
	/// </summary>
	public int _restockNum;

	//对应的货架
	public MarketShelf _marketShelf;

	//供货速度
	public int hotsellTime;

	//开放级别
	public int marketLevel;

	//货物
	public List<goodsData> goodData;

	//升级时间
	public int upgradeTime;
	//升级花费
	public int upgradeCost;
	//升级加速花费
	public int upgradeSpeedCost;
	//供货加速费用
	public int restockSpeedCost;
	//升级消耗itemString
	public string upgradeCostItem;

	//对应的货架s
	public MarketShelf marketShelf
	{
		get
		{
			// The result is cached only when a match is found. Otherwise the list is searched
			// again on every read and null is returned.
			if (_marketShelf == null)
			{
				foreach(MarketShelf marketShelfs in SuperMarket.Instance.shelfList)
				{
					if(marketShelfs.shelfId == id)
					{
						_marketShelf = marketShelfs;
						break;
					}
				}
			}
			return _marketShelf;
		}
	}

	//货架容量
	public int restockNum
	{
		get
		{
			int tempValue = 0;
			if(marketShelf != null)
			{
				// The decoration config is looked up by the shelf offer's type, not by this row's
				// id.
				int shelfId = marketShelf.shelfOffer.type;
				if(MarketConfManager.instance.marketshelveDecorateDic.ContainsKey(shelfId))
				{
					MarketShelveDecorateConf marketShelveConf = MarketConfManager.instance.marketshelveDecorateDic[shelfId];
					// Only sizeaddition entries count. For example, types sizeaddition, another,
					// sizeaddition with values 2, 5, 3 add 2 + 3 = 5, so a base of 10 gives 15.
					for(int i = 0; i < marketShelveConf.shelveAddition.additionType.Length; i++)
					{
						if(marketShelveConf.shelveAddition.additionType[i] == ShelveAdditionType.sizeaddition)
						{
							tempValue += marketShelveConf.shelveAddition.additionValue[i];
						}
					}
				}
			}
			// Without a matching shelf or decoration config, this is the configured base alone.
			return _restockNum + tempValue;
		}
	}

	public static MarketShelfLevelConf Load(XMLNode node)
	{
		MarketShelfLevelConf conf = new MarketShelfLevelConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.kind = Convert.ToInt32(node.GetValue("@kind"));
		conf.name = node.GetValue("@name");
		conf.level = Convert.ToInt32(node.GetValue("@level"));
		conf.levelIcon = node.GetValue("@levelIcon");
		conf.needTime = Convert.ToInt32(node.GetValue("@needTime"));
		conf._restockNum = Convert.ToInt32(node.GetValue("@restockNum"));

		conf.marketLevel = Convert.ToInt32(node.GetValue("@marketLevel"));

		conf.hotsellTime = Convert.ToInt32(node.GetValue("@hotsellTime"));

		conf.upgradeTime = Convert.ToInt32(node.GetValue("@upgradeTime"));
		conf.upgradeCost = Convert.ToInt32(node.GetValue("@upgradeCost"));
		conf.upgradeSpeedCost = Convert.ToInt32(node.GetValue("@upgradeSpeedCost"));
		conf.restockSpeedCost = Convert.ToInt32(node.GetValue("@restockSpeedCost"));
		conf.upgradeCostItem = node.GetValue("@upgradeCostItem");
		// Goods are written as "id,count|id,count". For example, "101,5|102,3" yields two entries.
		string[] goodsList = node.GetValue("@goods").Split('|');
		int leng = goodsList.Length;
		conf.goodData = new List<goodsData>();
		for(int i = 0; i < leng; i++)
		{
			// An entry with a missing or non-numeric part is skipped and this row's id is logged,
			// while the remaining entries still load.
			try
			{
				string[] goodData = goodsList[i].Split(',');
				goodsData temphelper = new goodsData();
				temphelper.goodId = Convert.ToInt32(goodData[0]);
				temphelper.restockNum = Convert.ToInt32(goodData[1]);

				conf.goodData.Add(temphelper);

			}catch(System.Exception)
			{
				UnityEngine.Debug.Log(conf.id);
			}
			
			
		}
		return conf;
	}
}

/// <summary>
/// Pairs a good id with its restock count, parsed from one entry of the goods attribute.
/// </summary>
public class goodsData
{
	public int goodId;

	public int restockNum;
}
