using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends the player may take produce from, by user id; an entry's info is null until loaded.
/// </summary>
public class Haoyou : MonoBehaviour
{
    public static Dictionary<string, MarketFriend> friendInfoDic = new Dictionary<string, MarketFriend>();
}

/// <summary>
/// Dialog listing what friends took from the player's buildings. stealNum holds, per
/// "protoInstance|object" key, how many units were taken; it is kept in PlayerPrefs.
/// </summary>
public class HaoYouBangZhuDialog : MonoBehaviour
{
    private const string PrefsKey = "StealNum";

    public static List<object> stealInfoList;

    public static Dictionary<string, int> stealNum = new Dictionary<string, int>();

    /// <summary>
    /// Each entry is an object with "key" (the building) and "num" (units taken); with add set
    /// the units are added to stealNum.
    /// </summary>
    public static void initWithData(List<object> list, bool add)
    {
        stealInfoList = list;
        if (!add)
        {
            return;
        }
        foreach (object item in list)
        {
            Dictionary<string, object> info = (Dictionary<string, object>)item;
            string key = info["key"].ToString();
            int num = System.Convert.ToInt32(info["num"]);
            int old;
            stealNum.TryGetValue(key, out old);
            stealNum[key] = old + num;
        }
    }

    public static void saveSteal()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (KeyValuePair<string, int> pair in stealNum)
        {
            sb.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
        }
        PlayerPrefs.SetString(PrefsKey, sb.ToString());
    }

    public static void loadSteal()
    {
        stealNum.Clear();
        foreach (string line in PlayerPrefs.GetString(PrefsKey, string.Empty).Split('\n'))
        {
            string[] pair = line.Split('\t');
            int num;
            if (pair.Length == 2 && int.TryParse(pair[1], out num))
            {
                stealNum[pair[0]] = num;
            }
        }
    }
}
