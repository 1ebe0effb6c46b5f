using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 福利礼包: a welfare pack (novice, selected, rose, storehouse, growth fund). A month pack pays
/// once and then gives its daily items for its days. Bought state and dates live in PlayerPrefs.
/// </summary>
public class WelfareGift
{
    /// <summary>One item of a pack: key and amount.</summary>
    public class GiftItem
    {
        public string key;
        public int amount;

        public string Icon
        {
            get { return new Currency.Item(key + "," + amount).Icon; }
        }
    }

    public int id;
    public WelfareGiftType type;
    public string name;
    public string desc;
    public bool isMonth;
    public int days;

    public bool IsBuyed
    {
        get { return PlayerPrefs.GetInt("welfare_gift_buyed_" + id, 0) == 1; }
        set
        {
            if (value && !IsBuyed) PlayerPrefs.SetString("welfare_gift_buy_date_" + id, SVTime.getServerTime().ToString("yyyyMMdd"));
            PlayerPrefs.SetInt("welfare_gift_buyed_" + id, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>The day its daily items were last taken, as yyyyMMdd.</summary>
    public string PrevRewardsDate
    {
        get { return PlayerPrefs.GetString("welfare_gift_reward_date_" + id, string.Empty); }
        set
        {
            PlayerPrefs.SetString("welfare_gift_reward_date_" + id, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>Days of a month pack still to collect, counting today.</summary>
    public int LeftDays
    {
        get
        {
            DateTime bought;
            if (!IsBuyed || !DateTime.TryParseExact(PlayerPrefs.GetString("welfare_gift_buy_date_" + id, string.Empty), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out bought))
            {
                return 0;
            }
            return Math.Max(0, days - (SVTime.getServerTime().Date - bought.Date).Days);
        }
    }

    /// <summary>Whether today's items of a month pack can still be taken.</summary>
    public bool CollectToday()
    {
        return IsBuyed && LeftDays > 0 && PrevRewardsDate != SVTime.getServerTime().ToString("yyyyMMdd");
    }

    public static WelfareGift Load(XMLNode node)
    {
        WelfareGift gift = new WelfareGift();
        gift.id = Convert.ToInt32(node.GetValue("@id"));
        gift.type = (WelfareGiftType)Convert.ToInt32(node.GetValue("@type"));
        gift.name = node.GetValue("@name");
        gift.desc = node.GetValue("@desc");
        gift.isMonth = node.GetValue("@month") == "1";
        int.TryParse(node.GetValue("@days"), out gift.days);
        return gift;
    }

    public static List<GiftItem> LoadItems(string text)
    {
        List<GiftItem> items = new List<GiftItem>();
        foreach (Currency.Item item in Currency.Item.LoadList(text)) items.Add(new GiftItem { key = item.key, amount = item.amount });
        return items;
    }
}

/// <summary>成长基金: a growth-fund step, paid once the prise level reaches level.</summary>
public class GrowUpReward
{
    public int level;
    public List<WelfareGift.GiftItem> items = new List<WelfareGift.GiftItem>();

    public bool AlreadyGet
    {
        get { return PlayerPrefs.GetInt("welfare_growup_" + level, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt("welfare_growup_" + level, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}

/// <summary>
/// 福利: the welfare packs, their pay tiers and the growth fund, from the welfare table; and which
/// welfare tabs the player has looked at today.
/// </summary>
public class WelfareGiftManager : DalsaVan.Singleton<WelfareGiftManager>
{
    public const string ConfigPath = "config/WelfareGift";

    public List<WelfareGift> WelfareGiftList = new List<WelfareGift>();
    public List<AwardItem> AwardItemsList = new List<AwardItem>();
    public List<GrowUpReward> GrowUpRewards = new List<GrowUpReward>();

    public bool ViewXinshou, ViewGrowUp, ViewLimit, ViewMonthCard, ViewRobot, ViewTeHui;
    /// <summary>The month card's page sets ViewMonthCard; the tips of the month and week cards read this.</summary>
    public bool ViewPersistentGift { get { return ViewMonthCard; } }

    public WelfareGiftManager()
    {
        TextAsset text = Resources.Load<TextAsset>(ConfigPath);
        if (text == null) return;
        XMLNode root = new XMLParser().Parse(text.text);
        XMLNodeList gifts = root.GetNodeList("Welfare>0>Gift");
        for (int i = 0; gifts != null && i < gifts.Count; i++) WelfareGiftList.Add(WelfareGift.Load(gifts[i] as XMLNode));
        XMLNodeList awards = root.GetNodeList("Welfare>0>Award");
        for (int i = 0; awards != null && i < awards.Count; i++)
        {
            XMLNode node = awards[i] as XMLNode;
            AwardItem award = new AwardItem();
            award.id = Convert.ToInt32(node.GetValue("@id"));
            award.giftId = Convert.ToInt32(node.GetValue("@giftId"));
            award.PayId = Convert.ToInt32(node.GetValue("@payId"));
            float.TryParse(node.GetValue("@price"), out award.PayPrice);
            float.TryParse(node.GetValue("@price_US"), out award.PayEn_USPrise);
            award.nowItmes = WelfareGift.LoadItems(node.GetValue("@now"));
            award.nextItems = WelfareGift.LoadItems(node.GetValue("@next"));
            AwardItemsList.Add(award);
        }
        XMLNodeList growUps = root.GetNodeList("Welfare>0>GrowUp");
        for (int i = 0; growUps != null && i < growUps.Count; i++)
        {
            XMLNode node = growUps[i] as XMLNode;
            GrowUpRewards.Add(new GrowUpReward { level = Convert.ToInt32(node.GetValue("@level")), items = WelfareGift.LoadItems(node.GetValue("@items")) });
        }
    }

    public WelfareGift GetGiftByType(WelfareGiftType type)
    {
        return WelfareGiftList.Find(v => v.type == type);
    }

    public bool GiftBuyed(WelfareGiftType type)
    {
        WelfareGift gift = GetGiftByType(type);
        return gift != null && gift.IsBuyed;
    }

    /// <summary>Growth-fund steps reached and not yet taken.</summary>
    public int GrowUpAbleEarnNums()
    {
        int priseLevel = SuperMarketMgr.Instance.curPriseLevel;
        return GrowUpRewards.FindAll(v => v.level <= priseLevel && !v.AlreadyGet).Count;
    }
}

/// <summary>
/// The welfare dialog's pack page: when first shown it lays out its packs (named by type, their
/// price tiers "Pay" + pay id) and, on the growth-fund page, the fund's steps ("Lv" + level); it
/// makes the item cells of its packs.
/// </summary>
public class WelfareDialog_GiftPackage : MonoBehaviour
{
    public static WelfareDialog_GiftPackage Instance;

    public WelfareGiftType[] giftTypes = new WelfareGiftType[0];
    public GiftLayout layout;
    public GameObject packagePrefab;
    public GameObject packageRoot;
    /// <summary>Where a pack with several price tiers lists them, to pick one (WelfareJXListControl).</summary>
    public GameObject tierRoot;
    /// <summary>A growth-fund step; none on a page without the steps.</summary>
    public GameObject growUpPrefab;
    public UITable growUpRoot;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        WelfareGiftManager welfare = WelfareGiftManager.Instance;
        foreach (WelfareGiftType type in giftTypes)
        {
            WelfareGift gift = welfare.GetGiftByType(type);
            List<AwardItem> awards = gift == null ? new List<AwardItem>() : welfare.AwardItemsList.FindAll(v => v.giftId == gift.id);
            if (awards.Count == 0) continue;
            WelfareGiftPackageDialog pack = CreatCell(packagePrefab, packageRoot.transform, Vector3.one).GetComponent<WelfareGiftPackageDialog>();
            pack.name = type.ToString();
            pack.SetUp(gift, type, this, layout, awards[0]);
            if (awards.Count < 2 || tierRoot == null) continue;
            List<WelfareGiftPackageDialog> tiers = awards.ConvertAll(award =>
            {
                WelfareGiftPackageDialog tier = CreatCell(packagePrefab, tierRoot.transform, Vector3.one).GetComponent<WelfareGiftPackageDialog>();
                tier.name = "Pay" + award.PayId;
                tier.SetUp(gift, type, this, GiftLayout.Horzion, award);
                return tier;
            });
            GetComponent<WelfareJXListControl>().SetUp(tiers, pack);
        }
        if (growUpPrefab == null) return;
        // The growth fund's page has been seen: its tip (WelfareTips) no longer shows until bought.
        welfare.ViewGrowUp = true;
        SVEngineNotifications.RaiseAlertManagerUpdate();
        foreach (GrowUpReward step in welfare.GrowUpRewards)
        {
            GameObject cell = CreatCell(growUpPrefab, growUpRoot.transform, Vector3.one);
            cell.name = "Lv" + step.level;
            cell.GetComponent<WelfareGrowUpDialog>().SetUp(step, this);
        }
        growUpRoot.Reposition();
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public GameObject CreatCell(GameObject prefab, Transform parent, Vector3 scale)
    {
        GameObject cell = NGUITools.AddChild(parent.gameObject, prefab);
        cell.transform.localScale = scale;
        cell.SetActive(true);
        return cell;
    }
}

/// <summary>
/// 签到: the login calendar. Each day of the month has a reward from the calendar table (by day
/// number); which days were taken is kept in PlayerPrefs.
/// </summary>
public static class MonthCardRewardManager
{
    public const string ConfigPath = "config/MonthCardReward";
    static List<MonthCardRewardItem> rewards;

    static List<MonthCardRewardItem> Rewards
    {
        get
        {
            if (rewards == null)
            {
                rewards = new List<MonthCardRewardItem>();
                TextAsset text = Resources.Load<TextAsset>(ConfigPath);
                if (text != null)
                {
                    XMLNodeList nodes = new XMLParser().Parse(text.text).GetNodeList("MonthCardRewards>0>Reward");
                    for (int i = 0; nodes != null && i < nodes.Count; i++)
                    {
                        XMLNode node = nodes[i] as XMLNode;
                        Currency.Item item = new Currency.Item(node.GetValue("@item"));
                        rewards.Add(new MonthCardRewardItem { rewardItemKey = item.key, rewardItemCount = item.amount });
                    }
                }
            }
            return rewards;
        }
    }

    /// <summary>The reward of a day: the calendar's row for its day of the month, week position set.</summary>
    public static MonthCardRewardItem getRewradItem(DateTime date)
    {
        MonthCardRewardItem row = Rewards.Count == 0 ? new MonthCardRewardItem { rewardItemKey = "coin", rewardItemCount = 0 } : Rewards[(date.Day - 1) % Rewards.Count];
        int offset = (int)getShowStartDate(date).DayOfWeek;
        return new MonthCardRewardItem
        {
            rewardItemKey = row.rewardItemKey,
            rewardItemCount = row.rewardItemCount,
            weekDay = (int)date.DayOfWeek,
            weekCount = (date.Day - 1 + offset) / 7,
        };
    }

    static string Key(DateTime date)
    {
        return "month_card_reward_" + date.ToString("yyyyMMdd");
    }

    public static bool isGetRewardItem(DateTime date)
    {
        return PlayerPrefs.GetInt(Key(date), 0) == 1;
    }

    public static void setGetRewardItem(DateTime date)
    {
        PlayerPrefs.SetInt(Key(date), 1);
        PlayerPrefs.Save();
    }

    public static DateTime getShowStartDate(DateTime date)
    {
        return new DateTime(date.Year, date.Month, 1);
    }

    public static DateTime getShowEndDate(DateTime date)
    {
        return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
    }

    /// <summary>Today's reward has been taken.</summary>
    public static bool IsSignReward
    {
        get { return isGetRewardItem(SVTime.getLocalTime().Date); }
    }
}

/// <summary>宝箱: draws one box reward, weighted by catureRate, from the box table.</summary>
public class BoxRandomRewardManager : DalsaVan.Singleton<BoxRandomRewardManager>
{
    public const string ConfigPath = "config/BoxRandomReward";
    List<BoxRandomReward> rewards = new List<BoxRandomReward>();

    public BoxRandomRewardManager()
    {
        TextAsset text = Resources.Load<TextAsset>(ConfigPath);
        if (text == null) return;
        XMLNodeList nodes = new XMLParser().Parse(text.text).GetNodeList("BoxRewards>0>Reward");
        for (int i = 0; nodes != null && i < nodes.Count; i++)
        {
            XMLNode node = nodes[i] as XMLNode;
            rewards.Add(new BoxRandomReward
            {
                id = node.GetValue("@id"),
                count = Convert.ToInt32(node.GetValue("@count")),
                catureRate = Convert.ToInt32(node.GetValue("@rate")),
            });
        }
    }

    public BoxRandomReward GetReward()
    {
        int total = 0;
        foreach (BoxRandomReward r in rewards) total += r.catureRate;
        if (total <= 0) return null;
        int roll = UnityEngine.Random.Range(0, total);
        foreach (BoxRandomReward r in rewards)
        {
            roll -= r.catureRate;
            if (roll < 0) return r;
        }
        return null;
    }
}
