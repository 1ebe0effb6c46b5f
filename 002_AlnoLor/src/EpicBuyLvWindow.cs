/*
 * Lets the player pick how many epic levels to buy and pays for them at 50 "key" currency per
 * level. The choice runs from 0 up to the levels left below EpicGiftManager.MaxLevel, capped at
 * 10. The slider and the add and reduce buttons all change count and then call Refresh, which
 * redraws the labels and the merged reward preview; the slider path leaves the slider where it was
 * dragged. OnBuy checks the balance, removes the currency, logs it, buys the levels, saves and
 * closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class EpicBuyLvWindow : MonoBehaviour
{
    public UILabel nowLvText;
    public UILabel nextLvText;
    public UILabel levelText;
    public UILabel spendText;
    public UISlider slider;

    public List<EpicAwardItem> awardItems = new List<EpicAwardItem>();

    int count = 0;

    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            int countChanged = count;
            count = value;
            if (count != countChanged)
            {
            }
        }
    }

    int totalNum = 0;     //一共可以买几级

    void Awake()
    {
        slider.onValueChange += OnValueChange;
        // For example, MaxLevel 50 and EpicLevel 45 give 5, EpicLevel 30 gives 20 clamped to 10,
        // and a level at or above the max gives 0.
        totalNum = Mathf.Clamp(EpicGiftManager.MaxLevel - EpicGiftManager.instance.EpicLevel, 0, 10);
        // Writes the field directly, so the Count setter is bypassed; the default of 1 is
        // clamped to totalNum.
        count = Mathf.Min(1, totalNum);
        Refresh();
        LogAnalyticsManager.instance.SendShowPageLog(1201, false);
    }

    private void OnValueChange(float value)
    {
        // Maps the slider fraction onto whole levels, e.g. 0.34 with totalNum 10 gives 3; passing
        // false keeps Refresh from writing the rounded position back to the slider.
        count = Mathf.RoundToInt(value * totalNum);
        Refresh(false);
    }

    void Refresh(bool need = true)
    {
        levelText.text = count.ToString();
        // Both labels use the same localized template, one with the current level and one with the
        // level after buying count levels.
        nowLvText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftLevel1"), EpicGiftManager.instance.EpicLevel);
        nextLvText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftLevel1"), EpicGiftManager.instance.EpicLevel + count);
        // The cost of 50 per level matches what OnBuy checks and removes.
        spendText.text = (count * 50).ToString();
        if (need)
        {
            // When totalNum is 0 (count is then 0 too) the slider goes to its start.
            slider.sliderValue = totalNum > 0 ? count * 1.0f / (totalNum) : 0;
        }

        UpdateList();
    }

    void UpdateList()
    {
        // A null list hides every award slot below.
        List<EpicReward> list = EpicGiftManager.instance.GetRewardsForShow(EpicGiftManager.instance.EpicLevel, count);

        if (list != null)
        {
            // Merges rewards by item key across all chosen levels, e.g. two levels that each give
            // 100 of one key become one entry of 200.
            Dictionary<string, MarketReward> listFinal = new Dictionary<string, MarketReward>();
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list[i].Reward.Count; j++)
                {
                    string key = list[i].Reward[j].Key;
                    if (listFinal.ContainsKey(key))
                    {
                        listFinal[key].amount += list[i].Reward[j].Value;
                    }
                    else
                    {
                        listFinal.Add(key, new MarketReward(list[i].Reward[j].Key, list[i].Reward[j].Value, false));
                    }
                }

                if (EpicGiftManager.instance.isUnLock)    //大师团购解锁
                {
                    for (int j = 0; j < list[i].GoldReward.Count; j++)
                    {
                        string key = list[i].GoldReward[j].Key;
                        if (listFinal.ContainsKey(key))
                        {
                            listFinal[key].amount += list[i].GoldReward[j].Value;
                        }
                        else
                        {
                            listFinal.Add(key, new MarketReward(list[i].GoldReward[j].Key, list[i].GoldReward[j].Value, false));
                        }
                    }
                }
            }

            int index = 0;
            foreach (var data in listFinal)
            {
                // Entries beyond the number of slots are not shown, but index still counts them.
                if (index < awardItems.Count)
                {
                    awardItems[index].SetupForShow(data.Value);
                    awardItems[index].gameObject.SetActive(true);
                }
                index++;
            }

            // Hides the slots left over after the last merged entry.
            if (index < awardItems.Count)
            {
                for (int i = index; i < awardItems.Count; i++)
                {
                    awardItems[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < awardItems.Count; i++)
            {
                awardItems[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps count within 0..totalNum and also moves the slider, since Refresh runs with its
    /// default.
    /// </summary>
    public void OnAdd()
    {
        count++;
        count = Mathf.Min(count, totalNum);
        Refresh();
    }

    public void OnReduce()
    {
        count--;
        count = Mathf.Max(0, count);
        Refresh();
    }

    public void OnBuy()
    {
        string currencyType = "key";
        // If the balance is short, it raises the need-more-currency notice and returns with
        // nothing changed.
        if (InventoryHelper.Currency.GetCount(currencyType) < (count * 50))
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("GoodsPrise", "GoodsPrise", (count * 50), null, false, currencyType);
            return;
        }
        InventoryHelper.Currency.Remove(currencyType, count * 50, string.Empty);
        DalsaVan.Singleton<SuperMarketMgr>.Instance.SaveConsumeLog(ConsumeType.Upgrade, count * 50, 1, currencyType);
        EpicGiftManager.instance.BuyLevel(count);
        SVGameManager.Instance.SaveUserBlob(true,false);
        OnClose();
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }
}
