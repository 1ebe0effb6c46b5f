/*
 * Static helpers for the market scene: random NPC, role, cashier and asset names by gender, a
 * random NPC look, toaster and dialog tween helpers, NGUI grid and panel refresh, and age and star
 * sign from a birthday string. Gender is an int: 0 selects the male tables, and the two-entry
 * arrays indexed directly by gender give the female entry for 1. SetNpcSuit relies on shared
 * static state. RandomSelect first replaces curSuitInfo, then curSuitStr reads it to build the
 * cloth string, so these two steps must stay in this order. The integer UnityEngine.Random.Range
 * calls here exclude the upper bound, so Range(0, array.Length) gives a valid index for any
 * non-empty array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Holoville.HOTween;
using PlayerSuitClothHelper;
using UnityEngine;

public class MarketTools
{
    /// <summary>
    /// Pools for GetNpcPrefabByGender. Each call picks one entry at random: the men pool for gender
    /// 0 and the women pool for any other value.
    /// </summary>
    private static string[] menNpcPrefabs = new string[] { "market_nan_jichu", "market_nan_mofa", "market_nan_xiaweiyi" };
    private static string[] womenNpcPrefabs = new string[] { "market_nv_jichu", "market_nv_mofa", "market_nv_xiaweiyi" };

    /// <summary>
    /// Pools for GetNpcAssetNameByGender, picked the same way as the NPC prefab pools.
    /// </summary>
    private static string[] menNpcAssetname = new string[] { "nan-feixing_ui", "nan-panda_ui" };
    private static string[] womenNpcAssetname = new string[] { "nv-feixing_ui", "nv-panda_ui" };

    private static string[] menRolePrefabs = new string[] { "Role_Base_Boy","Role_Daguai_Boy","Role_Fanpai_Man_1","Role_Fanpai_Man_2",
                                                "Role_Jiaoyisuo_Man","Role_Maozi_Boy"};
    private static string[] womenRolePrefabs = new string[] { "Role_Base_Girl" };

    /// <summary>
    /// Indexed directly by gender in GetRolePrefabByGender, so gender must be 0 or 1 there; any
    /// other value throws IndexOutOfRangeException.
    /// </summary>
    public static string[] roleBasePrefabs = new string[] { "Role_Base_Boy", "Role_Base_Girl" };
    /// <summary>
    /// Pool for the special-role branch of GetRolePrefabByGender. The pick from it does not depend
    /// on gender.
    /// </summary>
    public static string[] roleSpecialPrefabs = new string[] { 
                                                               "Role_Cunzhang_Man","Role_Daguai_Boy","Role_Dashu_Man","Role_Doubi_Man",
                                                               "Role_Fanpai_Man_2","Role_Sunnv_Girl"};
    /// <summary>
    /// Indexed directly by gender in GetCashierPrefabByGender: 0 gives the first entry and 1 the
    /// second.
    /// </summary>
    public static string[] arrCashierPrefabs = new string[] { "Role_Dianyuan_Boy", "Role_Dianyuan_Girl" };

    public static string guideNpcBuyerPrefab = "Role_Maozi_Boy";

    /// <summary>
    /// Null until RandomSelect first runs. RandomSelect replaces it with a new list on each call,
    /// and curSuitStr reads it.
    /// </summary>
    public static List<PlayerSuitClothHelper.PlyerSuitClothConf> curSuitInfo = null;

    public static int NpcBuyerNumber_SelfMarket = 0;
    public static int NpcBuyerNumber_OthersMarket = 0;

    public static bool ViewShopHouse = false;
    public static bool ViewStarNpc = false;

    /// <summary>
    /// Returns a random npc suit string by gender: male-0, female otherwise.
    /// </summary>
    /// <returns>The npc suit string.</returns>
    public static string LoadNpcGoBySuit(int gender, Action<GameObject> callback)
    {
        string suitstr = string.Empty;
        float pro = UnityEngine.Random.Range(0, 100);

        // Gender 0 uses the mail_ tables and every other value uses the femail_ tables. The four
        // parts are drawn independently and joined with commas in the order Shangzhuang,
        // Xiazhuang, Faxing, Zhuangshi.
        if (gender == 0)
        {
            string mail_shangzhuang = MarketConst.mail_Shangzhuang[UnityEngine.Random.Range(0, MarketConst.mail_Shangzhuang.Length)];
            string mail_Xiazhaung = MarketConst.mail_Xiazhuang[UnityEngine.Random.Range(0, MarketConst.mail_Xiazhuang.Length)];
            string mail_Fazxing = MarketConst.mail_Faxing[UnityEngine.Random.Range(0, MarketConst.mail_Faxing.Length)];
            string mail_Zhangshi = MarketConst.mail_Zhuangshi[UnityEngine.Random.Range(0, MarketConst.mail_Zhuangshi.Length)];
            suitstr = mail_shangzhuang+","+mail_Xiazhaung+","+mail_Fazxing+","+mail_Zhangshi;
        }
        else
        {
            string femail_shangzhuang = MarketConst.femail_Shangzhuang[UnityEngine.Random.Range(0, MarketConst.femail_Shangzhuang.Length)];
            string femail_Xiazhaung = MarketConst.femail_Xiazhuang[UnityEngine.Random.Range(0, MarketConst.femail_Xiazhuang.Length)];
            string femail_Fazxing = MarketConst.femail_Faxing[UnityEngine.Random.Range(0, MarketConst.femail_Faxing.Length)];
            string femail_Zhangshi = MarketConst.femail_Zhuangshi[UnityEngine.Random.Range(0, MarketConst.femail_Zhuangshi.Length)];
            suitstr = femail_shangzhuang + "," + femail_Xiazhaung + "," + femail_Fazxing + "," + femail_Zhangshi;
        }
        return suitstr;
    }

    public static string GetNpcPrefabByGender(int gender)
    {
        string prefabName = string.Empty;
        if (gender == 0)
        {
            prefabName = menNpcPrefabs[UnityEngine.Random.Range(0, menNpcPrefabs.Length)];
        }
        else
        {
            prefabName = womenNpcPrefabs[UnityEngine.Random.Range(0, womenNpcPrefabs.Length)];
        }
        return prefabName;
    }

    public static string GetRolePrefabByGender(int gender)
    {
        string prefabName = string.Empty;
        // pro falls in 0..99, so 0 to 39 (40 of 100 values) pick the base role for the gender, and
        // the rest pick a special role.
        int pro = UnityEngine.Random.Range(0, 100);
        if (pro < 40)
        {
            prefabName = roleBasePrefabs[gender];
        }
        else
        {
            int index = UnityEngine.Random.Range(0, roleSpecialPrefabs.Length);
            int count = roleSpecialPrefabs.Length;
            // Collects the indices of roleSpecialPrefabs that are not listed in RandomPrefabIndex,
            // so the pick below is drawn only from unlisted indices.
            List<int> lastIndexTemps = new List<int>();
            for (int i = 0; i < count; i++)
            {
                if (!RandomPrefabIndex.Contains(i))
                {
                    lastIndexTemps.Add(i);
                }
            }
            // Picks uniformly among the remaining indices. With six special prefabs and none
            // excluded, each has a one-in-six chance.
            index = lastIndexTemps[UnityEngine.Random.Range(0, lastIndexTemps.Count)];
            prefabName = roleSpecialPrefabs[index];
            // Keeps at most Length - 2 entries (4 for six prefabs) by dropping the oldest entries
            // from the front.
            while (RandomPrefabIndex.Count > roleSpecialPrefabs.Length - 2)
            {
                RandomPrefabIndex.RemoveAt(0);
            }
        }
        return prefabName;
    }

    /// <summary>
    /// Indices of roleSpecialPrefabs to leave out of the next special pick, oldest first.
    /// </summary>
    private static List<int> RandomPrefabIndex = new List<int>();

    public static string GetCashierPrefabByGender(int gender)
    {
        return arrCashierPrefabs[gender];
    }

    public static String GetNpcAssetNameByGender(int gender)
    {
        if (gender == 0)
        {
            return  menNpcAssetname[UnityEngine.Random.Range(0, menNpcAssetname.Length)];
        }
        else 
        {
            return womenNpcAssetname[UnityEngine.Random.Range(0, womenNpcAssetname.Length)];
        }
    }

    public static void LoadNpcGoBySuit(int gender, string suit, Action<GameObject> callback)
    {
    }

    /// <summary>
    /// Joins the ids in curSuitInfo with '|' and adds no trailing separator, e.g. ids 3, 7 and 12
    /// give "3|7|12". An empty list gives an empty string and a null list throws, so RandomSelect
    /// must have run first.
    /// </summary>
    public static string curSuitStr
    {
        get
        {
            string curSuitStr = string.Empty;
            for (int i = 0; i < curSuitInfo.Count; i++)
            {
                if (i == curSuitInfo.Count - 1)
                {
                    curSuitStr += curSuitInfo[i].id.ToString();
                }
                else
                {
                    curSuitStr = curSuitStr + curSuitInfo[i].id.ToString() + "|";
                }
            }
            return curSuitStr;
        }
    }

    /// <summary>
    /// Returns without any change when the cloth is null. Otherwise it draws a new random look for
    /// the gender and applies it under SocialNet.UserID as a '|'-joined id string.
    /// </summary>
    public static void SetNpcSuit(PlayerSuitClothHelper.PlayerSuitCloth playerSuitCloth, Gender gender)
    {
        if (playerSuitCloth == null)
            return;

        // Must come before curSuitStr is read, because curSuitStr reads the list this call
        // rebuilds.
        RandomSelect(gender);

        playerSuitCloth.SetCloth(SocialNet.UserID, curSuitStr);
    }

    private static void RandomSelect(Gender curGender)
    {
        // A new list keeps earlier picks from carrying over. Entries are added in the order Hair,
        // Face, Body, HairColor, FaceSkin, which is also the order of the ids in curSuitStr.
        curSuitInfo = new List<PlyerSuitClothConf>();

        // Each category needs at least one usable entry for the gender: Random.Range(0, 0) returns
        // 0, and reading index 0 of an empty list throws.
        List<PlyerSuitClothConf> select = PlayerSuitClothConfManager.GetConfUsbaleByType(PlyerClothConfEnum.Hair, curGender);
        PlyerSuitClothConf Hair = select[UnityEngine.Random.Range(0, select.Count)];
        curSuitInfo.Add(Hair);

        select = PlayerSuitClothConfManager.GetConfUsbaleByType(PlyerClothConfEnum.Face, curGender);
        PlyerSuitClothConf faceType = select[UnityEngine.Random.Range(0, select.Count)];
        curSuitInfo.Add(faceType);

        select = PlayerSuitClothConfManager.GetConfUsbaleByType(PlyerClothConfEnum.Body, curGender);
        PlyerSuitClothConf body = select[UnityEngine.Random.Range(0, select.Count)];
        curSuitInfo.Add(body);

        select = PlayerSuitClothConfManager.GetConfUsbaleByType(PlyerClothConfEnum.HairColor, curGender);
        PlyerSuitClothConf hairColor = select[UnityEngine.Random.Range(0, select.Count)];
        curSuitInfo.Add(hairColor);

        select = PlayerSuitClothConfManager.GetConfUsbaleByType(PlyerClothConfEnum.FaceSkin, curGender);
        PlyerSuitClothConf faceSkin = select[UnityEngine.Random.Range(0, select.Count)];
        curSuitInfo.Add(faceSkin);
    }

    #region Toaster common

    /// <summary>
    /// Returns null when ToasterHelper shows nothing. Otherwise it puts the toaster on the
    /// MarketHud layer.
    /// </summary>
    public static SVToaster ShowMarketToaster(string info, float time = 1.5f)
    {
        SVToaster toaster = ToasterHelper.ShowInfoToaster(info, time);
        if (toaster == null)
        {
            return null;
        }
        toaster.gameObject.layer = LayerMask.NameToLayer("MarketHud");
        return toaster;
    }

    /// <summary>
    /// Puts the unlock-level toaster on the same MarketHud layer.
    /// </summary>
    public static SVToaster ShowMarketUnlockTipToaster(int level, float time)
    {
        SVToaster toaster = ToasterHelper.ShowUnockInfoToaster(level, time);
        toaster.gameObject.layer = LayerMask.NameToLayer("MarketHud");
        return toaster;
    }
    #endregion

    /// <summary>
    /// Size in parent units is NGUI relativeSize times the label's local scale, e.g. relativeSize
    /// (4, 1) at scale (20, 20) gives (80, 20). A label with no font gives Vector2.zero.
    /// </summary>
    public static Vector2 GetUILabelSize(UILabel label)
    {
        if (label.font != null)
        {
            Vector2 scale = label.transform.localScale;
            Vector2 relativeSize = label.relativeSize;
            float width = relativeSize.x * scale.x;
            float height = relativeSize.y * scale.y;
            return new Vector2(width, height);

        }
        return Vector2.zero;
    }

    #region dialog common

    /// <summary>
    /// Sets the target to scale (0.01, 0.01, 1) first, then tweens localScale to targetScale with
    /// EaseOutSine over duration seconds.
    /// </summary>
    public static Tweener TweenIn(GameObject target, Vector3 targetScale, float duration = 0.22f,
           TweenParms parms = null, Action complete = null)
    {
        target.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        // When the caller passes parms, it is used as it is, so this method applies none of
        // targetScale, the ease or complete.
        if (parms == null)
        {
            parms = new TweenParms();
            parms = parms.Prop("localScale", targetScale);
            EaseType ease = EaseType.EaseOutSine;
            parms = parms.Ease(ease);
            if (complete != null)
            {
                parms.OnComplete(new Holoville.HOTween.Core.TweenDelegate.TweenCallback(complete));
            }
        }
        return HOTween.To(target.transform, duration, parms);
    }

    /// <summary>
    /// Works like the other overload but starts from fromScale instead of the fixed near-zero
    /// scale.
    /// </summary>
    public static Tweener TweenIn(GameObject target, Vector3 fromScale, Vector3 targetScale, float duration = 0.22f,
            TweenParms parms = null, Action complete = null)
    {
        target.transform.localScale = fromScale;
        if (parms == null)
        {
            parms = new TweenParms();
            parms = parms.Prop("localScale", targetScale);
            EaseType ease = EaseType.EaseOutSine;
            parms = parms.Ease(ease);
            if (complete != null)
            {
                parms.OnComplete(new Holoville.HOTween.Core.TweenDelegate.TweenCallback(complete));
            }
        }
        return HOTween.To(target.transform, duration, parms);
    }

    /// <summary>
    /// Shrinks the dialog in place: the Center anchor keeps its current position, and the Scale
    /// style tweens it to 0.01 on every axis.
    /// </summary>
    public static Tweener TweenOut(GameObject target, Action completeCallback = null)
    {
        return TweenOut(target, UITransitionStyle.Scale, UIScreenAnchor.Center, null, completeCallback);
    }

    static Tweener TweenOut(GameObject target, UITransitionStyle transitionStyle,
       UIScreenAnchor endAnchor, TweenParms parms, Action completeCallback)
    {
        if (parms == null)
        {
            parms = new TweenParms();
        }
        SVDialog dialog = target.GetComponent<SVDialog>();
        // Center tweens localPosition to its own current value, so the target only scales. The
        // other anchors move it toward a screen edge.
        if (endAnchor == UIScreenAnchor.Center)
        {
            parms = parms.Prop("localPosition", target.transform.localPosition);
        }
        else
        {
            Vector3 hitZone = Vector3.zero;
            if (dialog != null)
            {
                Vector3 dialogHitZone = dialog.hitZone;
                Vector3 dialogHitZoneOffset = dialog.hitZoneOffset;
                // Moves the edge point by half the dialog hit zone plus its offset, e.g. TopCenter
                // with hitZone.y 200 and offset.y 10 gives y = 110. Without an SVDialog the offset
                // stays zero.
                switch (endAnchor)
                {
                    case UIScreenAnchor.TopCenter:
                        hitZone.y = dialogHitZone.y * 0.5f + dialogHitZoneOffset.y;
                        break;
                    case UIScreenAnchor.RightCenter:
                        hitZone.x = dialogHitZone.x * 0.5f - dialogHitZoneOffset.x;
                        break;
                    case UIScreenAnchor.BottomCenter:
                        hitZone.y = -dialogHitZone.y * 0.5f - dialogHitZoneOffset.y;
                        break;
                    case UIScreenAnchor.LeftCenter:
                        hitZone.x = -dialogHitZone.x * 0.5f - dialogHitZoneOffset.x;
                        break;
                }
            }
            Vector3 endPos = SVUIManager.Instance.GetWorldPositionForScreenAnchor(endAnchor, hitZone);
            // The anchor point comes back in world space. Converting it through the parent gives
            // the localPosition to tween to, and z keeps the dialog's current value.
            endPos = target.transform.parent.InverseTransformPoint(endPos);
            endPos.z = target.transform.localPosition.z;
            parms = parms.Prop("localPosition", endPos);
        }

        if (transitionStyle == UITransitionStyle.Scale)
        {
            parms = parms.Prop("localScale", new Vector3(0.01f, 0.01f, 0.01f));
        }

        // Uses the UI manager's close ease and duration unless the dialog sets
        // overrideDefaultCloseTransitionSettings.
        EaseType easy = SVUIManager.Instance.DialogCloseEase;
        float close = SVUIManager.Instance.DialogCloseDuration;
        if (dialog != null && dialog.overrideDefaultCloseTransitionSettings)
        {
            easy = dialog.closeEaseType;
            close = dialog.closeDuration;
        }
        parms = parms.Ease(easy);
        if (completeCallback != null)
        {
            parms.OnComplete(new Holoville.HOTween.Core.TweenDelegate.TweenCallback(completeCallback));
        }
        return HOTween.To(target.transform, close, parms);
    }

    #endregion

    /// <summary>
    /// Replaces the Chinese hour, minute and second units with h, m and s, e.g. "2小时30分钟" becomes
    /// "2h30m". All other text is left unchanged.
    /// </summary>
    public static string TimeUS(string time)
    {
        string str = string.Empty;
        str = time.Replace("小时", "h").Replace("分钟", "m").Replace("秒", "s");

        return str;
    }

    #region  Add NGUI DraggablePanel and Grid refresh methods
    /// <summary>
    /// Grids the reposition.
    /// </summary>
    /// <param name="gridObj">Grid object.</param>
    public static void GridReposition(GameObject gridObj)
    {
        // The reposition runs later through CoroutineHelper with a wait of 1 instead of at once.
        // Nothing happens if gridObj has no UIGrid.
        Action tempLoop = () =>
        {
            UIGrid currentGrid = gridObj.GetComponent<UIGrid>();
            if (currentGrid != null)
            {
                currentGrid.Reposition();
            }
        };

        CoroutineHelper.StartYieldWaitFramesCallback(1f, tempLoop);
    }

    /// <summary>
    /// Draggables the panel reset.
    /// </summary>
    /// <param name="panelObj">Panel object.</param>
    public static void DraggablePanelReset(GameObject panelObj)
    {
        // Resets the scroll position after a wait of 2 through the same helper. It acts only when
        // the panel has a UIDraggablePanel and that component is enabled.
        Action tempDraggablePanel = () =>
        {
            UIDraggablePanel currentDraggablePanel = panelObj.GetComponent<UIDraggablePanel>();
            if (currentDraggablePanel != null && currentDraggablePanel.enabled == true)
            {
                currentDraggablePanel.ResetPosition();
            }
        };
        CoroutineHelper.StartYieldWaitFramesCallback(2f, tempDraggablePanel);
    }
    #endregion

    #region Get Constell

    /// <summary>
    /// Star sign boundaries written as month.day values: entry i starts sign i, and entry i + 1
    /// starts the next sign. The 13.20 entry extends the last span past December so early January
    /// can fall into it.
    /// </summary>
    static float[] atomBound = new float[]{ 1.20f, 2.19f, 3.21f, 4.20f, 5.21f, 6.22f, 7.23f, 
        8.23f, 9.23f, 10.24f, 11.23f, 12.22f, 13.20f};

    /// <summary>
    /// Language keys in the same order as the spans in atomBound, looked up through
    /// LanguageConfManager.
    /// </summary>
    static string[] atomsKey = new string[]{"Aquarius", "Pisces", "Aries", "Taurus", "Gemini", 
        "Cancer", "Leo", "Virgo", "Libra", "Scorpio", "Sagittarius", "Capricorn"};

    /// <summary>
    /// Gets the age by birthday.
    /// </summary>
    /// <returns>The age by birthday.</returns>
    /// <param name="birthday">Birthday.</param>
    public static int GetAgeByBirthday(string birthday)
    {
        // Uses only the year part: current year minus birth year plus one, so a birth year equal
        // to this year gives 1. A string without exactly three '-'-separated parts gives 0, and a
        // non-numeric year makes Convert.ToInt32 throw.
        string[] arrDate = birthday.Split('-');
        if (arrDate != null && arrDate.Length == 3)
        {
            return DateTime.Now.Year - System.Convert.ToInt32(arrDate[0]) + 1;
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// Gets the constell by birthday.
    /// </summary>
    /// <returns>The constell by birthday.</returns>
    /// <param name="birthday">Birthday.</param>
    public static string GetConstellByBirthday(string birthday)
    {
        string constellation = string.Empty;
        float dateFloat = 0;
        string[] arrDate = birthday.Split('-');
        if (arrDate != null && arrDate.Length == 3)
        {
            int year = System.Convert.ToInt32(arrDate[0]);
            int month = System.Convert.ToInt32(arrDate[1]);
            int day = System.Convert.ToInt32(arrDate[2]);
            // Dates before January 20 become 13.DD so they fall in the last span, 12.22 to 13.20,
            // together with late December.
            if (month == 1 && day < 20)
            {
                // float.Parse uses the invariant culture, so "13.05" is read the same way on
                // every locale.
                dateFloat = float.Parse(string.Format("13.{0:D2}", day), CultureInfo.InvariantCulture);
            }
            else
            {
                // The day is zero-padded so the decimal part sorts correctly: month 3, day 5 gives
                // 3.05, which is below the 3.21 boundary, while an unpadded 3.5 would fall past
                // it.
                dateFloat = float.Parse(string.Format("{0}.{1:D2}", month, day), CultureInfo.InvariantCulture);
            }
            // Finds the span that holds the date, e.g. month 3, day 25 gives 3.25, which lies in
            // 3.21 to 4.20 at i = 2 and maps to Aries. If nothing matches or the string is
            // malformed, the result stays empty.
            for (int i = 0; i < atomBound.Length - 1; i++)
            {
                if (atomBound[i] <= dateFloat && atomBound[i + 1] > dateFloat)
                {
                    constellation = LanguageConfManager.Instance.GetLanguageStrByKey(atomsKey[i]);
                    break;
                }
            }
        }
        return constellation;
    }
    #endregion

    /// <summary>
    /// Starts a localPosition tween with HOTween's default ease and does not return the tweener.
    /// The callback runs when the tween completes and may be null.
    /// </summary>
    public static void TweenPosition(GameObject obj, Vector3 targetPos, float duration, Holoville.HOTween.Core.TweenDelegate.TweenCallback callback)
    {
        TweenParms parms = null;
        parms = new TweenParms().Prop("localPosition", targetPos).OnComplete(callback);
        HOTween.To(obj.transform, duration, parms);
    }

    /// <summary>
    /// Works the same way as TweenPosition, but for localScale.
    /// </summary>
    public static void TweenScale(GameObject obj, Vector3 targetScale, float duration, Holoville.HOTween.Core.TweenDelegate.TweenCallback callback)
    {
        TweenParms parms = null;
        parms = new TweenParms().Prop("localScale", targetScale).OnComplete(callback);
        HOTween.To(obj.transform, duration, parms);

    }
}
