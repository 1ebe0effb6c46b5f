/*
 * Receives callbacks from an external SDK through the SDKCallback interface. OnGotServerData logs
 * the raw data and hands the reward list to DooberReward. DooberReward turns catalog items into
 * unlocks, XP or on-screen doobers, then saves the player blob to the server. The remaining
 * callbacks forward the unread-mail count to GameCenter or return fixed values.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using FarmLib;
public class Impy_GMGSSDK : SDKCallback
{

    public Impy_GMGSSDK()
    {

    }
    #region 回调方法

    /// <summary>
    /// rewards: {"items":[{"itemId":"","count":""},{"itemId":"","count":""}]}
    /// </summary>
    /// <param name="data"></param>
    /// <param name="items"></param>
    public void OnGotServerData(string data, List<GRewardItem> items)
    {
        Debug.LogError("OnGotServerData:" + data);
        DooberReward(items);
    }

    //奖励发奖
    private void DooberReward(List<GRewardItem> items)
    {
        // Nothing happens for a null or empty list, not even the save.
        if (items != null && items.Count > 0)
        {
            // Totals per item id, so two rewards with the same id become one doober with the
            // summed count.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach (GRewardItem gitem in items)
            {
                var itemId = gitem.itemId;
                int itemCount = gitem.count;
                Items itemRes = null;
                // Rewards are resolved through the IAP catalog; ids it does not know are skipped
                // silently.
                IAPManager_New.Instance.ItemsList.TryGetValue(itemId, out itemRes);
                if (itemRes == null)
                {
                    continue;
                }
                // Catalog entries whose id is the literal text "null" are skipped.
                if (itemRes.id != "null")
                {
                    // A buyrole reward unlocks every pet whose numeric id equals the text after
                    // the prefix, e.g. buyrole3 unlocks pet 3. The remainder must parse as an
                    // integer, and this reward never becomes a doober.
                    if (itemRes.id.StartsWith("buyrole"))
                    {
                        Dictionary<int, Pet> dic2 = PetManager.allPetList;
                        LtLog.Info("petDicCount" + dic2.Count);
                        foreach (var pet in dic2.Values)
                        {
                            if (pet.id == int.Parse(itemRes.id.Replace("buyrole", string.Empty)))
                            {
                                LtLog.Info("unlockName:" + pet.name);
                                pet.IsLock = false;
                            }
                        }
                        continue;
                    }
                    // levelup grants exactly the XP still missing to reach the next level.
                    if (itemRes.id.Equals("levelup"))
                    {
                        int nextAdd = SVLevelManager.XPCount;
                        int level = SVLevelManager.CurLevel;
                        ProtoLevel protoLv = SVProtoDatabase.GetProtoLevelForLevel(level);
                        ProtoLevel nextProtoLv = SVProtoDatabase.GetProtoLevelForLevel(level + 1);
                        // Worked example: level 5 needs 100 XP, level 6 needs 250, and XPCount is
                        // 180. own is 80 and allNeed is 150, so need is 70 and the total lands on
                        // 250.
                        int own = nextAdd - protoLv.xpRequirement;
                        int allNeed = nextProtoLv.xpRequirement - protoLv.xpRequirement;
                        int need = allNeed - own;
                        InventoryHelper.Currency.Add("xp", need, string.Empty, false);
                        continue;
                    }
                    // Icon rewards unlock the matching icon, e.g. icon7 unlocks icon 7. Unlike
                    // pets, they fall through and are also counted toward a doober.
                    if (itemRes.id.StartsWith("icon"))
                    {
                        Dictionary<int, Icon> dicIcon = IconManager.allIconList;
                        foreach (var v in dicIcon.Values)
                        {
                            if (v.id == int.Parse(itemRes.id.Replace("icon", string.Empty)))
                            {
                                v.IsLock = false;
                            }
                        }
                    }
                    int prevCount;
                    // TryGetValue leaves prevCount at 0 for a new id, so the first reward of an id
                    // starts its total.
                    dic.TryGetValue(itemRes.id, out prevCount);
                    dic[itemRes.id] = prevCount + itemCount;
                }
            }
            Vector3 oriPos = new Vector3(0, 0, -1);
            int index = 0;
            foreach (KeyValuePair<string, int> pair in dic)
            {
                // One doober per distinct id, each given its position index and the total number
                // of doobers.
                GameObject obj = SVUIManager.Instance.CreateMyDoober(pair.Key, pair.Value, oriPos, 0, false, dic.Count, index, false);
                MyDoober doober = obj.GetComponent<MyDoober>();
                doober.transform.position = oriPos;
                doober.pauseTime = 1;
                doober.enableDooberSize = false;
                doober.grantImmediately = true;
                doober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
                index++;
            }
            // The save runs once, after all doobers are created, and pushes the changed blob to
            // the server.
            SVGameManager.Instance.SaveUserBlob(saveToServer: true, showState: false);
        }
    }

    //切换模式
    public void UseUIMode(int modeId)
    {
    }

    public string GetUserData()
    {
        string reslut = "100_1_5,101_1_3,102_1_1,103_0_0,104_0_0";//已拥有的角色的名称 ，等级，是否已经解锁
        return reslut;
    }

    public void OnMailCountChanged(int count)
    {
        // The count is forwarded only when a listener is registered on GameCenter.
        if (GameCenter.Instance.MailNeverReadAmountCallback != null)
        {
            GameCenter.Instance.MailNeverReadAmountCallback(count);
        }
    }

    //返回游戏的具体等级
    public int GetGameLevel(bool isMax)
    {
        return 1;
    }

    //返回游戏最高积分
    public int GetMaxScore()
    {
        return 111;
    }

    //跳转网页
    public void JumpPage(string data)
    {
    }


    /// <summary>
    /// 显示托盘提示
    /// </summary>
    /// <param name="tip"></param>
    public void ShowTips(string tip)
    {
    }
    #endregion
}
