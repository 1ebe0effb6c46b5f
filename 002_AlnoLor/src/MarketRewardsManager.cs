using System.Collections.Generic;
using UnityEngine;

/// <summary>One reward: an item key (coin, key, market_prise, a decoration id...) and an amount.</summary>
public class MarketReward
{
    public string item;
    public int amount;
    public bool isExtra;

    public MarketReward(string item, int amount, bool isExtra = false)
    {
        this.item = item;
        this.amount = amount;
        this.isExtra = isExtra;
    }
}

/// <summary>An item and amount set in a view (a price or a cost).</summary>
[System.Serializable]
public class MarketCurrency
{
    public string item;
    public int amount;
}

/// <summary>
/// 奖励: gives rewards to the player and shows them. Praise and energy go to the market,
/// decorations to the decoration box, anything else to the currency inventory.
/// </summary>
public class MarketRewardsManager : MonoBehaviour
{
    public static MarketRewardsManager Instance;

    /// <summary>The dialog listing what was got; none set gives a toast.</summary>
    public SVDialog rewardDialog;

    void Awake()
    {
        Instance = this;
    }

    public void ShowRewards(string item, int amount, bool isTween)
    {
        ShowRewards(new List<MarketReward> { new MarketReward(item, amount) }, isTween);
    }

    public void ShowRewards(List<Currency.Item> items, bool isTween)
    {
        List<MarketReward> rewards = new List<MarketReward>();
        foreach (Currency.Item item in items) rewards.Add(new MarketReward(item.key, item.amount));
        ShowRewards(rewards, isTween);
    }

    public void ShowRewards(List<MarketReward> rewards, bool isTween)
    {
        List<string> lines = new List<string>();
        foreach (MarketReward reward in rewards)
        {
            Give(reward);
            lines.Add(reward.item + " x" + reward.amount);
        }
        if (rewardDialog != null)
        {
            GameObject go = SVUIManager.Instance.OpenDialog(rewardDialog);
            UILabel label = go.GetComponentInChildren<UILabel>();
            if (label != null) label.text = string.Join("\n", lines.ToArray());
        }
        else if (lines.Count > 0)
        {
            MarketTools.ShowMarketToaster(string.Join(" ", lines.ToArray()), 1.5f);
        }
        if (isTween)
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    static void Give(MarketReward reward)
    {
        int decorateId;
        if (reward.item == "market_prise")
        {
            SuperMarketMgr.AddPrise(reward.amount, true);
        }
        else if (reward.item == "market_energy")
        {
            SuperMarketMgr.AddEnergy(reward.amount, true);
        }
        else if (int.TryParse(reward.item, out decorateId) && MarketConfManager.GetDecoration(decorateId) != null)
        {
            SuperMarketMgr.Instance.AddDecorate(decorateId, reward.amount);
        }
        else
        {
            InventoryHelper.Currency.Add(reward.item, reward.amount, "Reward");
        }
    }
}
