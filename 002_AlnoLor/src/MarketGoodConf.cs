/*
 * Holds one supermarket good loaded from XML. Per-level values such as icons, prices, upgrade time
 * and upgrade cost are kept as '|'-separated strings. They are resolved on each read against the
 * good's current level, which is stored in PlayerPrefs under its id and defaults to 1. Icon
 * getters pick the Chinese or US set from the game language.
 */
using System;

/// <summary>
/// 超市商品配置
/// </summary>
public sealed class MarketGoodConf
{
	//routine
	public int id;
	public string name;
	public int kind;
	public string iconStr;
	public string iconUSStr;
	public string shelfIconStr;
	public float iconScale;
	public int unlockPrise;
	public int categoryRate;
	public string restockPriceStr;
	public string sellPriceStr;
	public string upgradeTimeStr;
	public string upgradeCostStr;
	
	//光临相关
	public int[] needPrise = new int[3];
	public int rewardPrise;

	//decoratebegin
	public int offlineSellDuration;
	public int offlineSellOdds;
	//decorateend

	//authorize
	public bool needAuthorize;
	public bool authorizeByCoin = true;
	public int authorizeCoin;
	public int authorizeDiamond;

	//restock
	public int timeConsuming;
	public int restockDiamond;

	//icon显示方式
	public string icon
	{
		get
		{
			string[] iconSrr = iconStr.Split('|');
			// The string is split on each read and entry level-1 is returned, falling back to the
			// first entry when there are fewer entries than the level. For example, "a|b|c" gives
			// "b" at level 2 and "a" at level 5.
			if(iconSrr.Length >= level)
			{
				return iconSrr[level - 1];
			}
			else
			{
				return iconSrr[0];
			}
		}
	}

	//iconUS显示方式
	public string iconUS
	{
		get
		{
			string[] iconSrr = iconUSStr.Split('|');
			if (iconSrr.Length >= level)
			{
				return iconSrr[level - 1];
			}
			else
			{
				return iconSrr[0];
			}
		}
	}
	
	public string shelfIcon
	{
		get
		{
			string[] iconSrr = shelfIconStr.Split('|');
			if (iconSrr.Length >= level)
			{
				return iconSrr[level - 1];
			}
			else
			{
				return iconSrr[0];
			}
		}
	}

	public int restockPrice
	{
		get
		{
			// Same level lookup as the icons, with each entry converted to int. For example,
			// "10|20" gives 20 at level 2 and falls back to 10 at level 3.
			string[] restockPrices = restockPriceStr.Split('|');
			if(restockPrices.Length >= level)
			{
				return Convert.ToInt32(restockPrices[level - 1]);
			}
			else
			{
				return Convert.ToInt32(restockPrices[0]);
			}
		}
	}
	
	public int sellPrice
	{
		get
		{
			string[] sellPrices = sellPriceStr.Split('|');
			if(sellPrices.Length >= level)
			{
				return Convert.ToInt32(sellPrices[level - 1]);
			}
			else
			{
				return Convert.ToInt32(sellPrices[0]);
			}
		}
	}
	
	public int upgradeTime
	{
		get
		{
			string[] upgradeTimes = upgradeTimeStr.Split('|');
			if(upgradeTimes.Length >= level)
			{
				return Convert.ToInt32(upgradeTimes[level - 1]);
			}
			else
			{
				return Convert.ToInt32(upgradeTimes[0]);
			}
		}
	}
	
	public Currency.Item upgradeCost
	{
		get
		{
			string[] upgradeCosts = upgradeCostStr.Split('|');
			if(upgradeCosts.Length >= level)
			{
				// A new Currency.Item is built from the chosen entry on every read.
				return new Currency.Item(upgradeCosts[level - 1]);
			}
			else
			{
				return new Currency.Item(upgradeCosts[0]);
			}
		}
	}

	public bool IsEpicGoods
	{
		get
		{
			return (id == 2100 || id == 3100 || id == 4100);
		}
	}
	//等级相关
	public int level
	{
		get
		{
			// The key is the prefix plus the id, for example "market_goods_level2100" for id 2100.
			return UnityEngine.PlayerPrefs.GetInt ("market_goods_level" + id, 1);
		}
		set
		{
			UnityEngine.PlayerPrefs.SetInt ("market_goods_level" + id, value);
			// Save writes the new level to disk immediately instead of waiting for the application
			// to quit.
			UnityEngine.PlayerPrefs.Save ();
		}
	}

	public static MarketGoodConf Load(XMLNode node)
	{
		MarketGoodConf conf = new MarketGoodConf();
		conf.id = Convert.ToInt32(node.GetValue("@id"));
		conf.name = node.GetValue("@desc");
		conf.kind = Convert.ToInt32(node.GetValue("@kind"));
		conf.unlockPrise = Convert.ToInt32(node.GetValue("@unlockPrise"));
		// Any text other than exactly "0" marks the good as needing authorization.
		conf.needAuthorize = node.GetValue("@authorize").Equals("0") ? false : true;
		// TryParse leaves 0 when the text is missing or invalid, unlike the Convert calls, which
		// throw on bad text.
		int.TryParse (node.GetValue ("@authorizeCoin"), out conf.authorizeCoin);
		int.TryParse (node.GetValue ("@authorizeDiamond"), out conf.authorizeDiamond);
		conf.timeConsuming = Convert.ToInt32(node.GetValue("@timeConsuming"));
		conf.restockDiamond = Convert.ToInt32(node.GetValue("@restockDiamond"));
		conf.rewardPrise = Convert.ToInt32(node.GetValue("@rewardPrise"));

		//decoratebegin
		conf.offlineSellDuration = Convert.ToInt32(node.GetValue("@offlineSellDuration"));
		conf.offlineSellOdds = Convert.ToInt32(node.GetValue("@offlineSellOdds"));
		//decorateend
		conf.iconScale = float.Parse(node.GetValue("@iconScale"), System.Globalization.CultureInfo.InvariantCulture);
		conf.categoryRate = Convert.ToInt32(node.GetValue("@categoryRate"));
		// This replaces the field's default of true, so coin authorization holds only when a
		// non-zero coin price was read.
		conf.authorizeByCoin = conf.authorizeCoin == 0 ? false : true;

		conf.iconStr = node.GetValue ("@icon");
		conf.iconUSStr = node.GetValue ("@iconUS");
		conf.shelfIconStr = node.GetValue ("@shelfIcon");
		conf.restockPriceStr = node.GetValue ("@restockPrice");
		conf.sellPriceStr = node.GetValue ("@sellPrice");
		conf.upgradeTimeStr = node.GetValue ("@upgradeTime");
		conf.upgradeCostStr = node.GetValue ("@upgradeCost");

		// `needPrise` has exactly three slots. More than three pieces throw, and fewer leave the
		// remaining slots at 0.
		string[] arrPrise = node.GetValue("@needPrise").Split('|');
		for(int i = 0; i < arrPrise.Length; i++)
		{
			conf.needPrise[i] = Convert.ToInt32(arrPrise[i]);
		}
		return conf;
	}

	public string NameForCureentLanguage()
	{
		// The language key is built from the id, for example "ZGoodsName_2100".
		return LanguageConfManager.Instance.GetLanguageStrByKey (string.Format ("ZGoodsName_{0}", id));
	}
	
	public string IconForCurrentLanguage()
	{
		if (GameCenter.Instance.GameLanguage == UnityEngine.SystemLanguage.Chinese)
		{
			return this.icon;
		}
		else
		{
			return this.iconUS;
		}
	}
	
	public string IconShelfForCurrentLanguage()
	{
		if (GameCenter.Instance.GameLanguage == UnityEngine.SystemLanguage.Chinese)
		{
			return this.shelfIcon;
		}
		else
		{
			return this.shelfIcon;
		}
	}
}
