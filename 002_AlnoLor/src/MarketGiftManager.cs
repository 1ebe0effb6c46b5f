/*
 * Loads the market gift offers from an XML text asset into MarketGiftList at Start and serves
 * lookups by id or by type. Each time added entities finish loading, the list is handed to
 * LimitGiftMgr. OpenMarketGift disperses the HUD and, for a month card, sends a request. A reply
 * of 751 opens the gift dialog set up with that gift, while the failure callback disconnects the
 * socket and shows a notice that restores the HUD when it closes. MarketGift holds one offer's
 * config, plus month card state kept in PlayerPrefs under keys ending in the gift id.
 */
using System;
using System.Collections.Generic;
using LTFamily;
using UnityEngine;

public class MarketGiftManager : MonoBehaviour
{
    public static MarketGiftManager Instance;

    public TextAsset Asset_MarketGift;
    public SVDialog MarketGiftDialog;
    public List<MarketGift> MarketGiftList = new List<MarketGift>();

    private void Awake()
    {
        // Instance is set in Awake, but the list is filled only in this object's Start.
        Instance = this;
    }

    private void Start()
    {
        readMarketGiftsXml();
        SVEntityChunkManager.LoadAddedEntitiesComplete += () => LimitGiftMgr.Instance.Init(Instance.MarketGiftList);
    }

    private void readMarketGiftsXml()
    {
        string xml = Asset_MarketGift.text;
        var parser = new XMLParser();
        var doc = parser.Parse(xml);
        // Each MarketGift node found under this path becomes one entry, in document order.
        XMLNodeList nodeList = doc.GetNodeList("MarketGifts>0>MarketGift");

        for (int i = 0; i < nodeList.Count; i++)
        {
            XMLNode node = nodeList[i] as XMLNode;
            MarketGift toolData = MarketGift.Load(node);
            MarketGiftList.Add(toolData);
        }
    }

    public MarketGift GetMarketGiftConf(int id)
    {
        // Returns the first match, or null when no gift has that id.
        return MarketGiftList.Find(v => v.id == id);
    }

    public MarketGift GetMarketGiftConfByType(MarketGiftType type)
    {
        // type is stored as an int, so the enum is cast; the first gift of that type wins.
        return MarketGiftList.Find(v => v.type == (int)type);
    }

    public void OpenMarketGift(MarketGiftType marketGiftType)
    {
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
        MarketGift mg = Instance.GetMarketGiftConfByType(marketGiftType);
        // Only month cards go on from here; any other type returns after dispersing the HUD.
        if (mg.isMonth)
        {
            FamilyHelper.Send(657430u, 
            (protocalId)=> {
                FamilyNetTip.Close();
                // Only reply 751 opens the dialog; any other reply just closes the network tip.
                if(protocalId == 751)
                {
                    GameObject guiObj = SVUIManager.Instance.OpenDialog(MarketGiftDialog, false);
                    guiObj.GetComponent<MarketGiftPanel>().SetUp(mg);
                    if(MarketHud.Instance != null)
                    {
                        // Switches the market HUD camera to the dialog when a market HUD exists.
                        MarketHud.SetCurHudCamera(guiObj.GetComponent<SVDialog>());
                    }
                }},
            () => {
                    SocketManager.Instance.Disconnect();
                    FamilyNetTip.ShowTip(true, LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
                    // Closing the notice resets the HUD tween raised at the top of this method.
                    FamilyNetTip.instance.GetComponent<SVDialog>().CloseDelegate = ()=>{MarketHudTween.RaiseReset(HUDTweenType.disperse);};
            });
        }
    }
}

/// <summary>
/// One gift offer read from XML by Load. Prices are given per region, each with a current and a
/// prev_ value.
/// </summary>
public class MarketGift
{
    public int id;

    public int payId;

    public string name;

    public float prev_price;

    public float prev_price_US;

    public float prev_price_UK;

    public float price;

    public float price_US;

    public float price_UK;

    public float prev_price_JPN;

    public float prev_price_KOR;

    public float price_JPN;

    public float price_KOR;

    public int type;

    public bool isMonth;

    public List<Currency.Item> buyingItems;

    public List<Currency.Item> dailyItems;

    public int unlockLevel;

    public int limitNum;

    public int showDuration;

    public int showCD;

    public int buyCD;

    public int discount;

    public bool isPersistent;

    public int persistentDuration;

    public bool IsBuyed
    {
        get
        {
            // A card counts as bought while at least one day is left, so ownership ends on the
            // stored end date itself.
            return LeftDays > 0;
        }
        set
        {
            if (value)
            {
                // Setting true stores an end date 30 server days ahead, as a date only, replacing
                // any earlier one; setting false changes nothing.
                PlayerPrefs.SetString("MonthCard_LeftDay_End" + id, SVTime.getServerTime().AddDays(30d).ToString("yyyy-MM-dd"));
                PlayerPrefs.Save();
            }
        }
    }

    public string PrevRewardsDate
    {
        get
        {

            // Server date of the last daily claim for this gift id, in yyyyMMdd form.
            return PlayerPrefs.GetString("Prev_MonthCard_Rewards_Date" + id);
        }
        set
        {
            PlayerPrefs.SetString("Prev_MonthCard_Rewards_Date" + id, value);
            PlayerPrefs.Save();
        }
    }

    public bool CollectToday()
    {
        // True only while the card is owned and today's server date, in the same yyyyMMdd form
        // that OnConfirm writes, differs from the last claim.
        string serverTimeStr = SVTime.getServerTime().ToString("yyyyMMdd");
        if (IsBuyed)
        {
            if (serverTimeStr != PrevRewardsDate)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// 月卡剩余天数
    /// </summary>
    public int LeftDays
    {
        get
        {
            string endDate = PlayerPrefs.GetString("MonthCard_LeftDay_End" + id, string.Empty);

            DateTime endTime = SVTime.Epoch;
            if (DateTime.TryParse(endDate, out endTime))
            {
                // Whole days between the stored end date and today's server date, truncated.
                // Example: on the day of purchase the end date is today + 30, giving 30; the day
                // before the end date gives 1, and the end date gives 0. A missing or unparsable
                // date gives 0.
                TimeSpan datetime = endTime - SVTime.getServerTime().Date;
                return (int)datetime.TotalDays;
            }
            return 0;
        }
    }

    public string LocalCashSign
    {
        get
        {
            // Format string for a price: a yuan suffix by default and a dollar prefix when
            // GoogleSymble.isGoogle is set; LoaclPrice picks the matching price field.
            string localCashSign = "{0}元";
            if (GoogleSymble.isGoogle)
            {
                localCashSign = "${0}";
            }
            return localCashSign;
        }
    }


    public float LoaclPrice
    {
        get
        {
            // Uses price by default and price_US when isGoogle is set.
            float localPrice = price;
            if (GoogleSymble.isGoogle)
            {
                localPrice = price_US;
            }
            return localPrice;
        }
    }

    public static MarketGift Load(XMLNode node)
    {
        MarketGift data = new MarketGift();
        // id and payId are always read; Convert.ToInt32 gives 0 for a null string and throws on
        // text that is not a number.
        data.id = Convert.ToInt32(node.GetValue("@id"));
        data.payId = Convert.ToInt32(node.GetValue("@payId"));
        data.name = node.GetValue("@name");
        // Every other attribute is optional: a missing or empty one leaves its field at the
        // default, which is 0, false or a null list.
        if (!string.IsNullOrEmpty(node.GetValue("@prev_price")))
        {
            data.prev_price = float.Parse(node.GetValue("@prev_price"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@prev_price_US")))
        {
            data.prev_price_US = float.Parse(node.GetValue("@prev_price_US"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@prev_price_UK")))
        {
            data.prev_price_UK = float.Parse(node.GetValue("@prev_price_UK"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@price")))
        {
            data.price = float.Parse(node.GetValue("@price"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@price_US")))
        {
            data.price_US = float.Parse(node.GetValue("@price_US"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@price_UK")))
        {
            data.price_UK = float.Parse(node.GetValue("@price_UK"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@prev_price_JPN")))
        {
            data.prev_price_JPN = float.Parse(node.GetValue("@prev_price_JPN"));
        }
        
        if (!string.IsNullOrEmpty(node.GetValue("@prev_price_KOR")))
        {
            data.prev_price_KOR = float.Parse(node.GetValue("@prev_price_KOR"));
        }
        
        if (!string.IsNullOrEmpty(node.GetValue("@price_JPN")))
        {
            data.price_JPN = float.Parse(node.GetValue("@price_JPN"));
        }
        
        if (!string.IsNullOrEmpty(node.GetValue("@price_KOR")))
        {
            data.price_KOR = float.Parse(node.GetValue("@price_KOR"));
        }
        

        if (!string.IsNullOrEmpty(node.GetValue("@type")))
        {
            data.type = Convert.ToInt32(node.GetValue("@type"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@isMonth")))
        {
            // isMonth is true only for the number 1, while isPersistent below compares the raw
            // text with "1".
            data.isMonth = Convert.ToInt32(node.GetValue("@isMonth")) == 1 ? true : false;
        }

        if (!string.IsNullOrEmpty(node.GetValue("@buyingItems")))
        {
            data.buyingItems = Currency.Item.LoadList(node.GetValue("@buyingItems"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@dailyItems")))
        {
            data.dailyItems = Currency.Item.LoadList(node.GetValue("@dailyItems"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@unlockLevel")))
        {
            data.unlockLevel = Convert.ToInt32(node.GetValue("@unlockLevel"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@limitNum")))
        {
            data.limitNum = Convert.ToInt32(node.GetValue("@limitNum"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@showDuration")))
        {
            data.showDuration = Convert.ToInt32(node.GetValue("@showDuration"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@showCD")))
        {
            data.showCD = Convert.ToInt32(node.GetValue("@showCD"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@buyCD")))
        {
            data.buyCD = Convert.ToInt32(node.GetValue("@buyCD"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@discount")))
        {
            data.discount = Convert.ToInt32(node.GetValue("@discount"));
        }

        if (!string.IsNullOrEmpty(node.GetValue("@isPersistent")))
        {
            data.isPersistent = node.GetValue("@isPersistent").Equals("1") ? true : false;
        }
        if (!string.IsNullOrEmpty(node.GetValue("@persistentDuration")))
        {
            data.persistentDuration = int.Parse(node.GetValue("@persistentDuration"));
        }
        return data;
    }
}
