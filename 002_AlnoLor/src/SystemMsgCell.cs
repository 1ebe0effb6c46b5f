/*
 * Shows one system mail row with its award icons and claims it on click. SetUp fills the labels,
 * orders the award keys and adds one child per award under Content. A click asks the server to
 * remove the mail. On success, DisposeRemoveMail stores this id in the shared
 * SystemMsgContent.instance, which then calls GetAward (show, log, hide) and ClearAward on this
 * cell.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;

/// <summary>
/// One award line of a mail: a type key such as "coin" and its count.
/// </summary>
public class MsgAward
{
    public string awardType;
    public int count;

    public MsgAward(string type, int _count)
    {
        awardType = type;
        count = _count;
    }
}

public class SystemMsgCell : MonoBehaviour
{

    private Park park;
    private Car car;
    private SysMsgType msgType;
    public UILabel lblContent;
    public UILabel lblTime;
    public string id;
    public List<MsgAward> awards = new List<MsgAward>();
    public UIEventListener listener;
    public GameObject grid;
    public GameObject Content;

    /// <summary>
    /// Fixes the display order of award keys. IndexOf returns -1 for keys not in this array, so
    /// those keys sort before "coin".
    /// </summary>
    private string[] orderstring = new string[] { "coin", "YJ_A" };

    void Awake()
    {
        // The id is recorded when the reply arrives so the shared content panel knows which single
        // mail to remove.
        listener.onClick += delegate(GameObject go)
        {
           CustomRequest.Instance.RemoveMail(id,DisposeRemoveMail);
        };
    }

    /// <summary>
    /// Goes on only when the HTTP state is SUCCESS and the JSON "status" is 1; any other reply
    /// leaves the row unchanged.
    /// </summary>
    public void DisposeRemoveMail(int state, string msg, string resultStr)
    {
        if (state == (int)CustomRequest.HttpState.SUCCESS)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }
            if (SystemMsgContent.instance != null)
            {
                SystemMsgContent.instance.AwardId = this.id;
                SystemMsgContent.instance.UpdateAward();
            }
        }

    }


    public void SetUp(string title, Dictionary<string, object> dic, SysMsgType msgType, string id, string time)
    {
        lblContent.text = title;
        this.id = id;
        this.msgType = msgType;
        lblTime.text = time;
        List<string> keyList = dic.Keys.ToList<string>();
        // The comparer never returns 0. Keys "YJ_A", "coin" and "x" have indexes 1, 0 and -1, so
        // they sort as x, coin, YJ_A.
        keyList.Sort(delegate(string a, string b)
        {
            if (System.Array.IndexOf(orderstring, a) < System.Array.IndexOf(orderstring, b)) return -1;
            else return 1;
        });
        foreach (string key in keyList)
        {
            int count = System.Collections.Generic.LTUtil.GetOrDefault(dic, key, 0);
            MsgAward award = new MsgAward(key, count);
            awards.Add(award);
            // Clones the grid template under Content and enables it, because the template itself
            // can be inactive; the clone gets one award's key and count.
            GameObject child = NGUITools.AddChild(Content, grid);
            child.SetActive(true);
            child.GetComponent<MsgItemGrid>().Init(key, count);
        }
        // Lays out the new award children after all of them have been added.
        Content.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Turns every stored award into a MarketReward and shows them. It then sums the rewards whose
    /// item is "key", "coin" or "YJ_A" for gain log 1050. For example, coin 100 and YJ_A 2 log
    /// (1050, 0, 100, 2).
    /// </summary>
    public void GetAward()
    {
        List<MarketReward> reward = new List<MarketReward>();
        foreach (MsgAward award in awards)
        {
            reward.Add(new MarketReward(award.awardType, award.count,false));
        }
        MarketRewardsManager.Instance.ShowRewards(reward, false);
        if (reward.Count > 0)
        {
            int yj = 0;
            int coin = 0;

            int a_yj = 0;

            for (int i = 0; i < reward.Count; i++)
            {
                if (reward[i].item == "key")
                {
                    yj += reward[i].amount;
                }
                else if (reward[i].item == "coin")
                {
                    coin += reward[i].amount;
                }
                else if (reward[i].item == "YJ_A")
                {
                    a_yj += reward[i].amount;
                }
            }
            LogAnalyticsManager.instance.SendGainLog(1050, yj, coin, a_yj);
        }
        // Empties only the data list and hides the row; the award children stay under Content
        // until ClearAward destroys them.
        awards.Clear();
        Content.GetComponent<UIGrid>().Reposition();
        gameObject.SetActive(false);
    }

    public void ClearAward()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount does not change
        // while this loop runs and every child is visited.
        for (int i = 0; i < Content.transform.childCount; i++)
            Destroy(Content.transform.GetChild(i).gameObject);
        awards.Clear();

        Content.GetComponent<UIGrid>().Reposition();
    }
}
