/*
 * Mail list panel. Enabling it fetches mails from the server. DisposeGetMails turns each mail into
 * a MessageAwardInfo with a localized title key, award JSON and a local time, sorts them newest
 * first and passes them to ReceiveAwardMessage. ReceiveAwardMessage takes SystemMsgCell rows from
 * a pool and keys them by mail id in gridDic. Claims run through UpdateAward: AwardId set by a
 * cell claims that one row, and an empty AwardId (set by OnAllEarn) merges and shows the awards of
 * all rows. The panel shares the static instance, AwardId and the AwardNetAssist.MsgNums counter
 * with the cells and the rest of the game.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using MiniJSON;
using System.Linq;
using System;
using System.Globalization;
using System.Text;
public class SystemMsgContent : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so the most recently awakened panel is the one that the cells report to.
    /// </summary>
    public static SystemMsgContent instance;
    public GameObject MsgCell;
    public GameObject Grid;
    /// <summary>
    /// Maps mail id to its visible row; the count shown in lblMsgCount is the size of this map.
    /// </summary>
    public Dictionary<string, GameObject> gridDic = new Dictionary<string, GameObject>();
    public UILabel lblMsgCount;
    /// <summary>
    /// Recycles row objects under the single key "Cell" instead of destroying them when the list is
    /// rebuilt.
    /// </summary>
    private Pool<GameObject> pool;
    /// <summary>
    /// Selects what UpdateAward claims: a mail id claims that one row, and empty claims all rows.
    /// </summary>
    public string AwardId;

    void Awake()
    {
        pool = new Pool<GameObject>();
        pool.SetSize(64);
        instance = this;
        // This subscription makes AwardNetAssist.ReceiveAwardMessage non-null, which
        // DisposeGetMails checks before building rows; OnDestroy removes it.
        AwardNetAssist.ReceiveAwardMessage += ReceiveAwardMessage;
    }

    /// <summary>
    /// When the id is unknown, the method returns early, so neither the count label nor the alert
    /// notification is refreshed.
    /// </summary>
    public void UpdateAward()
    {
        if (string.IsNullOrEmpty(AwardId))
        {
            GetAllAwards();
            ClearAllAwards();
            AwardId = string.Empty;
            Reposition();
        }
        else
        {
            if (gridDic.ContainsKey(AwardId))
            {
                SystemMsgCell cell = gridDic[AwardId].GetComponent<SystemMsgCell>();
                // GetAward must run before ClearAward, because ClearAward empties the awards list
                // that GetAward reads to show and log the rewards.
                cell.GetAward();
                cell.ClearAward();
                pool.Push("Cell", gridDic[AwardId]);

                gridDic.Remove(AwardId);
                AwardId = string.Empty;
                Reposition();
                // Keeps the shared counter from going below zero when it was already reset.
                if (AwardNetAssist.MsgNums > 0)
                {
                    AwardNetAssist.MsgNums--;
                }

            }
            else
            {
                return;
            }
        }
        UpdateMsgNum();
        SVEngineNotifications.RaiseAlertManagerUpdate();
    }

    void OnEnable()
    {
        UpdateData();
    }

    /// <summary>
    /// Returns every row to the pool and empties the map, so the next OnEnable rebuilds the list
    /// from a fresh server reply without duplicates.
    /// </summary>
    void OnDisable()
    {
        foreach (GameObject go in gridDic.Values)
        {
            go.GetComponent<SystemMsgCell>().ClearAward();
            go.SetActive(false);
            pool.Push("Cell", go);
        }
        gridDic.Clear();
    }



    public void ReceiveAwardMessage(List<MessageAwardInfo> messages)
    {
        foreach (MessageAwardInfo ev in messages)
        {
            if (gridDic.ContainsKey(ev.id))
            {
                continue;
            }
            Dictionary<string, object> dic = Json.Deserialize(ev.awardstr) as Dictionary<string, object>;
            string title = MsgStringBuild(ev.title, ev.type);
            GameObject cell = pool.Pop("Cell", MsgCell);
            cell.SetActive(true);
            // A pooled row may still hold award children and data from an earlier mail, so it is
            // cleared before SetUp adds new ones. SetParent with false keeps the row's local
            // layout values.
            cell.GetComponent<SystemMsgCell>().ClearAward();
            cell.transform.SetParent(Grid.transform, false);
            cell.GetComponent<SystemMsgCell>().SetUp(title, dic, SysMsgType.Work, ev.id, ev.time);
            // Mail ids already listed are skipped above, so Add sees each id once.
            gridDic.Add(ev.id, cell);
        }
        UpdateMsgNum();
        gridReposition();
        draggablePanelReset();
    }

    public void Reposition()
    {
        gridReposition();
        draggablePanelReset();
    }

    public void UpdateData()
    {
        CustomRequest.Instance.GetMails(DisposeGetMails);
    }

    /// <summary>
    /// Expects each title to be "kind|arg" and, for Make mails, "kind|arg|arg". The kind is mapped
    /// to a language key, so "work|5" becomes "WorkAwardDescriber|5". A title with fewer fields
    /// throws on atrn[1] or atrn[2].
    /// </summary>
    public void DisposeGetMails(int state, string msg, string resultStr)
    {
        if (state == (int)CustomRequest.HttpState.SUCCESS)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }
            string strdata = JsonMapper.ToObject(resultStr)["data"].ToJson();
            List<MailMsg> mails = JsonMapper.ToObject<List<MailMsg>>(strdata);
            List<MessageAwardInfo> list = new List<MessageAwardInfo>();
            // The counter is reset and then incremented once per mail, so it ends equal to the
            // number of mails in this reply.
            AwardNetAssist.MsgNums = 0;
            foreach (MailMsg mail in mails)
            {
                string[] atrn = mail.title.Split(new char[] { '|' });
                if (atrn != null && atrn.Length > 0)
                {
                    if (atrn[0].Equals("work")) { atrn[0] = "WorkAwardDescriber"; }
                    else if (atrn[0].Equals("park")) { atrn[0] = "CarAwardDescriber"; }
                    else if (atrn[0].Equals("parked")) { atrn[0] = "CarLandingAwardDescriber"; }
                }
                MessageAwardInfo info = new MessageAwardInfo()
                {
                    id = mail.id,
                    type = mail.type,
                    title = atrn[0] + "|" + atrn[1]
                };
                if (mail.type == (int)SMType.Make)
                {
                    info.title += ("|" + atrn[2]);
                }
                if (mail.value.ContainsKey("sp")&&mail.value["sp"] != null)
                {
                    // Writes the awards as JSON for ReceiveAwardMessage. For example, sp 3 and
                    // coin 50 give {"YJ_A":3,"coin":50}; without sp the result is {"coin":50}.
                    info.awardstr = "{\"YJ_A\":" + mail.value["sp"] + ",\"coin\":" + mail.value["coin"] + "}";
                }
                else
                {
                    info.awardstr = "{\"coin\":" + mail.value["coin"] + "}";
                }
                var start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                // Adding seven zeros multiplies the seconds by 10^7, which gives .NET ticks of 100
                // ns. For example, createTime 60 becomes 600000000 ticks, or 60 seconds after the
                // local 1970 epoch.
                long lTime = long.Parse(mail.createTime.ToString() + "0000000");
                TimeSpan toNow = new TimeSpan(lTime);
                info.time = start.Add(toNow).ToString("yyyy-MM-dd HH:mm:ss");
                list.Add(info);
                AwardNetAssist.MsgNums++;
            }
            // Sorts newest first by parsing back the formatted times. The comparer never returns
            // 0, so mails with equal times keep no fixed order.
            list.Sort(delegate(MessageAwardInfo a, MessageAwardInfo b) {
                DateTime timeA = DateTime.ParseExact(a.time, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                DateTime timeB = DateTime.ParseExact(b.time, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                if (timeA > timeB)
                    return -1;
                return 1;
            });
            if (AwardNetAssist.ReceiveAwardMessage != null)
            {
                ReceiveAwardMessage(list);
            }
        }
    }

    void OnDestroy()
    {
        pool.Clear();
        AwardNetAssist.ReceiveAwardMessage -= ReceiveAwardMessage;
    }

    void gridChildClear()
    {
        if (Grid.transform.childCount > 0)
        {
            for (int i = 0; i < Grid.transform.childCount; i++)
            {
                Destroy(Grid.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// The delays of 1 here and 2 in draggablePanelReset make the grid lay out before the scroll
    /// panel reset reads its bounds.
    /// </summary>
    void gridReposition()
    {
        CoroutineHelper.StartYieldWaitFramesCallback(1.0f, () =>
        {
            Grid.GetComponent<UIGrid>().Reposition();
        });
    }

    void draggablePanelReset()
    {
        CoroutineHelper.StartYieldWaitFramesCallback(2.0f, () =>
        {
            UIDraggablePanel panel = Grid.transform.parent.GetComponent<UIDraggablePanel>();
            // Skips the reset when the grid's parent has no enabled drag panel.
            if (panel != null && panel.enabled == true)
            {
                panel.ResetPosition();
            }
        });
    }

    /// <summary>
    /// The first '|' field is the language key of a format string, and the remaining fields are its
    /// arguments. For type 2, the last argument is itself localized. For example,
    /// "WorkAwardDescriber|5|key" with type 2 formats lang("WorkAwardDescriber") with "5" and
    /// lang("key").
    /// </summary>
    private string MsgStringBuild(string str, byte type)
    {

        string[] strarray = str.Split(new char[]{ '|'});
        string local = strarray[0];
        string[] result = new string[strarray.Length - 1];
        Array.Copy(strarray, 1, result, 0, strarray.Length - 1);
        switch (type)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                result[result.Length - 1] = LanguageConfManager.Instance.GetLanguageStrByKey(result[result.Length - 1]);
                break;
        }
        return string.Format(LanguageConfManager.Instance.GetLanguageStrByKey(local), result);
    }


    /// <summary>
    /// Joins all listed ids with '|', for example "a|b|c", with no separator after the last. An
    /// empty list sends an empty string.
    /// </summary>
    public void OnAllEarn()
    {
        StringBuilder sb = new StringBuilder();
        int count = 0;
        foreach (KeyValuePair<string, GameObject> p in this.gridDic)
        {

            if (count < gridDic.Count - 1)
            {
                sb.Append(p.Key + "|");
            }
            else
            {
                sb.Append(p.Key);
            }
            count++;
        }
        // AwardId is cleared here, so the reply claims every listed mail.
        AwardId = string.Empty;
        CustomRequest.Instance.RemoveMail(sb.ToString(),DisposeRomoveAllMails);
    }

    public void DisposeRomoveAllMails(int state, string msg, string resultStr)
    {
        if (state == (int)CustomRequest.HttpState.SUCCESS)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }
            // Goes through the static instance, so the claim lands on whichever panel is current,
            // even if that is not this object.
            if (instance != null)
                instance.UpdateAward();
        }

    }

    /// <summary>
    /// Adds counts of the same award type across all rows before showing them. For example, coin 10
    /// in one row and coin 5 in another show as one reward of coin 15.
    /// </summary>
    private void GetAllAwards()
    {
        if (gridDic.Count > 0)
        {
            Dictionary<string, int> comreward = new Dictionary<string, int>();

            foreach (KeyValuePair<string, GameObject> pair in gridDic)
            {
                SystemMsgCell cell = pair.Value.GetComponent<SystemMsgCell>();
                if (cell.awards.Count > 0)
                {
                    for (int j = 0; j < cell.awards.Count; j++)
                    {
                        if (comreward.ContainsKey(cell.awards[j].awardType))
                        {
                            comreward[cell.awards[j].awardType] += cell.awards[j].count;
                        }
                        else
                        {
                            comreward.Add(cell.awards[j].awardType, cell.awards[j].count);
                        }
                    }
                }
            }
            if (comreward.Count > 0)
            {
                List<MarketReward> rewardsList = new List<MarketReward>();
                foreach (KeyValuePair<string, int> pair in comreward)
                {
                    rewardsList.Add(new MarketReward(pair.Key, pair.Value,false));
                }
                MarketRewardsManager.Instance.ShowRewards(rewardsList, false);
            }
        }
    }

    private void ClearAllAwards()
    {
        foreach (GameObject go in gridDic.Values)
        {
            // Only listed cells are destroyed; pooled cells under the grid stay for reuse.
            Destroy(go);
        }
        gridDic.Clear();
        // Every listed mail has been claimed, so the shared unread counter drops to zero.
        AwardNetAssist.MsgNums = 0;
    }

    public void UpdateMsgNum()
    {
        if (lblMsgCount != null)
        {
            // Shows the number of listed rows, which can differ from AwardNetAssist.MsgNums.
            lblMsgCount.text = gridDic.Count.ToString();
        }
    }
}
