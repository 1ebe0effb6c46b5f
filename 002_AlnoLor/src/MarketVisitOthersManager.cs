/*
 * Keeps the data and entry point for visiting another shop. Visit handles two cases. A visit to
 * the NPC uid, "999" followed by the player's own id, decodes the bundled NpcBlob into local
 * storage and loads it. Any other uid downloads that user's "memory" data, zlib-compresses it into
 * FriendSystemManager.visitHomeBytes and loads it. Both paths set the park friend uid and switch
 * the HUD into visit mode. The same manager also caches per-user OthersInfo, forwards camera focus
 * requests, and decides whether a user's park is unlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DalsaVan;
using LitJson;
using System.Text;
using Ionic.Zlib;
///******介绍*********
/// Market拜访NPC或者其他玩家界面 需要的数据等存放地方，挂载在Mgr里边
/// NPC拜访进去的时候 使用"999"+"SocialNet.UserID".toString() 作为uid，读取本地的NPC数据
/// 其他玩家拜访去的时候 请求"其他玩家真实的uid".toString() 的信息


/// <summary>
/// Market拜访 其他玩家的信息
/// 拜访时候点击玩家头像icon默认打开的UI
/// </summary>
public class OthersInfo
{
    /// <summary>
    /// Display name and icon id shown for a visited player.
    /// </summary>
    public string name;
    public int iconId;

    public OthersInfo(string name, int iconId)
    {
        this.name = name;
        this.iconId = iconId;
    }
}

/// <summary>
/// 拜访NPC 或者拜访其他商店的的管理器
/// </summary>
public class MarketVisitOthersManager : MonoBehaviour
{
    /// <summary>
    /// Cache of visited users' info keyed by uid; filled by UpdateOthersInofDic.
    /// </summary>
    public Dictionary<ulong, OthersInfo> dicOthersInfo = new Dictionary<ulong, OthersInfo>();
    public static MarketVisitOthersManager Instance;
    /// <summary>
    /// Encoded, compressed blob used as the NPC shop's save data.
    /// </summary>
    public TextAsset NpcBlob;
    public Action visitCallback;
    
    [HideInInspector]
    public VisitFocusArea FocusArea;

    void Awake()
    {
        MarketVisitOthersManager.Instance = this;
    }

    
    /// <summary>
    /// 拜访接口 可以NPC或者其他玩家
    /// </summary>
	public void Visit(UInt64 visitUid, VisitFocusArea area ,Action visitCallback = null)
	{
        // The NPC uid is derived from the local user id, so comparing against GetNpcUid tells an
        // NPC visit apart from a real player.
        if (visitUid == GetNpcUid())
        {
            if (DalsaVan.Singleton<ParkSystemManager>.Instance != null)
            {
                DalsaVan.Singleton<ParkSystemManager>.Instance.FriendUid = visitUid;
            }

            LtLog.Error("visitUid:" + visitUid);

            // Inside the transition callback the bundled bytes are decoded and decompressed,
            // stored under "FriendBlob", written to local storage, and then loaded by
            // MarketDataManager from that key.
            UIRoot.yunShow(false, () =>
            {
                var blobBytes = SVBlobIO.decodeCompressed(SVBlobIO.doDecode(NpcBlob.bytes));
                
                var SVBlob = new SVBlobIO("FriendBlob", false);
                SVBlob.CompressedContents = blobBytes;//只有压缩过的数据才能通过赋值的方式放进SVBlob中
                System.GC.Collect();

                SVBlob.WriteContentsToLocalStorageImmediate();

                if (MarketDataManager.Instance != null)
                {
                    MarketDataManager.Instance.LoadFriendBlob("FriendBlob");
                }
            }, 1);

            MarketHud.isVisitMode = true;
            this.FocusArea = area;

            // Runs right after yunShow is invoked, not from inside its callback.
            if (visitCallback != null)
            {
                visitCallback();
                visitCallback = null;

            }

        }
        else
        {


            // 下载存储的字符串
            Action<int, string, string> downLoadServerResult = (state, msg, resultStr) =>
            {
                NewNetTip.Close();
                // Only a transport state of 1 with a JSON "status" of 1 continues; any other
                // result returns silently after closing the network tip.
                if (state == 1)
                {
                    int resultStatus = (int)JsonMapper.ToObject(resultStr)["status"];
                    if (resultStatus != 1)
                    {
                        return;
                    }
                    // The "memory" node is re-serialized to JSON text, then UTF-8 encoded and
                    // zlib-compressed for ReceiveFriendBlob to read.
                    string resultDataStr = JsonMapper.ToObject(resultStr)["data"]["memory"].ToJson();

                    string visitHomeStr = resultDataStr;
                    if (!string.IsNullOrEmpty(visitHomeStr))
                    {
                        FriendSystemManager.visitHomeBytes = SVZip.ConvertBytesZlib(Encoding.UTF8.GetBytes(visitHomeStr), CompressionMode.Compress);
                        if (EmployeeManager.Instance != null)
                        {
                            EmployeeManager.Instance.VisitClear();
                        }

                        if (FriendSystemManager.visitHomeBytes == null)
                        {
                            return;
                        }

                        if (DalsaVan.Singleton<ParkSystemManager>.Instance != null)
                        {
                            DalsaVan.Singleton<ParkSystemManager>.Instance.FriendUid = visitUid;
                        }

                        LtLog.Error("visitUid:" + visitUid);

                        UIRoot.yunShow(false, () =>
                        {
                            MarketDataManager.Instance.ReceiveFriendBlob();
                        }, 1);

                        MarketHud.isVisitMode = true;
                        this.FocusArea = area;
                        if (visitCallback != null)
                        {
                            visitCallback();
                            visitCallback = null;

                        }

                    }
                }
            };
            CustomRequest.Instance.DownloadUserInfo(visitUid.ToString(), "memory", downLoadServerResult);
        }
		
		// Runs as soon as Visit returns in both branches, before a player download has completed.
		MarketTools.NpcBuyerNumber_OthersMarket = 0;
	}

    /// <summary>
    /// 相机镜头拉近拉远 目标去 和回来 为别的UI服务的
    /// </summary>
    /// <param name="target"></param>
    /// <param name="second"></param>
    /// <param name="lockTarget"></param>
    /// <param name="callback"></param>
    /// <param name="changeCameraSize"></param>
    /// <param name="oldCameraSize"></param>
    /// <param name="targetCameraSize"></param>
    public void CameraFocusArea(GameObject target, float second = 0.5f, bool lockTarget = false, Action callback = null,
     bool changeCameraSize = false, float oldCameraSize = 2.0f, float targetCameraSize = 1.1f)
    {
        // When no MarketSpringBg exists yet it is added to the MarketDragBg object; if neither
        // exists the focus request is dropped.
        if (MarketSpringBg.instance == null)
        {
            var marketDragBg = FindObjectOfType<MarketDragBg>();
            if (marketDragBg != null)
            {
                marketDragBg.gameObject.AddComponent<MarketSpringBg>();
            }
        }
        if (MarketSpringBg.instance != null)
        {
            MarketSpringBg.instance.DoAction(target, second, lockTarget, callback, changeCameraSize, oldCameraSize, targetCameraSize);
        }
    }

    /// <summary>
    /// 更新OthersInfo的callback
    /// </summary>
    /// <param name="otherUid"></param>
    /// <param name="info"></param>
    public void UpdateOthersInofDic(UInt64 otherUid, OthersInfo info)
    {
        // Null info is ignored; an existing uid is overwritten, otherwise a new entry is added.
        if (info == null)
        {
            return;
        }
        if (dicOthersInfo.ContainsKey(otherUid))
        {
            dicOthersInfo[otherUid] = info;
        }
        else
        {
            dicOthersInfo.Add(otherUid,info);
        }
        
    }

    /// <summary>
    /// 通过uid获取緩存的数据
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public OthersInfo GetOthersInfoByUid(UInt64 uid)
    {
        // Returns null for a uid that has never been cached.
        if (dicOthersInfo.ContainsKey(uid))
        {
            return dicOthersInfo[uid];
        }
        return null;
    }
    /// <summary>
    /// 获取NPC的ID
    /// </summary>
    /// <returns></returns>
    public ulong GetNpcUid()
    {
        // Concatenates digits rather than adding, e.g. UserID 12345 gives 99912345.
        // Convert.ToInt64 throws OverflowException once the digits exceed Int64.MaxValue, as with
        // a 16-digit user id.
        var uid = SocialNet.UserID;
        string idStr = "999" + uid;
        long id = Convert.ToInt64(idStr);
        return (ulong)id;
    }



    /// <summary>
    /// 获取park是否解锁
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool UserParkUnlock(UInt64 uid)
    {
        bool result =false;

        // Your own park uses the global unlock flag; any other uid is judged from
        // MarketHud.cur_Prise, unlocking at prise level 8 or higher.
        if (uid.Equals(DalsaVan.Singleton<ParkSystemManager>.Instance.SelfUid))
        {
            result = MarketConst.ParkSysUnlock;
        }
        else
        {
            int userPark = MarketHud.cur_Prise;
            int priseLevel = MarketConfManager.instance.GetPriseLevel(userPark);
            
              result = priseLevel >= 8;
        }

        return result;
    }
}
