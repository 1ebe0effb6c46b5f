/*
 * Draws one market-expansion entry from a MarkeLevelConf and performs the paid upgrade when it is
 * tapped. SetUp picks one of three looks: locked by prestige level, locked because an earlier
 * expansion is still pending, or buyable when the conf is exactly the next market level. OnExpand
 * repeats the level check and verifies the upgrade conditions and the currency. It then spends the
 * currency, sends the logs and mission updates, and raises the market-level-up notification.
 */
using UnityEngine;
using DalsaVan;
using System.Collections.Generic;
using DG.Tweening;
using LTNet;

public class MarketExpandItem : MonoBehaviour
{    
    public UILabel expandName;
    public UISprite expandIcon;

    public UISprite costIcon;
    public UILabel costPrice;

    public GameObject unlocked;

    public GameObject locked;
    public UISprite lockIcon;
    public UILabel lockLabel;

    public UILabel expandLastTip; //上阶可扩建提示

    private MarkeLevelConf marketLevel;
    public void SetUp(MarkeLevelConf conf)
    {
        marketLevel = conf;
        expandName.text = conf.areaValue;
        
        expandLastTip.gameObject.SetActive(false);

        // The prestige check is tested before the level checks, so a level that is both too high
        // and prestige-locked shows the prestige message.
        if (conf.priseLevel > DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel)
        {
            expandIcon.alpha = 0.5f;
            unlocked.SetActive(false);
            locked.SetActive(true);

            // Prestige levels come in bands of five, each with its own lock sprite, and the label
            // shows the level within its band. For example, priseLevel 7 falls in the second band
            // and reads as level 2. Above 25, the label and sprite keep their previous values.
            if (conf.priseLevel <= 5)
            {
                lockLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), conf.priseLevel);
                lockIcon.spriteName = "hongxin";
            }
            else if (conf.priseLevel <= 10)
            {
                lockLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), conf.priseLevel - 5);
                lockIcon.spriteName = "zuanshi";
            }
            else if (conf.priseLevel <= 15)
            {
                lockLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), conf.priseLevel - 10);
                lockIcon.spriteName = "yinguang";
            }
            else if (conf.priseLevel <= 20)
            {
                lockLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), conf.priseLevel - 15);
                lockIcon.spriteName = "huangguan";
            }
            else if (conf.priseLevel <= 25)
            {
                lockLabel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockForLevel"), conf.priseLevel - 20);
                lockIcon.spriteName = "ziguan";
            }
            
        }
        else if(conf.level > (int)SuperMarket.Instance.marketLevel + 1)
        {
            expandIcon.alpha = 0.5f;
            lockLabel.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(false);
            unlocked.SetActive(false);
            locked.SetActive(true);

            expandLastTip.gameObject.SetActive(true);
            expandLastTip.text = LanguageConfManager.Instance.GetLanguageStrByKey("ExpandUpOneLevel");
        }
        else if(conf.level == (int)SuperMarket.Instance.marketLevel + 1)
        {
            expandIcon.alpha = 1f;
            // The cost sprite is coin for a coin price and key for any other currency key.
            costIcon.SetSprite(conf.upgradeItems.key == "coin" ? "coin" : "key");
            costPrice.text = conf.upgradeItems.amount.ToString();
            unlocked.SetActive(true);
            locked.SetActive(false);

            if (FTUEManager.IsOnRails() && conf.priseLevel == 4)
            {                
                unlocked.transform.GetChild(0).name = "ExpandRailBtn";
            }
        }
    }

    
    public void OnExpand()
    {
        if (marketLevel == null)
        {
            return;
        }
        // This uses the same level rule as SetUp: a later level only shows a toast, and a level at
        // or below the current one does nothing.
        if (marketLevel.level > (int)SuperMarket.Instance.marketLevel + 1)
        {
            ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ExpandUpOneLevel"));
        }
        else if (marketLevel.level == (int)SuperMarket.Instance.marketLevel + 1)
        {
            string toasterStr = string.Empty;
            // CanUpgrade fills toasterStr with its refusal reason, which is shown for 1.5 seconds.
            bool isUpgrade = MarketConfManager.instance.CanUpgrade(ref toasterStr);
            if (!isUpgrade)
            {
                MarketTools.ShowMarketToaster(toasterStr,1.5f);
                return;
            }

            SVInventory currency = SVPlayer.Instance.GetInventory("currency");
            Currency.Item price = marketLevel.upgradeItems;
            // The currency is removed before the logs and the level-up event. When the player is
            // short, nothing is spent and a shortage toast appears.
            if (currency.GetCount(price.key) >= price.amount)
            {
                currency.Remove(price.key, price.amount, "UpgradeSumpermarket");
                // The extend log puts the spent amount in either the key slot or the coin slot. A
                // 500 coin price logs key 0 and coin 500, and a price in any other currency logs
                // both as 0.
                int key = 0, coin = 0;
                if (price.key == "key")
                {
                    key = price.amount;
                }
                else if (price.key == "coin")
                {
                    coin = price.amount;
                }
                LogAnalyticsManager.instance.SendMarketExtendLog(marketLevel.level, marketLevel.level, key, coin);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.SaveConsumeLog(ConsumeType.Expand, price.amount, 1, price.key);
                GameCenter.Instance.SendPageTypeLog(2, ((int)ItemUseType.IUT_Expand).ToString(), "扩建花费" + price.amount + (price.key == "coin" ? "金币" : "现金"), string.Empty);
                // The mission and task updates receive the level being reached, which is the
                // current level plus one. The notification receives
                // SuperMarket.Instance.marketLevel as it reads after those calls.
                MarketMissionManager.instance.OnMissionMarketLevelUp(10, (int)(SuperMarket.Instance.marketLevel) + 1); ;
                MainTaskManager.instance.SetTaskLevelBykind(1, (int)(SuperMarket.Instance.marketLevel) + 1);
                MarketNotifications.RaiseMarketLevelUp(SuperMarket.Instance.marketLevel);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZCashLack"));
            }
        }
    }
}
