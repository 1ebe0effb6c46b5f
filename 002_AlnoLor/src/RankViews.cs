using System;
using UnityEngine;

/// <summary>
/// A tab of the ranking panel; sprite is its mark for an unclaimed reward.
/// </summary>
public class RankBonusTip : MonoBehaviour
{
    public UISprite sprite;
}

/// <summary>
/// Shows only the ranking tabs of the given types, in that order.
/// </summary>
public class RankSort : MonoBehaviour
{
    public UIGrid tabGrid;
    public GameObject[] tabs;
    public RankType[] tabTypes;

    public void Sort(RankType[] types)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = Array.IndexOf(types, tabTypes[i]);
            tabs[i].SetActive(index >= 0);
            if (index >= 0)
            {
                tabs[i].transform.SetSiblingIndex(index);
            }
        }
        tabGrid.Reposition();
    }
}

/// <summary>
/// One reward slot of the rank reward window; the icon's sprite name is the reward key.
/// </summary>
public class RankAwardItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel numlabel;
}

/// <summary>
/// Window with the reward of a finished ranking season. Collecting gives the rewards of conf,
/// runs onOk and closes the window. tip1 to tip4 are the layouts for 8, 2, 5 and 1 rewards.
/// </summary>
public class RankAwardPanle : MonoBehaviour
{
    public LTFamily.RankBonusConf conf;
    public UILabel numlabel;
    public GameObject tip1;
    public GameObject tip2;
    public GameObject tip3;
    public GameObject tip4;
    public Action onOk;

    public void OnCollect(GameObject go)
    {
        MarketRewardsManager.Instance.ShowRewards(conf.bonus, false);
        if (onOk != null)
        {
            onOk();
        }
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }
}
