/*
 * Handles a generic server reply: after the base header it reads a message code and a byte count
 * of modules, parses each module in stream order, and only then acts on the code. Module id 50
 * goes to a UI dispatcher that offers its sub-id to the friend, park, employee and award handlers
 * before its own switch. The code has bits 24–27 cleared, is logged by field name when
 * DebugHelp.isDebug() is true, and is offered to the friend and park managers before the local
 * switch. Many cases report to FamilyNetTip's finish callback, update chat or market state, or
 * send follow-up requests.
 */
namespace AlnoLor
{
    using DalsaVan;
    using LTFamily;
    using LTNet;
    using System;
    using System.Reflection;
    using UnityEngine;

    internal class LiteResponse : Response
    {
        /// <summary>
        /// This instance is passed to FieldInfo.GetValue, which ignores the instance argument for
        /// static fields, so the instance only has to exist.
        /// </summary>
        private static NetProtocols netP = new NetProtocols();

        /// <summary>
        /// Finds the first public static field of NetProtocols whose value, converted to int,
        /// equals the code, and logs that field's name with the code. Example: if a field holds
        /// 0x1a0207 and the code is 0x1a0207, that field's name is logged; with no match nothing is
        /// logged.
        /// </summary>
        private void SyncLog(uint sendProtoID)
        {
            if (netP == null)
            {
                netP = new NetProtocols();
            }
            FieldInfo[] fields = typeof(NetProtocols).GetFields(BindingFlags.Static | BindingFlags.Public);
            foreach (FieldInfo info in fields)
            {
                if (Convert.ToInt32(info.GetValue(netP)) == Convert.ToInt32(sendProtoID))
                {
                    LtLog.Info("socket", "[" + info.Name + "] [" + sendProtoID + "]");
                    // The loop stops at the first match, so if two fields share a value only the
                    // one GetFields returns first is logged.
                    break;
                }
            }
        }

        public override void Deserialize(DataStream reader)
        {
            base.Deserialize(reader);
            // The code is read before the modules but handled after them, so module data is
            // already applied when the code's handlers run.
            uint msgCode = reader.ReadUInt32();
            byte moduleCount = reader.ReadByte();
            // Each HandlerModule call consumes one module, and each module starts where the
            // previous one ended, so they must be read strictly in order.
            while (moduleCount > 0)
            {
                this.HandlerModule(reader);
                moduleCount = (byte) (moduleCount - 1);
            }
            this.HandleMsgCode(msgCode);
        }

        /// <summary>
        /// Clears bits 24–27 and keeps the rest. Example: 0x11050014 &amp; 0xf0ffffff gives
        /// 0x10050014, the heartbeat code below; 0x1a0207 has those bits already zero and is
        /// unchanged.
        /// </summary>
        private uint ConvertMsgCode(uint msgCode)
        {
            return (msgCode & 0xf0ffffff);
        }

        /// <summary>
        /// The friend and park managers get the masked code and mResult first, and a code either
        /// one handles goes no further. Otherwise the switch runs, and codes it does not list are
        /// ignored.
        /// </summary>
        private void HandleMsgCode(uint msgCode)
        {
            msgCode = this.ConvertMsgCode(msgCode);
            if (DebugHelp.isDebug())
            {
                this.SyncLog(msgCode);
            }
            if (FriendSystemManager.HandleModule(msgCode, base.mResult))
            {
                return;
            }
            if (Singleton<ParkSystemManager>.Instance.HandleModule(msgCode, base.mResult))
            {
                return;
            }
            switch (msgCode)
            {
                case 0xa0979:
                    if (SystemMsgContent.instance != null)
                    {
                        SystemMsgContent.instance.UpdateAward();
                    }
                    return;

                // Sends two follow-up requests in order: the price and the player name with format
                // "iw", then the user id with format "l".
                case 0x1a0209:
                    FmRequest.Send(0xa072c, "iw", new object[] { Singleton<SuperMarketMgr>.Instance.mPrise, GameRegister.getPlayerName() });
                    FmRequest.Send(0xa0971, "l", new object[] { SocialNet.UserID });
                    return;

                // Sets the connect result to 0, sends the app and channel ids, and raises the
                // enter-server flag; mResult is not checked.
                case 0x1a0207:
                    SocketManager.Instance.SetConnectResult(0);
                    FmRequest.Send(0x1a0205, "ws", new object[] { GameCenter.AppId, GameCenter.ChannelId });
                    SocketManager.Game_Enter_Server_Response = true;
                    return;

                // Handled whatever mResult holds.
                case 0x10050014:
                    SocketManager.HeartBeatResp();
                    return;

                // In this and the following family cases, the finish callback receives the case's
                // own code only when mResult is zero. FamilyNetTip.instance is read directly here,
                // so the tip must be open when these codes arrive; only 0xa080b checks it for
                // null.
                case 0xa0801:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0801);
                        // The timeout callback is cleared only in 0xa0801, 0xa0811 and 0xa0804;
                        // the other family cases leave it set.
                        FamilyNetTip.instance.timeoutCallback = null;
                    }
                    return;

                case 0xa0811:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0811);
                        FamilyNetTip.instance.timeoutCallback = null;
                    }
                    return;

                case 0xa0804:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0804);
                        FamilyNetTip.instance.timeoutCallback = null;
                    }
                    return;

                case 0xa0813:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0813);
                    }
                    return;

                // Whatever mResult holds, the current red packet ends up marked true in hasGetted,
                // and the finish callback runs on success and failure alike. This case needs
                // FamilyChatScript.instance to exist.
                case 0xa080e:
                    if (!FamilyChatScript.instance.hasGetted.ContainsKey(FamilyChatScript.instance.mRedPacketInfo))
                    {
                        FamilyChatScript.instance.hasGetted.Add(FamilyChatScript.instance.mRedPacketInfo, true);
                    }
                    if (base.mResult == 0)
                    {
                        FamilyChatScript.instance.hasGetted[FamilyChatScript.instance.mRedPacketInfo] = true;
                    }
                    if (FamilyNetTip.instance.finishCallback != null)
                    {
                        FamilyNetTip.instance.finishCallback(0xa080e);
                    }
                    return;

                case 0xa0812:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0812);
                    }
                    return;

                // Only on success is a PlayerPrefs flag set to 1.
                case 0xa0818:
                    if (base.mResult == 0)
                    {
                        PlayerPrefs.SetInt("Had_Send_Msg_Db", 1);
                        UnityEngine.Debug.Log("send..");
                    }
                    return;

                case 0xa0803:
                    if ((base.mResult == 0) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa0803);
                    }
                    return;

                // The only family case here that also checks the tip instance for null.
                case 0xa080b:
                    if (((base.mResult == 0) && (FamilyNetTip.instance != null)) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0xa080b);
                    }
                    return;

                // Starts the global load without looking at mResult.
                case 0xa0733:
                    SVBootstrap.StartLoadGlobal();
                    return;
            }
        }

        /// <summary>
        /// Reads a module's Int16 id; only id 50 has its body parsed, so for any other id just the
        /// two id bytes are consumed.
        /// </summary>
        private void HandlerModule(DataStream reader)
        {
            int moduleID = reader.ReadInt16();
            if (moduleID == 50)
            {
                this.HandlerUIModule(reader);
            }
        }

        /// <summary>
        /// Reads a UInt16 sub-id and offers it, with the stream, to four handlers in turn; the
        /// first that returns true ends the dispatch, and the switch runs only when none did. Each
        /// case must read exactly its body's fields in order, so the next module starts at the
        /// right byte.
        /// </summary>
        private void HandlerUIModule(DataStream reader)
        {
            ushort id = reader.ReadUInt16();
            if (FriendSystemManager.HandleModule(id, reader))
            {
                return;
            }
            if (Singleton<ParkSystemManager>.Instance.HandleModule(id, reader))
            {
                return;
            }
            if (EmployeeNetAssist.HandleModule(id, reader))
            {
                return;
            }
            if (AwardNetAssist.HandleModule(id, reader))
            {
                return;
            }
            switch (id)
            {
                // Cases 1 and 2 read their payloads only to move past them; the values are not
                // kept.
                case 1:
                {
                    string str = reader.ReadString16();
                    break;
                }
                case 2:
                {
                    byte num3 = reader.ReadByte();
                    // A byte count of (byte, String16) pairs, each read and dropped.
                    for (byte i = 0; i < num3; i = (byte) (i + 1))
                    {
                        byte num5 = reader.ReadByte();
                        string str4 = reader.ReadString16();
                    }
                    break;
                }
                case 0x2c:
                {
                    ChatManager.Instance.GroupId = reader.ReadString16();
                    break;
                }
                case 0x30:
                {
                    // Sex is true only for byte value 1; the user id, icon and vip are read as
                    // Int64 and passed on.
                    bool sex = reader.ReadByte() == 1;
                    long puid = reader.ReadInt64();
                    long icon = reader.ReadInt64();
                    long vip = reader.ReadInt64();
                    PrivateChatItemScript.SGotUserInfo(puid, icon, vip, sex);
                    break;
                }
                case 0x31:
                {
                    LtLog.Info("Get Red Packet");
                    // WorldChatScript reads from the stream first; MarketHud then reads on from
                    // where it stopped, and only when the HUD exists.
                    WorldChatScript.SGotRedPacket(reader);
                    if (MarketHud.Instance != null)
                    {
                        MarketHud.Instance.SGotRedPacket(reader);
                    }
                    break;
                }
                case 50:
                {
                    // One packet id byte goes to both the red-packet opener and the world chat
                    // script.
                    byte packetId = reader.ReadByte();
                    OpenRedPacket.SOpen(packetId);
                    WorldChatScript.SClickRedPacket(packetId);
                    break;
                }
                case 0x33:
                {
                    WorldChatScript.SList(reader);
                    OpenRedPacket.SList();
                    break;
                }
                case 0x34:
                {
                    string uuid = reader.ReadString16();
                    WorldChatScript.SRPOver(uuid);
                    break;
                }
                case 0x35:
                {
                    int rid = reader.ReadInt32();
                    WorldChatScript.SRPSize(rid);
                    break;
                }
                case 0x36:
                {
                    string user = reader.ReadString16();
                    string show = reader.ReadString16();
                    WorldChatScript.SEnterShow(user, show);
                    break;
                }
                case 0x37:
                {
                    // An entry whose uuid matches a stored one replaces it in place and refreshes
                    // the view at once. A new uuid is appended, and the view refreshes only when
                    // the list has just reached six entries. Example: with five entries stored, a
                    // sixth new uuid triggers UpdateContent; a seventh does not.
                    QiangBaoInfo qiangBaoInfo = new QiangBaoInfo();
                    qiangBaoInfo.id = reader.ReadInt32();
                    qiangBaoInfo.uuid = reader.ReadString16();
                    qiangBaoInfo.num = reader.ReadInt32();
                    qiangBaoInfo.maxNum = reader.ReadInt32();
                    qiangBaoInfo.status = reader.ReadByte();
                    for (int i = 0; i < YiYuanQiangBao.qiangBaoInfo.Count; i++)
                    {
                        if (YiYuanQiangBao.qiangBaoInfo[i].uuid.Equals(qiangBaoInfo.uuid))
                        {
                            YiYuanQiangBao.qiangBaoInfo[i] = qiangBaoInfo;
                            if (YiYuanQiangBao.Instance != null)
                            {
                                YiYuanQiangBao.Instance.UpdateContent();
                            }
                            return;
                        }
                    }
                    YiYuanQiangBao.qiangBaoInfo.Add(qiangBaoInfo);
                    if ((YiYuanQiangBao.qiangBaoInfo.Count == 6) && (YiYuanQiangBao.Instance != null))
                    {
                        YiYuanQiangBao.Instance.UpdateContent();
                    }
                    break;
                }
                case 0x38:
                {
                    QiangBaoRecord record = new QiangBaoRecord();
                    record.uuid = reader.ReadString16();
                    record.status = reader.ReadByte();
                    record.win = reader.ReadByte();
                    record.num = reader.ReadInt32();
                    record.id = reader.ReadInt32();
                    if (YiYuanQiangBao.Instance != null)
                    {
                        YiYuanQiangBao.Instance.AddRecordContent(record);
                    }
                    break;
                }
                case 0x3a:
                {
                    byte status = reader.ReadByte();
                    string uuid = reader.ReadString16();
                    if (YiYuanQiangBao.Instance != null)
                    {
                        // A status of 1 maps to true, and any other value maps to false.
                        YiYuanQiangBao.Instance.UpdateRecordItem(uuid, status == 1);
                    }
                    break;
                }
                case 800:
                {
                    // These sub-ids go to ProtoManager with the same number under the message
                    // protocol, and the reader is passed along for their bodies.
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 800, reader);
                    break;
                }
                case 12:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 12, reader);
                    break;
                }
                case 0x321:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x321, reader);
                    break;
                }
                case 0x324:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x324, reader);
                    break;
                }
                case 0x323:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x323, reader);
                    break;
                }
                case 0x322:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x322, reader);
                    break;
                }
                case 0x326:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x326, reader);
                    break;
                }
                case 0x325:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x325, reader);
                    break;
                }
                case 0x327:
                {
                    // Stores an Int32 in mLocalPropersity and takes no further action.
                    Singleton<FamilyInfoMgr>.Instance.mLocalPropersity = reader.ReadInt32();
                    break;
                }
                // The server time follows the proto body, so it is read after TryDeserialize, and
                // stored only when the welfare view exists.
                case 0x2ef:
                {
                    ProtoManager.Instance.TryDeserialize(NetProtocols.MESSAGE_PROTOCOL, 0x2ef, reader);
                    long servertime = reader.ReadInt64();
                    if (FamilyWelfarerContent.instance != null)
                    {
                        FamilyWelfarerContent.instance.mServertime = servertime;
                    }
                    if ((FamilyNetTip.instance != null) && (FamilyNetTip.instance.finishCallback != null))
                    {
                        FamilyNetTip.instance.finishCallback(0x2ef);
                    }
                    break;
                }
                case 0x2f0:
                {
                    // The byte is passed as its decimal text; C# evaluates arguments left to
                    // right, so the name is read before the byte.
                    FamilyChatScript.SEnterShow(reader.ReadString8(), reader.ReadByte().ToString());
                    break;
                }
                case 0x2f3:
                {
                    // All three fields are read even when no notification view exists, which keeps
                    // the stream aligned.
                    int notificationId = reader.ReadInt32();
                    string userName = reader.ReadString16();
                    int num2 = reader.ReadInt32();
                    if (GlobalNotification.instance != null)
                    {
                        GlobalNotification.instance.ShowNotification(userName, notificationId, num2);
                    }
                    break;
                }
                case 90:
                {
                    // Three flags in fixed order, for chat, friend and park; each is on only for
                    // byte value 1.
                    byte num6 = reader.ReadByte();
                    MarketConst.ChatOpen = num6 == 1;
                    num6 = reader.ReadByte();
                    MarketConst.FriendOpen = num6 == 1;
                    num6 = reader.ReadByte();
                    MarketConst.ParkOpen = num6 == 1;
                    break;
                }
                case 0x3d4:
                {
                    // Any nonzero byte turns chat, friend, park and employee off, and zero turns
                    // all four on. The case then sets the verification flag and sends user info.
                    byte isBlackList = reader.ReadByte();
                    Singleton<SuperMarketMgr>.Instance.IsBlack = isBlackList;
                    LtLog.Warning((Singleton<SuperMarketMgr>.Instance.IsBlack == 0) ? "不在黑名单" : "在黑名单");
                    MarketConst.ChatOpen = Singleton<SuperMarketMgr>.Instance.IsBlack == 0;
                    MarketConst.FriendOpen = Singleton<SuperMarketMgr>.Instance.IsBlack == 0;
                    MarketConst.ParkOpen = Singleton<SuperMarketMgr>.Instance.IsBlack == 0;
                    MarketConst.EmployeeOpen = Singleton<SuperMarketMgr>.Instance.IsBlack == 0;
                    SocketManager.Game_Verification = true;
                    SocialNet.SendUserInfo();
                    break;
                }
                case 0x3ca:
                {
                    int len = reader.ReadInt32();
                    // A negative length reads nothing more and only counts the mission login; zero
                    // or more means that many record bytes follow, then the profile fields.
                    if (len < 0)
                    {
                        MarketMissionManager.instance.OnMissionLogInGame();
                        break;
                    }
                    System.Collections.Generic.List<byte> marketRecord = new System.Collections.Generic.List<byte>();
                    for (int i = 0; i < len; i++)
                    {
                        marketRecord.Add(reader.ReadByte());
                    }
                    byte[] marketRecordByte = marketRecord.ToArray();
                    string name = reader.ReadString16();
                    int level = reader.ReadInt16();
                    int iconID = reader.ReadInt32();
                    int vip = reader.ReadByte();
                    int sex = reader.ReadByte();
                    string birth = reader.ReadString16();
                    string userID = reader.ReadString16();
                    int gm = reader.ReadInt32();
                    int wolsex = reader.ReadInt32();
                    // The name is URL-escaped before it is stored; icon, vip and sex are stored as
                    // read, while level, userID, gm and wolsex are read only to advance the
                    // stream.
                    PlayerPrefs.SetString("LtName", WWW.EscapeURL(name));
                    PlayerPrefs.SetInt("LtIconId", iconID);
                    PlayerPrefs.SetInt("LtVip", vip);
                    PlayerPrefs.SetInt("LtSex", sex);
                    GameRegister.PlayerBirthday = birth;
                    // The record bytes are written to local storage under "MarketRecord" before
                    // StartLoadGlobal is called.
                    SVBlobIO fileIO = new SVBlobIO("MarketRecord", true);
                    fileIO.CompressedContents = marketRecordByte;
                    fileIO.WriteContentsToLocalStorageImmediate();
                    SVBootstrap.StartLoadGlobal();
                    // The day's login counts on the player's record, once it is loaded (the daily
                    // work's login too: the record may be of the day before, which it resets).
                    MarketMissionManager.instance.OnMissionLogInGame();
                    EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);
                    break;
                }
            }
        }
    }
}
