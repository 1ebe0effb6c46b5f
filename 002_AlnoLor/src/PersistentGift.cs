using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>A month or week card as the welfare tips see it: the market gift of that id.</summary>
public class PersistentGift
{
    readonly MarketGift gift;

    public PersistentGift(int id)
    {
        gift = MarketGiftManager.Instance == null ? null : MarketGiftManager.Instance.GetMarketGiftConf(id);
    }

    public bool IsBuy
    {
        get { return gift != null && gift.IsBuyed; }
    }

    public bool IsCanCollect
    {
        get { return gift != null && gift.CollectToday(); }
    }
}
