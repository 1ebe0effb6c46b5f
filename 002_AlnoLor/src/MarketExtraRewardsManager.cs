/*
 * Picks one bonus reward at random from a list set in the inspector, weighting each entry by
 * categoryRate. The market_energy entry takes part only while SuperMarket allows adding energy.
 * Instance points to the live component between Start and OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ExtraReward
{
    public string itemKey;
    public int itemValue;
    public int categoryRate;
}

public class MarketExtraRewardsManager : MonoBehaviour
{
    public static MarketExtraRewardsManager Instance;
    public List<ExtraReward> lstExtrarewards;

    void Start()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public ExtraReward GetExtraReward()
    {
        ExtraReward reward = null;
        List<ExtraReward> extraRewards = new List<ExtraReward>();
        foreach (ExtraReward r in lstExtrarewards)
        {
            if (r.itemKey.Equals("market_energy") && SuperMarket.CanAddEnergy())
                extraRewards.Add(r);
            else if (!r.itemKey.Equals("market_energy"))
                extraRewards.Add(r);
        }

        if (extraRewards != null && extraRewards.Count > 0)
        {
            int totalRate = 0;
            int currentRate = 0;
            int currentRandom = 0;
            foreach (ExtraReward r in extraRewards)
                totalRate += r.categoryRate;
            // Range with int arguments excludes the upper bound. With rates 10, 30 and 60 the roll
            // is 0 to 99; a roll of 25 passes 10, then reaches 40, so the second entry is picked.
            // If every rate is 0, no entry matches and null is returned.
            currentRandom = UnityEngine.Random.Range(0, totalRate);
            foreach (ExtraReward r in extraRewards)
            {
                currentRate += r.categoryRate;
                if (currentRandom < currentRate)
                {
                    reward = r;
                    break;
                }
            }
        }
        return reward;
    }
}
