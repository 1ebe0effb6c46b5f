/*
 * Static hub of the friend feature. It holds the friend, invite and search lists that the tab
 * views fill and enumerate, along with the friend limit and two change events. It parses binary
 * module messages, which replace the lists in a fixed field order, as well as JSON invite answers,
 * and it opens the friend panel. Views subscribe to the events and rebuild when the matching Raise
 * method runs. The lists are shared static instances that each writer clears and refills in place.
 */
using System;
using System.Collections.Generic;
using LTFamily;
using AlnoLor;
using LTNet;
using UnityEngine;
using LitJson;

public class FriendSystemManager
{
    /// <summary>
    /// Invite text equal to this key counts as the default message, which cells localize.
    /// </summary>
    public const string ADD_QUEST_MSG_KEY = "AddQuestMsg";

    /// <summary>
    /// 好友队列
    /// </summary>
    public static List<MarketFriend> FriendList = new List<MarketFriend>();

    /// <summary>
    /// 好友邀请队列
    /// </summary>
    public static List<MarketFriend> InviteRequestList = new List<MarketFriend>();

    /// <summary>
    /// 搜索队列
    /// </summary>
    public static List<MarketFriend> SearchTempList = new List<MarketFriend>();

    /// <summary>
    /// Raw payload of the last 603 message; null until one arrives.
    /// </summary>
    public static byte[] visitHomeBytes = null;

    /// <summary>
    /// Starts at 40 and is overwritten by the first byte of each 600 message; the friend tab shows
    /// it as the limit.
    /// </summary>
    public static int frienCountLimit = 40;

    public static event Action OnInviteDatasUpdate;

    public static event Action OnDeleteFriend;

    // 删除好友回调
    public static void RaiseDeleteFriend()
    {
        // Raising with no subscriber does nothing.
        if (OnDeleteFriend != null)
        {
            OnDeleteFriend();
        }
    }

    // 邀请数据更新回调
    public static void RaiseInviteDatasUpdate()
    {
        if (OnInviteDatasUpdate != null)
        {
            OnInviteDatasUpdate();
        }
    }

    /// <summary>
    /// Scatters the HUD before opening the panel; FriendSystemPanel.OnDestroy resets that tween
    /// unless visit mode is on.
    /// </summary>
    internal static void OpendFriendDialog()
    {
        MarketHudTween.RaiseTween(HUDTweenType.disperse);

        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("uiprefabfolder/friendPanel"));
    }

    /// <summary>
    /// For the listed codes, a zero result while FamilyNetTip has a finish callback clears its
    /// timeout callback and calls the finish callback with the code. Every listed code returns true
    /// even on a non-zero result, so the caller treats it as handled; other codes return false.
    /// </summary>
    internal static bool HandleModule(uint msgCode, byte mResult)
    {
        switch (msgCode)
        {
            case 0xA0901:
            case 0xA0902:
            case 0xA0903:
            case 0xA0904:
            case 0xA0905:
            case 0xA0906:
            case 0xA0907:
            case 0xA0908:
                if (mResult == 0 && FamilyNetTip.instance != null && FamilyNetTip.instance.finishCallback != null)
                {
                    FamilyNetTip.instance.timeoutCallback = null;
                    FamilyNetTip.instance.finishCallback((int)msgCode); // 发送的消息码
                }
                return true;
        }

        return false;
    }

    /// <summary>
    /// 处理自己的服务器返回
    /// </summary>
    /// <param name="dataModCode"></param>
    /// <param name="reader"></param>
    /// <returns></returns>
    internal static bool HandleModule(ushort dataModCode, DataStream reader)
    {
        int cnt = 0;
        switch (dataModCode)
        {
            case 603:
                // Length-prefixed bytes: a 32-bit count, then that many single bytes.
                visitHomeBytes = new byte[reader.ReadInt32()];
                for (int i = 0; i < visitHomeBytes.Length; i++)
                {
                    visitHomeBytes[i] = reader.ReadByte();
                }
                return true;
            // A 602 message has nothing read here but is still reported as handled.
            case 602:
                return true;
            case 601:
                SearchTempList.Clear();
                // The count is read as one byte, so a message lists at most 255 players. Each
                // entry is the MarketFriend stream layout followed by a park-state byte and a
                // birthday string; reading in any other order would misalign every later field.
                cnt = reader.ReadByte();
                for (int i = 0; i < cnt; i++)
                {
                    MarketFriend newFriend = new MarketFriend(reader);
                    newFriend.parkState = reader.ReadByte();
                    newFriend.birthday = reader.ReadString16();

                    SearchTempList.Add(newFriend);
                }
                // Sorts with MarketFriend's comparison: an NPC bonus plus level, highest first.
                SearchTempList.Sort();
                return true;
            case 600:
                FriendList.Clear();
                // The limit byte comes before the count, which is the only layout difference from
                // 601.
                frienCountLimit = reader.ReadByte();
                cnt = reader.ReadByte();
                for (int i = 0; i < cnt; i++)
                {
                    MarketFriend friend = new MarketFriend(reader);
                    friend.parkState = reader.ReadByte();
                    friend.birthday = reader.ReadString16();

                    FriendList.Add(friend);
                }
                FriendList.Sort();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 更新邀请数据
    /// </summary>
    internal static void UpdateInviteDatas()
    {
        // Sends the module request and the JSON request together. Only the JSON answer refills the
        // invite list here, and a failed state leaves the list unchanged.
        FmRequest.Send(0xA0904u);
        CustomRequest.Instance.GetFriendsInviteList((state, msg, resultStr) =>
        {
            if (state == 1)
            {
                ReadInviteList(resultStr);
            }
        });
    }

    /// <summary>
    /// Replaces InviteRequestList with the invites of a friendInvite answer and tells the badges;
    /// false when the answer's status is not 1.
    /// </summary>
    internal static bool ReadInviteList(string resultStr)
    {
        int status = (int)JsonMapper.ToObject(resultStr)["status"];
        if (status != 1)
            return false;
        string strFriend = JsonMapper.ToObject(resultStr)["data"]["friend"].ToJson();
        List<FriendNew> f = JsonMapper.ToObject<List<FriendNew>>(strFriend);
        // Status 1 with an empty array still clears the list and raises the event.
        InviteRequestList.Clear();
        for (int i = 0; i < f.Count; i++)
        {
            MarketFriend friend = new MarketFriend();
            friend.birthday = f[i].birthday;
            friend.gender = f[i].gender;
            friend.headIcon = f[i].icon;
            friend.isNpc = f[i].isNpc;
            friend.marketLevel = f[i].level;
            friend.name = f[i].name;
            friend.parkState = f[i].freeParkLot;
            friend.relation = MarketFriendRelation.Friend;
            friend.uid = f[i].joyId;
            // content becomes the invite text; when it equals ADD_QUEST_MSG_KEY, cells localize
            // it.
            friend.questMsg = f[i].content;
            InviteRequestList.Add(friend);
        }
        RaiseInviteDatasUpdate();
        return true;
    }

    /// <summary>
    /// 判断是否好友
    /// </summary>
    public static bool isFriend(ulong uid)
    {
        // Linear scan by uid, reflecting FriendList as last filled by a 600 message or a
        // friend-list reply.
        foreach (MarketFriend item in FriendList)
        {
            if (item.uid == uid)
            {
                return true;
            }
        }

        return false;
    }
}
